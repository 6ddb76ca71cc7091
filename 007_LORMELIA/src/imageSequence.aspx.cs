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
	/// <summary>
	/// A camera sequence in one frame: shows the cameras of the parameter cameras (device ids, separated by
	/// commas) one after the other in the live camera frame, each for dwell seconds (10 if missing), starting
	/// at index; every other parameter goes to the camera frame.
	/// </summary>
	public class imageSequence : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			System.Collections.Specialized.NameValueCollection parameters = HttpUtility.ParseQueryString(Request.QueryString.ToString());
			string[] cameras = (parameters["cameras"] ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			Response.Write("<!DOCTYPE html>\n<html>\n<head>\n<title>Sequence</title>\n");
			if (cameras.Length == 0)
			{
				Response.Write("</head>\n<body>No cameras in the sequence.</body>\n</html>\n");
				return;
			}
			int index, dwell;
			if (!int.TryParse(parameters["index"], out index) || index < 0)
				index = 0;
			if (!int.TryParse(parameters["dwell"], out dwell) || dwell < 1)
				dwell = 10;
			index %= cameras.Length;

			parameters["index"] = ((index + 1) % cameras.Length).ToString();
			Response.Write("<meta http-equiv=\"refresh\" content=\"" + dwell + ";url=imageSequence.aspx?" + HttpUtility.HtmlAttributeEncode(parameters.ToString()) + "\" />\n");
			parameters.Remove("cameras");
			parameters.Remove("index");
			parameters.Remove("dwell");
			parameters["deviceId"] = cameras[index];
			Response.Write("</head>\n<body style=\"margin: 0\">\n<iframe name=\"sequenceFrame\" src=\"imageVSDK.aspx?" + HttpUtility.HtmlAttributeEncode(parameters.ToString()) + "\" style=\"width: 100%; height: 100%; border: 0\" scrolling=\"no\"></iframe>\n</body>\n</html>\n");
		}
	}
}
