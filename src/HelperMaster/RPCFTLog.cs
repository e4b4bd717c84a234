using System;
using System.IO;

namespace RPCFTViewer.HelperMaster
{
    public static class RPCFTLog
    {
        public static void WriteLogFile(string message)
        {
            try
            {
                string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RPCFTViewer.log");
                File.AppendAllText(logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch
            {
                // The log is called from catch blocks: a log that can't be written is left alone.
            }
        }
    }
}
