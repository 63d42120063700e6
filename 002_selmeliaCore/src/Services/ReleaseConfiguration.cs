using System;
using selmelia.Core.Contracts;

namespace selmelia.Core.Services
{
    public class ReleaseConfiguration : IConfiguration
    {
        /// <summary>
        /// Fixed endpoints for release builds unless SELMELIA_API_URL (and SELMELIA_AUTH_API_URL) name others; both are built anew on every access.
        /// </summary>
        public Uri AuthApiUrl => new Uri(Environment.GetEnvironmentVariable("SELMELIA_AUTH_API_URL") ?? Environment.GetEnvironmentVariable("SELMELIA_API_URL") ?? "https://auth.vehicle-telemetry.example/");
        
        public Uri ApiUrl => new Uri(Environment.GetEnvironmentVariable("SELMELIA_API_URL") ?? "https://api.vehicle-telemetry.example/");
    }
}
