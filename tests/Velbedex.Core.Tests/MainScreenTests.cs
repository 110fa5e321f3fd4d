using System.Collections;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Platform;
using PCLAppConfig;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class MainScreenTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public MainScreenTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task BadgeHeartbeatAndTitleLength()
        {
            // Another user shares a question with user 4 first.
            var bruno = await Api.As(_server, 2);
            var question = await bruno.Ask("Pump leaks");
            await bruno.Send("POST", $"questions/{question}/share", new { recipients = new[] { 4 } });
            var run = Run.Start(_server);

            await run.SignIn(4);

            await Run.Until(() => run.Output.Contains("[badge] 1"));
            await Run.Until(() => Heartbeats().Contains(4));
            await Run.Until(() => Mvx.Resolve<ISettingsManager>().QuestionTitleMaxLength == 100);
        }

        [Fact]
        public async Task HomeShowsBrandingOrNotAndAsks()
        {
            var run = Run.Start(_server);
            await run.SignIn();

            run.Phone.Presenter.OpenTab("Home");
            var home = (HomeViewModel)run.Screen;
            Assert.True(home.BrandingVisible);
            ConfigurationManager.AppSettings["BrandingVisible"] = "false";
            Assert.False(home.BrandingVisible);

            run.Enter("run AskCommand");
            await run.Shown<AskQuestionViewModel>();
        }

        [Fact]
        public async Task SignedOutWhenTheTokenCanNoLongerBeRefreshed()
        {
            var run = Run.Start(_server);
            await run.SignIn();
            Mvx.Resolve<ISettingsManager>().Token = "no-longer-accepted";
            Mvx.Resolve<ISettingsManager>().RefreshToken = "refused";

            run = run.Restart();

            await run.Shown<AuthorisationViewModel>();
            Assert.InRange(run.Output.IndexOf("== MainViewModel =="), 0, run.Output.IndexOf("== AuthorisationViewModel =="));
            await run.SignIn();
        }

        [Fact]
        public async Task RefreshedTokenIsUsedForTheRetryAndRegistersTheDevice()
        {
            var run = Run.Start(_server);
            await run.SignIn();
            var settings = Mvx.Resolve<ISettingsManager>();
            settings.Token = "no-longer-accepted";
            settings.DeviceRegistered = false;
            settings.QuestionTitleMaxLength = 0;

            run = run.Restart();

            settings = Mvx.Resolve<ISettingsManager>();
            await Run.Until(() => settings.QuestionTitleMaxLength == 100 && settings.DeviceRegistered);
            Assert.NotEqual("no-longer-accepted", settings.Token);
            Assert.IsType<MainViewModel>(run.Screen);
        }

        private IDictionary Heartbeats()
        {
            var store = _server.App.Services.GetService(typeof(VelbedexServerApp).Assembly.GetType("VelbedexServer.Store"));
            return (IDictionary)store.GetType().GetField("Heartbeats", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store);
        }
    }
}
