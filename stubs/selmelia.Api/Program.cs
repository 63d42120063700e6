// Stand-in for the selmelia web API hosts (auth and api): starts the in-memory server; port from the first argument, SELMELIA_API_PORT, or 5080.
using System;
using System.Threading;

namespace selmelia.Api
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SELMELIA_API_PORT") ?? "5080");
            using var api = ApiStandIn.Start(port);
            Console.WriteLine($"selmelia API stand-in listening on {api.Url} (user {api.Email})");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
