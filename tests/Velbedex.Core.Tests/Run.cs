// Test helpers: the server stand-in started in-process on 127.0.0.1, and a run of the program
// as the host stand-in starts it, with a fresh data folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using MvvmCross.Core.ViewModels;
using PCLAppConfig;
using Velbedex.Core.Repositories.Common;
using Velbedex.Core.ViewModels;
using VelbedexHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velbedex.Core.Tests
{
    public class Server : IAsyncLifetime
    {
        public WebApplication App { get; private set; }

        public string Url => VelbedexServerApp.BaseUrl(App);

        protected virtual string[] Options => new string[0];

        public async Task InitializeAsync()
        {
            App = VelbedexServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" }.Concat(Options).ToArray());
            await App.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
        }

        public string QrText(int userId) => VelbedexServerApp.CreateQrText(App, userId);
    }

    public class PasscodeServer : Server
    {
        protected override string[] Options => new[] { "--PasscodeEnforced", "true" };
    }

    public sealed class Run
    {
        private readonly StringWriter _output = new StringWriter();

        private Run(Server server, string dataFolder, bool hasPasscode)
        {
            Server = server;
            DataFolder = dataFolder;
            // A new start of the program: the repositories create their tables again.
            typeof(BaseRepository).GetField("_isInitilized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Phone = Phone.Start(dataFolder, hasPasscode, TextWriter.Synchronized(_output));
            ConfigurationManager.AppSettings["SimpleLoginUrl"] = server.Url;
        }

        public Server Server { get; }

        public string DataFolder { get; }

        public Phone Phone { get; }

        public string Output => _output.ToString();

        public IMvxViewModel Screen => Phone.Presenter.Current;

        public static Run Start(Server server, string dataFolder = null, bool hasPasscode = false)
        {
            return new Run(server, dataFolder ?? Path.Combine(Path.GetTempPath(), "velbedex-tests", Guid.NewGuid().ToString("N")), hasPasscode);
        }

        /// <summary>
        /// The same data folder started again, as after closing the app.
        /// </summary>
        public Run Restart() => new Run(Server, DataFolder, Phone.Device.HasPasscode);

        public void Enter(string line) => Phone.Enter(line);

        /// <summary>
        /// Scans the user's QR code on the sign-in screen and waits for the main screen.
        /// </summary>
        public async Task<MainViewModel> SignIn(int userId = 1)
        {
            Enter("run ScanQrCodeCommand");
            Enter(Server.QrText(userId));
            return await Shown<MainViewModel>();
        }

        public async Task<T> Shown<T>() where T : class, IMvxViewModel
        {
            await Until(() => Screen is T);
            return (T)Screen;
        }

        public static async Task Until(Func<bool> condition, int seconds = 15)
        {
            for (var waited = 0; !condition(); waited += 50)
            {
                if (waited > seconds * 1000)
                {
                    throw new TimeoutException("The condition did not come true.");
                }
                await Task.Delay(50);
            }
        }
    }
}
