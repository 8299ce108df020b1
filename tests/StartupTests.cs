using Xunit;

namespace Tests
{
    /// <summary>Jobs J1 to J5: start-up against the server stand-in.</summary>
    public class StartupTests : IClassFixture<Server>
    {
        readonly Server server;
        public StartupTests(Server server) { this.server = server; }

        [Fact]
        public void J1_ClockCheckLoadsHillScene()
        {
            var data = Example.NewDataFolder();
            var output = Example.Run(server.Url, data, "wait 2\nclick EntreScene/guide/Choice\nwait 4\nshow Canvas\nquit\n");
            Assert.Contains("检查时间结果为：True", output);
            Assert.Contains("Canvas: active", output);
        }
    }
}
