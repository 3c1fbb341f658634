/*
 * Builds a fixed 200 response for CORS preflight requests, letting one set origin send
 * credentialed GET, POST, DELETE, PUT and OPTIONS requests with accept, authorization and
 * Content-Type headers, cached for 600 seconds.
 */
using System;
using System.Collections.Generic;
using Android.Icu.Text;
using Android.Webkit;
using Java.Util;

namespace DALRITRO.App2.Droid
{
    public class OptionsAllowResponse
    {
        /// <summary>
        /// Formats the HTTP Date header in GMT with US day and month names; the pattern has no
        /// zone, so Build appends " GMT" itself.
        /// </summary>
        private static readonly SimpleDateFormat Formatter = new SimpleDateFormat("E, dd MMM yyyy HH:mm:ss", Locale.Us) { TimeZone = Android.Icu.Util.TimeZone.GetTimeZone("GMT") };

        public static WebResourceResponse Build()
        {
            var strDate = Formatter.Format(new Java.Util.Date());

            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                {
                    "Connection", "close"
                },
                {
                    "Content-Type", "text/plain"
                },
                {
                    "Date", strDate + " GMT"
                },
                {
                    "Access-Control-Allow-Origin", "https://www.dorsato.se"
                },
                {
                    "Access-Control-Allow-Methods", "GET, POST, DELETE, PUT, OPTIONS"
                },
                {
                    "Access-Control-Max-Age", "600"
                },
                {
                    "Access-Control-Allow-Credentials", "true"
                },
                {
                    "Access-Control-Allow-Headers", "accept, authorization, Content-Type"
                },
                {
                     "Via", "1.1 vegur"
                }
            };

            // A null data stream gives an empty body; status code and reason phrase are set
            // explicitly.
            return new WebResourceResponse("text/plain", "UTF-8", 200, "OK", headers, null);
        }
    }
}
