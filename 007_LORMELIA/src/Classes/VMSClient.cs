namespace LORMELIA.Classes
{
	/// <summary>
	/// The result of the site's licence check, shared by all requests.
	/// </summary>
	public class VMSClient
	{
		public static VMSClient Current { get; set; }

		public bool isLicensed;

		/// <summary>
		/// Asks the licensing client whether licenseKey allows featureKey on hostId.
		/// </summary>
		public static VMSClient analyzeLicenseString(string licenseKey, string featureKey, string hostId)
		{
			VMSClient client = new VMSClient();
			client.isLicensed = LicenseClient.Licensing.IsLicensed(licenseKey, featureKey, hostId);
			return client;
		}
	}
}
