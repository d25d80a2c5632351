using System.Runtime.InteropServices;
using AmazonProductAdvtApi;
using WebServices.AddIn.Dialogs;

namespace WebServices.AddIn.Scripting
{
    /// <summary>
    /// Exposed to scripts as "utils": transforms, hashes, request signing and the debug and
    /// browser windows.
    /// </summary>
    [ComVisible(true)]
    public class ScriptUtils
    {
        private ScriptHost _scriptHost;

        public ScriptUtils(ScriptHost scriptHost)
        {
            _scriptHost = scriptHost;
        }

        /// <summary>
        /// Null when the transform failed; the user has been told.
        /// </summary>
        public string Transform(string xml, string xsl)
        {
            return XmlTransformationHelper.Transform(xml, xsl);
        }

        public string CalcMD5(string text)
        {
            return Helper.CalcMD5(text);
        }

        /// <summary>
        /// Signs a Product Advertising API request URL with the given keys.
        /// </summary>
        public string SignRequest(string requestUrl, string accessKeyId, string secretKey)
        {
            return new SignedRequestHelper(accessKeyId, secretKey).Sign(requestUrl);
        }

        public void ShowDebugWindow(string text)
        {
            using (var form = new ScriptDebugForm())
            {
                form.Source = text;
                form.ShowDialog(Helper.ApplicationWindow);
            }
        }

        public void ShowBrowserWindow(string link)
        {
            using (var form = new WebBrowserForm())
            {
                form.GotoLink(link);
                form.ShowDialog(Helper.ApplicationWindow);
            }
        }
    }
}
