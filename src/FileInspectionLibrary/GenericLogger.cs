/*
 * Writes one-line error entries to a text file in a Log folder next to the executing assembly, and
 * creates that folder when it is missing. The file name joins the application name with the
 * current date, so a new file starts each day. Each line carries the local time, the company,
 * application and id given to the constructor, and the caller's type, method name and message.
 */
using System;
using System.IO;
using System.Reflection;

namespace FileInspectionLibrary
{
    /// <summary>
    /// Appends entries of a company's application to its generic log file in the Log folder beside the exe.
    /// </summary>
    public class GenericLogger
    {
        string companyName = "";
        string applicationName = "";
        int applicationId = 0;

        public GenericLogger(string companyName, string applicationName, int applicationId)
        {
            this.companyName = companyName;
            this.applicationName = applicationName;
            this.applicationId = applicationId;
        }

        public void GenericError(string message, string type, string methodName, Exception exception)
        {
            string logFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/Log";
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }
            // Only the exception's Message is added below; the stack trace and inner exceptions
            // are not logged.
            string line = DateTime.Now + " : " + companyName + " : " + applicationName + " (" + applicationId + ") : " + type + " : " + methodName + " ### " + message;
            if (exception != null)
            {
                line = line + " : " + exception.Message;
            }
            // AppendAllText creates the day's file on its first entry and appends to it after
            // that.
            File.AppendAllText(logFolder + "/" + applicationName + "_GenericLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt", line + Environment.NewLine);
        }
    }
}
