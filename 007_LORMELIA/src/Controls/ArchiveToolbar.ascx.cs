using System.Resources;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace LORMELIA.Controls
{
	/// <summary>
	/// The archive toolbar of bottomFrame (a user control): each button sends its playback command to the camera
	/// frames through the page's script function archiveCommand.
	/// </summary>
	public class ArchiveToolbar : UserControl
	{
		private static readonly ResourceManager _texts = new ResourceManager("LORMELIA.Classes.Texts", typeof(ArchiveToolbar).Assembly);

		protected HtmlInputButton btnPrevious;
		protected HtmlInputButton btnStepBack;
		protected HtmlInputButton btnPause;
		protected HtmlInputButton btnPlay;
		protected HtmlInputButton btnStepForward;
		protected HtmlInputButton btnNext;

		protected override void OnLoad(System.EventArgs e)
		{
			foreach (HtmlInputButton button in new HtmlInputButton[] { btnPrevious, btnStepBack, btnPause, btnPlay, btnStepForward, btnNext })
			{
				string command = button.ID.Substring(3);
				button.Attributes["title"] = _texts.GetString("ttBtn" + command);
				button.Attributes["onclick"] = "archiveCommand('" + command.ToLower() + "');";
			}
			base.OnLoad(e);
		}
	}
}
