namespace test1
{
	/// <summary>
	/// Unrelated to Ixdalin.VideoSDK.Timeline.ITimeInterval; the two interfaces cannot be used in
	/// place of each other.
	/// </summary>
	public interface ITimeInterval
	{
		Ixdalin.VideoSDK.MediaDatabase.Time64 StartTime { get;set; }
		Ixdalin.VideoSDK.MediaDatabase.Time64 EndTime { get;set; }
	}
}
