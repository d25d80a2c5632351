using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Elnerex
{
    public class Utility
    {
        public const string STRINGS = "WebServices.AddIn.StringResources.Resources";

        public static string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = typeof(Utility).Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
                // Throws when the assembly has no title attribute.
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                return titleAttribute.Title;
            }

        }

        public static string CurrentPath
        {
            get
            {
                return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// Process exceptions thrown by Mindmanager API.
        /// Show exception to the user
        /// </summary>
        /// <param name="se">Exception thrown</param>
        public static void HandleError(Exception se)
        {
            string message = string.Format("{0}\n{1}", se.Message, se.StackTrace);
            MessageBox.Show(null, message, AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Releases a COM wrapper and leaves other objects alone. Setting the parameter to null
        /// affects only this local copy, not the caller's variable.
        /// </summary>
        public static bool Release(object o)
        {
            if (o != null)
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(o))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
                o = null;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Gets the resource string by using ResourceManager
        /// </summary>
        /// <param name="name"> Resource string name </param>
        /// <returns>the string from resource or name if exception occurred</returns>
        public static string GetResourceString(string name)
        {
            ResourceManager rm;
            try
            {
                rm = new ResourceManager(Utility.STRINGS, Assembly.GetExecutingAssembly());
                string s = rm.GetString(name);
                rm.ReleaseAllResources();
                return s;
            }
            catch (Exception)
            {
                return (name);
            }
        }

        /// <summary>
        /// A missing resource gives a null stream, so the reader constructor throws and that error
        /// is wrapped with the resource name.
        /// </summary>
        static internal string GetFromResources(string resourceName)
        {
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            using (Stream st = asm.GetManifestResourceStream(resourceName))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(st))
                    {
                        return sr.ReadToEnd();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Error retrieving from Resources. Tried '" + resourceName + "'\r\n" + e.ToString());
                }
            }
        }
    }

    public class WindowWrapper : IWin32Window
    {
        IntPtr _hwnd;
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
