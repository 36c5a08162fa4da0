/*
 * Sends one HTTP call built from EndPoint, Method and PostData and returns the response body as a
 * string. Every call is first recorded in the shared History, and only non-GET calls carry a body.
 * An error response becomes a new Exception whose message is the server's body and whose
 * Data["UserMessage"] holds the status, while a failure with no response at all is rethrown
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ElriLin
{
    /// <summary>
    /// Calls the Draberia Cloud API: a request to EndPoint with Method (and PostData as JSON), authorized by the token.
    /// A failed call throws with the server's error body as its message.
    /// </summary>
    public class RestClientInterface
    {
        /// <summary>
        /// The URLs of the API calls that the add-in made, newest last (FormAPI shows them).
        /// </summary>
        public static readonly List<string> History = new List<string>();

        public string EndPoint { get; set; }
        public HttpVerb Method { get; set; }
        public string PostData { get; set; }

        /// <summary>
        /// The shorter constructors fill what they leave out with an empty endpoint, GET and an
        /// empty body.
        /// </summary>
        public RestClientInterface() : this("", HttpVerb.GET, "")
        {
        }

        public RestClientInterface(string endpoint) : this(endpoint, HttpVerb.GET, "")
        {
        }

        public RestClientInterface(string endpoint, HttpVerb method) : this(endpoint, method, "")
        {
        }

        public RestClientInterface(string endpoint, HttpVerb method, string postData)
        {
            EndPoint = endpoint;
            Method = method;
            PostData = postData;
        }

        public string MakeRequest()
        {
            return MakeRequest(null);
        }

        public string MakeRequest(string token)
        {
            // History is static and shared by every instance, so the add is locked, and the entry
            // is recorded even when the call then fails.
            lock (History) History.Add(Method + " " + EndPoint);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EndPoint);
            request.Method = Method.ToString();
            request.Accept = "application/json";
            // MakeRequest() passes null, so no Authorization header is sent, and an empty token is
            // treated the same way.
            if (!string.IsNullOrEmpty(token))
                request.Headers.Add("Authorization", "Bearer " + token);
            if (Method != HttpVerb.GET)
            {
                // A null PostData is sent as an empty body. ContentLength counts UTF-8 bytes, not
                // characters, so "é" is one character but two bytes.
                byte[] body = Encoding.UTF8.GetBytes(PostData ?? "");
                request.ContentType = "application/json";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                // With no response, such as a failed connection, the original WebException goes up
                // and throw; keeps its stack trace.
                if (response == null) throw;
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    Exception error = new Exception(reader.ReadToEnd(), ex);
                    // A 404 reply, for example, gives "404 Not Found" here, while the exception's
                    // message holds the server's error body.
                    error.Data["UserMessage"] = (int)response.StatusCode + " " + response.StatusDescription;
                    throw error;
                }
            }
        }
    }
}
