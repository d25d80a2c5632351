using System.Windows.Forms;

namespace WebServices.AddIn.Dialogs
{
    /// <summary>
    /// Login prompt that scripts show through UserPromptScriptProxy; the proxy sets the title,
    /// the labels and the values, and reads the values back on OK.
    /// </summary>
    public class UserPromptForm : Form
    {
        /// <summary>
        /// Initializes a new <see cref="UserPromptForm"/>
        /// </summary>
        public UserPromptForm()
        {
            // The password box masks what is typed. OK and Cancel close the form with their
            // DialogResult; Enter and Escape press them.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lLogin = new System.Windows.Forms.Label();
            this.tbLogin = new System.Windows.Forms.TextBox();
            this.lPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lLogin
            // 
            this.lLogin.AutoSize = true;
            this.lLogin.Location = new System.Drawing.Point(12, 15);
            this.lLogin.Name = "lLogin";
            this.lLogin.TabIndex = 0;
            this.lLogin.Text = "Login: ";
            // 
            // tbLogin
            // 
            this.tbLogin.Location = new System.Drawing.Point(100, 12);
            this.tbLogin.Name = "tbLogin";
            this.tbLogin.Size = new System.Drawing.Size(220, 20);
            this.tbLogin.TabIndex = 1;
            // 
            // lPassword
            // 
            this.lPassword.AutoSize = true;
            this.lPassword.Location = new System.Drawing.Point(12, 41);
            this.lPassword.Name = "lPassword";
            this.lPassword.TabIndex = 2;
            this.lPassword.Text = "Password: ";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(100, 38);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(220, 20);
            this.tbPassword.TabIndex = 3;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Location = new System.Drawing.Point(164, 72);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 4;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(245, 72);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 5;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // UserPromptForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(332, 107);
            this.Controls.Add(this.lLogin);
            this.Controls.Add(this.tbLogin);
            this.Controls.Add(this.lPassword);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPromptForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "UserPromptForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The labels and text boxes are internal so that UserPromptScriptProxy can set and read
        /// them. The buttons are private because their DialogResult alone closes the form.
        /// </summary>
        internal System.Windows.Forms.Label lLogin;
        internal System.Windows.Forms.TextBox tbLogin;
        internal System.Windows.Forms.Label lPassword;
        internal System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;
    }
}
