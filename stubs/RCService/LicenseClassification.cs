// Stand-in for the service reference LORMELIA.RCService (a proxy to a server of the product that is not in
// this tree): the licence classes that imageVSDKviewer asks about.
namespace LORMELIA.RCService
{
	public enum LicenseClassification
	{
		Unknown = 0,
		Playback,
		Audio,
		PTZ,
		Export,
	}
}
