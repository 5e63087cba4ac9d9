using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Centurion_v1._0;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Infrastructure;
using Xunit;

namespace Centurion.Tests
{
    /// <summary>
    /// The parts of sign-in, the dashboard, the user's own settings and the support ticket that run
    /// without WPF, against the MariaDB and the GitHub stand-in that .ci/run starts.
    /// </summary>
    public class SignInAndSettingsTests : DatabaseTests
    {
        [Fact]
        public async Task SignInFindsTheSeededAdminWithTheAdminMenusLevel()
        {
            // MainWindow.LogIn: an existing row skips the first sign-in; LoadPermissions: level > 2 shows the admin menu
            Assert.True(await MySQLConnector.CheckItemExists(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", "admin"));
            Assert.True(Convert.ToInt32((await UserItemHandler.GetUserDataByUsername("admin"))["permission_level"]) > 2);
        }

        [Fact]
        public async Task TestSettingTickedInUserSettingsIsReadBackTicked()
        {
            string username = "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
            await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName,
                "INSERT INTO `users` (`username`, `fullname`, `status`, `permission_level`) VALUES (@value, 'Nový uživatel', '1', '0');", username);

            // UserSettings.Checkbox_Clicked, then the check LoadUserSettings makes
            var data = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", username);
            Dictionary<string, string> sets = JsonModule.DeserializeIntoDictionary(data["personal_settings"]);
            sets[Tools.RemoveString("checkboxUserTestSettings", "checkboxUser")] = true.ToString().ToLower();
            await MySQLConnector.UpdateTableValue(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", username, "personal_settings", JsonModule.SerializeDictionary(sets));

            var user = await UserItemHandler.GetUserDataByUsername(username);
            Assert.Equal("true", JsonModule.DeserializeIntoDynamic(user["personal_settings"]).TestSettings.ToString());
        }

        [Fact]
        public async Task SupportTicketBecomesAGitHubIssue()
        {
            string title = "Nejde tisk " + Guid.NewGuid().ToString("N");
            GitHubUpdater.HandleNewIssue(title, "Tiskárna hlásí chybu.\nPo restartu také.");

            // the stand-in keeps the issues it takes in stubs/github/issues.jsonl (or where GITHUB_ISSUES says)
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "github"))) dir = Path.GetDirectoryName(dir);
            string issues = Environment.GetEnvironmentVariable("GITHUB_ISSUES") ?? Path.Combine(dir, "stubs", "github", "issues.jsonl");
            for (int i = 0; i < 50 && !(File.Exists(issues) && File.ReadLines(issues).Any(l => l.Contains(title))); i++) await Task.Delay(100);
            Assert.Contains(File.ReadLines(issues), l => l.Contains(title) && l.Contains("Po restartu také."));
        }
    }
}
