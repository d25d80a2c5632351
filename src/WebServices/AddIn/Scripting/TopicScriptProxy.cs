/*
 * Object registered for scripts as "topic", passing each request to the topic wrapper, the topic
 * cache or the current user's registry. GetMethod and CreateUserPrompt return a new proxy on every
 * call, with no reuse. Error and ShowMessage raise the assigned handlers with the titles "Error"
 * and "Message", and do nothing when no handler is assigned. Log, SaveToAttributes and
 * GetFromAttributes ignore empty input instead of passing it on.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace WebServices.AddIn.Scripting
{
    [ComVisible(true)]
    public class TopicScriptProxy
    {
        private ScriptUtils _utils;
        private ITopicWrapper _topicWrapper;

        private const string TopicsRegCache = WebServicesAddIn.BASE_REG_PATH + "\\Cache";
        
        public ScriptEventHander OnErrorEvent;

        public ScriptEventHander OnMessageEvent;

        public TopicScriptProxy(ITopicWrapper topicWrapper, ScriptUtils utils)
        {
            _topicWrapper = topicWrapper;
            _utils = utils;
        }

        public ScriptUtils Utils
        {
            get { return _utils; }
        }

        public string Xslt
        {
            get { return _topicWrapper.GetTemplateXslt();}
            // Assignments from scripts are accepted and discarded; the value always comes from the
            // wrapper.
            set {}
        }

        public MethodCallScriptProxy GetMethod(string methodName)
        {
            return new MethodCallScriptProxy(_topicWrapper, methodName);
        }

        public UserPromptScriptProxy CreateUserPrompt()
        {
            return new UserPromptScriptProxy();
        }

        public string GetParameter(string paramName)
        {
            return _topicWrapper.GetCustomProperty(paramName);
        }

        public void Error(string str)
        {
            if (OnErrorEvent!=null)
                OnErrorEvent(str, "Error");
        }

        public void ShowMessage(string str)
        {
            if (OnMessageEvent != null)
                OnMessageEvent(str, "Message");
        }

        public void Log(string str)
        {
            if (string.IsNullOrEmpty(str))
                return;
            _topicWrapper.Log(str);
        }

        public void SaveToAttributes(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
                return;
            _topicWrapper.SaveToAttributes(name, value);
        }

        public void SetPropertyBag(string key, string value)
        {
            _topicWrapper.SetPropertyBag(key, value);
        }

        public string GetPropertyBag(string key)
        {
            return _topicWrapper.GetPropertyBag(key);
        }

        public string GetFromAttributes(string name)
        {
            if (!string.IsNullOrEmpty(name))
                return _topicWrapper.GetFromAttributes(name);

            // A null or empty name yields an empty string rather than null.
            return string.Empty;
        }

        public void SetTopicCache(string key, string value)
        {
            // Entries are kept per topic, keyed by the wrapper's topic id, so two topics can use
            // the same key without clashing.
            TopicsCacheManager.Instance.SetTopicCache(_topicWrapper.GetTopicId(), key, value);
        }

        public string GetTopicCache(string key)
        {
            return TopicsCacheManager.Instance.GetTopicCache(_topicWrapper.GetTopicId(), key);
        }

        public string GetRegistryKey(string addinName, string keyName)
        {
            try
            {
                // For addinName "Foo" the path is the add-in's base registry path followed by
                // \Cache\Foo, under HKEY_CURRENT_USER.
                string keyPath = string.Format("{0}\\{1}", TopicsRegCache, addinName);
                // CreateSubKey makes the key when it does not exist, so even a read can create it.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadSubTree))
                    return key == null ? null : (string)key.GetValue(keyName, null);
            }
            catch (Exception)
            {
                // Any failure returns null, the same as a missing value; this includes a stored
                // value that is not a string and fails the cast.
                return null;
            }
        }

        public void SetRegistryKey(string addinName, string keyName, string keyValue)
        {
            // An existing value is overwritten; any registry error is swallowed, so scripts get no
            // sign of a failed write.
            try
            {
                string keyPath = string.Format("{0}\\{1}", TopicsRegCache, addinName);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (key != null)
                    {
                        key.SetValue(keyName, keyValue);
                    }
                }
            }
            catch (Exception)
            {
                //Cannot write to registry
            }
        }
    }
}
