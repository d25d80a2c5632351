using System.Runtime.InteropServices;
using Elnerex.MindManager.Interop;

namespace WebServices.AddIn
{
    /// <summary>
    /// Interface for the Add-in class to call from a wrapper document.
    /// The wrapper document must be an IFMData (Data addin)
    /// </summary>
    [ComVisible(true)]
    public interface IWebServicesAddIn
    {
        /// <summary>
        /// Imports a map part into a given document
        /// </summary>
        /// <param name="path"></param>
        void ImportMapPart(string path);

        /// <summary>
        /// This method is not really an implicit part of MindManager) but
        /// useful to create templates from remote services and files.
        /// It opens the define parameters window, where you can define the template and parameters.
        /// </summary>
        /// <param name="topic">Topic where this call occurs</param>
        /// <param name="fileName">Absolute file name to the wstemplate file</param>
        /// <param name="showParametersDialog">Wheter to show parameters dialog or not</param>
        /// <returns></returns>
        WebServiceTemplate CreateBusinessTopicFromFile(Topic topic, string fileName, bool showParametersDialog);

        /// <summary>
        /// Save parameters.
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="parameters"></param>
        void SetParameters(Topic topic, Parameter[] parameters);

        /// <summary>
        /// Refresh a business topic, but ask for parameters first and let
        /// the user decide if they should be changed.
        /// </summary>
        /// <param name="topic"></param>
        void RefreshBusinessTopic(Topic topic);

        /// <summary>
        /// Starts a refresh of a business topic, asks for parameters first
        /// and lets the user decide if they should be changed.
        /// This method runs the refresh on its own thread and doesn't wait for it to finish,
        /// so call it only when needed, for example when there were changes to parameters.
        /// </summary>
        /// <param name="topic"></param>
        void StartRefreshBusinessTopic(Topic topic);
    }
}
