/*
 * Writes exception reports to ErrorLog.txt beside the model, newest first. One shared instance
 * holds the model location and file paths, and later GetInstance calls return it unchanged
 * whatever they pass. Each report has a timestamp header, the exception message, the innermost
 * exception's message, an optional developer note and the stack trace. The report is put before
 * the old log lines and the whole file is rewritten, with a fallback under the application data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ellevex.Common.Models;

namespace UniversalTools.Models.Utils
{
    public class ErrorLogger
    {
        private static ErrorLogger _instance;
        private readonly string _modelLocation;
        private FilePaths _filePaths;

        private ErrorLogger(string modelLocation, FilePaths filePaths)
        {
            _modelLocation = modelLocation;
            _filePaths = filePaths;
        }

        public static ErrorLogger GetInstance(string modelLocation, FilePaths filePaths)
        {
            if(_instance == null)
            {
                _instance = new ErrorLogger(modelLocation, filePaths);
            }

            return _instance;
        }

        public void LogError(Exception e, string developerMessage = "")
        {
            var logDirectory = _modelLocation;
            // Logs go to the SolriVanXML subfolder unless the location already names SolriVanXML.
            if (!logDirectory.Contains("SolriVanXML"))
            {
                logDirectory += @"\SolriVanXML";
            }
            var logFilePath = @"\ErrorLog.txt";
            var currentLog = new string[0];
            try
            {
                currentLog = File.ReadAllLines(logDirectory + logFilePath);
            }
            catch (Exception)
            {
                // Reading fails when the log does not exist yet, so an empty file is created and
                // currentLog stays empty.
                File.Create(logDirectory + logFilePath).Close();
            }

            var errorLogBuilder = new StringBuilder();
            errorLogBuilder.Append("========= Error " + DateTime.Now.ToString() + " =========\n");
            errorLogBuilder.Append(e.Message + "\n");

            errorLogBuilder.Append("\n--- Root Cause ---\n");

            var rootCause = e;
            // Follows InnerException to the end: for e wrapping a, which wraps b, this reaches b;
            // with no inner exception it stays e, so that message appears twice.
            while (rootCause.InnerException != null)
            {
                rootCause = rootCause.InnerException;
            }

            errorLogBuilder.Append(rootCause.Message + "\n");

            if(!string.IsNullOrEmpty(developerMessage))
            {
                errorLogBuilder.Append("--- Developer Message ---\n");
                errorLogBuilder.Append(developerMessage + "\n");
            } 

            errorLogBuilder.Append("\n--- Stack Trace ---\n");
            errorLogBuilder.Append(e.StackTrace + "\n\n");

            errorLogBuilder.Append("========= End of Log =========\n\n");

            var errorLogs = new List<string>();
            errorLogs.Add(errorLogBuilder.ToString());
            // Putting the new entry before the old lines keeps the latest error at the top of the
            // file.
            errorLogs.AddRange(currentLog);
            try
            {
                File.WriteAllLines(logDirectory + logFilePath, errorLogs.ToArray());
               
            }
            catch (UnauthorizedAccessException)
            {
                // Only UnauthorizedAccessException leads here; other write failures propagate to
                // the caller, and a failure of this second write is swallowed.
                try
                {
                    // This should always work
                    File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + _filePaths.AppDataFilePath + logFilePath, errorLogs.ToArray());
                }
                catch { }
            }
        }
    }
}
