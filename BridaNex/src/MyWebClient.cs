namespace BridaNex
{
    using System.Net;
    using System;
    using System.Net.Cache;

    /// <summary>
    /// The web client that bypasses the cache.
    /// </summary>
    public class MyWebClient : WebClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyWebClient"/> class.
        /// </summary>
        public MyWebClient()
        {
            // NoCacheNoStore makes every download hit the server and never stores the response
            // locally.
            this.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
        }

        /// <summary>
        /// Gets the web request.
        /// </summary>
        /// <param name="uri">The uri.</param>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            var w = (HttpWebRequest)base.GetWebRequest(uri);
            // Each request is forced to HTTP 1.0; the cast assumes the base request is an
            // HttpWebRequest, so a non-HTTP uri would throw here.
            w.ProtocolVersion = Version.Parse("1.0");

            return w;
        }
    }
}
