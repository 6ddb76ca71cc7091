/*
 * Pushes client component packages to the browser as OBJECT tags whose codebase points under
 * ./Packages, with localized progress text around them. Output_AccessEngine_Cab writes its package
 * only when the registry marks the product installed, and adds a version read from another
 * registry key. installCabfile writes one video package tag and reports it in an info box, which
 * setInfoBox creates once per page and afterwards only rewrites. Page_Load must run the base
 * OnPageLoad before any Output method, since they all read LocRM.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using System.Resources;


using Microsoft.Win32;
using System.Management;


namespace ClientDeploy
{
    public class CustomPage : BasePage
    {
        protected HtmlForm Form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            OnPageLoad(sender, e); // Call basepage onload first
        }

        protected void Output_WaitForNavigate()
        {
            CenterText(LocRM.GetString("CustomHeader1"), 4);
            CenterText(LocRM.GetString("CustomHeader2"), 4);
        }

        protected void Output_AccessEngine_Cab()
        {
            if (GetProductIsInstalledFromRegistry("Access Engine"))
            {
                string sCodebase = "./Packages/DlgMgrAX-IE.cab";
                string sclassVersion = GetCabVersionFromRegistry();
                string fileVersion = "";
                if (sclassVersion.Length != 0) {
                    sclassVersion = sclassVersion.Replace('.', ',');
                    fileVersion = "#version=" + sclassVersion;
                }
                sCodebase = sCodebase + fileVersion;

                string sHTML = @"<OBJECT  WIDTH=1 HEIGHT=1 
											classid='CLSID:BBAE9915-DBAC-4403-8274-74E4DA6BE69D'
											codebase='" + sCodebase + @"' >
										    <param name='NoInitialize' value='-1'>
										  </OBJECT>";


                CenterText("-", 4);
                CenterText(LocRM.GetString("AccessEngine_Update"), 4, "textAccessEngineUpdate");
                // The order matters: the paragraph with this id must already be written when the
                // blink script looks it up, and blink(false) and setText come after the OBJECT tag
                // in the page stream.
                WriteScriptToClient("blinkText('textAccessEngineUpdate')");
                Response.Write("\r\n" + sHTML);
                WriteScriptToClient("blink(false)");
                WriteScriptToClient("setText('textAccessEngineUpdate', '" + LocRM.GetString("AccessEngine_Update_Finished") + "')");
            }
        }

        protected string GetCabVersionFromRegistry() {
            string sVersion = "";

            string dmRegKeyPath = @"SOFTWARE\Security Systems\Access Engine\DialogManager";
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(dmRegKeyPath);
            if (rk != null) {
                try {
                    string sVersionShort = (string)rk.GetValue("CAB-Version");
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

        /// <summary>
        /// Kept per page instance, so the placeholder div is written at most once per request.
        /// </summary>
        private bool infoBoxWritten = false;
        protected void setInfoBox(string message)
        {
            if (!infoBoxWritten) {
                Response.Write("<div id=divUpdateinfo align=center style='font:bold 14px Arial'></div>");
                infoBoxWritten = true;
            }
            Response.Write("<script>document.all.divUpdateinfo.innerText='" + message + "';</script>");
        }

        protected void installCabfile(string classId, string filename, string cabVersion)
        {
            string message = LocRM.GetString("Component_Update") + "<" + filename + "> ...";
            setInfoBox(message);

            string codebase = "./Packages/Video_Engine/" + filename;
            // A null version leaves a bare codebase. The version is appended unchanged, without
            // replacing dots with commas.
            if (cabVersion != null) {
                codebase = codebase + "#Version=" + cabVersion;
            }
            string s = "<OBJECT classid=\"CLSID:" + classId + "\" codebase=\"" + codebase + "\" style=\"width: 0px; height: 0px; border: 0px; background-color: transparent;\"></OBJECT><br>";
            Response.Write(s);
        }

        protected bool VIEInstalled()
        {
            // Checks that the package file exists on the server, not anything on the client.
            string viePath = Server.MapPath("./Packages/Video_Engine/VE_Loader.cab");
            return System.IO.File.Exists(viePath);
        }


        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so any designer wiring is in place when
            // the Init event is raised.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}
