using System.Runtime.InteropServices;
using Elnerex.MindManager.Interop;

namespace WebServices.AddIn
{
    /// <summary>
    /// The start class the host creates by ProgId. OnConnection returns the running add-in, which
    /// the host keeps for it and hands to other add-ins as IWebServicesAddIn.
    /// </summary>
    [ComVisible(true)]
    [ProgId(WebServicesAddIn.ProgId)]
    public class Connect
    {
        WebServicesAddIn _addIn;

        public IWebServicesAddIn OnConnection(object application)
        {
            _addIn = new WebServicesAddIn((Application)application);
            return _addIn;
        }

        public void OnDisconnection()
        {
            _addIn.Dispose();
            _addIn = null;
        }
    }
}
