using Newtonsoft.Json;
using RoundTripApiWrapper.Models;
using RoundTripApiWrapper.Models.ResultData;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace RoundTripApiWrapper
{
    /// <summary>
    /// Thin synchronous client; every call opens its own HttpClient, blocks on the task with Wait,
    /// and maps any non-200 status to a failure.
    /// </summary>
    public class RoundTripApiManager
    {
        /// <summary>
        /// Both values are fixed at construction and reused to build every request URI and the auth
        /// header.
        /// </summary>
        private string _apiKey;
        private string _apiBaseUri;

        /// <summary>
        /// Constructor method which allow for setting the apiKey and apiBaseUrl variables one time.
        /// </summary>
        /// <param name="apiKey">Authorized key to allow access to the API.</param>
        /// <param name="apiBaseUri">Base URL for the API. Usually only pertinent for staging and/or test API servers.</param>
        public RoundTripApiManager(string apiKey, string apiBaseUri)
        {
            // The key is sent as the credential under the scheme named by RoundTripSpecs.ApiScheme
            // on every call.
            _apiKey = apiKey;
            // Inserted verbatim before "/api/..." by string.Format, so a trailing slash here
            // yields a double slash in every URI.
            _apiBaseUri = apiBaseUri;
        }

        /// <summary>
        /// Re-compares the Updated/Revised file against the (locked) Original and analyzes changes.
        /// </summary>
        /// <param name="file">The updated revised file submitted by the detailer to analyze.</param>
        /// <param name="projectNumber">The customer's unique identifier to locate the original file.</param>
        /// <returns>A `RoundTripResult` object that contains both location and analysis data.</returns>
        public RoundTripResult CompareFiles(System.IO.Stream file, string projectNumber)
        {
            // The upload must succeed first; otherwise the server would compare whatever revised
            // file it already holds for this project.
            if (!AddUpdatedFile(file, projectNumber, out string message))
            {
                // Upload failures are reported as Exception, since no server-side status code is
                // available from AddFile.
                return new RoundTripResult() { Success = false, StatusCode = StatusCodes.Exception, StatusMessage = message };
            }
            return CompareFiles(projectNumber);
        }

        /// <summary>
        /// Re-compares the Updated/Revised file against the (locked) Original and returns analyzed changes from the result.
        /// </summary>
        /// <param name="projectNumber">The customer's unique identifier to locate the file.</param>
        /// <returns>A `RoundTripResult` object that contains both location and analysis data.</returns>
        public RoundTripResult CompareFiles(string projectNumber)
        {
            // The project number is placed raw into the path, so characters such as '/' or '?'
            // change the request target.
            return CompareFiles(new Uri(string.Format(RoundTripSpecs.CompareFilesURI, _apiBaseUri, projectNumber)));
        }

        /// <summary>
        /// Handles the core request REST calls and error responses
        /// </summary>
        /// <param name="uri">URI for the REST call</param>
        /// <returns>A `RoundTripResult` object that contains both location and analysis data.</returns>
        private RoundTripResult CompareFiles(Uri uri)
        {
            // Stays null only if the request throws, in which case this method never reaches the
            // deserialization below.
            string json = null;
            var statusCode = System.Net.HttpStatusCode.OK;
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(RoundTripSpecs.ApiScheme, _apiKey);
                // POST with no body; the server locates both files by the project number in the
                // URI.
                using (var response = client.PostAsync(uri, null))
                {
                    // Blocking wait; a network failure surfaces as an AggregateException here
                    // rather than as a failed result.
                    response.Wait();

                    // Read before the response is disposed, because the status check runs after
                    // the using block.
                    statusCode = response.Result.StatusCode;
                    var result = response.Result.Content.ReadAsStringAsync();
                    result.Wait();
                    json = result.Result;
                }
            }
            // Any status other than 200, including other 2xx codes, is treated as an error
            // carrying a JSON body with a Message.
            if (statusCode != System.Net.HttpStatusCode.OK)
            {
                // An empty or non-JSON error body leaves the status as the message.
                RoundTripErrorMessage data = null;
                try { data = JsonConvert.DeserializeObject<RoundTripErrorMessage>(json); } catch (JsonException) { }
                return new RoundTripResult() { Success = false, StatusCode = StatusCodes.Exception, StatusMessage = data?.Message ?? statusCode.ToString() };
            }
            // A 200 may still describe a failed comparison; callers must check Success and
            // StatusCode in the returned result.
            return JsonConvert.DeserializeObject<RoundTripResult>(json);
        }

        /// <summary>
        /// Adds or Updates the Original File
        /// </summary>
        /// <param name="stream">Binary stream containing XML file contents</param>
        /// <param name="projectNumber">The customer's unique identifier to upload the file under.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>`true` on success, else `false` with an accompanying error message.</returns>
        public bool AddOriginalFile(System.IO.Stream stream, string projectNumber, out string message)
        {
            // Uploading again for the same project replaces the stored original.
            return AddFile(stream, new Uri(string.Format(RoundTripSpecs.AddOriginalFileURI, _apiBaseUri, projectNumber)), out message);
        }

        /// <summary>
        /// Adds or Updates the Updated/Revised File
        /// </summary>
        /// <param name="stream">Binary stream containing XML file contents.</param>
        /// <param name="projectNumber">The customer's unique identifier to upload the file under.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>`true` on success, else `false` with an accompanying error message.</returns>
        public bool AddUpdatedFile(System.IO.Stream stream, string projectNumber, out string message)
        {
            // Uploading again for the same project replaces the stored revised file.
            return AddFile(stream, new Uri(string.Format(RoundTripSpecs.AddUpdatedFileURI, _apiBaseUri, projectNumber)), out message);
        }

        /// <summary>
        /// Adds or Updates the Updated/Revised File and sends an email back to Solrivan (if configured on the API-side)
        /// </summary>
        /// <param name="stream">Binary stream containing XML file contents.</param>
        /// <param name="projectNumber">The customer's unique identifier to upload the file under.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>`true` on success, else `false` with an accompanying error message.</returns>
        public bool SubmitToSolriVan(System.IO.Stream stream, string projectNumber, out string message)
        {
            // Same upload as AddUpdatedFile but to the endpoint that may also send the
            // notification e-mail.
            return AddFile(stream, new Uri(string.Format(RoundTripSpecs.AddUpdatedFileAndSendEmailURI, _apiBaseUri, projectNumber)), out message);
        }

        /// <summary>
        /// Sends POST call to the API to upload XML file contents.
        /// </summary>
        /// <param name="stream">Binary stream containing XML file contents.</param>
        /// <param name="uri">URI for the REST call.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>`true` on success, else `false` with an accompanying error message.</returns>
        private bool AddFile(System.IO.Stream stream, Uri uri, out string message)
        {
            message = null;
            string output = null;
            var statusCode = System.Net.HttpStatusCode.OK;
            // The stream is sent as a single unnamed multipart part, read from its current
            // position.
            var content = new MultipartFormDataContent
            {
                new StreamContent(stream),
            };
            // Blocks until upload and response read complete; the method is synchronous.
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(RoundTripSpecs.ApiScheme, _apiKey);
                using (var response = client.PostAsync(uri, content))
                {
                    response.Wait();

                    statusCode = response.Result.StatusCode;
                    var result = response.Result.Content.ReadAsStringAsync();
                    result.Wait();
                    output = result.Result;
                }
            }
            // Any non-200 status fails the upload; message then comes from the server's JSON error
            // body, or is the status when the body holds none.
            if (statusCode != System.Net.HttpStatusCode.OK)
            {
                RoundTripErrorMessage data = null;
                try { data = JsonConvert.DeserializeObject<RoundTripErrorMessage>(output); } catch (JsonException) { }
                message = data?.Message ?? statusCode.ToString();
                return false;
            }
            // On success message stays null.
            return true;
        }

        /// <summary>
        /// Locates the original XML file from a particular customer
        /// </summary>
        /// <param name="projectNumber">The customer's unique identifier to locate the file.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>XML from the original file or populates the message field with any error messages.</returns>
        public string GetOriginalXml(string projectNumber, out string message)
        {            
            return GetXml(new Uri(string.Format(RoundTripSpecs.GetOriginalXmlURI, _apiBaseUri, projectNumber)), out message);
        }

        /// <summary>
        /// Locates the updated XML file from a particular customer
        /// </summary>
        /// <param name="projectNumber">The customer's unique identifier to locate the file.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>XML from the updated file or populates the message field with any error messages.</returns>
        public string GetUpdatedXml(string projectNumber, out string message)
        {
            return GetXml(new Uri(string.Format(RoundTripSpecs.GetUpdatedXmlURI, _apiBaseUri, projectNumber)), out message);
        }

        /// <summary>
        /// Sends GET call to the API to retrieve XML file contents.
        /// </summary>
        /// <param name="uri">URI for the REST call.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>XML from the updated or original file or populates the message field with any error messages.</returns>
        private string GetXml(Uri uri, out string message)
        {
            // message stays null on success; on failure the return value is null instead.
            message = null;
            string output = null;
            var statusCode = System.Net.HttpStatusCode.OK;
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(RoundTripSpecs.ApiScheme, _apiKey);
                using (var response = client.GetAsync(uri))
                {
                    response.Wait();

                    statusCode = response.Result.StatusCode;
                    var result = response.Result.Content.ReadAsStringAsync();
                    result.Wait();
                    output = result.Result;
                }
            }
            if (statusCode != System.Net.HttpStatusCode.OK)
            {
                RoundTripErrorMessage data = null;
                try { data = JsonConvert.DeserializeObject<RoundTripErrorMessage>(output); } catch (JsonException) { }
                message = data?.Message ?? statusCode.ToString();
                return null;
            }
            // The raw response body is returned as the XML text without parsing.
            return output;
        }

        /// <summary>
        /// Remove the original XML file
        /// </summary>
        /// <param name="projectNumber">The customer's unique identifier to locate the file.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>`true` on success, else `false` with an accompanying error message.</returns>
        public bool RemoveOriginalFile(string projectNumber, out string message)
        {
            return RemoveFile(new Uri(string.Format(RoundTripSpecs.RemoveOriginalFileURI, _apiBaseUri, projectNumber)), out message);
        }

        /// <summary>
        /// Remove the updated XML file
        /// </summary>
        /// <param name="projectNumber">The customer's unique identifier to locate the file.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>`true` on success, else `false` with an accompanying error message.</returns>
        public bool RemoveUpdatedFile(string projectNumber, out string message)
        {
            return RemoveFile(new Uri(string.Format(RoundTripSpecs.RemoveUpdatedFileURI, _apiBaseUri, projectNumber)), out message);
        }

        /// <summary>
        /// Sends POST call to the API to delete an XML file contents.
        /// </summary>
        /// <param name="uri">URI for the REST call.</param>
        /// <param name="message">Populated with error messages should any occur.</param>
        /// <returns>`true` on success, else `false` with an accompanying error message.</returns>
        private bool RemoveFile(Uri uri, out string message)        
        {
            message = null;
            string output = null;
            var statusCode = System.Net.HttpStatusCode.OK;
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(RoundTripSpecs.ApiScheme, _apiKey);
                // Removal is done with a POST and no body, not an HTTP DELETE.
                using (var response = client.PostAsync(uri, null))
                {
                    response.Wait();

                    statusCode = response.Result.StatusCode;
                    var result = response.Result.Content.ReadAsStringAsync();
                    result.Wait();
                    output = result.Result;
                }
            }
            if (statusCode != System.Net.HttpStatusCode.OK)
            {
                RoundTripErrorMessage data = null;
                try { data = JsonConvert.DeserializeObject<RoundTripErrorMessage>(output); } catch (JsonException) { }
                message = data?.Message ?? statusCode.ToString();
                // false always comes with the server's message; true always leaves message null.
                return false;
            }
            return true;
        }
    }
}
