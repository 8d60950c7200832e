using System.Configuration;

namespace EvsaNia.http
{
    /// <summary>
    /// The fixed service hosts named in the code. When the appSettings key FixedHostBaseUrl is set
    /// (e.g. "http://127.0.0.1:8080/"), it replaces the scheme and host of each fixed address.
    /// </summary>
    static class FixedHost
    {
        public static string map(string url)
        {
            string baseUrl = ConfigurationManager.AppSettings["FixedHostBaseUrl"];
            if (string.IsNullOrEmpty(baseUrl))
            {
                return url;
            }
            int hostEnd = url.IndexOf('/', url.IndexOf("://") + 3);
            return baseUrl.TrimEnd('/') + url.Substring(hostEnd);
        }
    }
}
