// Stand-in for the host's framework library (CommonService): only the members that the plug-in calls.
using System;

namespace CommonService
{
    public class LogHelper
    {
        /// <summary>
        /// Writes one line to standard error; logName, when given, goes in front of the text.
        /// </summary>
        public static void Info(string msg, string logName)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " INFO "
                + (string.IsNullOrEmpty(logName) ? "" : logName + " ") + msg);
        }
    }
}
