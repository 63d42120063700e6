/*
 * Supplies the testing endpoints for the auth and main APIs, building a new Uri on every read.
 */
using System;
using selmelia.Core.Contracts;

namespace selmelia.Core.Services
{
    public class StagingConfiguration : IConfiguration
    {
	    public Uri AuthApiUrl => new Uri("https://auth-testing.vendor.example/");
	    
	    public Uri ApiUrl => new Uri("https://api-testing.vendor.example/");
    }
}
