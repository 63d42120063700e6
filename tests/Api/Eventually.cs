using System;
using System.Threading.Tasks;

namespace selmelia.Tests.Api
{
    /// <summary>Waits for what the app's fire-and-forget calls (async void) end in.</summary>
    internal static class Eventually
    {
        public static async Task True(Func<Task<bool>> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(20); !await condition(); await Task.Delay(50))
                if (DateTime.UtcNow > end) throw new TimeoutException("condition not met");
        }

        public static Task True(Func<bool> condition) => True(() => Task.FromResult(condition()));
    }
}
