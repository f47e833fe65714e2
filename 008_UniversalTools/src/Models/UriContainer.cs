namespace UniversalTools.Models
{
    /// <summary>
    /// Holds the production and staging endpoints for the round-trip and Ellevex services, with the
    /// pass value used for each.
    /// </summary>
    public static class UriContainer
    {
        public static string PROD_RoundTrippingURI = "https://roundtripapi.example";
        public static string DEV_RoundTrippingURI = "https://staging-roundtripapi.example";
        public static string PROD_EllevexApiURI = "https://ultronapi.example";
        public static string DEV_EllevexApiURI = "https://staging-ultronapi.example";
        public static string RoundTrippingPass = "<ROUND_TRIPPING_PASS>";
        public static string PROD_EllevexApiPass = "<PROD_ELLEVEX_API_PASS>";
        public static string DEV_EllevexApiPass = "<DEV_ELLEVEX_API_PASS>";
    }
}
