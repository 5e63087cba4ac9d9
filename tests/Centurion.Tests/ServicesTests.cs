using System;
using System.Threading.Tasks;
using Centurion_v1._0;
using Centurion_v1._0.Centurion.Infrastructure;
using Xunit;

namespace Centurion.Tests
{
    /// <summary>
    /// The NAS wake-up call and the GitHub reads, against the stand-ins that .ci/run starts
    /// (stubs/start.sh; CENTURION_GITHUB_URL points GitHubUpdater at the GitHub one).
    /// </summary>
    public class ServicesTests
    {
        private const string NasQuery = "/webapi/entry.cgi?api=SYNO.API.Info&version=1&method=query";

        [Fact]
        public async Task WakeUpCallIsTrueOnlyWhereTheNasAnswersTheQuery()
        {
            Assert.True(await APIConnector.WakeUpCall("https://127.0.0.1:5001" + NasQuery));
            Assert.False(await APIConnector.WakeUpCall("https://127.0.0.1:5001" + NasQuery.Replace("method=query", "method=list")));
            Assert.False(await APIConnector.WakeUpCall("https://127.0.0.1:1" + NasQuery));
        }

        [Fact]
        public async Task UpdaterReadsTheVersionAndTheKnownIssuesFromGitHub()
        {
            Assert.True(await GitHubUpdater.CheckVersion());
            Assert.Contains("#### Žádné známé problémy.", await GitHubUpdater.FetchFileContent("KNOWNISSUES.MD"));
            Assert.Empty(await GitHubUpdater.FetchFileContent("MISSING.MD"));
        }
    }
}
