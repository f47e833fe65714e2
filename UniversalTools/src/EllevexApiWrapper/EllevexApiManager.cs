/*
 * Fetches building members, schedule assemblies and design files from the Ellevex API over HTTP
 * GET. Each call creates an HttpClient that carries the API key in its Authorization header and
 * builds the address from the base URI chosen by environment. Both client and response are
 * disposed when the call ends. Depending on the method, a failure comes back as null, as an empty
 * DesignFileInfo, or as a response with Succeeded false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using EllevexApiWrapper.Models;
using EllevexApiWrapper.Models.DesignFile;
using Newtonsoft.Json;
using UniversalTools.Models;

namespace EllevexApiWrapper
{
    public enum EllevexApiEnvironment
    {
        Prod,
        Dev
    }

    /// <summary>
    /// Client of the Ellevex API at UriContainer's address for the environment; the key goes under
    /// the same x-api-key scheme as the round-trip client.
    /// </summary>
    public class EllevexApiManager
    {
        private readonly string _apiKey;
        private readonly string _apiBaseUri;

        public EllevexApiManager(string apiKey, EllevexApiEnvironment environment)
        {
            _apiKey = apiKey;
            // Any environment value other than Prod uses the development address.
            _apiBaseUri = environment == EllevexApiEnvironment.Prod ? UriContainer.PROD_EllevexApiURI : UriContainer.DEV_EllevexApiURI;
        }

        /// <summary>
        /// The building's members as JSON in responseMessage; on failure, the server's answer.
        /// </summary>
        public async Task<EllevexApiResponse> GetBuildingMembers(int buildingId)
        {
            using (var client = NewClient())
            using (var response = await client.GetAsync($"{_apiBaseUri}/api/Buildings/{buildingId}/Members"))
            {
                return new EllevexApiResponse { Succeeded = response.IsSuccessStatusCode, responseMessage = await response.Content.ReadAsStringAsync() };
            }
        }

        /// <summary>
        /// The schedule assembly's bytes, or null when the server has none.
        /// </summary>
        public async Task<byte[]> GetAssemblyByIdAsync(int id)
        {
            using (var client = NewClient())
            using (var response = await client.GetAsync($"{_apiBaseUri}/api/Assemblies/{id}"))
            {
                return response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync() : null;
            }
        }

        public async Task<DesignFileInfo> GetDesignFileInfoAsync(string drawingVersion, string componentVersion, ComponentSoftware software)
        {
            // A failed request gives a new DesignFileInfo, with Exists false and null strings,
            // rather than null, so callers can test Exists directly.
            return await GetJson<DesignFileInfo>("api/DesignFiles/Info", drawingVersion, componentVersion, software) ?? new DesignFileInfo();
        }

        /// <summary>
        /// The newest design file for the drawing version, or null when there is none.
        /// </summary>
        public Task<DesignFileData> GetDesignFileAsync(string drawingVersion, string componentVersion, ComponentSoftware software)
        {
            // Returns GetJson's task without awaiting it; any non-success status, not only a
            // missing file, gives null.
            return GetJson<DesignFileData>("api/DesignFiles", drawingVersion, componentVersion, software);
        }

        private async Task<T> GetJson<T>(string route, string drawingVersion, string componentVersion, ComponentSoftware software) where T : class
        {
            // Null versions become empty strings, values are percent-escaped, and software goes in
            // by enum name. For example, drawingVersion "A 1", componentVersion null and Tekla
            // give drawingVersion=A%201&componentVersion=&software=Tekla.
            var query = $"drawingVersion={Uri.EscapeDataString(drawingVersion ?? "")}&componentVersion={Uri.EscapeDataString(componentVersion ?? "")}&software={software}";
            using (var client = NewClient())
            using (var response = await client.GetAsync($"{_apiBaseUri}/{route}?{query}"))
            {
                // A non-success status gives null without reading the body; on success the body is
                // parsed with Json.NET into T.
                return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) : null;
            }
        }

        /// <summary>
        /// A fresh client per call, disposed by the caller's using block. The header's scheme comes
        /// from RoundTripSpecs.ApiScheme, and its value is the key as given.
        /// </summary>
        private HttpClient NewClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(RoundTripApiWrapper.Models.RoundTripSpecs.ApiScheme, _apiKey);
            return client;
        }
    }
}

namespace EllevexApiWrapper.Models
{
    public class EllevexApiResponse
    {
        /// <summary>
        /// Mirrors IsSuccessStatusCode, which is true for 2xx statuses.
        /// </summary>
        public bool Succeeded { get; set; }
        public string responseMessage { get; set; }
    }
}

namespace EllevexApiWrapper.Models.DesignFile
{
    public enum ComponentSoftware
    {
        None,
        Tekla,
        SDS2
    }

    public class DesignFileInfo
    {
        /// <summary>
        /// Defaults to false, which is what GetDesignFileInfoAsync's fallback instance carries.
        /// </summary>
        public bool Exists { get; set; }
        public string FileVersion { get; set; }
        public string FileName { get; set; }
    }

    public class DesignFileData
    {
        public DesignFileInfo FileInfo { get; set; }
        public byte[] Content { get; set; }
    }
}
