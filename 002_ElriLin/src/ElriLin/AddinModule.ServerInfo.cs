/*
 * Loads saved connection settings, asks the cloud server who the caller is, then reads the account
 * record to choose a license and refresh the ribbon labels. The saved OneView and UseToken flags
 * pick which credential sends the user request. The user request sets the display name and the EPR
 * ribbon state, and the token ends up in Globals.Token, which the account request then uses.
 * Active licenses are ranked EPR, EP, IR, then education, and copied into Globals. The ribbon
 * labels are rewritten only when the email or account name changes, and any exception makes the
 * method return false.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using ObroVik.MSO;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Resources;

namespace ElriLin
{
    public partial class AddinModule : ObroVik.MSO.OBDELIXAddinModule
    {
        // server side
        private bool GetServerInfo()
        {
            // Settings, network, JSON and parsing failures all reach the catch below, so a false
            // return means nothing past the failing step was applied.
            try
            {
                // Unknown members are ignored and nulls kept, but these settings are passed only
                // to the account deserialization; the user responses use the library defaults.
                JsonSerializerSettings jsondeserializeSettings = new JsonSerializerSettings();
                jsondeserializeSettings.MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore;
                jsondeserializeSettings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Include;
                // A stored server value replaces Globals.CloudServer only when present; the field
                // server then holds the address for both requests.
                if(crypto.GetSettings("ExcelAddin", "ConfigCloudServer") != null)
                    Globals.CloudServer = crypto.GetSettings("ExcelAddin", "ConfigCloudServer");
                server = Globals.CloudServer;
                isOneView = false;

      
                // An absent flag means false; a present value goes through Convert.ToBoolean, and
                // a non-boolean string throws into the catch.
                if (crypto.GetSettings("ExcelAddin", "OneViewAccount")==null)
                    isOneView = false;
                else
                    isOneView = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "OneViewAccount"));
                if (crypto.GetSettings("ExcelAddin", "UseToken")==null)
                    useToken = false;
                else
                    useToken = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "UseToken"));
                // OneView credentials come from their own subkey, and this path always takes the
                // token branch whatever UseToken says.
                if (isOneView)
                {
                    username = crypto.GetSettings("ExcelAddin\\OneView", "Username");
                    password = crypto.Decrypt(crypto.GetSettings("ExcelAddin\\OneView", "Password"));
                    tokenOnly = crypto.Decrypt(crypto.GetSettings("ExcelAddin\\OneView", "Token"));
                    useToken = true;
                }
                else
                {
                    // Only this path loads Globals.Token and the 2FA flag from settings, and the
                    // non-token request below sends that stored Globals.Token.
                    username = crypto.GetSettings("ExcelAddin", "Username");
                    password = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "Password"));
                    tokenOnly = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "TokenOnly"));
                    Globals.Token = crypto.Decrypt(crypto.GetSettings("ExcelAddin", "Token"));
                    Globals.TwoFactorAuthAccount = Convert.ToBoolean(crypto.GetSettings("ExcelAddin", "2FA"));
                }
                // On this path only the display name is read from the reply; username keeps the
                // value loaded from settings.
                if (!useToken)
                {
                    string endpoint = server + "/api/v1/user";
                    RestClientInterface rClient = new RestClientInterface(endpoint, HttpVerb.GET);
                    string result = rClient.MakeRequest(Globals.Token);
                    dynamic respObject = JsonConvert.DeserializeObject(result);
                    displayName = respObject.display_name;
                    JArray featureFlags = (JArray)respObject.feature_flags;
                    // EPR starts disabled and is switched on by the first flag equal to "edr" in
                    // any case, so ["x","EDR"] enables it at index 1 and stops there.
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
                else
                {
                    // Here the reply is authenticated with tokenOnly, which is then copied to
                    // Globals.Token for the account request, and username is replaced by the
                    // server's email.
                    string endpoint = server + "/api/v1/user";
                    RestClientInterface rClient = new RestClientInterface(endpoint, HttpVerb.GET);
                    string result = rClient.MakeRequest(tokenOnly);
                    dynamic respObject = JsonConvert.DeserializeObject(result);
                    Globals.Token = tokenOnly;
                    username = respObject.email.ToString();
                    displayName = respObject.display_name.ToString();
                    JArray featureFlags = (JArray)respObject.feature_flags;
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
                Globals.LoginUser = username;

                // Globals.Token is set on both branches above, so this request uses whichever
                // token the user request used or stored.
                string endpoint2 = server + "/api/v1/account";
                RestClientInterface rClient2 = new RestClientInterface(endpoint2);
                rClient2.Method = HttpVerb.GET;
                string result2 = rClient2.MakeRequest(Globals.Token).ToString();
                dynamic respObject2 = JsonConvert.DeserializeObject(result2, jsondeserializeSettings);
                // get account name
                Globals.LicenseName = respObject2.name.ToString();
                // The license list is re-parsed from its JSON text into a standalone JArray.
                JArray info = JArray.Parse(respObject2["product_license_info"].ToString());
                bool edr = false;
                bool ep = false;
                bool ir = false;
                bool med = false;
                // An index of -1 means no match; each index is read only after its flag is set.
                int edrIDX = -1;
                int epIDX = -1;
                int irIDX = -1;
                int medIDX = -1;
                // License globals are reset first so values from an earlier account do not survive
                // when no active license matches.
                Globals.LicensedSeats = 0;
                Globals.LicenseExpiration = "";
                Globals.LicensedProduct = "";
                Globals.FoundLicenseInfo = false;
                Globals.LicenseUsed = respObject2["machines_count"];
                // Each entry counts only when license_status is "active" and matches at most one
                // kind, because of the else-if chain; when several entries share a kind, the last
                // one's index is kept. Education codes match by prefix.
                for (int i = 0; i < info.Count; i++)
                {
                    if ((info[i]["combo_code"].ToString() == "NEBULA-EPR-COMBO" || info[i]["combo_code"].ToString() == "NEBULA-EDRS-COMBO") && info[i]["license_status"].ToString() == "active")
                    {
                        edr = true;
                        edrIDX = i;
                    }
                    else if ((info[i]["combo_code"].ToString() == "NEBULA-EP-COMBO" || info[i]["combo_code"].ToString() == "NEBULA-EPS-COMBO") && info[i]["license_status"].ToString() == "active")
                    {
                        ep = true;
                        epIDX = i;
                    }
                    else if ((info[i]["combo_code"].ToString() == "NEBULA-IR-COMBO" || info[i]["combo_code"].ToString() == "NEBULA-IRS-COMBO") && info[i]["license_status"].ToString() == "active")
                    {
                        ir = true;
                        irIDX = i;
                    }
                    else if (info[i]["combo_code"].ToString().StartsWith("SITE-EDU-COMBO") && info[i]["license_status"].ToString() == "active")
                    {
                        med = true;
                        medIDX = i;
                    }
                }
                // The kind chosen depends on this order, not on array order: an active EP at index
                // 0 and an active EPR at index 2 give EPR from index 2.
                if (edr == true)
                {
                    Globals.LicensedProduct = "Endpoint Protection and Response (EPR)";
                    Globals.LicensedSeats = Convert.ToInt32(info[edrIDX]["licensed_seats"].ToString());
                    Globals.LicenseExpiration = DateTime.Parse(info[edrIDX]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    // The day count is the parsed expiry minus today's midnight, rounded with
                    // Math.Round's default to-even rule: 9.5 days gives 10 and 8.5 gives 8.
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(info[edrIDX]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    Globals.FoundLicenseInfo = true;
                }
                else if (ep == true)
                {
                    Globals.LicensedProduct = "Endpoint Protection (EP)";
                    Globals.LicensedSeats = Convert.ToInt32(info[epIDX]["licensed_seats"].ToString());
                    Globals.LicenseExpiration = DateTime.Parse(info[epIDX]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(info[epIDX]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    Globals.FoundLicenseInfo = true;
                }
                else if (ir == true)
                {
                    Globals.LicensedProduct = "Incident Response (IR)";
                    Globals.LicensedSeats = Convert.ToInt32(info[irIDX]["licensed_seats"].ToString());
                    Globals.LicenseExpiration = DateTime.Parse(info[irIDX]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(info[irIDX]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    Globals.FoundLicenseInfo = true;
                }
                else if (med == true)
                {
                    Globals.LicensedProduct = "Draberia for Education";
                    Globals.LicensedSeats = Convert.ToInt32(info[medIDX]["licensed_seats"].ToString());
                    Globals.LicenseExpiration = DateTime.Parse(info[medIDX]["license_expires_at"].ToString()).ToString("yyyy-MM-dd");
                    Globals.LicenseExpirationDays = Convert.ToInt32(Math.Round(DateTime.Parse(info[medIDX]["license_expires_at"].ToString()).Subtract(DateTime.Today).TotalDays));
                    // Unlike the other three kinds, this branch leaves FoundLicenseInfo false.
                    Globals.FoundLicenseInfo = false;
                }

            // The account caption is saved before any relabelling, so it reflects the previous
            // account.
            PreviousUser = obdelixRibbonLabel1.Caption;
            // Captions are compared in the same masked or unmasked form they were written in, so
            // only a changed email or account name triggers a refresh. A changed display name
            // alone does not trigger one. On a change, Groups is emptied and SwitchedUser set;
            // when nothing changes, SwitchedUser keeps its earlier value.
            if (obdelixRibbonLabel3.Caption != "Email: " + (Globals.Mask == true ? username.Mask() : username) || obdelixRibbonLabel1.Caption != "Account: " + (Globals.Mask == true ? Globals.LicenseName.Mask() : Globals.LicenseName))
            {
                obdelixRibbonLabel1.Caption = "Account: " + (Globals.Mask == true ? Globals.LicenseName.Mask() : Globals.LicenseName);
                obdelixRibbonLabel2.Caption = "Name: " + (Globals.Mask == true ? displayName.Mask() : displayName);
                obdelixRibbonLabel3.Caption = "Email: " + (Globals.Mask == true ? username.Mask() : username);
                Globals.Groups = new List<Group>();
                SwitchedUser = true;
            }
            return true;
            }
            catch
            {
                SwitchedUser = false;
                return false;
            }
        }
    }
}
