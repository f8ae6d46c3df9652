using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Welriza.PRINETRA.Business.Helpers;
using Xunit;

namespace Welriza.PRINETRA.Tests
{
    /// <summary>
    /// Starts the API stand-in from stubs/ with the tests' own data.json on the address that the
    /// program's WelriZa.config names, and stops it after the tests.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        private readonly Process process;

        public ApiFixture()
        {
            var url = Constants.API_URL;
            var api = typeof(ApiFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "PrinetraApi").Value;
            var startInfo = new ProcessStartInfo("dotnet");
            foreach (var argument in new[] { api, Path.Combine(AppContext.BaseDirectory, "data.json"),
                "--urls", url.TrimEnd('/'), "--Logging:LogLevel:Default=Warning" })
            {
                startInfo.ArgumentList.Add(argument);
            }
            process = Process.Start(startInfo);
            using (var client = new HttpClient())
            {
                for (var tries = 0; ; tries++)
                {
                    try
                    {
                        client.GetAsync(url + "monitors/all").Wait();
                        return;
                    }
                    catch (AggregateException) when (tries < 150 && !process.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// UserAccount, the monitor history and the config file are shared, so these tests run one at a time.
    /// </summary>
    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
