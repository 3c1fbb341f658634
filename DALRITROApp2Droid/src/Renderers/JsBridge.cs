/*
 * Takes strings posted by page JavaScript through the exported "call" method and passes each one
 * to the renderer's element.
 */
using System;
using Android.Webkit;
using Java.Interop;

namespace DALRITRO.App2.Droid.Renderers
{
    public class JsBridge : Java.Lang.Object
    {
        /// <summary>
        /// A weak reference, so the bridge held by the web view does not keep the renderer alive.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> _hybridWebViewRenderer;

        public JsBridge(HybridWebViewRenderer hybridRenderer)
        {
            _hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        [JavascriptInterface]
        [Export("call")]
        public void Call(string message)
        {
            HybridWebViewRenderer hybridRenderer;
            // If the renderer has been collected or its element is null, the message is dropped
            // without notice.
            if (_hybridWebViewRenderer != null && _hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                hybridRenderer.Element?.MessageReceived(message);
            }
        }
    }
}
