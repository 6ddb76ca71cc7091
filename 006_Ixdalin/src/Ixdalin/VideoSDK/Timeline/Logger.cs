using System;

namespace Ixdalin.VideoSDK.Timeline
{
    public class Logger
    {
        /// <summary>
        /// The SDK's log component, created once through its coclass when the class is first
        /// used. If that fails, the type initializer throws, and every later use of Logger fails
        /// with it.
        /// </summary>
        private static readonly DiagnosticLog s_logger = new DiagnosticLogClass();
        public static void LogMessage(string className, string functionName, string type, string message)
        {
            // The numeric argument is always 3 for every message sent through this helper.
            s_logger.LogMessage(className, functionName, type, 3, message);
        }
    }
}
