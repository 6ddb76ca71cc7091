/*
 * Version constants; as const fields, their values are compiled into each assembly that reads
 * them.
 */
namespace Ixdalin.VideoSDK.Timeline
{
    public struct VersionInfo
    {
        public const int Major = 0;
        public const int Minor = 70;
        public const int Build = 3;
        public const uint BuildTime = 1225871863u;
        public const uint SvnRevision = 453u;
        public const string ProductVersion = "00.70.0000.0";
    }
}
