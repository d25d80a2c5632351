// Stand-in web service for the web-part templates (not part of the add-in): it searches the titles
// in catalog.xml and answers over REST (/rest), SOAP 1.1 (/soap) and JSON (/json), plus /logo.png.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;

namespace SearchService
{
    public class CatalogItem
    {
        public string Id;
        public string Title;
        public string Notes;
    }

    public sealed class SearchServer : IDisposable
    {
        public const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string ServiceNs = "urn:stub-search-service";

        readonly HttpListener _listener = new HttpListener();
        readonly Thread _thread;

        public List<CatalogItem> Catalog { get; }
        public string BaseUrl { get; }

        SearchServer(int port, List<CatalogItem> catalog)
        {
            Catalog = catalog;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "SearchServer" };
            _thread.Start();
        }

        /// <summary>Starts serving on http://127.0.0.1:port/ until Stop or Dispose.</summary>
        public static SearchServer Start(int port)
        {
            return new SearchServer(port, LoadCatalog());
        }

        public void Stop()
        {
            if (!_listener.IsListening)
                return;
            _listener.Stop();
            _listener.Close();
            _thread.Join(2000);
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>Reads catalog.xml beside the assembly, or the embedded copy when it is missing.</summary>
        public static List<CatalogItem> LoadCatalog()
        {
            var doc = new XmlDocument();
            var file = Path.Combine(Path.GetDirectoryName(typeof(SearchServer).Assembly.Location), "catalog.xml");
            if (File.Exists(file))
                doc.Load(file);
            else
                using (var s = typeof(SearchServer).Assembly.GetManifestResourceStream("SearchService.catalog.xml"))
                    doc.Load(s);
            return doc.SelectNodes("/catalog/item").Cast<XmlElement>().Select(e => new CatalogItem
            {
                Id = e.GetAttribute("id"),
                Title = e.GetAttribute("title"),
                Notes = e["notes"] == null ? "" : e["notes"].InnerText
            }).ToList();
        }

        /// <summary>Items whose title holds the text (any case), in catalog order, at most count.</summary>
        public List<CatalogItem> Search(string text, string count)
        {
            int max;
            if (!int.TryParse(count, out max))
                max = 10;
            text = text ?? "";
            return Catalog.Where(i => i.Title.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                          .Take(Math.Max(0, max)).ToList();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { if (_listener.IsListening) continue; return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                string body = "";
                if (request.HasEntityBody)
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();

                switch (request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant())
                {
                    case "/rest": Rest(request, body, response); break;
                    case "/json": Json(request, body, response); break;
                    case "/soap": Soap(request, body, response); break;
                    case "/logo.png": Send(response, 200, "image/png", Logo()); break;
                    default: SendText(response, 404, "text/plain", "Not found: " + request.Url.AbsolutePath); break;
                }
            }
            catch (Exception e)
            {
                try { SendText(response, 500, "text/plain", e.Message); } catch (Exception) { }
            }
        }

        // Query string parameters, overridden by form-body ones for a POST.
        static NameValueCollection ReadParameters(HttpListenerRequest request, string body)
        {
            var values = HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8);
            if (request.HttpMethod == "POST")
                values.Add(HttpUtility.ParseQueryString(body, Encoding.UTF8));
            return values;
        }

        static string Last(NameValueCollection values, string name)
        {
            var all = values.GetValues(name);
            return all == null ? null : all[all.Length - 1];
        }

        void Rest(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            var values = ReadParameters(request, body);
            if (string.IsNullOrEmpty(Last(values, "key")))
            {
                SendText(response, 401, "text/xml; charset=utf-8", "<error>A key is required.</error>");
                return;
            }
            var query = Last(values, "q") ?? "";
            var items = Search(query, Last(values, "count"));
            SendXml(response, 200, w =>
            {
                w.WriteStartElement("results");
                w.WriteAttributeString("query", query);
                w.WriteAttributeString("count", items.Count.ToString());
                foreach (var item in items)
                {
                    w.WriteStartElement("item");
                    w.WriteAttributeString("id", item.Id);
                    w.WriteElementString("title", item.Title);
                    w.WriteElementString("notes", item.Notes);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            });
        }

        void Json(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            var values = ReadParameters(request, body);
            var serializer = new JavaScriptSerializer();
            if (string.IsNullOrEmpty(Last(values, "key")))
            {
                SendText(response, 401, "application/json; charset=utf-8",
                    serializer.Serialize(new { error = "A key is required." }));
                return;
            }
            var items = Search(Last(values, "q"), Last(values, "count"));
            var json = serializer.Serialize(new
            {
                items = items.Select(i => new { id = i.Id, title = i.Title, notes = i.Notes })
            });
            SendText(response, 200, "application/json; charset=utf-8", json);
        }

        void Soap(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            if (request.HttpMethod != "POST")
            {
                SoapFault(response, 405, "Client", "Use POST with a SOAP envelope.");
                return;
            }
            XmlElement search;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(body);
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("soap", SoapNs);
                ns.AddNamespace("s", ServiceNs);
                search = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/s:Search", ns);
            }
            catch (XmlException e)
            {
                SoapFault(response, 400, "Client", "Bad XML: " + e.Message);
                return;
            }
            if (search == null)
            {
                SoapFault(response, 400, "Client", "The Body must hold a Search element in " + ServiceNs + ".");
                return;
            }
            // The values may arrive URL-encoded ("a+b", "%C3%A9").
            Func<string, string> arg = name =>
            {
                var e = search.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == name);
                return e == null ? null : HttpUtility.UrlDecode(e.InnerText, Encoding.UTF8);
            };
            if (string.IsNullOrEmpty(arg("key")))
            {
                SoapFault(response, 401, "Client", "A key is required.");
                return;
            }
            var items = Search(arg("q"), arg("count"));
            SendXml(response, 200, w =>
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                w.WriteStartElement("SearchResponse", ServiceNs);
                foreach (var item in items)
                {
                    w.WriteStartElement("item", ServiceNs);
                    w.WriteElementString("id", ServiceNs, item.Id);
                    w.WriteElementString("title", ServiceNs, item.Title);
                    w.WriteElementString("notes", ServiceNs, item.Notes);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        static void SoapFault(HttpListenerResponse response, int status, string code, string text)
        {
            SendXml(response, status, w =>
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                w.WriteStartElement("soap", "Fault", SoapNs);
                w.WriteElementString("faultcode", "soap:" + code);
                w.WriteElementString("faultstring", text);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        static byte[] Logo()
        {
            using (var bitmap = new Bitmap(60, 30))
            using (var g = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.SteelBlue, 3, 3, 54, 24);
                g.FillRectangle(Brushes.Orange, 10, 10, 40, 10);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        static void SendXml(HttpListenerResponse response, int status, Action<XmlWriter> write)
        {
            var stream = new MemoryStream();
            using (var w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                write(w);
            Send(response, status, "text/xml; charset=utf-8", stream.ToArray());
        }

        static void SendText(HttpListenerResponse response, int status, string type, string text)
        {
            Send(response, status, type, new UTF8Encoding(false).GetBytes(text));
        }

        static void Send(HttpListenerResponse response, int status, string type, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8765;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: SearchService.exe [port]   (default 8765)");
                return 2;
            }
            SearchServer.Start(port);
            Console.WriteLine("SearchService listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
