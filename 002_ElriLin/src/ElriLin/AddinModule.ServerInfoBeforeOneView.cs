/*
 * Signs the add-in in to the cloud server, either with a stored email and password or with a
 * stored token, then fetches the account record to pick a license and refresh the ribbon labels.
 * The single method reads its settings through crypto and writes what it learns into shared
 * Globals fields and into the instance fields server, username, displayName, PreviousUser and
 * SwitchedUser. It also enables or disables the suspicious-activity split button from the user's
 * feature flags. It returns true when every step completes; any exception along the way is caught,
 * which clears SwitchedUser and returns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ObroVik;
using ObroVik.MSO;

using ObroVik.XL;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElriLin
{
    public partial class AddinModule : OBDELIXAddinModule
    {
        /// <summary>
        /// Order matters: the login or token branch must set Globals.Token first, because the
        /// account request below sends that token.
        /// </summary>
        private bool GetServerInfoBeforeOneView()
        {
            try
            {
                // These settings are passed only to the account response's deserialization; null
                // members stay in the result and unknown members are ignored.
                var jsonSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                // Every URL built below starts with this server value.
                server = Globals.CloudServer;

                username = crypto.GetSettings("ExcelAddin", "Username");
                // The password and token are stored encrypted. Both are decrypted here whichever
                // branch then runs.
                password = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "Password"));
                tokenOnly = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "TokenOnly"));
                // If UseToken is absent, the password login is used. Convert.ToBoolean throws on
                // text other than true or false, which ends in the catch and a false result.
                if (crypto.GetSettings("ExcelAddin", "UseToken") == null) useToken = false;
                else useToken = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "UseToken"));

                if (!useToken)
                {
                    // Check for valid email and password
                    string url =
                        server + "/api/v1/auth/login";
                    RestClientInterface client = new RestClientInterface(url);
                    client.Method = HttpVerb.POST;
                    // The request body serializes to a JSON object with email and password
                    // members.
                    client.PostData = JsonConvert.SerializeObject(new { email = username, password = password });
                    var json = client.MakeRequest();
                    
                    dynamic responseData = JsonConvert.DeserializeObject(json);
                    // The token is read from tokens.auth_token.token. Storing it in Globals.Token
                    // is what authorizes the account request further down.
                    Globals.Token = responseData.tokens.auth_token.token.ToString();

                    displayName = responseData.display_name;

                    // Saves the new token encrypted under the Token setting.
                    crypto.SetSettings("ExcelAddin", "Token", crypto.Encrypt(Globals.Token));

                    JArray featureFlags = (JArray)responseData.feature_flags;
                    // Resets the button to its disabled state before scanning, so a flag from an
                    // earlier sign-in does not carry over.
                    Globals.EPREnabled = false;
                    obdelixRibbonSplitButtonSuspiciousActivity.Enabled = false;
                    obdelixRibbonSplitButtonSuspiciousActivity.ScreenTip = "Endpoint Protection and Response (EPR) feature not enabled";

                    // The match is case-insensitive and stops at the first hit. For flags
                    // "Sync","EDR", the loop enables the button at i = 1. If feature_flags is
                    // missing, the cast yields null and Count throws into the catch.
                    for (int i = 0; i < featureFlags.Count; i++)
                    {
                        if (featureFlags[i].ToString().ToLower() == "edr")
                        {
                            Globals.EPREnabled = true;
                            obdelixRibbonSplitButtonSuspiciousActivity.Enabled = true;
                            obdelixRibbonSplitButtonSuspiciousActivity.ScreenTip = "Endpoint Protection and Response (EPR)";
                            break;
                        }

                    }

                }
                else
                {
                    // Check for valid token
                    string url = server + "/api/v1/user";
                    // In token mode, the stored Username setting is replaced by the email the
                    // server returns for this token.
                    RestClientInterface client = new RestClientInterface(url, HttpVerb.GET);
                    var json = client.MakeRequest(tokenOnly);
                    dynamic responseData = JsonConvert.DeserializeObject(json);
                    Globals.Token = tokenOnly;
                    username = responseData.email.ToString();
                    displayName = responseData.display_name.ToString();
                    JArray featureFlags = (JArray)responseData.feature_flags;
                    // This is the same reset-then-scan of feature flags as in the password branch.
                    Globals.EPREnabled = false;
                    obdelixRibbonSplitButtonSuspiciousActivity.Enabled = false;
                    obdelixRibbonSplitButtonSuspiciousActivity.ScreenTip = "Endpoint Protection and Response (EPR) feature not enabled";

                    for (int i = 0; i < featureFlags.Count; i++)
                    {
                        if (featureFlags[i].ToString().ToLower() == "edr")
                        {
                            Globals.EPREnabled = true;
                            obdelixRibbonSplitButtonSuspiciousActivity.Enabled = true;
                            obdelixRibbonSplitButtonSuspiciousActivity.ScreenTip = "Endpoint Protection and Response (EPR)";
                            break;
                        }
                    }
                }

                // Set after either branch, so LoginUser always holds the email of whoever actually
                // signed in.
                Globals.LoginUser = username;

                string accountUrl = server + "/api/v1/account";
                RestClientInterface accountClient = new RestClientInterface(accountUrl) {Method = HttpVerb.GET};
                // The account request is authorized with whichever token the branch above
                // produced.
                var json2 = accountClient.MakeRequest(Globals.Token).ToString();
                // deserialize the response and get license name
                dynamic responseData2 = JsonConvert.DeserializeObject(json2, jsonSettings);
                Globals.LicenseName = responseData2.name.ToString();

                // The license list is read by re-parsing the member's string form into a JArray.
                JArray jp = JArray.Parse(responseData2["product_license_info"].ToString());

                bool foundEPR = false;
                bool foundEP = false;
                bool foundIR = false;
                bool foundEDU = false;
                int eprIndex = -1;
                int epIndex = -1;
                int irIndex = -1;
                int eduIndex = -1;
                // These license fields are cleared first, so no earlier account's license survives
                // if no active entry matches.
                Globals.LicensedSeats = 0;
                Globals.LicenseExpiration = "";
                Globals.LicensedProduct = "";
                Globals.FoundLicenseInfo = false;

                // get account id
                Globals.AccountId = responseData2["id"];

                // get managed users used
                Globals.LicenseUsed = responseData2["machines_count"];

                // Get license expiration and number of licensed seats
                for (int i = 0; i < jp.Count; i++)
                {

                    // Only entries whose license_status is active count. A later active entry of
                    // the same combo overwrites the saved index, so the last one of each kind
                    // wins.
                    if ((jp[i]["combo_code"]).ToString() == "NEBULA-EPR-COMBO" && (jp[i]["license_status"]).ToString() == "active")
                    {
                        foundEPR = true;
                        eprIndex = i;
                    }
                    else if ((jp[i]["combo_code"]).ToString() == "NEBULA-EP-COMBO" && (jp[i]["license_status"]).ToString() == "active")
                    {
                        foundEP = true;
                        epIndex = i;
                    }
                    else if ((jp[i]["combo_code"]).ToString() == "NEBULA-IR-COMBO" && (jp[i]["license_status"]).ToString() == "active")
                    {
                        foundIR = true;
                        irIndex = i;
                    }
                    else if ((jp[i]["combo_code"]).ToString() == "SITE-EDU-COMBO" && (jp[i]["license_status"]).ToString() == "active")
                    {
                        foundEDU = true;
                        eduIndex = i;
                    }

                }

                // After the loop, priority is EPR, then EP, then IR, then EDU, regardless of each
                // entry's position in the list.
                if (foundEPR)
                {
                    Globals.LicensedProduct = "Endpoint Protection and Response (EPR)";
                    Globals.LicensedSeats = Convert.ToInt32((jp[eprIndex]["licensed_seats"]).ToString());

                    Globals.LicenseExpiration = DateTime.Parse((jp[eprIndex]["license_expires_at"]).ToString()).ToString("yyyy-MM-dd");
                    // The day count is the rounded gap between the expiry time and today's
                    // midnight. An expiry at 18:00 three days ahead gives 3.75, which rounds to 4.
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse((jp[eprIndex]["license_expires_at"]).ToString()).Subtract(DateTime.Today).TotalDays));   
                    Globals.FoundLicenseInfo = true;
                }
                else if (foundEP)
                {
                    Globals.LicensedProduct = "Endpoint Protection (EP)";
                    Globals.LicensedSeats = Convert.ToInt32((jp[epIndex]["licensed_seats"]).ToString());

                    Globals.LicenseExpiration = DateTime.Parse((jp[epIndex]["license_expires_at"]).ToString()).ToString("yyyy-MM-dd");
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse((jp[epIndex]["license_expires_at"]).ToString()).Subtract(DateTime.Today).TotalDays));
                    Globals.FoundLicenseInfo = true;
                }
                else if (foundIR)
                {
                    Globals.LicensedProduct = "Incident Response (IR)";
                    Globals.LicensedSeats = Convert.ToInt32((jp[irIndex]["licensed_seats"]).ToString());

                    Globals.LicenseExpiration = DateTime.Parse((jp[irIndex]["license_expires_at"]).ToString()).ToString("yyyy-MM-dd");
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse((jp[irIndex]["license_expires_at"]).ToString()).Subtract(DateTime.Today).TotalDays));
                    Globals.FoundLicenseInfo = true;
                }
                else if (foundEDU)
                {
                    // The education license fills the same product, seat and expiry fields as the
                    // other kinds.
                    Globals.LicensedProduct = "Site License for Education";
                    Globals.LicensedSeats = Convert.ToInt32((jp[eduIndex]["licensed_seats"]).ToString());

                    Globals.LicenseExpiration = DateTime.Parse((jp[eduIndex]["license_expires_at"]).ToString()).ToString("yyyy-MM-dd");
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse((jp[eduIndex]["license_expires_at"]).ToString()).Subtract(DateTime.Today).TotalDays));
                    Globals.FoundLicenseInfo = false;
                }

                // PreviousUser keeps the account caption as it was before any change below.
                PreviousUser = obdelixRibbonLabel1.Caption;

                // The comparison uses the text the labels would show, masked when Globals.Mask is
                // set. Only a change in email or account triggers the update; a changed display
                // name alone does not.
                if (obdelixRibbonLabel3.Caption != "Email: " + ((Globals.Mask) ? username.Mask() : username) || obdelixRibbonLabel1.Caption != "Account: " + ((Globals.Mask) ? Globals.LicenseName.Mask() : Globals.LicenseName))
                {

                    obdelixRibbonLabel1.Caption = "Account: " + ((Globals.Mask) ? Globals.LicenseName.Mask() : Globals.LicenseName);

                    obdelixRibbonLabel2.Caption = "Name: " + ((Globals.Mask) ? displayName.Mask() : displayName);

                    obdelixRibbonLabel3.Caption = "Email: " + ((Globals.Mask) ? username.Mask() : username);

                    // When the identity changes, the cached groups are emptied and SwitchedUser is
                    // set. When nothing changed, SwitchedUser keeps its earlier value.
                    Globals.Groups = new List<Group>();
                    SwitchedUser = true;

                }

                return true;
            }
            catch
            {
                // Any failure, whether in parsing, the network or a missing member, leaves the
                // labels as they were and reports that no switch happened.
                SwitchedUser = false;
                return false;
            }
        }


    }
}
