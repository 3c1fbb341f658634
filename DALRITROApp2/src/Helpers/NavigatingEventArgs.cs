using System;

namespace DALRITRO.App2.Helpers
{
    public class NavigatingEventArgs : EventArgs
    {
        public NavigatingEventArgs(Uri url)
        {
            Url = url;
        }

        public Uri Url { get; private set; }

        /// <summary>
        /// Set by a handler to stop the web view from loading Url.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
