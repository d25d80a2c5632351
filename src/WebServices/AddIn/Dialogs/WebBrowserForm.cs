/*
 * Hosts a WebBrowser control that fills the whole window, and lets callers load a page through
 * GotoLink after the form is constructed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WebServices.AddIn.Dialogs
{
    /// <summary>
    /// Provides WebBrowser window
    /// </summary>
    public class WebBrowserForm : Form
    {
        /// <summary>
        /// Initializes a new <see cref="WebBrowserForm"/>
        /// </summary>
        public WebBrowserForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Navigate web browser to specified link
        /// </summary>
        /// <param name="link">A link to open</param>
        public void GotoLink(string link)
        {
            // Navigate only starts loading the page and returns before the page has finished
            // loading.
            webBrowser.Navigate(link);
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so this branch is skipped and
            // the base form disposes the browser control.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserForm));
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(491, 378);
            this.webBrowser.TabIndex = 0;
            // 
            // WebBrowserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(491, 378);
            this.Controls.Add(this.webBrowser);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "WebBrowserForm";
            this.Text = "WebBrowserForm";
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser webBrowser;
    }
}
