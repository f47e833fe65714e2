/*
 * Loads a serialized map from category to lists of strings once per process. It regroups that map
 * into Data, keyed by each category's string value, with every entry kept as a (category, item)
 * pair. GetInstance builds the object on its first call only.
 */
using System.Collections.Generic;

namespace SDS2ProjectSetUp
{
    public class FileDataStorage : UniversalTools.Models.DataStorage
    {
        private static FileDataStorage _instance;

        private FileDataStorage(string filePath) 
        {
            // Appends to the list for the category's key, or creates it. Categories with the same
            // string value share one list.
            void AddItem(Ellevex.Attributes.MatchableCategory mc, string item)
            {
                if (Data.ContainsKey(mc.ToStringValue()))
                    Data[mc.ToStringValue()].Add((mc, item));
                else
                    Data.Add(mc.ToStringValue(), new List<(Ellevex.Attributes.MatchableCategory, string)>() { (mc, item) });
            }


            // If the file is missing or cannot be deserialized, the exception leaves the
            // constructor, and _instance stays null.
            System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(Ellevex.Common.Models.SerializableDictionary<Ellevex.Attributes.MatchableCategory, List<string>>));
            using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filePath))
            {
               var DataXML = (Dictionary<Ellevex.Attributes.MatchableCategory, List<string>>)deserializer.Deserialize(fileStream);

                // Convert the dictionary to the required format
                Data = new Dictionary<string, List<(Ellevex.Attributes.MatchableCategory, string)>>();

                foreach(var tuple in DataXML)
                {
                    foreach(var item in tuple.Value)
                    {
                        AddItem(tuple.Key, item);
                    }
                }
                // Assigning a copy makes the setter sort each list.
                Data = new Dictionary<string, List<(Ellevex.Attributes.MatchableCategory, string)>>(Data);

                // Set only after Data has been fully built and reassigned.
                IsReady = true;
            }
        }
        public static FileDataStorage GetInstance(string filePath)
        {
            // Later calls return the first instance and ignore their filePath.
            if (_instance == null)
            {
                _instance = new FileDataStorage(filePath);
            }
            return _instance;
        }
    }
}
