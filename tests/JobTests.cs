/*
 * Tests the business managers' sign-in, monitor, step and history calls against the API that
 * ApiFixture starts. The constructor signs in as anna before each test. Several tests overwrite
 * the shared UserAccount or Constants.API_URL on purpose to force the token-renewal paths, so the
 * Api collection keeps these tests from running in parallel.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welriza.PRINETRA.Business.Helpers;
using Welriza.PRINETRA.Business.Managers;
using Welriza.PRINETRA.Entities.Models;
using Xunit;

namespace Welriza.PRINETRA.Tests
{
    [Collection("Api")]
    public class JobTests
    {
        public JobTests()
        {
            // xUnit builds a new instance for each test, so this sign-in runs before every test
            // and resets the token and password that other tests overwrite.
            Assert.True(AuthenticationManager.Authenticate("anna", "hemligt1"));
        }

        [Fact]
        public void SignInFillsUserAccountAndAWrongPasswordLeavesItAsItWas()
        {
            var token = UserAccount.AccessToken;
            Assert.Equal("anna", UserAccount.Username);
            Assert.Equal("hemligt1", UserAccount.Password);
            Assert.False(string.IsNullOrEmpty(token));

            // A refused sign-in returns false and must leave UserAccount alone, so the earlier
            // user and token stay in place.
            Assert.False(AuthenticationManager.Authenticate("erik", "fel"));
            Assert.Equal("anna", UserAccount.Username);
            Assert.Equal(token, UserAccount.AccessToken);
        }

        [Fact]
        public void MonitorListIsSortedByNameWithStatusImageAndResponseTime()
        {
            var response = MonitorManager.GetMonitors();

            Assert.True(response.IsSuccess);
            // The list comes back ordered by name, so indexes 0 to 2 below pick out the failed,
            // the poor and the on-time monitor.
            Assert.Equal(new[] { "Inloggning", "Kassan", "Startsida" }, response.Data.Select(m => m.name));
            var failed = response.Data[0];
            Assert.Equal(MonitorStatus.FailedChecking, failed.monitorStatus);
            Assert.True(failed.ShowMessage);
            // For a failed check, the response-time text carries the result's message instead of a
            // time.
            Assert.Equal("Tidsgränsen överskreds", failed.totalResponseTime);
            var poor = response.Data[1];
            Assert.Equal(MonitorStatus.Poor, poor.monitorStatus);
            // Backslashes become slashes so the check holds whichever separator the image path is
            // built with.
            Assert.EndsWith("Images/16/yellow.png", poor.imagePath.Replace('\\', '/'));
            Assert.Equal("910 ms", poor.totalResponseTime);
            Assert.False(poor.ShowMessage);
            var onTime = response.Data[2];
            Assert.Equal(3000, onTime.threshold);
            Assert.Equal(MonitorStatus.OnTime, onTime.monitorStatus);
            Assert.Equal("412 ms", onTime.totalResponseTime);
        }

        [Fact]
        public void StepsShowTheirTimeInTheUnitOrThatItIsMissing()
        {
            // The second step of result 16 has no time, so its text reports the time as missing
            // rather than showing a number.
            var response = StepManager.GetSteps(16, "ms");

            Assert.True(response.IsSuccess);
            Assert.Equal(new[] { "120 ms", "(Svarstid saknas)" }, response.Data.Select(s => s.responseTimeStr));
        }

        [Fact]
        public void HistoryGivesTheNewestResultsUpToTheLimit()
        {
            var measurements = MonitorManager.GetMeasurements(1, 3).Data;

            Assert.Equal(new[] { 16, 15, 14 }, measurements.Select(m => m.Id));
            // Completed is parsed from a local time that the API counts back from the current
            // moment, so only a range can be checked.
            Assert.InRange(DateTime.Now - measurements[0].Completed, TimeSpan.FromSeconds(50), TimeSpan.FromMinutes(2));
        }

        [Fact]
        public void UserMonitorsAreTheSignedInUsersOwn()
        {
            var response = MonitorManager.GetUserMonitors();

            Assert.Equal(new[] { "Annas sida" }, response.Data.Select(u => u.Name));
        }

        [Fact]
        public void AnExpiredTokenIsRenewedAndTheCallSucceeds()
        {
            // A token the API never issued gets 401, which makes the manager sign in again with
            // the stored name and password and repeat the call.
            UserAccount.AccessToken = "gammal-token";

            Assert.True(MonitorManager.GetMonitors().IsSuccess);
            Assert.NotEqual("gammal-token", UserAccount.AccessToken);
        }

        [Fact]
        public void WhenSigningInAgainFailsTheUserIsAskedToSignIn()
        {
            UserAccount.AccessToken = "gammal-token";
            // With a wrong stored password the renewal sign-in fails, so the call ends with the
            // sign-in-again message.
            UserAccount.Password = "fel";

            var response = MonitorManager.GetMonitors();

            Assert.False(response.IsSuccess);
            Assert.Equal("Logga in igen!", response.ErrorMessage);
        }

        [Fact]
        public void WhenEvenANewTokenIsRefusedTheCallIsTriedOnceMoreAndTheUserAskedToSignIn()
        {
            var apiUrl = Constants.API_URL;
            // This listener, on the port after the API's, is reached only because
            // Constants.API_URL is pointed at it below.
            var url = $"http://localhost:{new Uri(apiUrl).Port + 1}/";
            var requests = 0;
            using (var listener = new System.Net.HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // Issues a token at each sign-in and refuses every other call.
                Task.Run(() =>
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        Interlocked.Increment(ref requests);
                        if (context.Request.Url.AbsolutePath == "/oauth/token")
                        {
                            var body = Encoding.UTF8.GetBytes("{\"access_token\":\"ny\"}");
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        else
                        {
                            context.Response.StatusCode = 401;
                        }
                        context.Response.Close();
                    }
                });
                Constants.API_URL = url;
                try
                {
                    var response = MonitorManager.GetMonitors();

                    Assert.False(response.IsSuccess);
                    Assert.Equal("Logga in igen!", response.ErrorMessage);
                    // The three requests are the first call, one sign-in and one retry; a second
                    // renewal or another retry would raise the count.
                    Assert.Equal(3, requests);
                }
                finally
                {
                    // Restoring the address in finally keeps later tests pointed at the fixture's
                    // API even when an assertion fails.
                    Constants.API_URL = apiUrl;
                }
            }
        }
    }
}
