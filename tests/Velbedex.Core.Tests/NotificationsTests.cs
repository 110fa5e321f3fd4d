using System.Linq;
using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class NotificationsTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public NotificationsTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task ListLoadMoreMarkReadAndOpenAtQuestionSolutionComment()
        {
            var bruno = await Api.As(_server, 2);
            var ids = await bruno.AskAndAnswer("Fan noise", "Oil the bearing.");
            for (var i = 0; i < 21; i++)
            {
                await bruno.Send("POST", $"questions/{ids.Question}/share", new { recipients = new[] { 1 }, message = "share " + i });
            }
            await bruno.Send("POST", $"solutions/{ids.Solution}/share", new { recipients = new[] { 1 } });
            await bruno.Send("POST", $"solutions/{ids.Solution}/comments", new { description = "Ask [~Anna Berg|id:1] too." });
            await bruno.Send("POST", $"questions/{ids.Question}/comments", new { description = "Any idea, [~Anna Berg|id:1]?" });

            var run = Run.Start(_server);
            await run.SignIn(1);
            run.Phone.Presenter.OpenTab("Notifications");
            var notifications = await run.Shown<NotificationsViewModel>();
            await Run.Until(() => notifications.Notifications.Count == 20 && !notifications.IsDataLoading);
            // A page that does not arrive offline is asked for again.
            run.Enter("offline");
            run.Enter("more");
            run.Enter("online");
            run.Enter("more");
            await Run.Until(() => notifications.Notifications.Count == 24);
            Assert.Equal(new[] { "mention_in_comment", "share_solution", "share_question" },
                notifications.Notifications.Select(n => n.Type).Distinct());

            // Loading marked them all read on the server.
            await notifications.LoadData();
            Assert.True(notifications.AllNotificationRead);
            Assert.All(notifications.Notifications, n => Assert.True(n.IsRead));

            run.Enter("run NotificationClickCommand Notifications 1");
            var commentedQuestion = await run.Shown<QuestionViewModel>();
            await Run.Until(() => commentedQuestion.QuestionTitle == "Fan noise" && commentedQuestion.SelectedTabIndex == 1);
            Assert.Contains("Any idea", Assert.Single(commentedQuestion.Comments).Description);
            run.Enter("back");

            run.Enter("run NotificationClickCommand Notifications 4");
            var shared = await run.Shown<QuestionViewModel>();
            await Run.Until(() => shared.QuestionTitle == "Fan noise" && shared.Solutions.Count == 1);

            // A solution, and a comment on a solution, open the question with the solution on top.
            run.Enter("back");
            run.Enter("run NotificationClickCommand Notifications 3");
            var solution = await run.Shown<SolutionViewModel>();
            await Run.Until(() => !solution.IsDataLoading);
            Assert.Equal("Oil the bearing.", solution.Description);
            run.Enter("back");
            var question = Assert.IsType<QuestionViewModel>(run.Screen);
            await Run.Until(() => question.QuestionTitle == "Fan noise" && !question.IsDataLoading);
            run.Enter("back");

            run.Enter("run NotificationClickCommand Notifications 2");
            var commented = await run.Shown<SolutionViewModel>();
            await Run.Until(() => commented.SelectedTabIndex == 1);
            Assert.Contains("Anna Berg", Assert.Single(commented.Comments).Description);

            // The connection lost: loading more fails quietly and stops.
            await _server.App.StopAsync();
            await notifications.LoadMoreNotifications();
            Assert.False(notifications.IsLoadingMore);
            Assert.Equal(20, notifications.Notifications.Count);
        }
    }
}
