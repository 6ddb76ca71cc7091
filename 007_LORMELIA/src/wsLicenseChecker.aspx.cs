using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LORMELIA.Classes;

namespace LORMELIA
{
	public class wsLicenseChecker : System.Web.UI.Page
	{

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void analyzeLicense(string licenseKey, string featureKey, string hostId)
		{
			// Replaces the shared VMSClient.Current with the result for these three inputs. Any
			// earlier value is overwritten.
			LORMELIA.Classes.VMSClient.Current = VMSClient.analyzeLicenseString(licenseKey, featureKey, hostId);
		}
	}
}
