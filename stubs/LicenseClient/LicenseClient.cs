// Stand-in for the product's licensing client (not in this tree), which judges a licence key for a feature
// and host. It refuses every licence.
namespace LicenseClient
{
	public static class Licensing
	{
		/// <summary>
		/// Whether licenseKey allows featureKey on hostId: never, here.
		/// </summary>
		public static bool IsLicensed(string licenseKey, string featureKey, string hostId)
		{
			return false;
		}
	}
}
