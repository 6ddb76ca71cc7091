using Ixdalin.VideoSDK.Live;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Helper structure to transport and manage streaming parameters.
	/// </summary>
	internal struct StreamParameters
	{
		private StreamingProtocol _protocol;
		private int _iEncoder;
		private AudioChannelFlags _audioChannelFlag;

		internal StreamingProtocol Protocol
		{
			get
			{
				return _protocol;
			}
			set
			{
				_protocol = value;
			}
		}

		internal int Encoder
		{
			get
			{
				return _iEncoder;
			}
			set
			{
				_iEncoder = value;
			}
		}

		internal AudioChannelFlags AudioChannelFlag
		{
			get
			{
				return _audioChannelFlag;
			}
			set
			{
				_audioChannelFlag = value;
			}
		}

		/// <summary>
		/// Parses stream parameters from a comma separated string.
		/// </summary>
		/// <param name="sStreamParameters"></param>
		/// <returns></returns>
		internal static StreamParameters FromCSV(string sStreamParameters)
		{
			StreamParameters result = new StreamParameters();
			result.InitDefault();
			if (sStreamParameters == null)
			{
				return result;
			}
			// Positional fields: protocol, encoder, audio flags; blank or unparsable fields keep
			// their defaults and extra fields are ignored.
			string[] valueStrings = sStreamParameters.Split(',');
			for (int i = 0; i < valueStrings.Length; i++)
			{
				if (valueStrings[i].Trim() != "")
				{
					switch (i)
					{
						case 0:	// set protocol parameter
							try
							{
								// Case-insensitive enum name; numeric strings are also accepted by
								// Enum.Parse.
								result.Protocol = (StreamingProtocol)System.Enum.Parse(typeof(StreamingProtocol), valueStrings[i].Trim(), true);
							}
							catch (System.Exception)
							{	// nonexisting StreamingProtocol.Protocolname tried to set
							}
							break;
						case 1:	// set encoder parameter
							try
							{
								result.Encoder = System.Convert.ToInt32(valueStrings[i].Trim());
							}
							catch (System.Exception)
							{	// Can't convert to int...
							}
							break;
						case 2:	// set audioChannelFlag parameter
							try
							{
								result.AudioChannelFlag = (AudioChannelFlags)System.Convert.ToInt32(valueStrings[i].Trim());
							}
							catch (System.Exception)
							{	// AudioChannelFlag can't be converted to StreamParameters.AudioChannelFlag...
							}
							break;
						default:
							break;
					}
				}
			}

			return result;
		}

		internal void InitDefault()
		{
			_protocol = StreamingProtocol.NotSet;
			_iEncoder = 0;
			_audioChannelFlag = AudioChannelFlags.NoChannels;

		}
	}
}
