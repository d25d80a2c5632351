/*
 * A single shared string cache for per-topic values, reached through Instance. Each entry's key is
 * the topic GUID string joined directly to the given key. Every read, write and clear runs under
 * one lock object, so calls from several threads do not interleave.
 */
using System;
using System.Collections.Generic;

namespace WebServices.AddIn
{
    class TopicsCacheManager
    {
        private static TopicsCacheManager __instance;

        private Dictionary<String, String> _cache = new Dictionary<string, String>();
        private object _lock = new object();

        static TopicsCacheManager()
        {
            __instance = new TopicsCacheManager();
        }

        private TopicsCacheManager()
        {
        }

        public static TopicsCacheManager Instance{get {return __instance;}}

        public void SetTopicCache(String topicGuid, String key, String value)
        {
            lock (_lock)
            {
                // For example, topic "abc" with key "Url" is stored under "abcUrl"; setting it
                // again overwrites the earlier value.
                String composedKey = topicGuid + key;

                if (_cache.ContainsKey(composedKey))
                {
                    _cache[composedKey] = value;
                }
                else
                {
                    _cache.Add(composedKey, value);
                }
            }
        }

        public String GetTopicCache(String topicGuid, String key)
        {
            lock (_lock)
            {
                String composedKey = topicGuid + key;

                if (_cache.ContainsKey(composedKey))
                {
                    return _cache[composedKey];
                }

                // A key that was never set, or was removed by Clear, gives null.
                return null;
            }

        }

        public void Clear()
        {
            lock (_lock)
            {
                _cache.Clear();
            }
        }
    }
}
