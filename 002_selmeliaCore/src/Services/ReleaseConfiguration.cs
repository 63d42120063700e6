using System;
using selmelia.Core.Contracts;

namespace selmelia.Core.Services
{
    public class ReleaseConfiguration : IConfiguration
    {
        /// <summary>
        /// Fixed endpoints for release builds; both are built anew on every access.
        /// </summary>
        public Uri AuthApiUrl => new Uri("https://auth.vehicle-telemetry.example/");
        
        public Uri ApiUrl => new Uri("https://api.vehicle-telemetry.example/");
    }
}
