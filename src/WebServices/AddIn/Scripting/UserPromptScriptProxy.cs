/*
 * Login prompt for scripts. SetEdit preloads the login and password values and their labels,
 * ShowDialog shows them in a modal form, and GetEdit reads the results afterwards. Values persist
 * across dialog shows, so a cancelled dialog leaves the earlier values in place. ShowDialog
 * returns a plain integer for script callers: 1 for OK and 0 for any other result.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Elnerex;
using WebServices.AddIn.Dialogs;

namespace WebServices.AddIn.Scripting
{
    [ComVisible(true)]
    public class UserPromptScriptProxy
    {
        private string _login = "";
        private string _password = "";

        private const string LoginEditName = "login";
        private const string PasswordEditName = "password";

        private string _loginTitle = "Login: ";
        private string _passwordTitle = "Password: ";

        public string Title = "User prompt";
        public string Details = string.Empty;


        public int ShowDialog()
        {
            using (UserPromptForm dialog = new UserPromptForm())
            {
                dialog.Text = Title;
                dialog.tbLogin.Text = _login;
                dialog.tbPassword.Text = _password;
                dialog.lLogin.Text = _loginTitle;
                dialog.lPassword.Text = _passwordTitle;
                // When an application object exists, the dialog is owned by its window handle;
                // otherwise it opens without an owner.
                DialogResult result = Helper.Application != null ? dialog.ShowDialog(new WindowWrapper(new System.IntPtr(Helper.Application.hWnd))) : dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    _login = dialog.tbLogin.Text;
                    _password = dialog.tbPassword.Text;
                    return 1; // OK
                }
                else
                    return 0; //Cancel
            }
        }

        public string GetEdit(string editName)
        {
            // Names are trimmed and lower-cased, so " Login " matches login; any other name
            // returns null.
            switch (editName.Trim().ToLower())
            {
                case LoginEditName:
                    return _login;
                case PasswordEditName:
                    return _password;
            }
            return null;
        }

        public void SetEdit(string editName, string editTitle, string editValue)
        {
            // Unknown names are ignored; a match replaces both the value and its label.
            switch (editName.Trim().ToLower())
            {
                case LoginEditName:
                    _login = editValue;
                    _loginTitle = editTitle;
                    break;
                case PasswordEditName:
                    _password = editValue;
                    _passwordTitle = editTitle;
                    break;
            }
        }
    }
}
