using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class QuestionStreamTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public QuestionStreamTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task TabsRefreshLoadMoreAndOpen()
        {
            // Setup as other users: 21 of Bruno's questions, one of them solved, one viewed often,
            // one followed by Anna; and one of Anna's own.
            var bruno = await StreamSetup.SignIn(_server, 2);
            var anna = await StreamSetup.SignIn(_server, 1);
            var ids = new List<int>();
            for (var i = 1; i <= 21; i++)
            {
                ids.Add(await bruno.Ask($"Stream question {i:00}", "stream"));
            }
            var solution = await bruno.Send(HttpMethod.Post, $"questions/{ids[0]}/solutions", new { description = "Done." });
            await bruno.Send(HttpMethod.Put, $"solutions/{solution.GetProperty("id").GetInt32()}/publish");
            for (var i = 0; i < 5; i++)
            {
                await bruno.Send(HttpMethod.Post, $"questions/{ids[5]}/view");
            }
            await anna.Send(HttpMethod.Put, $"questions/{ids[10]}/follow");
            await anna.Ask("Anna's own stream question", "stream");

            var run = Run.Start(_server);
            await run.SignIn(1);
            run.Phone.Presenter.OpenTab("Questions");
            var stream = await run.Shown<QuestionsViewModel>();

            // All: latest activity first (the solved one moved up), twenty a page; "more" appends
            // the second page (offset 1).
            await Run.Until(() => stream.Questions.Count == 20);
            Assert.Equal("Anna's own stream question", stream.Questions[0].Title);
            run.Enter("more");
            await Run.Until(() => stream.Questions.Count == 22);
            Assert.Equal(22, stream.Questions.Select(q => q.RemoteId).Distinct().Count());
            Assert.Equal("Stream question 02", stream.Questions.Last().Title);

            Assert.Equal(new[] { "Anna's own stream question", "Stream question 11" }, await Tab(run, stream, 1, 2));
            Assert.Equal(new[] { "Anna's own stream question" }, await Tab(run, stream, 2, 1));
            Assert.Equal("Stream question 06", (await Tab(run, stream, 3, 20))[0]);
            Assert.DoesNotContain("Stream question 01", await Tab(run, stream, 4, 20));

            // Refresh brings a question asked meanwhile.
            await Tab(run, stream, 0, 20);
            await bruno.Ask("Asked after the first load", "stream");
            run.Enter("run RefreshCommand");
            await Run.Until(() => stream.Questions[0].Title == "Asked after the first load");

            run.Enter("run QuestionClickCommand Questions 2");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => question.QuestionTitle == "Anna's own stream question");
        }

        /// <summary>
        /// Selects a tab as the view does and waits for its first page.
        /// </summary>
        private static async Task<string[]> Tab(Run run, QuestionsViewModel stream, int index, int count)
        {
            run.Enter($"set SelectedCategoryIndex {index}");
            await Run.Until(() => !stream.IsDataLoading && stream.Questions.Count == count);
            return stream.Questions.Select(q => q.Title).ToArray();
        }
    }

    /// <summary>
    /// Setup only: another user's part through the server's API, with a token from a QR code.
    /// </summary>
    internal sealed class StreamSetup
    {
        private readonly HttpClient _http = new HttpClient();
        private readonly string _api;

        private StreamSetup(string url, string token)
        {
            _api = url + "/api/v1/";
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public static async Task<StreamSetup> SignIn(Server server, int userId)
        {
            var code = JsonDocument.Parse(server.QrText(userId)).RootElement.GetProperty("oauth").GetProperty("Android").GetString();
            using var http = new HttpClient();
            var reply = await http.PostAsync(server.Url + "/auth/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["code"] = code,
                ["grant_type"] = "authorization_code",
                ["client_id"] = VelbedexServerApp.DefaultClientId,
                ["redirect_uri"] = server.Url + "/auth/app/jsonp-mobile-auth-helper",
            }));
            var token = JsonDocument.Parse(await reply.EnsureSuccessStatusCode().Content.ReadAsStringAsync()).RootElement.GetProperty("access_token").GetString();
            return new StreamSetup(server.Url, token);
        }

        /// <summary>
        /// Creates and publishes a question; returns its id.
        /// </summary>
        public async Task<int> Ask(string title, params string[] tags)
        {
            var question = await Send(HttpMethod.Post, "questions", new
            {
                title,
                description = $"<p>{title}.</p>",
                tag_relations = tags.Select(tag => new { tag, is_auto = false }),
            });
            var id = question.GetProperty("id").GetInt32();
            await Send(HttpMethod.Put, $"questions/{id}/publish");
            return id;
        }

        public async Task<JsonElement> Send(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, _api + path)
            {
                Content = body == null ? null : new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"),
            };
            var reply = await _http.SendAsync(request);
            return JsonDocument.Parse(await reply.EnsureSuccessStatusCode().Content.ReadAsStringAsync()).RootElement;
        }
    }
}
