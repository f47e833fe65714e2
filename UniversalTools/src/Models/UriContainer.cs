namespace UniversalTools.Models
{
    /// <summary>
    /// Holds the production and staging endpoints for the round-trip and Ellevex services, with the
    /// pass value used for each. ROUNDTRIP_API_URI and ELLEVEX_API_URI in the environment override
    /// both environments' addresses of that service.
    /// </summary>
    public static class UriContainer
    {
        public static string PROD_RoundTrippingURI = System.Environment.GetEnvironmentVariable("ROUNDTRIP_API_URI") ?? "https://roundtripapi.example";
        public static string DEV_RoundTrippingURI = System.Environment.GetEnvironmentVariable("ROUNDTRIP_API_URI") ?? "https://staging-roundtripapi.example";
        public static string PROD_EllevexApiURI = System.Environment.GetEnvironmentVariable("ELLEVEX_API_URI") ?? "https://ultronapi.example";
        public static string DEV_EllevexApiURI = System.Environment.GetEnvironmentVariable("ELLEVEX_API_URI") ?? "https://staging-ultronapi.example";
        public static string RoundTrippingPass = "<ROUND_TRIPPING_PASS>";
        public static string PROD_EllevexApiPass = "<PROD_ELLEVEX_API_PASS>";
        public static string DEV_EllevexApiPass = "<DEV_ELLEVEX_API_PASS>";
    }
}
