namespace RallaTec.Services
{
    /// <summary>
    /// Where the web service is; set by the start, without a trailing slash.
    /// </summary>
    public static class WebServiceDetails
    {
        public static string BaseUri { get; set; }
    }
}
