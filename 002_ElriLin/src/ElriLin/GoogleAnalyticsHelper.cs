/*
 * Posts usage events to Google Analytics with the Measurement Protocol, one form-encoded hit per
 * TrackEvent call, and makes no request while SendAnalytics is false.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ElriLin
{
    /// <summary>
    /// Sends usage events to Google Analytics, only when the user allowed it (Globals.SendAnalytics).
    /// </summary>
    public class GoogleAnalyticsHelper
    {
        /// <summary>
        /// One client shared by every instance, so repeated events reuse it rather than opening new
        /// connections.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly string trackingId;
        /// <summary>
        /// A fresh random id per instance; every event from the same helper carries it as cid.
        /// </summary>
        private readonly string clientId = Guid.NewGuid().ToString();
        private readonly string excelVersion;

        public GoogleAnalyticsHelper(string trackingId, string excelVersion)
        {
            this.trackingId = trackingId;
            this.excelVersion = excelVersion;
        }

        public Task<HttpResponseMessage> TrackEvent(string category, string action, string label)
        {
            // Returns an already completed 204 response, so callers can await either branch the
            // same way.
            if (!Globals.SendAnalytics)
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NoContent));
            FormUrlEncodedContent content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "v", "1" }, { "tid", trackingId }, { "cid", clientId }, { "t", "event" },
                { "ec", category }, { "ea", action }, { "el", label }, { "an", "Excel Addin" }, { "av", excelVersion }
            });
            // The task isn't awaited here; a network failure surfaces only to a caller that
            // observes it.
            return Client.PostAsync("https://www.google-analytics.com/collect", content);
        }
    }
}
