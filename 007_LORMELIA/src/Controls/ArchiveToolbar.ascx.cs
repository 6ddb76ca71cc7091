using System.Web.UI;

namespace LORMELIA.Controls
{
	/// <summary>
	/// The archive toolbar of bottomFrame (a user control).
	/// </summary>
	public class ArchiveToolbar : UserControl
	{
	}
}
