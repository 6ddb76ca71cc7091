/*
 * Builds a list of downloadable client tools on each request and binds it to a repeater. OnInit
 * creates a DataSet holding one five-column table. Page_Load then fills that table with eight
 * rows, taking their texts from the LocRM resource lookup and their links from fixed site paths,
 * and calls DataBind on the repeater. ASP.NET creates a new page instance per request and OnInit
 * rebuilds the table each time, so rows added in Page_Load do not pile up across requests or
 * postbacks. GetString exposes the same resource lookup to other members.
 */
namespace ClientDeploy
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Web;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    
    public class ToolsPage : BasePage
    {
        protected DataSet dataSet;
        /// <summary>
        /// The table is named "Tools" and has the columns title, shortDescription, fullDescription,
        /// downloadText and downloadURL. Only the column names set in InitializeComponent tie the
        /// row keys used in Page_Load to this schema.
        /// </summary>
        protected DataTable toolsTable;
        protected DataColumn dataColumn1;
        protected DataColumn dataColumn2;
        protected DataColumn dataColumn3;
        protected DataColumn dataColumn4;
        protected DataColumn dataColumn5;
        protected HtmlForm Form1;
        protected Repeater ToolsRepeater;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            OnPageLoad(sender, e);

            // Each block follows one pattern: NewRow gives a detached row with the table's schema,
            // and only Rows.Add attaches it. A key that matches no column throws
            // ArgumentException. To add a tool, copy a block and change its resource keys and
            // path.
            DataRow dr = toolsTable.NewRow();
            dr["title"] = LocRM.GetString("Tools_NetLimiter_Title");
            dr["shortDescription"] = LocRM.GetString("Tools_NetLimiter_ShortDesc");
            dr["fullDescription"] = LocRM.GetString("Tools_NetLimiter_FullDesc");
            // Every row uses the same "ToolsDownloadText" resource for its link caption.
            dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
            // Column lookup by name falls back to a case-insensitive match, so "downloadUrl" here
            // reaches the column named "downloadURL".
            dr["downloadUrl"] = "/ClientDeploy/Tools/NetLimiter.msi";
            toolsTable.Rows.Add(dr);

            dr = toolsTable.NewRow();
            dr["title"] = LocRM.GetString("Tools_ClientInfo_Title");
            dr["shortDescription"] = LocRM.GetString("Tools_ClientInfo_ShortDesc");
            dr["fullDescription"] = LocRM.GetString("Tools_ClientInfo_FullDesc");
            dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
            dr["downloadUrl"] = "/ClientDeploy/Tools/ClientInfo.exe";
            toolsTable.Rows.Add(dr);

            dr = toolsTable.NewRow();
            dr["title"] = LocRM.GetString("Tools_ReportBuilder30_Title");
            dr["shortDescription"] = LocRM.GetString("Tools_ReportBuilder30_ShortDesc");
            dr["fullDescription"] = LocRM.GetString("Tools_ReportBuilder30_FullDesc");
            dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
            dr["downloadUrl"] = "/ClientDeploy/Tools/ReportBuilder3.msi";
            toolsTable.Rows.Add(dr);

            dr = toolsTable.NewRow();
            dr["title"] = LocRM.GetString("Tools_DotNetFramework20_Title");
            dr["shortDescription"] = LocRM.GetString("Tools_DotNetFramework20_ShortDesc");
            dr["fullDescription"] = LocRM.GetString("Tools_DotNetFramework20_FullDesc");
            dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
            dr["downloadUrl"] = "/ClientDeploy/Tools/dotnetfx.exe";
            toolsTable.Rows.Add(dr);

            dr = toolsTable.NewRow();
            dr["title"] = LocRM.GetString("Tools_DotNetFramework35_Title");
            dr["shortDescription"] = LocRM.GetString("Tools_DotNetFramework35_ShortDesc");
            dr["fullDescription"] = LocRM.GetString("Tools_DotNetFramework35_FullDesc");
            dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
            dr["downloadUrl"] = "/ClientDeploy/Tools/dotnetfx35.exe";
            toolsTable.Rows.Add(dr);

            dr = toolsTable.NewRow();
            dr["title"] = LocRM.GetString("Tools_DotNetFramework40_Title");
            dr["shortDescription"] = LocRM.GetString("Tools_DotNetFramework40_ShortDesc");
            dr["fullDescription"] = LocRM.GetString("Tools_DotNetFramework40_FullDesc");
            dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
            dr["downloadUrl"] = "/ClientDeploy/Tools/en_.net_framework_4_full_x86_x64_508940.exe";
            toolsTable.Rows.Add(dr);

			dr = toolsTable.NewRow();
			dr["title"] = LocRM.GetString("Tools_DotNetFramework461_Title");
			dr["shortDescription"] = LocRM.GetString("Tools_DotNetFramework461_ShortDesc");
			dr["fullDescription"] = LocRM.GetString("Tools_DotNetFramework461_FullDesc");
			dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
			dr["downloadUrl"] = "/ClientDeploy/Tools/NDP461-KB3102436-x86-x64-AllOS-ENU.exe";
			toolsTable.Rows.Add(dr);

            dr = toolsTable.NewRow();
            dr["title"] = LocRM.GetString("Tools_IESettingsReg_Title");
            dr["shortDescription"] = LocRM.GetString("Tools_IESettingsReg_ShortDesc");
            dr["fullDescription"] = LocRM.GetString("Tools_IESettingsReg_FullDesc");
            dr["downloadText"] = LocRM.GetString("ToolsDownloadText");
            dr["downloadUrl"] = "/ClientDeploy/Tools/IE_InternetSettings_Zone2_TrustedSites_BIS.zip";
			toolsTable.Rows.Add(dr);

			// This call comes only after all eight rows are added, so binding expressions
			// evaluated now see the full table.
			ToolsRepeater.DataBind();
        }

        /// <summary>
        /// A thin wrapper around LocRM.GetString with no fallback of its own. Because it is
        /// protected, derived classes, such as the page class generated from markup, can call it.
        /// </summary>
        protected string GetString(string str)
        {
            return LocRM.GetString(str);
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit so the DataSet and its table exist before
        /// any Init handlers run and before Page_Load fills them.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            dataSet = new DataSet();
            toolsTable = new DataTable();
            dataColumn1 = new DataColumn();
            dataColumn2 = new DataColumn();
            dataColumn3 = new DataColumn();
            dataColumn4 = new DataColumn();
            dataColumn5 = new DataColumn();
            ((System.ComponentModel.ISupportInitialize)(dataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(toolsTable)).BeginInit();
            // 
            // dataSet
            // 
            dataSet.DataSetName = "NewDataSet";
            dataSet.Locale = new System.Globalization.CultureInfo("de-DE");
            dataSet.Tables.AddRange(new System.Data.DataTable[] {
                                                                    toolsTable});
            // 
            // toolsTable
            // 
            toolsTable.Columns.AddRange(new System.Data.DataColumn[] {
                                                                         dataColumn1,
                                                                         dataColumn2,
                                                                         dataColumn3,
                                                                         dataColumn4,
                                                                         dataColumn5});
            toolsTable.TableName = "Tools";
            // 
            // dataColumn1
            // 
            dataColumn1.ColumnName = "title";
            // 
            // dataColumn2
            // 
            dataColumn2.ColumnName = "shortDescription";
            // 
            // dataColumn3
            // 
            dataColumn3.ColumnName = "fullDescription";
            // 
            // dataColumn4
            // 
            dataColumn4.ColumnName = "downloadText";
            // 
            // dataColumn5
            // 
            dataColumn5.ColumnName = "downloadURL";
            ((System.ComponentModel.ISupportInitialize)(dataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(toolsTable)).EndInit();
        }
    }
}
