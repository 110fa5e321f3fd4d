// Test helpers: the server stand-in started in-process on 127.0.0.1, a run of the program
// as the host stand-in starts it, with a fresh data folder, and other users' setup through the
// server's API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;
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

    /// <summary>
    /// Setup only: another seed user's part, through the server stand-in's HTTP API with a token
    /// from the QR code exchange.
    /// </summary>
    public sealed class Api
    {
        private readonly HttpClient _http;

        private Api(Server server, string token)
        {
            _http = new HttpClient { BaseAddress = new Uri(server.Url + "/api/v1/") };
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public static async Task<Api> As(Server server, int userId)
        {
            return new Api(server, await Token(server, server.QrText(userId)));
        }

        /// <summary>
        /// Exchanges the code of a QR text for an access token, which uses the code up.
        /// </summary>
        public static async Task<string> Token(Server server, string qrText)
        {
            var code = JsonDocument.Parse(qrText).RootElement.GetProperty("oauth").GetProperty("Android").GetString();
            using var http = new HttpClient();
            var reply = await http.PostAsync(server.Url + "/auth/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["code"] = code,
                ["grant_type"] = "authorization_code",
                ["client_id"] = VelbedexServerApp.DefaultClientId,
            }));
            return JsonDocument.Parse(await Succeeded(reply, "token")).RootElement.GetProperty("access_token").GetString();
        }

        public async Task<JsonElement> Send(string method, string path, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            if (body != null)
            {
                request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            }
            return JsonDocument.Parse(await Succeeded(await _http.SendAsync(request), $"{method} {path}")).RootElement;
        }

        /// <summary>
        /// Creates and publishes a question; returns its id. Without a description, the title
        /// is the description's sentence.
        /// </summary>
        public async Task<int> Ask(string title, string description = null, params string[] tags)
        {
            var id = (await Send("POST", "questions", new
            {
                title,
                description = description ?? $"<p>{title}.</p>",
                tag_relations = tags.Select(tag => new { tag, is_auto = false }),
            })).GetProperty("id").GetInt32();
            await Send("PUT", $"questions/{id}/publish");
            return id;
        }

        /// <summary>
        /// Creates and publishes a solution; returns its id.
        /// </summary>
        public async Task<int> Solve(int questionId, string description)
        {
            var id = (await Send("POST", $"questions/{questionId}/solutions", new { description })).GetProperty("id").GetInt32();
            await Send("PUT", $"solutions/{id}/publish");
            return id;
        }

        /// <summary>
        /// A published question with a published solution; returns their ids.
        /// </summary>
        public async Task<(int Question, int Solution)> AskAndAnswer(string title, string answer)
        {
            var question = await Ask(title, "<p>" + title + " details</p>");
            return (question, await Solve(question, answer));
        }

        public async Task Upload(string path, string name, byte[] bytes)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", name } };
            await Succeeded(await _http.PostAsync(path, form), $"POST {path}");
        }

        public async Task<int> Comment(string post, string description)
        {
            return (await Send("POST", $"{post}/comments", new { description })).GetProperty("id").GetInt32();
        }

        public async Task<List<JsonElement>> Notifications() =>
            (await Send("GET", "notifications?ignore_read=false&offset=0&limit=100")).GetProperty("items").EnumerateArray().ToList();

        private static async Task<string> Succeeded(HttpResponseMessage reply, string what)
        {
            var text = await reply.Content.ReadAsStringAsync();
            Assert.True(reply.IsSuccessStatusCode, $"{what}: {text}");
            return text;
        }
    }
}
