using System;
using System.Windows.Forms;
using Elnerex;
using Elnerex.MindManager.Interop;
using WebServices.AddIn.Scripting;

namespace WebServices.AddIn.Forms
{
    /// <summary>
    /// Asks for a web-part topic's parameters: a row for each template parameter holding its value
    /// on the topic, or the template's value where the topic has none yet. OK checks the values,
    /// puts them on the topic and, when the template supports it, lets the script judge them.
    /// </summary>
    public class WebPartParametersForm : Form
    {
        private readonly Topic _topic;
        private readonly WebServiceTopicWrapper _topicWrapper;

        public WebPartParametersForm(Topic topic, WebServiceTopicWrapper topicWrapper)
        {
            _topic = topic;
            _topicWrapper = topicWrapper;
            InitializeComponent();

            this.Text = Utility.GetResourceString("PropertiesWindowHeader");
            this.lPrompt.Text = topicWrapper.Template.PromptLabel;
            foreach (var parameter in topicWrapper.Template.Parameters)
            {
                var value = TemplateHelper.GetParameterValue(topic, parameter);
                this.tlpParameters.Controls.Add(new Label { Text = parameter.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                // ApplyValues finds each box through this Name. A topic value that is null or
                // empty shows the template's value instead.
                this.tlpParameters.Controls.Add(new TextBox { Name = parameter.Name, Text = string.IsNullOrEmpty(value) ? parameter.Value : value, Width = 220 });
            }
        }

        /// <summary>
        /// Checks the values and puts them on the topic; returns the message of the first failed
        /// check, or null when all passed.
        /// </summary>
        internal string ApplyValues()
        {
            var parameters = _topicWrapper.Template.Parameters;
            foreach (var parameter in parameters)
            {
                var value = this.tlpParameters.Controls[parameter.Name].Text;
                // A default parameter must not be blank, and whitespace alone counts as blank.
                if (parameter.IsDefault && string.IsNullOrEmpty(value.Trim()))
                    return Utility.GetResourceString("SpecifyTextToLookFor");

                int number;
                // Date and bool values are only test-converted here, under the current culture.
                // Their text is stored as typed.
                if (parameter.Type == "int" && !int.TryParse(value, out number))
                    return Utility.GetResourceString("ParameterMustBeInteger");

                try
                {
                    if (parameter.Type == "date")
                        Convert.ToDateTime(value);
                    else if (parameter.Type == "bool")
                        Convert.ToBoolean(value);
                }
                catch (FormatException)
                {
                    return Utility.GetResourceString("UnableToCastParameterValue");
                }
            }

            // Values are written only after every row has passed its check, so a rejected row
            // leaves the topic as it was. Values that the script then rejects do stay on the topic
            // and on the template's parameters.
            foreach (var parameter in parameters)
            {
                parameter.Value = this.tlpParameters.Controls[parameter.Name].Text;
                TemplateHelper.PutParameterValue(_topic, parameter);
            }

            if (_topicWrapper.Template.SupportsScriptValidation)
            {
                ParamValidationResult result;
                // A fresh script host is created, initialised and disposed for each validation.
                using (var scriptHost = new ScriptHost(_topicWrapper))
                {
                    scriptHost.Init();
                    result.Message = scriptHost.ValidateParams(_topicWrapper.Template.Script);
                    // A null or empty message from the script means the values are valid.
                    result.Valid = string.IsNullOrEmpty(result.Message);
                }
                if (!result.Valid)
                    return result.Message;
            }

            return null;
        }

        /// <summary>
        /// bOk has no DialogResult, so Enter (the AcceptButton) runs this handler instead of
        /// closing the form. On failure the form stays open.
        /// </summary>
        private void bOk_Click(object sender, EventArgs e)
        {
            var message = ApplyValues();
            if (message != null)
            {
                MessageBox.Show(this, message, Utility.GetResourceString("ErrorTitle"));
                return;
            }
            // Setting DialogResult is what closes the modal form.
            this.DialogResult = DialogResult.OK;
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
            this.flpMain = new System.Windows.Forms.FlowLayoutPanel();
            this.lPrompt = new System.Windows.Forms.Label();
            this.tlpParameters = new System.Windows.Forms.TableLayoutPanel();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.bCancel = new System.Windows.Forms.Button();
            this.bOk = new System.Windows.Forms.Button();
            this.flpMain.SuspendLayout();
            this.flpButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // flpMain
            // 
            this.flpMain.AutoSize = true;
            this.flpMain.Controls.Add(this.lPrompt);
            this.flpMain.Controls.Add(this.tlpParameters);
            this.flpMain.Controls.Add(this.flpButtons);
            this.flpMain.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpMain.Location = new System.Drawing.Point(9, 9);
            this.flpMain.Name = "flpMain";
            this.flpMain.TabIndex = 0;
            // 
            // lPrompt
            // 
            this.lPrompt.AutoSize = true;
            this.lPrompt.MaximumSize = new System.Drawing.Size(360, 0);
            this.lPrompt.Name = "lPrompt";
            this.lPrompt.TabIndex = 0;
            // 
            // tlpParameters
            // 
            this.tlpParameters.AutoSize = true;
            this.tlpParameters.ColumnCount = 2;
            this.tlpParameters.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpParameters.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpParameters.Name = "tlpParameters";
            this.tlpParameters.TabIndex = 1;
            // 
            // flpButtons
            // 
            this.flpButtons.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.flpButtons.AutoSize = true;
            this.flpButtons.Controls.Add(this.bCancel);
            this.flpButtons.Controls.Add(this.bOk);
            this.flpButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flpButtons.Name = "flpButtons";
            this.flpButtons.TabIndex = 2;
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            // 
            // bOk
            // 
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(75, 23);
            this.bOk.TabIndex = 0;
            this.bOk.Text = "OK";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // WebPartParametersForm
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.bCancel;
            this.Controls.Add(this.flpMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebPartParametersForm";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.flpMain.ResumeLayout(false);
            this.flpMain.PerformLayout();
            this.flpButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel flpMain;
        private System.Windows.Forms.Label lPrompt;
        private System.Windows.Forms.TableLayoutPanel tlpParameters;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bOk;
    }
}
