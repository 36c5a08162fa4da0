/*
 * Logs a user into a portal with email and password and then trades that portal session for a
 * cloud API token through a SAML hand-off. Login posts the credentials, stores the returned
 * cookies in sessionCookies, looks up the account id, and returns a map of customer id to company
 * name. GetToken must run after Login because it reuses sessionCookies. It fetches a SAML payload
 * for one customer id, posts its SAMLResponse to the endpoint named inside it, and sends the
 * cookies from that 302 reply to the SSO URL to read an auth token. Each step adds a "UserMessage"
 * entry to the exception's Data and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Collections.Specialized;

namespace OneView
{
    public class OneViewLogin
    {
        /// <summary>
        /// Request methods append a lowercased email, account id or customer id to these base URLs,
        /// so each base ends with a slash except the two POST targets.
        /// </summary>
        public string loginUrl = "https://portal.example/authentication/login";
        public string accountUrl = "https://portal.example/account/";
        public string customerUrl = "https://portal.example/customer/s/";
        public string contactUrl = "https://portal.example/contact/";
        public string samlUrl = "https://portal.example/nebula/signIn/";
        public string nebulaSsoUrl = "https://cloud.example/api/v1/auth/sso/login";
        /// <summary>
        /// Shared session state: Login replaces it, GetToken reads it for the SAML request, and the
        /// administrator branch of GetSitesByEmail reads it directly.
        /// </summary>
        public CookieCollection sessionCookies = new CookieCollection();

        public CookieCollection InitialLogin(string email, string password)
        {
            try
            {
                // The JSON is built by hand, so backslashes are escaped before quotes; a password
                // a"b becomes a\"b, while reversing the order would double the backslash just
                // added for the quote.
                string jsonString =
                "{" + "\"email\":" + "\"" + email.ToLower().Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"" + "," +
                "\"password\":" + "\"" + password.Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"" + "," +
                "\"isRemovePreviousSession\":" + "true" + "}";

                // ContentLength below must be the UTF-8 byte count, not the string length; a
                // non-ASCII character such as é counts as two bytes.
                byte[] data = System.Text.Encoding.UTF8.GetBytes(jsonString);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(loginUrl);

                req.Method = "POST";
                req.ContentType = "application/json";
                req.ContentLength = data.Length;

                // A CookieContainer must be attached for HttpWebRequest to parse Set-Cookie
                // headers into res.Cookies; without it the mbsid check below would always fail.
                CookieContainer jsonCookieData = new CookieContainer();
                req.CookieContainer = jsonCookieData;
                System.IO.Stream s = req.GetRequestStream();   //provide the JSON object that needs to be authenticated/authorized.
                s.Write(data, 0, data.Length);
                s.Close();

                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                System.IO.Stream os = res.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(os);

                // GetResponse already throws WebException for 4xx and 5xx replies, so this only
                // rejects other non-200 statuses such as redirects.
                if (res.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Server HTTP status: " + res.StatusDescription);
                }

                CookieCollection cookiesWithHeaders = new CookieCollection();
                cookiesWithHeaders = res.Cookies;
                string alb_session = "";
                string mbsid_session = "";
                // Scans every response cookie by exact name; AWSALB is captured but only mbsid
                // decides success.
                for (int count = 0; count < cookiesWithHeaders.Count; count++)
                {
                    if (cookiesWithHeaders[count].Name == "AWSALB")
                    {
                        alb_session = cookiesWithHeaders[count].Value.ToString();
                    }
                    else if (cookiesWithHeaders[count].Name == "mbsid")
                    {
                        mbsid_session = cookiesWithHeaders[count].Value.ToString();
                    }
                }

                res.Close();

                // A 200 reply without an mbsid cookie is treated as rejected credentials.
                if (mbsid_session == "")
                {
                    throw new Exception("OneView Login credential failed.");
                }
                // The whole collection is returned, so later requests carry the load-balancer
                // cookie as well as mbsid.
                return cookiesWithHeaders;
            }
            catch (Exception e)
            {
                // Tags the exception for the caller, and the bare throw keeps the original stack
                // trace.
                e.Data.Add("UserMessage", "Error from OneViewLogin.InitialLogin()");
                throw;
            }
        }

        public string GetAccount(CookieCollection cookies, string email)
        {
            try
            {
                // The lowercased email is the last path segment; the portal cookies from
                // InitialLogin authenticate the GET.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(accountUrl + email.ToLower());
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(cookies);
                HttpWebResponse Res = (HttpWebResponse)req.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(Res.GetResponseStream());
                string jsonAcc = sr.ReadToEnd();
                Res.Close();
                //if oneView session gets expired
                if (jsonAcc.Contains("{\"__meta\":{\"isAuth\":false}}"))
                {
                    throw new Exception("GetAccount failed.");
                }
                // The account reply is expected to be a JSON object with a top-level "id", which
                // becomes the account string passed on to GetSitesByEmail.
                dynamic dynObj = JsonConvert.DeserializeObject(jsonAcc);
                return dynObj["id"].ToString();
            }
            catch (Exception e)
            {
                e.Data.Add("UserMessage", "Error from OneViewLogin.GetAccount()");
                throw;
            }
        }

        public Dictionary<string, string> GetCustomers(CookieCollection cookies, string account, string email)
        {
            try
            {
                // Lists every customer under the account; only the administrator path of
                // GetSitesByEmail calls this.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(customerUrl + account.ToLower());
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(cookies);
                HttpWebResponse Res = (HttpWebResponse)req.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(Res.GetResponseStream());
                string jsonCustomer = sr.ReadToEnd();
                Res.Close();
                dynamic dynCustomerObj = JsonConvert.DeserializeObject(jsonCustomer);
                JArray arrCustomer = dynCustomerObj["customers"];
                Dictionary<string, string> customerMap = new Dictionary<string, string>();
                for (int i = 0; i < arrCustomer.Count; i++)
                {
                    // Keys are customer ids, so a repeated id makes Dictionary.Add throw, and the
                    // catch tags and rethrows that error.
                    customerMap.Add(arrCustomer[i]["id"].ToString(), arrCustomer[i]["company_name"].ToString());
                }
                return customerMap;
            }
            catch (Exception e)
            {
                e.Data.Add("UserMessage", "Error from OneViewLogin.GetCustomers()");
                throw;
            }
        }

        public Dictionary<string, string> GetSitesByEmail(CookieCollection cookies, string account, string email)
        {
            try
            {
                // Fetches the contact record for the email; the account argument is only forwarded
                // to GetCustomers.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(contactUrl + email.ToLower());
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(cookies);
                HttpWebResponse Res = (HttpWebResponse)req.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(Res.GetResponseStream());
                string jsonContact = sr.ReadToEnd();
                Res.Close();
                dynamic dynContactObj = JsonConvert.DeserializeObject(jsonContact);
                JArray roles = dynContactObj["contact"]["roles"];
                bool AdminEmail = false;
                List<string> labels = new List<string>();
                // Each role must be a JSON string so it can cast to string.
                labels = (from c in roles select (string)c).ToList();
                for (int i = 0; i < labels.Count; i++)
                {
                    // The match is exact and case-sensitive; one "Administrator" role among
                    // several is enough.
                    if (labels[i] == "Administrator") AdminEmail = true;
                }
                Dictionary<string, string> customerData = new Dictionary<string, string>();
                if (AdminEmail)
                {
                    // Administrators get every customer of the account, requested with the
                    // sessionCookies field rather than the cookies parameter, so Login must have
                    // set that field first.
                    customerData = GetCustomers(sessionCookies, account, email);
                }
                else
                {
                    // Non-administrators get only the customers listed on their own contact
                    // record.
                    JArray arrCustomer = dynContactObj["contact"]["customers"];
                    for (int i = 0; i < arrCustomer.Count; i++)
                    {
                        customerData.Add(arrCustomer[i]["id"].ToString(), arrCustomer[i]["company_name"].ToString());
                    }
                }

                return customerData;

            }
            catch (Exception e)
            {
                e.Data.Add("UserMessage", "Error from OneViewLogin.GetCustomers()");
                throw;
            }
        }

        public string GetSAML(CookieCollection cookies, string customerId)
        {
            try
            {
                // Returns the raw body untouched; GetToken treats exactly "{}" as no access and
                // otherwise parses it in GetSSOAssertion.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(samlUrl + customerId.ToLower());
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(cookies);
                HttpWebResponse Res = (HttpWebResponse)req.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(Res.GetResponseStream());
                string output = sr.ReadToEnd();
                Res.Close();
                return output;
            }
            catch (Exception e)
            {
                e.Data.Add("UserMessage", "Error from OneViewLogin.GetSAML()");
                throw;
            }
        }

        public CookieCollection GetSSOAssertion(string input)
        {
            try
            {
                // These are process-wide ServicePointManager settings, so every later connection
                // in the process is limited to TLS 1.2.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                dynamic dynObj = JsonConvert.DeserializeObject(input);
                // The input is the GetSAML body, read at requestInfo.endpoint for the target URL
                // and requestBody.SAMLResponse for the assertion.
                string uri = dynObj["requestInfo"]["endpoint"].ToString();
                string samlResponse = dynObj["requestBody"]["SAMLResponse"].ToString();

                // ParseQueryString on an empty string yields a collection whose ToString
                // URL-encodes values, so formBody becomes "SAMLResponse=" plus the encoded
                // assertion.
                NameValueCollection param = HttpUtility.ParseQueryString(String.Empty);

                param.Add("SAMLResponse", samlResponse);

                string formBody = param.ToString();

                // After URL-encoding the body is plain ASCII, so ASCII bytes match its length.
                byte[] data = System.Text.Encoding.ASCII.GetBytes(formBody);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);

                req.Method = "POST";
                // Redirects are not followed so the 302 reply itself, with its Set-Cookie headers,
                // is what comes back here.
                req.AllowAutoRedirect = false;
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = data.Length;

                CookieContainer jsonCookieData = new CookieContainer();
                req.CookieContainer = jsonCookieData;

                System.IO.Stream s = req.GetRequestStream();
                s.Write(data, 0, data.Length);
                s.Close();

                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                System.IO.Stream os = res.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(os);
                string output = sr.ReadToEnd();
                res.Close();
                // Only 302 Found counts as success; a 200 or any other status throws.
                if (res.StatusCode != HttpStatusCode.Found)
                {
                    throw new Exception("Server HTTP status: " + res.StatusDescription);
                }

                CookieCollection cookiesWithAssertion = new CookieCollection();
                // These cookies carry the assertion result that NebulaLogin forwards.
                cookiesWithAssertion = res.Cookies;

                res.Close();

                return cookiesWithAssertion;
            }
            catch (Exception e)
            {
                e.Data.Add("UserMessage", "Error from OneViewLogin.GetSSOAssertion()");
                throw;
            }
        }

        public string NebulaLogin(CookieCollection cookiesWithAssertion)
        {
            try
            {
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(nebulaSsoUrl);

                req.Method = "POST";
                // The POST sends no body; authentication rests only on the cookies from
                // GetSSOAssertion.
                req.AllowAutoRedirect = true;
                req.ContentType = "application/json";

                CookieContainer cookieData = new CookieContainer();

                cookieData.Add(cookiesWithAssertion);
                req.CookieContainer = cookieData;

                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                string jsonBody = new System.IO.StreamReader(res.GetResponseStream()).ReadToEnd();
                res.Close();
                // Unlike GetSSOAssertion, redirects are followed here, so success means a final
                // 200.
                if (res.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Server HTTP status: " + res.StatusDescription);
                }

                res.Close();

                dynamic dynBody = JsonConvert.DeserializeObject(jsonBody);
                // The token is read at tokens.auth_token.token in the JSON reply.
                string token = dynBody["tokens"]["auth_token"]["token"].ToString();
                return token;
            }
            catch (Exception e)
            {
                e.Data.Add("UserMessage", "Error from OneViewLogin.NebulaLogin()");
                throw;
            }
        }

        public Dictionary<string, string> Login(string email, string password)
        {
            try
            {
                // The old session is dropped before logging in, so a failed login leaves
                // sessionCookies empty rather than stale.
                sessionCookies = new CookieCollection();
                sessionCookies = InitialLogin(email, password);
                // The order is fixed: cookies from InitialLogin authenticate GetAccount, and its
                // account id feeds GetSitesByEmail.
                string account = GetAccount(sessionCookies, email);
                Dictionary<string, string> customerData = new Dictionary<string, string>();
                customerData = GetSitesByEmail(sessionCookies, account, email);

                return customerData;
            }
            catch
            {
                throw;
            }
        }

        public string GetToken(string accountId)
        {
            try
            {
                string output = "";
                string Token = "";

                // Relies on sessionCookies from an earlier Login; accountId is one of the customer
                // ids that Login returned.
                output = GetSAML(sessionCookies, accountId);

                // Only an exact "{}" body means no access to the site; any other body goes on to
                // GetSSOAssertion.
                if (output == "{}")
                {
                    throw new Exception("No permission for site");
                }

                CookieCollection cookiesWithAssertion = new CookieCollection();
                cookiesWithAssertion = GetSSOAssertion(output);

                // The second leg uses only the assertion cookies, not the portal session cookies.
                Token = NebulaLogin(cookiesWithAssertion);

                return Token;
            }
            catch
            {
                throw;
            }
        }
    }
}
