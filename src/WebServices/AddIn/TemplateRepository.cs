/*
 * A single shared in-memory store of WebServiceTemplate objects keyed by URI, created once by the
 * static constructor and reached through Instance. The private constructor stops other code from
 * creating more instances. Templates can be added, looked up, listed or cleared, and none of these
 * calls take a lock.
 */
using System.Collections.Generic;

namespace WebServices.AddIn
{
    public class TemplateRepository
    {
        private Dictionary<string, WebServiceTemplate> _templates = new Dictionary<string, WebServiceTemplate>();
        private static TemplateRepository __instance;

        static TemplateRepository()
        {
            __instance = new TemplateRepository();
        }

        private TemplateRepository()
        {
        }

        public bool TemplateExists(string URI)
        {
            return _templates.ContainsKey(URI);
        }

        public void AddTemplate(string URI, WebServiceTemplate template)
        {
            // Adding under a URI that is already present is ignored, so the first template stored
            // for a URI stays until Clear.
            if (!TemplateExists(URI))
            {
                _templates.Add(URI, template);
            }
        }

        public static TemplateRepository Instance
        {
            get{return __instance;}
        }

        public WebServiceTemplate GetTemplate(string URI)
        {
            if (_templates.ContainsKey(URI))
            {
                return _templates[URI];
            }

            // An unknown URI raises UnknownUriException rather than returning null; check with
            // TemplateExists first to avoid it.
            throw new UnknownUriException(URI);
        }
    
        public List<WebServiceTemplate> AllTemplates
        {
            get
            {
                List<WebServiceTemplate> l_result = new List<WebServiceTemplate>();

                foreach (KeyValuePair<string , WebServiceTemplate> pair in _templates)
                {
                    l_result.Add(pair.Value);
                }

                return l_result;
            }
        }
        
        public void Clear()
        {
            _templates.Clear();
        }     
    }
}
