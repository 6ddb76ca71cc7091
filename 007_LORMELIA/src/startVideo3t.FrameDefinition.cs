using System.Collections.Specialized;

namespace LORMELIA
{
	public partial class startVideo3t
	{
		/// <summary>
		/// One frame of the frameset: the page it shows and the parameters handed to it.
		/// </summary>
		private class FrameDefinition
		{
			public string page;
			public NameValueCollection parameters = new NameValueCollection();

			/// <summary>
			/// The frame whose start parameters begin with prefix ("frame2." for frame2, "" for every frame);
			/// the frameset's own parameters are left out of the shared ones.
			/// </summary>
			public FrameDefinition(string page, NameValueCollection startParameters, string prefix)
			{
				this.page = page;
				foreach (string key in startParameters.AllKeys)
				{
					if (key == null || !key.StartsWith(prefix) || (prefix.Length == 0 && isFramesetParameter(key)))
						continue;
					parameters[key.Substring(prefix.Length)] = startParameters[key];
				}
			}

			private static bool isFramesetParameter(string key)
			{
				return key == "layout" || key == "archive" || key == "title" || key.StartsWith("frame") || key.StartsWith("bottomFrame");
			}
		}
	}
}
