using System;

namespace Ixdalin.VideoSDK.Timeline
{
    public class Logger
    {
        /// <summary>
        /// The log component is a COM object created once through its CLSID when the class is first
        /// used. If that fails, the type initializer throws, and every later use of Logger fails
        /// with it.
        /// </summary>
        private static readonly DiagnosticLog s_logger = (DiagnosticLog)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("EDF88EF2-4478-4B99-B994-4960974EF6F9")));
        public static void LogMessage(string className, string functionName, string type, string message)
        {
            // The numeric argument is always 3 for every message sent through this helper.
            s_logger.LogMessage(className, functionName, type, 3, message);
        }
    }
}
