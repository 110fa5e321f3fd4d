using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class StartTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public StartTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task WithoutTokenSignInOpensThenMainAfterRestart()
        {
            var run = Run.Start(_server);
            Assert.IsType<AuthorisationViewModel>(run.Screen);

            await run.SignIn();

            Assert.IsType<MainViewModel>(run.Restart().Screen);
        }
    }
}
