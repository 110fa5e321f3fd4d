using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class SignInTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public SignInTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task QrCodeSignsInAndRegistersTheDevice()
        {
            var run = Run.Start(_server);

            await run.SignIn(2);

            // The device is registered on the OAuth session behind the new token.
            var token = Mvx.Resolve<ISettingsManager>().Token;
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var session = JObject.Parse(await http.GetStringAsync(_server.Url + "/api/v1/users/2/oauth-clients/session"));
                Assert.Equal("VelbedexHost", (string)session["model_name"]);
            }
            Assert.True(Mvx.Resolve<ISettingsManager>().DeviceRegistered);
        }

        /// <summary>
        /// A server that answers 401 again after a successful token refresh: the call is retried
        /// once and ends as a failure instead of refreshing without end.
        /// </summary>
        [Fact]
        public async Task A401AfterASuccessfulRefreshEndsTheCall()
        {
            var refreshes = 0;
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            await using var refusing = builder.Build();
            refusing.MapPost("/auth/oauth2/token", () => Results.Json(new { access_token = "fresh" + ++refreshes, expires_in = 3600 }));
            refusing.MapFallback(context => { context.Response.StatusCode = 401; return Task.CompletedTask; });
            await refusing.StartAsync();
            Run.Start(_server);
            var settings = Mvx.Resolve<ISettingsManager>();
            settings.ShortBaseUrl = VelbedexServerApp.BaseUrl(refusing) + "/";
            settings.BaseUrl = settings.ShortBaseUrl + "api/v1/";
            settings.DeviceRegistered = true;

            var call = Mvx.Resolve<IVelbedexApiService>().GetWebSettings();
            Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));
            Assert.False((await call).IsSuccessful);
            Assert.Equal(1, refreshes);
        }

        [Fact]
        public async Task EmailAndPasswordSignIn()
        {
            var run = Run.Start(_server);
            var authorisation = (AuthorisationViewModel)run.Screen;
            Assert.True(authorisation.SimleLoginEnabled);

            run.Enter("run ChangeLoginMethod");
            Assert.True(authorisation.IsInSimpleLoginMode);
            run.Enter("set Login chiara.dahl@example.test");
            run.Enter("set Password chiara-pass-3");
            run.Enter("run SimpleLoginCommand");

            await run.Shown<MainViewModel>();
            Assert.True(Mvx.Resolve<ISettingsManager>().DeviceRegistered);
        }

        [Fact]
        public async Task MistakesEndInAlerts()
        {
            var usedTwice = _server.QrText(3);
            await Api.Token(_server, usedTwice);
            var run = Run.Start(_server);

            run.Enter("run ScanQrCodeCommand");
            run.Enter("");
            run.Enter("run ScanQrCodeCommand");
            run.Enter("{ not a QR code");
            await Run.Until(() => run.Output.Split("[alert] authorisation_alert_parsingDataErrorMessage").Length == 3);

            run.Enter("run ScanQrCodeCommand");
            run.Enter(usedTwice);
            await Run.Until(() => run.Output.Contains("[alert] qrScanner_expiredError"));

            run.Enter("run ChangeLoginMethod");
            run.Enter("set Login chiara.dahl@example.test");
            run.Enter("set Password wrong");
            run.Enter("run SimpleLoginCommand");
            await Run.Until(() => run.Output.Split("[alert] qrScanner_expiredError").Length == 3);

            Assert.False(((AuthorisationViewModel)run.Screen).IsInSimpleLoginMode);
            Assert.IsType<AuthorisationViewModel>(run.Screen);
        }
    }

    public class PasscodeTests : IClassFixture<PasscodeServer>
    {
        private readonly PasscodeServer _server;

        public PasscodeTests(PasscodeServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task DeviceWithoutPasscodeGetsTheSecurityScreenThenTheMainScreen()
        {
            var run = Run.Start(_server);

            await run.SignIn();

            Assert.True(Mvx.Resolve<ISettingsManager>().IsSecurityCheckNeeded);
            var security = run.Output.IndexOf("== SecurityViewModel ==");
            Assert.InRange(security, 0, run.Output.IndexOf("== MainViewModel =="));
            run.Enter("back");
            await run.Shown<SecurityViewModel>();
            run.Enter("run NavigateToMainView");
            await run.Shown<MainViewModel>();
        }
    }
}
