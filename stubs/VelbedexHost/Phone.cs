// Stand-in for the phone and MvvmCross's Android part: sets MvvmCross up as the Android start
// does, registers the platform services, runs App.Initialize and the app start, and feeds the
// user's lines to the screen or to the dialog waiting for an answer.
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Acr.Settings;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Sqlite;
using Plugin.FilePicker;
using Velbedex.Core;
using Velbedex.Core.Contracts.Services;

namespace VelbedexHost
{
    public class Phone
    {
        private readonly ConcurrentQueue<TaskCompletionSource<string>> _questions = new ConcurrentQueue<TaskCompletionSource<string>>();

        private Phone(string dataFolder, bool hasPasscode, TextWriter output)
        {
            Output = output;
            Device = new Device(this, dataFolder, hasPasscode);
            Presenter = new Presenter(this);
        }

        public TextWriter Output { get; }

        public Device Device { get; }

        public Presenter Presenter { get; }

        public static Phone Start(string dataFolder, bool hasPasscode, TextWriter output)
        {
            Directory.CreateDirectory(dataFolder);
            var phone = new Phone(dataFolder, hasPasscode, output);

            MvxSimpleIoCContainer.Initialize();
            Settings.Local = new FileSettings(Path.Combine(dataFolder, "settings.json"));
            Mvx.RegisterSingleton<IMvxSqliteConnectionFactory>(new MvxSqliteConnectionFactory(dataFolder));
            Mvx.RegisterSingleton<IMvxViewDispatcher>(phone.Presenter);
            Mvx.RegisterSingleton<IUserDialogs>(new ConsoleDialogs(phone));
            Mvx.RegisterSingleton<IDeviceService>(phone.Device);
            Mvx.RegisterSingleton<IGetIdentifierService>(phone.Device);
            Mvx.RegisterSingleton<IQrScannerService>(phone.Device);
            Mvx.RegisterSingleton<IStreamService>(phone.Device);
            Mvx.RegisterSingleton<ISecurityService>(phone.Device);
            CrossFilePicker.Current = phone.Device;

            new App().Initialize();
            Mvx.Resolve<IMvxAppStart>().Start();
            return phone;
        }

        /// <summary>
        /// A line the user typed: the answer to a waiting dialog, else a command for the screen.
        /// </summary>
        public void Enter(string line)
        {
            if (_questions.TryDequeue(out var question))
            {
                question.SetResult(line);
            }
            else
            {
                Presenter.Execute(line);
            }
        }

        /// <summary>
        /// Shows a question; the next line the user enters answers it.
        /// </summary>
        public Task<string> Ask(string question)
        {
            var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            _questions.Enqueue(answer);
            Output.WriteLine(question);
            return answer.Task;
        }
    }
}
