using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace AmazonProductAdvtApi
{
    /// <summary>
    /// Signs request URLs with signature version 2: the access key id and a UTC timestamp are
    /// added, the parameters sorted in byte order and RFC 3986-encoded, and the HMAC-SHA256 of
    /// "GET\nhost\npath\nquery" under the secret key appended as Signature.
    /// </summary>
    internal class SignedRequestHelper
    {
        private readonly string _accessKeyId;
        private readonly byte[] _secret;

        public SignedRequestHelper(string accessKeyId, string secretKey)
        {
            _accessKeyId = accessKeyId;
            _secret = Encoding.UTF8.GetBytes(secretKey);
        }

        public string Sign(string requestUrl)
        {
            return Sign(requestUrl, DateTime.UtcNow);
        }

        internal string Sign(string requestUrl, DateTime timestamp)
        {
            var uri = new Uri(requestUrl);
            var query = HttpUtility.ParseQueryString(uri.Query);
            // The service computes the signature over the parameters in its own sort order, so the
            // canonical string has to list them in that same order or the signatures differ.
            var parameters = new SortedDictionary<string, string>(new ParamComparer());
            foreach (string name in query)
            {
                // A query item without '=' ("?x") comes back under a null key. Such items are
                // dropped, so they appear neither in the signed string nor in the returned URL.
                if (name != null)
                    parameters[name] = query[name];
            }
            parameters["AWSAccessKeyId"] = _accessKeyId;
            // The format writes the time as given, followed by a literal Z. The timestamp must
            // therefore already be UTC.
            parameters["Timestamp"] = timestamp.ToString("yyyy-MM-ddTHH:mm:ssZ");
            // A Signature already in the URL is dropped, so a URL that was signed before can be
            // signed again.
            parameters.Remove("Signature");

            var canonical = new StringBuilder();
            foreach (var pair in parameters)
            {
                if (canonical.Length > 0)
                    canonical.Append('&');
                // Spaces become %20, not '+'.
                canonical.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
            }

            // The host is lowercased and the path taken as given, so that this string matches the
            // one the service builds from the request it receives.
            var toSign = "GET\n" + uri.Host.ToLowerInvariant() + "\n" + uri.AbsolutePath + "\n" + canonical;
            using (var hmac = new HMACSHA256(_secret))
            {
                var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
                // The returned URL carries the canonical query rather than the original one, so it
                // always matches what was signed. Base64 can contain '+', '/' and '=', which are
                // escaped here.
                return uri.GetLeftPart(UriPartial.Path) + "?" + canonical + "&Signature=" + Uri.EscapeDataString(signature);
            }
        }
    }
}
