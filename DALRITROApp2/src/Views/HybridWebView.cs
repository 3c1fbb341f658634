using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Xamarin.Forms;
using DALRITRO.App2.Helpers;

namespace DALRITRO.App2.Views
{
    /// <summary>
    /// A web view that the page talks to through Native(action, data) and
    /// NativeFunc(action, data, callback); the platform renderer shows it.
    /// </summary>
    public class HybridWebView : View
    {
        readonly Dictionary<string, Action<string>> _callbacks = new Dictionary<string, Action<string>>();
        readonly Dictionary<string, Func<string, object[]>> _nativeFunctions = new Dictionary<string, Func<string, object[]>>();

        readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public string Source { get; set; }

        public bool IsAuthenticated { get; set; }

        public bool CanGoBack { get; set; }

        public event EventHandler GoBackRequested;

        public event EventHandler LoadFinished;

        /// <summary>
        /// Called by the renderer when the page could not be loaded.
        /// </summary>
        public EventHandler OnError;

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event EventHandler<string> JavaScriptLoadRequested;

        public event EventHandler ReloadPageRequested;

        public void GoBack()
        {
            GoBackRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Reload()
        {
            ReloadPageRequested?.Invoke(this, EventArgs.Empty);
        }

        public void OnLoadFinished(object sender, EventArgs e)
        {
            LoadFinished?.Invoke(sender, e);
        }

        public void FireNavigatingEvent(object sender, NavigatingEventArgs e)
        {
            Navigating?.Invoke(sender, e);
        }

        public void RegisterCallback(string name, Action<string> callback)
        {
            _callbacks[name] = callback;
        }

        public void RegisterNativeFunction(string name, Func<string, object[]> function)
        {
            _nativeFunctions[name] = function;
        }

        /// <summary>
        /// Handles the page's message {a: action, d: data, c: callback index}. A callback gets d as
        /// JSON text; a native function's results go back to the page's NativeFuncs[c].
        /// </summary>
        public void MessageReceived(string message)
        {
            var json = JObject.Parse(message);
            var action = (string)json["a"];
            var data = json["d"]?.ToString(Formatting.None);

            if (_callbacks.TryGetValue(action, out var callback))
            {
                callback(data);
            }
            else if (_nativeFunctions.TryGetValue(action, out var function))
            {
                var results = function(data).Select(r => JsonConvert.SerializeObject(r, _settings));
                var script = $"NativeFuncs[{(int)json["c"]}]({string.Join(", ", results)});";
                JavaScriptLoadRequested?.Invoke(this, script);
            }
        }

        public void Cleanup()
        {
            _callbacks.Clear();
            _nativeFunctions.Clear();
            GoBackRequested = null;
            JavaScriptLoadRequested = null;
            ReloadPageRequested = null;
        }
    }
}
