/*
 * Supplies the authorization scheme and the endpoint templates for every API call. Each template
 * is filled by string.Format, with the base URI as {0} and the project number as {1}.
 */
namespace RoundTripApiWrapper.Models
{
    public static class RoundTripSpecs
    {
        /// <summary>
        /// Sent as the Authorization header's scheme, with the API key as its parameter.
        /// </summary>
        public static string ApiScheme { get { return "x-api-key"; } }
        /// <summary>
        /// For example, base B and project 42 give B/api/XmlCompare/CompareFiles/42.
        /// </summary>
        public static string CompareFilesURI { get { return "{0}/api/XmlCompare/CompareFiles/{1}"; } }
        public static string AddOriginalFileURI { get { return "{0}/api/XmlCompare/AddOriginalFile/{1}"; } }
        public static string AddUpdatedFileURI { get { return "{0}/api/XmlCompare/AddUpdatedFile/{1}"; } }
        public static string AddUpdatedFileAndSendEmailURI { get { return "{0}/api/XmlCompare/AddUpdatedFileAndSendEmail/{1}"; } }
        public static string GetOriginalXmlURI { get { return "{0}/api/XmlCompare/GetOriginalXml/{1}"; } }
        public static string GetUpdatedXmlURI { get { return "{0}/api/XmlCompare/GetUpdatedXml/{1}"; } }
        public static string RemoveOriginalFileURI { get { return "{0}/api/XmlCompare/RemoveOriginalFile/{1}"; } }
        public static string RemoveUpdatedFileURI { get { return "{0}/api/XmlCompare/RemoveUpdatedFile/{1}"; } }
    }
}
