/*
 * Shows a script's source text in a resizable rich text box, with an OK button that closes the
 * dialog with an OK result.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WebServices.AddIn.Dialogs
{
    /// <summary>
    /// Provides Debug window for scripts
    /// </summary>
    public class ScriptDebugForm : Form
    {
        /// <summary>
        /// Initializes a new <see cref="ScriptDebugForm"/>
        /// </summary>
        public ScriptDebugForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets source code of the script
        /// </summary>
        public string Source 
        {
            // Source reads and writes the rich text box directly, so the getter returns any edits
            // the user made in the box.
            get { return rtbSource.Text; }
            set { rtbSource.Text = value; }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and the child
            // controls are disposed by the base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtbSource = new System.Windows.Forms.RichTextBox();
            this.bOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rtbSource
            // 
            this.rtbSource.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbSource.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rtbSource.Location = new System.Drawing.Point(12, 12);
            this.rtbSource.Name = "rtbSource";
            this.rtbSource.Size = new System.Drawing.Size(977, 773);
            this.rtbSource.TabIndex = 0;
            this.rtbSource.Text = "";
            // 
            // bOk
            // 
            this.bOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(837, 791);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(152, 23);
            this.bOk.TabIndex = 1;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // ScriptDebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1001, 826);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.rtbSource);
            this.Name = "ScriptDebugForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ScriptDebugForm";
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RichTextBox rtbSource;
        /// <summary>
        /// bOk carries DialogResult.OK, so clicking it ends a ShowDialog call with that result
        /// without needing a click handler.
        /// </summary>
        private System.Windows.Forms.Button bOk;
    }
}
