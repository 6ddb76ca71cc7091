/*
 * Shared base for the deployment pages. It reads settings from the local machine registry below
 * sPlattformBaseRegKey, and each reader closes its key in a finally block and falls back to a
 * default on any failure. It also writes centred text and inline scripts straight into the
 * response. OnPageLoad must run first, because it sets the thread cultures, creates LocRM and
 * emits the blinkText, blink and setText scripts that later output refers to by paragraph id.
 */
using System;
using System.Web;
using Microsoft.Win32;

using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace ClientDeploy {
    public class BasePage : System.Web.UI.Page {
        /// <summary>
        /// Created in OnPageLoad and null until then, so derived pages can read strings from it
        /// only after that call.
        /// </summary>
        protected ResourceManager LocRM;
        protected string sPlattformBaseRegKey = @"SOFTWARE\Security Systems\Platform\";

        protected string GetProductVersionFromRegistry() {
            string sVersion = "";

            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sPlattformBaseRegKey);
            if (rk != null) {
                try {
                    string sVersionShort = (string)rk.GetValue("ProductVersion");
                    sVersion = sVersionShort != null ? sVersionShort : "";
                }
                catch (Exception)
                { }
                finally {
                    rk.Close();
                }
            }
            return sVersion;
        }

        protected bool GetProductIsInstalledFromRegistry(string productName) {
            bool installed = false;

            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sPlattformBaseRegKey + "InstalledProducts");
            if (rk != null) {
                try {
                    // Only a value whose text is exactly "1" counts as installed. A missing value
                    // makes ToString throw on null, which leaves false.
                    installed = (rk.GetValue(productName).ToString() == "1");
                }
                catch (Exception ){
                }
                finally {
                    rk.Close();
                }
            }
            return installed;
        }

        protected string GetLanguageFromRegistry() {
            string sLangName = "de";

            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sPlattformBaseRegKey);
            if (rk != null) {
                try {
                    // The value is read as a DWORD locale id. A missing value, or an id that
                    // CultureInfo rejects, throws and keeps the "de" default.
                    int iLCID = (int)rk.GetValue("Language");
                    CultureInfo cInfo = new CultureInfo(iLCID);
                    sLangName = cInfo.Name;
                }
                catch (Exception)
                { }
                finally {
                    rk.Close();
                }
            }

            return sLangName;
        }

        protected void CenterText(String text, int textSize, String id) {
            // The text is written as is, so it may carry markup such as a link. setText later
            // changes the inner font element of this paragraph by its id.
            Response.Write("<p align=center id=" + id + "><font face=\"Arial\" size=\"" + textSize + "\">");
            Response.Write(text);
            Response.Write("</font></p>\r\n");
        }

        protected void CenterText(String text, int textSize) {
            this.CenterText(text, textSize, "");
        }

        protected void OnPageLoad(object sender, EventArgs e) {
            int nCurLangID = 1055;
            string sLangName = GetLanguageFromRegistry();
            CultureInfo newCulture = CultureInfo.CreateSpecificCulture(sLangName);
            // The formatting culture is replaced only when the registry culture's LCID differs
            // from 1055. The UI culture used for resource lookup is always set.
            if (nCurLangID != newCulture.LCID) {
                Thread.CurrentThread.CurrentCulture = newCulture;
            }
            Thread.CurrentThread.CurrentUICulture = newCulture;

            Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // Create a resource manager instance
            LocRM = new ResourceManager("ClientDeploy.ClientDeploy", typeof(ClientDeploy).Assembly);

            this.InsertClientHelperScripts();
        }

        protected void InsertClientHelperScripts() {
            // blink switches pTag between white and a grey-blue every 1000 ms through setTimeout
            // and stops when called with false. setText writes into the first child node, which
            // for CenterText paragraphs is the font element.
            Response.Write(@"  
                        <script>
						        var pTag;
                                var oTimer;
						        function blinkText(id)	
                                {
                                    pTag = document.getElementById(id);
                                    if (pTag) blink(true);
						        }

						        function blink(val)
						        {
							        if (val==true)
							        {
								        pTag.style.color=(pTag.currentStyle.color=='white')? '#C7CFDC':'white';
								        oTimer = setTimeout('blink(true)',1000);
							        }
                                    else clearTimeout(oTimer);
                                        
						        }

                                function setText(id, text)
                                {
                                    var o = document.getElementById(id);
                                    if (o.childNodes.length>0) o = o.childNodes[0];
                                    o.innerText = text;
                                }
						
						</script>
                        ");
        }
          
        protected void WriteScriptToClient(string scriptCode)
        {
            Response.Write("\r\n<script>" + scriptCode + "</script>\r\n");
        }
    }
}
