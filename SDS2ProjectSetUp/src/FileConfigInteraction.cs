/*
 * Reports to the launching side through output.json in the given folder: construction writes
 * "False", and UpdateConnections overwrites it with "True" and ends the process.
 */
using System;

namespace SDS2ProjectSetUp
{
    public class FileConfigInteraction : UniversalTools.Models.Configuration.ConfigurationInteraction
    {

        private string _filePath;

        public  FileConfigInteraction(string filePath)
        {
            _filePath = filePath;
            System.IO.File.WriteAllText($@"{_filePath}\output.json", false.ToString());

        }

        public void UpdateConnections(Action<string> uiUpdateCallback)
        {
            System.IO.File.WriteAllText($@"{_filePath}\output.json", true.ToString());
            // The process ends here, so the callback is never invoked.
            Environment.Exit(0);
        }
    }
}
