/*
 * Writes one error line, holding the number, caption, message and local time, to Trace.log
 * relative to the current directory when writeLog is set, and does nothing otherwise.
 */
using System;
using System.Diagnostics;

namespace SystemClass
{
    public static class MessageClass
    {
        public static void ErrorHandling(int errorNumber, Exception exception, bool writeLog, string message, string caption)
        {
            if (writeLog)
            {
                TextWriterTraceListener t = new TextWriterTraceListener("Trace.log");
                t.WriteLine("Error No : " + errorNumber + " Source : " + caption + " Message : " + message + " Datetime :" + DateTime.Now.ToString());
                t.Close();
            }
        }
    }
}
