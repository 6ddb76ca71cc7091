using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace LORMELIA.Controls
{
	/// <summary>
	/// A slider of bottomFrame and popSearch (a user control): a range input from Minimum to Maximum at Value;
	/// a change calls the script function OnChange with the new value.
	/// </summary>
	public class slider : UserControl
	{
		protected HtmlInputText rngValue;
		protected HtmlGenericControl lblValue;

		public int Minimum;
		public int Maximum = 100;
		public int Value;
		public string OnChange = "";

		protected override void OnLoad(System.EventArgs e)
		{
			// A range input: the markup says text, the only input type the parser maps to HtmlInputText.
			rngValue.Attributes["type"] = "range";
			rngValue.Attributes["min"] = Minimum.ToString();
			rngValue.Attributes["max"] = Maximum.ToString();
			rngValue.Value = Value.ToString();
			lblValue.InnerText = Value.ToString();
			rngValue.Attributes["oninput"] = "document.getElementById('" + lblValue.ClientID + "').innerHTML = this.value;";
			if (OnChange.Length > 0)
				rngValue.Attributes["onchange"] = OnChange + "(parseInt(this.value));";
			base.OnLoad(e);
		}
	}
}
