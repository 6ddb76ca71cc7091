using System.Web.UI;

namespace LORMELIA.Controls
{
	/// <summary>
	/// A slider of bottomFrame and popSearch (a user control).
	/// </summary>
	public class slider : UserControl
	{
	}
}
