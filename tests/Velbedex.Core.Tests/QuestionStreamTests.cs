using System.Collections.Generic;
using System.Linq;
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
            var bruno = await Api.As(_server, 2);
            var anna = await Api.As(_server, 1);
            var ids = new List<int>();
            for (var i = 1; i <= 21; i++)
            {
                ids.Add(await bruno.Ask($"Stream question {i:00}", tags: "stream"));
            }
            await bruno.Solve(ids[0], "Done.");
            for (var i = 0; i < 5; i++)
            {
                await bruno.Send("POST", $"questions/{ids[5]}/view");
            }
            await anna.Send("PUT", $"questions/{ids[10]}/follow");
            await anna.Ask("Anna's own stream question", tags: "stream");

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
            await bruno.Ask("Asked after the first load", tags: "stream");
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
}
