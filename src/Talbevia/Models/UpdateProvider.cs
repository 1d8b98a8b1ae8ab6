/*
 * Fetches a JSON version record from a fixed update URL and reports its version, and whether it is
 * newer than the running product. GetNewVersionAsync builds on GetAvailableVersionAsync, and the
 * overloads without a token pass CancellationToken.None.
 */
namespace Talbevia.Models
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Calnolin;
    using Newtonsoft.Json;

    // ReSharper disable UnusedAutoPropertyAccessor.Local
    public class UpdateProvider
    {
        // ReSharper restore UnusedAutoPropertyAccessor.Local
        private const string CheckUrl = "https://updates.example/v1/Talbevia-Trunk/release/version.txt";

        /// <summary>
        /// Deserialization target for the response; only Version is returned to callers.
        /// </summary>
        [Serializable]
        private class VersionInfo
        {
            public string Name { get; set; }
            public Version Version { get; set; }
        }

        public static async Task<Version> GetAvailableVersionAsync(CancellationToken token)
        {
            using (var httpClient = new HttpClient())
            {
                // An error status is reported as such, not parsed as version data.
                var response = await httpClient.GetAsync(CheckUrl, token);
                response.EnsureSuccessStatusCode();
                // Failures in the request, the status check or the parse reach the caller as
                // exceptions.
                var content = await response.Content.ReadAsStringAsync();
                var versionInfo = JsonConvert.DeserializeObject<VersionInfo>(content);
                return versionInfo.Version;
            }
        }

        public static Task<Version> GetAvailableVersionAsync()
        {
            return GetAvailableVersionAsync(CancellationToken.None);
        }

        public static async Task<Version> GetNewVersionAsync(CancellationToken token)
        {
            var availableVersion = await GetAvailableVersionAsync(token);
            // Returns the available version only when it is strictly newer: running 1.2.0 with
            // 1.3.0 available returns 1.3.0, while 1.2.0 against 1.2.0 or 1.1.0 returns null.
            return Product.Current.Version < availableVersion ? availableVersion : null;
        }

        public static Task<Version> GetNewVersionAsync()
        {
            return GetNewVersionAsync(CancellationToken.None);
        }
    }
}
