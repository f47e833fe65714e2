/*
 * Settles once per process which XML file the tools use. The constructor gets a path from
 * GetXmlFilePath, either from the marker file or from a file dialog, ensures the SolriVanXML
 * folder exists, may copy the file into it, and then records the file name through
 * CreateXmlFilePathFile so later runs skip the dialog. If no file is chosen the constructor
 * throws, so no instance is stored and the next GetInstance call asks again. Errors while writing
 * the marker go to the shared ErrorLogger.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Forms;
using Ellevex.Common.Models;

namespace UniversalTools.Models.Utils
{
    /// <summary>
    /// A single instance that resolves the connection XML, keeps a copy under the model's
    /// SolriVanXML folder and records the file name beside it.
    /// </summary>
    public class XmlFilePathHelper
    {
        private static XmlFilePathHelper _instance;
        private string _modelLocation;
        private ErrorLogger _errorLogger;

        public readonly string XmlFilePath;

        private XmlFilePathHelper(string modelLocation, FilePaths filePaths)
        {
            _errorLogger = ErrorLogger.GetInstance(modelLocation, filePaths);
            _modelLocation = modelLocation;
            XmlFilePath = GetXmlFilePath();
            string fileName = Path.GetFileName(XmlFilePath);

            if(!Directory.Exists(modelLocation + @"\SolriVanXML"))
            {
                Directory.CreateDirectory(modelLocation + @"\SolriVanXML");
            }

            // The copy is made only when no file of that name is in the folder yet, and only then
            // is XmlFilePath moved to the copy; otherwise it keeps the resolved path.
            if (XmlFilePath != String.Empty && !File.Exists(_modelLocation + @"\SolriVanXML\" + fileName))
            {
                File.Copy(XmlFilePath, (_modelLocation + @"\SolriVanXML\" + fileName));
                XmlFilePath = _modelLocation + @"\SolriVanXML\" + fileName;
            }
            if (XmlFilePath == String.Empty)
            {
                System.Windows.MessageBox.Show("You must select a SolriVan XML file to use this application.", "SolriVan Message");
                throw new System.Exception("User did not select a XML file.");
            }

            CreateXmlFilePathFile(XmlFilePath);
        }

        public static XmlFilePathHelper GetInstance(string modelLocation, FilePaths filePaths)
        {
            if(_instance == null)
            {
                _instance = new XmlFilePathHelper(modelLocation, filePaths);
            }

            return _instance;
        }

        private string GetXmlFilePath()
        {
            var xmlFilePath = "";
            // The marker file is checked under SolriVanXML, but it is read from there and resolved
            // against SolriVanXML, while CreateXmlFilePathFile writes it under SolriVanXML.
            var xmlFilePathDirectory = Path.Combine(_modelLocation, "SolriVanXML");
            if (!(File.Exists(xmlFilePathDirectory + @"\XMLFilePath.txt")))
            {
                // Get SolriVan File
                System.Windows.MessageBox.Show("Please locate the SolriVan XML file.", "SolriVan Component");

                // Loops until a file is picked; cancelling asks whether to try again, and
                // answering No leaves the path empty.
                while (string.IsNullOrEmpty(xmlFilePath))
                {
                    var choseFile = new System.Windows.Forms.OpenFileDialog();
                    choseFile.Filter = "XML Files (*.xml)|*.xml";
                    System.Windows.Forms.DialogResult result = choseFile.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        xmlFilePath = choseFile.FileName;
                    }
                    else if (System.Windows.Forms.MessageBox.Show("You must select a SolriVan XML file to use this application. Would you still like to select a file?", "SolriVan Message", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                    {
                        break;
                    }
                }
            }
            else
            {
                // The marker holds only a file name, so it is joined to the model's SolriVanXML
                // folder.
                xmlFilePath = _modelLocation + @"\SolriVanXML\" + File.ReadAllText(Path.Combine(xmlFilePathDirectory, "XMLFilePath.txt"));
            }

            return xmlFilePath;
        }

        private void CreateXmlFilePathFile(string filePath)
        {
            var modelXmlFilePathLocation = _modelLocation + @"\SolriVanXML\XMLFilePath.txt";

            // An existing marker is never overwritten, so the name first recorded stays in use.
            if (!File.Exists(modelXmlFilePathLocation))
            {
                // Splitting on backslashes keeps the last part: D:\data\plan.xml gives D:, data
                // and plan.xml, and plan.xml is written; a path with no backslash gives one part
                // and nothing is written.
                var solrivanXMLFilePath = filePath.Split('\\');
                
                if (solrivanXMLFilePath.Length > 1)
                {
                    try
                    {
                        File.WriteAllText(modelXmlFilePathLocation, solrivanXMLFilePath[solrivanXMLFilePath.Length - 1]);
                    }
                    catch (Exception ex)
                    {
                        _errorLogger.LogError(ex, "Create XML File Path");
                    }
                    
                }
            }
        }
    }
}
