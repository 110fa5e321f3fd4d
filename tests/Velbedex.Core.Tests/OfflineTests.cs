using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Enums;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class OfflineTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public OfflineTests(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// Job 20: a question, a solution and a comment made offline are kept and sent once the
        /// connection is back and a pass runs (here started the way the user starts one: the
        /// stream's refresh, then opening the question); another user then sees all three.
        /// </summary>
        [Fact]
        public async Task QuestionSolutionAndCommentMadeOfflineReachTheServerWhenBackOnline()
        {
            const string title = "How do I reset the pump controller offline";
            var run = Run.Start(_server);
            await run.SignIn(1);
            try
            {
                run.Enter("offline");
                run.Enter("run ShowAskView");
                await run.Shown<AskQuestionViewModel>();
                run.Enter("set SearchText " + title);
                run.Enter("run EditTagsCommand");
                run.Enter("set Tag pumps,");
                run.Enter("run DoneCommand");
                run.Enter("run NextButtonCommand");
                run.Enter("set IsInPostMode True"); // what the ask view does when it flips to post mode
                run.Enter("set DescriptionText It blinks red after power loss.");
                run.Enter("run NextButtonCommand");

                var stream = await run.Shown<QuestionsViewModel>();
                run.Enter("run RefreshCommand");
                await Run.Until(() => stream.Questions.Any(q => q.Title == title));
                var question = await Open(run, stream, title);

                run.Enter("run NavigateToAddSolutionCommand");
                await run.Shown<AddNewSolutionViewModel>();
                run.Enter("set SolutionText Hold the reset key for ten seconds.");
                run.Enter("run SubmitCommand");
                await Run.Until(() => run.Screen == question && question.Solutions.Count == 1 && !question.IsDataLoading);
                run.Enter("set SelectedTabIndex 1");
                run.Enter("run NavigateToAddPage");
                await run.Shown<AddNewCommentPageViewModel>();
                run.Enter("set CommentText Same here on line 3.");
                run.Enter("run SubmitCommand");
                await Run.Until(() => run.Screen == question);
                run.Enter("back");

                run.Enter("online");
                run.Enter("run RefreshCommand");
                await Run.Until(() => !stream.IsRefreshing && stream.Questions.Any(q => q.Title == title && q.RemoteId != 0));
                question = await Open(run, stream, title);
                await Run.Until(() => question.Solutions.Any(s => s.RemoteId != 0) && question.Comments.Any(c => c.RemoteId != 0));
            }
            finally
            {
                ((Connectivity)CrossConnectivity.Current).IsConnected = true;
            }

            var other = Run.Start(_server);
            await other.SignIn(2);
            other.Phone.Presenter.OpenTab("Questions");
            var otherStream = await other.Shown<QuestionsViewModel>();
            await Run.Until(() => otherStream.Questions.Any(q => q.Title == title));
            var seen = await Open(other, otherStream, title);
            await Run.Until(() => seen.Solutions.Any() && seen.Comments.Any());
            Assert.Equal("Hold the reset key for ten seconds.", seen.Solutions.Single().Description);
            Assert.Equal("<p>Same here on line 3.</p>", seen.Comments.Single().Description);
        }

        /// <summary>
        /// A question drafted online and published offline is published by the next pass (here
        /// the one opening another question runs) and then stored as synchronized, so later
        /// passes do not publish it again.
        /// </summary>
        [Fact]
        public async Task DraftPublishedOfflineIsPublishedByTheNextPass()
        {
            var other = await (await Api.As(_server, 2)).Ask("Valve seat wear", tags: "valves");
            var run = Run.Start(_server);
            await run.SignIn(1);
            var manager = Mvx.Resolve<IQuestionManager>();
            var draft = await manager.CreateQuestionDraftAsync(new QuestionLocalModel
            {
                Title = "Drafted online, posted offline",
                TagRelations = new[] { new TagRelationModel { Tag = "valves" } },
            });
            ((Connectivity)CrossConnectivity.Current).IsConnected = false;
            try
            {
                await manager.PublishQuestionAsync(draft);
            }
            finally
            {
                ((Connectivity)CrossConnectivity.Current).IsConnected = true;
            }

            await Mvx.Resolve<SyncManager>().GetQuestionCompleteAsync(other);
            Assert.Equal(SyncStatusEnum.Synchronized, await Mvx.Resolve<IQuestionsRepository>().GetSyncStatusAsunc(draft.LocalId));
        }

        /// <summary>
        /// The timer under the background pass: a zero interval is refused, a one-shot tick can
        /// start its timer again (as the pass does), and a tick that throws leaves it startable.
        /// </summary>
        [Fact]
        public async Task TimerStartsAgainFromItsTickAndAfterATickThrew()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new Helpers.Timer(TimeSpan.Zero, () => { }));

            var onceTicks = 0;
            Helpers.Timer once = null;
            once = new Helpers.Timer(TimeSpan.FromMilliseconds(10), () => { if (++onceTicks < 3) once.Start(); }, true).Start();
            await Run.Until(() => onceTicks == 3);

            var ticks = 0;
            var throwing = new Helpers.Timer(TimeSpan.FromMilliseconds(10), () => { if (++ticks == 1) throw new InvalidOperationException(); }).Start();
            await Run.Until(() => throwing.Start() != null && ticks > 1);
            throwing.Stop();
        }

        private static async Task<QuestionViewModel> Open(Run run, QuestionsViewModel stream, string title)
        {
            run.Enter($"run QuestionClickCommand Questions {stream.Questions.ToList().FindIndex(q => q.Title == title) + 1}");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => !question.IsDataLoading && question.QuestionTitle == title);
            return question;
        }
    }
}
