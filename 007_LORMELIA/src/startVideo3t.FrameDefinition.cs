namespace LORMELIA
{
	public partial class startVideo3t
	{
		/// <summary>
		/// One frame of the frameset.
		/// </summary>
		private class FrameDefinition
		{
		}
	}
}
