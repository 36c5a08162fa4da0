/*
 * Signs in to the management server and loads the account's license details into the class's
 * shared fields. Login takes one of two paths. When OneViewAccount is set, it uses oneViewLogin
 * and asks it for a site token. Otherwise it posts the credentials as JSON to the login endpoint,
 * reads the auth token and the feature flags from the reply, and sets EPREnabled. Both paths store
 * the token in Token and then call GetLicenseInfo, which sends Token with its account request, so
 * a token must exist before license lookup.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using NReco.PivotData;
using HtmlAgilityPack;
using System.Net.Http;
using System.Linq;
using ElriLin;
namespace GarvoVex.Service
{
    partial class ReportScheduler
    {
        /// <summary>
        /// Returns true once a token is stored and the license lookup has been attempted. Any
        /// exception on either path is logged and turned into false, so callers never see it
        /// thrown. GetLicenseInfo catches its own errors, so a failed license lookup still leaves
        /// Login returning true.
        /// </summary>
        public bool Login()
        {
            try
            {

                if (this.OneViewAccount == true)
                {
                    oneViewLogin.Login(this.UserName, this.Password);
                    // The site token replaces whatever Token held, and later requests carry it.
                    this.Token = oneViewLogin.GetToken(this.OneViewSiteId);
                    GetLicenseInfo();
                }
                else
                {
                    // The request body is a JSON object with email and password properties, taken
                    // from UserName and Password.
                    string param = new JObject(new JProperty("email", this.UserName), new JProperty("password", this.Password)).ToString();
                    String uri = this.ManagementServer + "/api/v1/auth/login";
                    var login = new ElriLin.RestClientInterface(uri, HttpVerb.POST, param);
                    var rcResponse = login.MakeRequest();
                    dynamic oReportData = JsonConvert.DeserializeObject(rcResponse);
                    // The reply must have the shape tokens.auth_token.token. A missing level
                    // throws, and control goes to the catch block.
                    this.Token = oReportData.tokens.auth_token.token.ToString();
                    JArray featureFlags = (JArray)oReportData.feature_flags;
                    // EPREnabled ends true when any flag equals edr ignoring case, and false when
                    // flags exist but none match. An empty array leaves it unchanged.
                    // GetLicenseInfo may overwrite it afterwards.
                    for (int i = 0; i < featureFlags.Count; i++)
                    {
                        if (featureFlags[i].ToString().ToLower() == "edr")
                        {
                            this.EPREnabled = true;
                            break;
                        }
                        this.EPREnabled = false;
                    }
                    GetLicenseInfo();
                }


                return true;

            }
            catch (Exception ex)
            {
                String errDetail = "";
                // A message starting with a bracket is parsed as a JSON array of errors, and only
                // the first entry's error.message is kept. Any UserMessage stored in the
                // exception's Data is appended after a period.
                if (ex.Message.StartsWith("["))
                {
                    JArray errs = JArray.Parse(ex.Message);
                    errDetail = errs[0]["error"]["message"].ToString();
                    if (ex.Data.Contains("UserMessage"))
                    {
                        errDetail = errDetail + ". " + ex.Data["UserMessage"].ToString();
                    }
                }
                else if (ex.Message.ToLower().StartsWith("<html>"))
                {
                    // An HTML page in place of JSON is reported as the service being unreachable
                    // instead of logging the page text.
                    errDetail = "Draberia Cloud services not reachable.";
                }
                else if (ex.Data.Contains("UserMessage"))
                {
                    // Example: the message Timeout with UserMessage Check proxy is logged as
                    // Timeout. Check proxy.
                    errDetail = ex.Message + ". " + ex.Data["UserMessage"].ToString();
                }
                else
                {
                    errDetail = ex.Message;
                }

                Log.Error(errDetail);
                return false;
                
            }
        }

        /// <summary>
        /// Fetches the account record with Token and fills the license fields, LicenseUsed and
        /// possibly EPREnabled. Errors are only logged, so values assigned before a failure stay as
        /// they were.
        /// </summary>
        private void GetLicenseInfo()
        {
            try
            {
                var _settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                //  Now, invoke this request for account details
                String uri2 = ManagementServer + "/api/v1/account";
                var accountrequest = new ElriLin.RestClientInterface(uri2) { Method = HttpVerb.GET };

                string accountResponse = accountrequest.MakeRequest(this.Token).ToString();

                dynamic accountReportData = JsonConvert.DeserializeObject(accountResponse, _settings);

                // product_license_info is reparsed from its string form into a JArray so that
                // entries can be read by index.
                JArray licenses = JArray.Parse(accountReportData["product_license_info"].ToString());

                Boolean foundEPR = false;
                Boolean foundEP = false;
                Boolean foundIR = false;
                Boolean foundEdu = false;

                // j, k, m and n hold the index of the active EPR, EP, IR and education entries.
                // The value -1 means none, and the found flags guard every use.
                int j = -1, k = -1, m = -1, n = -1;

                // Reset before the scan, so an account with no matching license reports zero
                // seats, empty strings and FoundLicenseInfo false. LicenseExpirationDays is not
                // reset and keeps its previous value in that case.
                this.LicensedSeats = 0;
                this.LicenseExpiration = "";
                this.LicensedProduct = "";
                this.FoundLicenseInfo = false;

                this.LicenseUsed = accountReportData["machines_count"];

                // loop through product license info
                for (int i = 0; i < licenses.Count; i++)
                {
                    // Only entries whose status is active count. If two active entries share a
                    // combo code, the later index wins because its index variable is overwritten.
                    if (licenses[i]["combo_code"].ToString() == "NEBULA-EPR-COMBO" && licenses[i]["license_status"].ToString() == "active")
                    {
                        foundEPR = true;
                        j = i;
                    }
                    else if (licenses[i]["combo_code"].ToString() == "NEBULA-EP-COMBO" && licenses[i]["license_status"].ToString() == "active")
                    {
                        foundEP = true;
                        k = i;
                    }
                    else if (licenses[i]["combo_code"].ToString() == "NEBULA-IR-COMBO" && licenses[i]["license_status"].ToString() == "active")
                    {
                        foundIR = true;
                        m = i;
                    }
                    else  if (licenses[i]["combo_code"].ToString() == "SITE-EDU-COMBO" && licenses[i]["license_status"].ToString() == "active")
                    {
                        foundEdu = true;
                        n = i;
                    }
                }

                // Precedence is EPR, then EP, then IR, then education. Only the first found
                // product fills the fields, even when several are active. Only this branch sets
                // EPREnabled to true.
                if (foundEPR)
                {
                    this.LicensedProduct = "Endpoint Protection and Response (EPR)";
                    this.LicensedSeats = Convert.ToInt32(licenses[j]["licensed_seats"].ToString());
                    this.LicenseExpiration = DateTime.Parse(licenses[j]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    // Whole days until expiry, rounded. An expiry 10.4 days after midnight today
                    // gives 10, and a past expiry gives a negative count. Math.Round rounds halves
                    // to even, so 2.5 becomes 2.
                    this.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(licenses[j]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    this.FoundLicenseInfo = true;
                    this.EPREnabled = true;
                }
                else  if (foundEP)
                {
                    this.LicensedProduct = "Endpoint Protection (EP)";
                    this.LicensedSeats = Convert.ToInt32(licenses[k]["licensed_seats"].ToString());
                    this.LicenseExpiration = DateTime.Parse(licenses[k]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    this.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(licenses[k]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    this.FoundLicenseInfo = true;
                    this.EPREnabled = false;
                }
                else if (foundIR)
                {
                    this.LicensedProduct = "Incident Response (IR)";
                    this.LicensedSeats = Convert.ToInt32(licenses[m]["licensed_seats"].ToString());
                    this.LicenseExpiration = DateTime.Parse(licenses[m]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    this.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(licenses[m]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    this.FoundLicenseInfo = true;
                    this.EPREnabled = false;
                }
                else if (foundEdu)
                {
                    this.LicensedProduct = "Site License for Education";
                    this.LicensedSeats = Convert.ToInt32(licenses[n]["licensed_seats"].ToString());
                    this.LicenseExpiration = DateTime.Parse(licenses[n]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    this.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(licenses[n]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    // The education branch fills seats and expiry but leaves FoundLicenseInfo
                    // false.
                    this.FoundLicenseInfo = false;
                    this.EPREnabled = false;
                }
            }
            catch (Exception ex)
            {

                // Only the message is logged and nothing is rethrown, so Login carries on and
                // returns true.
                Log.Error("Error in GetLicenseInfo(), " + ex.Message );

            }
        }
    }
}
