// Stand-in for the maker's video SDK, diagnostic log component (Ixdalin.VideoSDK.DiagnosticLog):
// the messages go to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Ixdalin.VideoSDK
{
	public class DiagnosticLog
	{
		public void LogMessage(string ClassName, string FunctionName, string Type, int Level, string Message)
		{
			Trace.WriteLine(string.Format("{0}.{1} [{2}, {3}]: {4}", ClassName, FunctionName, Type, Level, Message));
		}
	}

	public class DiagnosticLogClass : DiagnosticLog
	{
	}
}
