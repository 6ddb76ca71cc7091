using System;
using System.Collections.Generic;
#pragma warning disable 1591
namespace Ixdalin.VideoEngine.VSDKPTZModels
{
#pragma warning restore 1591

	static public class VSDKPTZModels
	{
		/// <summary>
		/// Maps the old 1..11 dome numbers onto ModelName. The numbering differs from the enum,
		/// e.g. dome 1 is Ixdalin_AutoDome (2) and dome 5 is JVC_TK_C676 (8). Models added in
		/// version 5 have no old number.
		/// </summary>
		static public ModelName Dome2DomeV2(int iDome)
		{
			ModelName name = ModelName.Unknown;

			switch (iDome)
			{
				case 1:
					//"Ixdalin-AutoDome";
					name = ModelName.Ixdalin_AutoDome;
					break;

				case 2:
					//"Ixdalin-AutoDome Bilinx";
					name = ModelName.Ixdalin_AutoDome_Bilinx;
					break;

				case 3:
					//"Ixdalin-AutoDome Easy";
					name = ModelName.Ixdalin_AutoDome_Easy;
					break;

				case 4:
					//"Ixdalin-LTC237x";
					name = ModelName.Ixdalin_LTC237x;
					break;

				case 5:
					//"JVC TK-C676";
					name = ModelName.JVC_TK_C676;
					break;

				case 6:
					//"Panasonic WV-CS850";
					name = ModelName.Panasonic_WV_CS850;
					break;

				case 7:
					//"Pelco Spectra D-Protocol";
					name = ModelName.Pelco_Spectra_D_Protocol;
					break;

				case 8:
					//"Pelco Spectra P-Protocol";
					name = ModelName.Pelco_Spectra_P_Protocol;
					break;

				case 9:
					//"Sensormatic SpeedDome Ultra";
					name = ModelName.Sensormatic_SpeedDome_Ultra;
					break;

				case 10:
					//"American Dynamics SpeedDome Ultra";
					name = ModelName.American_Dynamics_SpeedDome_Ultra;
					break;

				case 11:
					//"Sony-EVI-D100";
					name = ModelName.Sony_EVI_D100;
					break;

				// Any unmapped number, including 0 or a negative, yields ModelName.Unknown.
				default:

					//Not Defined
					break;
			}

			return name;
		}

		public static string GetRealModelName(ModelName modelName)
		{
			 return GetAttr(modelName).Name;
		}

		/// <summary>
		/// True when the model's introducing version is at or below the given version. For example,
		/// with version 4 the version-5 models such as CBC_ZC_NAF27 are excluded.
		/// </summary>
		public static bool ImplementedInVersion(ModelName modelName, int iVideoSDKVersion)
		{
			return GetAttr(modelName).VSDKVersion <= iVideoSDKVersion;
		}

		static ModelNameAttr GetAttr(ModelName modelName)
		{
			// Every ModelName member must carry a ModelNameAttr; a member without one makes
			// GetAttr return null and its callers throw.
			return (ModelNameAttr)System.Attribute.GetCustomAttribute(ForValue(modelName), typeof(ModelNameAttr));
		}

		static System.Reflection.MemberInfo ForValue(ModelName modelName)
		{
			// GetName returns null for a value with no named member, and GetField then throws, so
			// only declared ModelName values may be passed.
			return typeof(ModelName).GetField(System.Enum.GetName(typeof(ModelName), modelName));
		}
	};

	/// <summary>
    /// Building a container for attribute data
	/// </summary>
    public class ModelNames : System.Collections.Generic.SortedList<int, string>
    {
        /// <summary>
        /// Retrieve Enumerator values and their associated Attribute values
        /// setting/populating the container Key and Value pairs (not Attribute)
        /// 
        /// NOTE:  System Get Attribute function is expensive to use directly
        /// 
        /// </summary>
        public void Initialize(int iMaxVSDKVersion)
        {
            // Key 0 is always added with the Unknown display name, whatever the version limit, so
            // the list is never empty.
            Add(0, "");

            // Enum values are treated as the contiguous range 0..Length-1; a gap or an
            // out-of-range value would make the cast yield an unnamed value. Current values 0..16
            // give 17 members, so the loop covers 1..16.
            for (int iCount = 1; iCount < Enum.GetValues(typeof(ModelName)).Length; iCount++)
            {
                ModelName modelName = (ModelName) iCount;
                if (VSDKPTZModels.ImplementedInVersion(modelName, iMaxVSDKVersion))
                {
                    // SortedList rejects duplicate keys, so calling Initialize twice on the same
                    // instance throws.
                    Add((int)modelName, VSDKPTZModels.GetRealModelName(modelName));
                }
            }
        }
   };
	/// <summary>
    /// Extending System.Attribute to support ModelName enumeration
    /// </summary>
	public class ModelNameAttr : System.Attribute
    {
        internal ModelNameAttr(string sName, int iVSDKVersion )
        {
            Name = sName;
            VSDKVersion = iVSDKVersion;
        }

		public string Name { get; private set; }

		public int VSDKVersion { get; private set; }
    }


    /// <summary>
    /// Account for ALL enumerations (careful about mismatches and conditionals)
    /// </summary>
	public enum ModelName
    {
        [ModelNameAttr("", 4)]
           Unknown = 0,

        [ModelNameAttr("CBC ZC-NAF27", 5)]
          CBC_ZC_NAF27 = 1,

		[ModelNameAttr("Ixdalin-AutoDome", 4)]
           Ixdalin_AutoDome = 2,

        [ModelNameAttr("Ixdalin-AutoDome Bilinx", 4)]
           Ixdalin_AutoDome_Bilinx = 3,

        [ModelNameAttr("Ixdalin-AutoDome Easy", 4)]
           Ixdalin_AutoDome_Easy = 4,

        [ModelNameAttr("Ixdalin-LTC237x", 4)]
           Ixdalin_LTC237x = 5,

        [ModelNameAttr("DII_Model1", 5)]
           DII_Model1 = 6,

        [ModelNameAttr("DII_Model2", 5)]
           DII_Model2 = 7,
                             
        [ModelNameAttr("JVC TK-C676", 4)]
           JVC_TK_C676 = 8,

        [ModelNameAttr("Panasonic WV-CS850", 4)]
           Panasonic_WV_CS850 = 9,

        [ModelNameAttr("Pelco Spectra D-Protocol", 4)]
           Pelco_Spectra_D_Protocol = 10,

        [ModelNameAttr("Pelco Spectra P-Protocol", 4)]
           Pelco_Spectra_P_Protocol = 11,

        [ModelNameAttr("Plettac FWE52 / SVS 206 / SVD 106", 5)]
		   Plettac_FWE52_SVS_206_SVD_106 = 12,

        [ModelNameAttr("Sensormatic SpeedDome Ultra", 4)]
           Sensormatic_SpeedDome_Ultra = 13,

        [ModelNameAttr("American Dynamics SpeedDome Ultra", 4)]
           American_Dynamics_SpeedDome_Ultra = 14,

        [ModelNameAttr("Sony-EVI-D100", 4)]
           Sony_EVI_D100 = 15,

        [ModelNameAttr("BiCOM OR-160 9600", 5)]
           BiCOM_OR_160_9600 = 16,
    };
}
