using System;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Reflection;
using Elnerex.MindManager.Interop;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml.Schema;
using WebServices.AddIn.Forms;
using System.Security.Cryptography;
using Elnerex;
using System.Drawing;

namespace WebServices.AddIn
{
    /// <summary>
    /// Represents and Exception related to invalid URI
    /// </summary>
    public class UnknownUriException : Exception
    {
        private string _uri;
        /// <summary>
        /// Get or Set uri
        /// </summary>
        public string Uri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        /// <summary>
        /// Initializes a new <see cref="UnknownUriException"/>
        /// </summary>
        /// <param name="uri">Uri to set</param>
        public UnknownUriException(string uri)
            : base("Unknown URI: " + uri)
        {
            this.Uri = uri;
        }
    }

	/// <summary>
    /// Helper class which provides common methods to supoport Web Services AddIn
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Name of folder within Elnerex Server. Use to store parts of type 'Web Services' ("Web Services").
        /// </summary>
		public const string SmartPartsFolder = @"Web Services";

        /// <summary>
        /// Shared static state: Initialize must run before any method that uses _application, and
        /// Dispose clears it again.
        /// </summary>
        private static Elnerex.MindManager.Interop.Application _application;
        private static WebServiceTopicType _webServiceTopicType;

        /// <summary>
        /// Bounding box in pixels that downloaded logos are shrunk to fit; smaller logos keep their
        /// size.
        /// </summary>
        const int _height = 40;
        const int _width = 100;

        private const string DownloadedImagesDirectoryName = "Temp";
        private const string WebPartImageFileName = "WebParts_webservice_topic.png";
        private const string WaitImageFileName = "WaitImage_webservice_topic.gif";

        private const string WebPartIconResKey = "WebServices.AddIn.Images.WebParts_webservice_topic.png";
        private const string WaitImageIconResKey = "WebServices.AddIn.Images.WaitImage_webservice_topic.gif";

        /// <summary>
        /// Returns Web Service map part icon local path
        /// </summary>
        /// <returns>Web Service map part icon local path</returns>
        public static string GetWebPartIconPath()
        {
            // The embedded icon is written to the local folder only when the file is missing;
            // later calls reuse that file.
            string imagePath = System.IO.Path.Combine(Application.GetPath(Elnerex.MindManager.Interop.MmDirectory.mmDirectoryLocal), WebPartImageFileName);
            if (!System.IO.File.Exists(imagePath))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(WebPartIconResKey))
                {
                    using (Image bitmap = Image.FromStream(stream))
                        bitmap.Save(imagePath);
                }
            }
            return imagePath;
        }

        /// <summary>
        /// Returns Wait icon local path
        /// </summary>
        /// <returns>Wait icon local path</returns>
        public static string GetWaitIconPath()
        {
            string imagePath = System.IO.Path.Combine(Application.GetPath(Elnerex.MindManager.Interop.MmDirectory.mmDirectoryLocal), WaitImageFileName);
            if (!System.IO.File.Exists(imagePath))
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(WaitImageIconResKey))
                {
                    using (Image bitmap = Image.FromStream(stream))
                        bitmap.Save(imagePath);
                }
            }
            return imagePath;
        }

        /// <summary>
        /// Initializes application
        /// </summary>
        /// <param name="application">Application to use</param>
        public static void Initialize(Elnerex.MindManager.Interop.Application application)
        {
            _application = application;
        }

        internal static void SetWebServiceTopicType(WebServiceTopicType webServiceTopicType)
        {
            _webServiceTopicType = webServiceTopicType;
        }

        /// <summary>
        /// Finalizes and deletes internal resources
        /// </summary>
        internal static void Dispose()
        {
            _application = null;
            _webServiceTopicType = null;
        }

        /// <summary>
        /// Gets application
        /// </summary>
        internal static Elnerex.MindManager.Interop.Application Application
        {
            get { return _application; }
        }

        internal static System.Windows.Forms.IWin32Window ApplicationWindow
        {
            get
            {
                // Null before Initialize or after Dispose, so dialogs opened with this owner open
                // without one.
                if (Application == null) return null;
                return new Elnerex.WindowWrapper(new IntPtr(_application.hWnd));
            }
        }

        #region // ===== Map Part (WebTopic) creation support ===== //

        /// <summary>
        /// Creates a WebTopic based map part from the given URL 
        /// </summary>
        /// <param name="mapPartName">Map part caption</param>
        /// <param name="template">Template to create map part from</param>
        /// <param name="subPath">Relative file path to map part file under \Map Parts\WebServices\ folder</param>
        /// <returns></returns>
        public static void MakeMapPartFromURI(string mapPartName, WebServiceTemplate template, string subPath)
        {
            //Create new document
            Elnerex.MindManager.Interop.Document mmNewPart = _application.AllDocuments.Add(false);

            //the web part will be only one central topic 
            Elnerex.MindManager.Interop.Topic mmNewTopic = mmNewPart.VisibleCentralTopic;

            // Clears the caption the new map gives its central topic.
            mmNewTopic.Text = string.Empty;

            // false: building a part must not prompt for template parameters.
            MarkTopicAsWebServiceTopic(mmNewTopic, template, false);

            // Topic-added handling is switched off while the business type is set, then put back
            // to its earlier value, so assigning the type does not trigger that handling here.
            var currentMapTopicTypeValue = _webServiceTopicType.TopicAddedHandlingEnabled;
            _webServiceTopicType.TopicAddedHandlingEnabled = false;
            mmNewTopic.BusinessTopic.BusinessTypeUri = WebServiceTopicType.TopicTypeUri;
            _webServiceTopicType.TopicAddedHandlingEnabled = currentMapTopicTypeValue;

            mmNewTopic.DataContainer.Visible = false;

            //Save the new Map Part with given name under defined folder
            var mapPartsFolder = Path.Combine(Application.GetPath(Elnerex.MindManager.Interop.MmDirectory.mmDirectoryMapParts), SmartPartsFolder);
            // A null or empty subPath saves the part directly under the Web Services folder.
            if (!string.IsNullOrEmpty(subPath))
                mapPartsFolder = Path.Combine(mapPartsFolder, subPath);
            // Creates missing parent folders and does nothing if the folder exists.
            Directory.CreateDirectory(mapPartsFolder);
            var mapPartFile = Path.Combine(mapPartsFolder, mapPartName + ".mmmp");
            // Removes an earlier part of the same name so it is replaced; File.Delete does not
            // throw when the file is missing.
            File.Delete(mapPartFile);
            mmNewPart.SaveAs(mapPartFile, false);

            //Close the newly created Map Part
            mmNewPart.Close();

            // Runs after Close, so the part is reopened from the saved file and saved again.
            ReSaveDoc(mapPartFile);
        }

        /// <summary>
        /// Stores the template XML on the topic, sets its business type and adds the logo.
        /// ShowParametersDialog holds the given value only for the duration and is then restored.
        /// </summary>
        public static void MarkTopicAsWebServiceTopic(Elnerex.MindManager.Interop.Topic topic, WebServiceTemplate template, bool showParametersDialog)
        {
            //Mark as Web Service topic:

            var previousShowParametersDialogValue = _webServiceTopicType.ShowParametersDialog;
            _webServiceTopicType.ShowParametersDialog = showParametersDialog;

            // The attribute name is spelled "CustomAtrribute"; code that reads the template back
            // must use this exact spelling.
            topic.GetAttributes(WebServiceTopicType.TopicTypeUri)
                                       .SetAttributeValue("CustomAtrribute", 
                                                                    TemplateHelper.GetXMLFromTemplate(template));

            topic.BusinessTopic.BusinessTypeUri = WebServiceTopicType.TopicTypeUri;

            // An empty result means no logo or a failed download; the topic then gets neither
            // image nor fill.
            var imgFile = DownloadImageAndResize(template.LogoImg);
            if (!string.IsNullOrEmpty(imgFile))
            {
                topic.CreateImage(imgFile);
                // Opaque white: alpha, red, green and blue all 255.
                topic.FillColor.SetARGB(255, 255, 255, 255);
            }

            _webServiceTopicType.ShowParametersDialog = previousShowParametersDialogValue;
        }

        private static void ReSaveDoc(string path)
        {
            // Opens the saved part, saves it unchanged and closes it.
            Elnerex.MindManager.Interop.Document doc = _application.AllDocuments.Open(path, "", false);
            doc.Save();
            doc.Close();
        }

        #endregion //Map Part (WebTopic) creation support

        /// <summary>
        /// Errors are rethrown unchanged. The part is named after the template's Description, and
        /// its folder comes from the file name.
        /// </summary>
        public static void ImportMapPart(string fileName)
        {
            try
            {
                WebServiceTemplate template = TemplateHelper.LoadTemplateFromFile(fileName);
                MakeMapPartFromURI(template.Description, template, ParseMapPartSubPath(fileName));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Parses Web Services part file name and return relative source path
        /// </summary>
        /// <param name="mapPartFileName"></param>
        /// <returns></returns>
        public static string ParseMapPartSubPath(string mapPartFileName)
        {
            // "A.B.Part.xml" gives segments A, B, Part; all but the last become the path "A\B". A
            // name with no dot gives an empty string. Path.Combine drops empty segments, so
            // "A..Part" gives "A".
            var splitPartFileName = Path.GetFileNameWithoutExtension(mapPartFileName).Split('.');
            string resPath = string.Empty;
            if (splitPartFileName != null && splitPartFileName.Length > 1)
            {
                for (int i = 0; i < splitPartFileName.Length - 1; i++)
                    resPath = Path.Combine(resPath, splitPartFileName[i].Trim());
            }
            return resPath;
        }

        /// <summary>
        /// Downloads image and resize it fit 100x40 size
        /// </summary>
        /// <param name="from">Uri of image</param>
        /// <returns>Full file path to image file</returns>
        public static string DownloadImageAndResize(string from)
        {
            // Failure of any kind returns an empty string, never null.
            if (string.IsNullOrEmpty(from))
                return string.Empty;

            var fileName = Path.GetFileName(from.Substring(from.LastIndexOf('/') + 1));
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                return string.Empty;

            // The resolved file must sit directly in the Temp folder; a name that resolves
            // anywhere else returns empty.
            var directory = Path.GetFullPath(GetDownloadedImagesDirectory()).TrimEnd(Path.DirectorySeparatorChar);
            var filePath = Path.GetFullPath(Path.Combine(directory, fileName));
            if (!string.Equals(Path.GetDirectoryName(filePath), directory, StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            // An existing file of the same name is reused without downloading, so different URLs
            // ending in the same name share one image.
            try
            {
                //Download image
                if (!File.Exists(filePath))
                {
                    using (WebClient webClient = new WebClient())
                        webClient.DownloadFile(from, filePath); //download image 
                }

                //Resize image
                using (var bmp = new Bitmap(filePath))
                {
                    // Only images larger than 100x40 in either dimension are resized. The copy is
                    // saved next to the download with ".png" appended, e.g. logo.jpg becomes
                    // logo.jpg.png, and it is rewritten on every call.
                    if (bmp.Height > _height || bmp.Width > _width)
                    {
                        var resFilePath = filePath + ".png";
                        using (var resized = ResizeBitmap(bmp, new Size(_width, _height), true))
                            resized.Save(resFilePath, ImageFormat.Png);
                        return resFilePath;
                    }
                }

                return filePath;
            }
            catch (Exception) { }

            // Download, decoding and save errors are all swallowed and reported as an empty
            // string.
            return string.Empty;
        }
        /// <summary>
        /// Returns directory to store downloaded images
        /// </summary>
        /// <returns>Full path</returns>
        public static string GetDownloadedImagesDirectory()
        {
            // Created under the application's local directory on first use.
            string directory = System.IO.Path.Combine(Application.GetPath(Elnerex.MindManager.Interop.MmDirectory.mmDirectoryLocal), DownloadedImagesDirectoryName);
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// Resize of bitmap
        /// </summary>
        /// <param name="imgToResize">An original <see cref="Bitmap"/></param>
        /// <param name="size">A size of to resize</param>
        /// <returns>A resized bitmap</returns>
        public static Bitmap ResizeBitmap(Bitmap imgToResize, Size size)
        {
            return ResizeBitmap(imgToResize, size, true);
        }

        /// <summary>
        /// Resize of bitmap
        /// </summary>
        /// <param name="imgToResize">An original <see cref="Bitmap"/></param>
        /// <param name="size">A size of to resize</param>
        /// <param name="proportional">Resize proportional</param>
        /// <returns>A resized bitmap</returns>
        public static Bitmap ResizeBitmap(Bitmap imgToResize, Size size, bool proportional)
        {
            int originalWidth = imgToResize.Width;
            int originalHeight = imgToResize.Height;
            int newWidth = size.Width;
            int newHeight = size.Height;

            // The smaller of the two ratios is used so the image fits inside size. 400x50 into
            // 100x40 gives ratios 0.25 and 0.8, so 0.25 and 100x12, with 12.5 truncated. A very
            // thin image such as 1000x4 gives height 0, and the Bitmap constructor then throws.
            if (proportional)
            {
                float percent = 0;
                float percW = 0;
                float percH = 0;
                percW = ((float)size.Width / originalWidth);
                percH = ((float)size.Height / originalHeight);
                if (percH < percW)
                    percent = percH;
                else
                    percent = percW;

                newWidth = (int)(originalWidth * percent);
                newHeight = (int)(originalHeight * percent);
            }

            // The source bitmap is not disposed here; the caller keeps ownership of it.
            Bitmap newImage = new Bitmap(newWidth, newHeight);
            Graphics graphic = Graphics.FromImage(newImage);
            graphic.CompositingMode = CompositingMode.SourceOver;
            graphic.CompositingQuality = CompositingQuality.GammaCorrected;
            graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphic.SmoothingMode = SmoothingMode.HighQuality;
            graphic.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphic.DrawImage(imgToResize, 0, 0, newWidth, newHeight);
            graphic.Dispose();
            return newImage;
        }

        /// <summary>
        /// Calculates MD5 hash of string
        /// </summary>
        /// <param name="str">An original string</param>
        /// <returns>Calculated hash-string</returns>
        public static string CalcMD5(string str)
        {
            // Characters outside ASCII are hashed as '?'. The result is 32 lowercase hex
            // characters for the 16-byte hash.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] data = System.Text.Encoding.ASCII.GetBytes(str);
            data = md5.ComputeHash(data);
            string resStr = "";
            for (int i = 0; i < data.Length; i++)
            {
                resStr += data[i].ToString("x2").ToLower();
            }
            return resStr;
        }
        /// <summary>
        /// Round-trips the text through UTF-16. Unpaired surrogates come back as U+FFFD; all other
        /// text comes back unchanged. Null returns null.
        /// </summary>
        public static string FixUnicodeString(string xml)
        {
            if (xml == null)
                return null;

            byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(xml);
            return System.Text.Encoding.Unicode.GetString(unicodeBytes);
        }

        internal static void ShowHelp(int helpId)
        {
            _application.ShowHelp(helpId);
        }
    }
}
