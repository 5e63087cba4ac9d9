/*
 * Talks to one GitHub repository through Octokit to compare versions, read files, download an
 * update and open issues. Each method builds its own client with the same address and credentials.
 * CheckVersion reads the first line of the version file into the shared latestVersion field and
 * compares it with the running version. HandleNewVersion downloads every file of the company's
 * folder into the local Updates folder and, only if all of them succeeded, starts Updater.exe and
 * exits. Failures here and in HandleNewIssue are reported through the main window.
 */
using Amazon.DynamoDBv2.Model;
using Octokit;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

using Credentials = Octokit.Credentials;

namespace Centurion_v1._0
{
    public class GitHubUpdater
    {
        //
        // INITIALIZE DATA
        //
        static readonly string currentVersion = AppInfo.version;
        /// <summary>
        /// Starts equal to the current version, so a failed check leaves it unchanged and
        /// CheckVersion reports the app as up to date; a successful check overwrites it for later
        /// calls.
        /// </summary>
        static string latestVersion = currentVersion;

        static readonly string owner = "example-developer";
        static readonly string repo = "Centurion";
        static readonly string changelog = "version.txt";
        static readonly string appFolder = $"/solutions/{AppInfo.company}";
        /// <summary>
        /// Built from the working directory at type initialization, not from the executable's
        /// location.
        /// </summary>
        static readonly string updateFolder = Directory.GetCurrentDirectory() + $"/Updates";

        // CENTURION_GITHUB_URL points the client at another GitHub (e.g. the stand-in in stubs/github); unset = github.com
        static readonly Uri apiAddress = new Uri(Environment.GetEnvironmentVariable("CENTURION_GITHUB_URL") ?? "https://api.github.com/");

        static readonly Credentials tokenAuth = new Credentials("YOUR_GITHUB_TOKEN");

        //
        // CHECK THE VERSION OF APPLICATION
        //
        public static async Task<bool> CheckVersion()
        {
            GitHubClient githubClient = new GitHubClient(new ProductHeaderValue("CenturionCRM"), apiAddress)
            {
                Credentials = tokenAuth
            };
            try
            {
                var fileContents = await githubClient.Repository.Content.GetAllContents(owner, repo, changelog);
                if (fileContents.Count > 0)
                {
                    string content = fileContents[0].Content;
                    // Only the first non-empty line is used, and the "VERSION v" prefix is removed
                    // from it, so the remainder must equal AppInfo.version exactly for the app to
                    // count as current.
                    latestVersion = content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    latestVersion = Tools.RemoveString(latestVersion, $"VERSION v");

                    Console.WriteLine($"First line of {changelog} in {owner}/{repo}:\n{latestVersion}");
                }
                else
                {
                    Console.WriteLine($"File not found: {changelog}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred in AFFR: {ex.Message}");
            }

            // A plain string comparison: any difference, including an older remote value, returns
            // false.
            if (latestVersion != currentVersion)
            {
                return false;
            }
            return true;
        }

        //
        // READ A FILE OF THE REPOSITORY LINE BY LINE (empty when it cannot be read)
        //
        public static async Task<string[]> FetchFileContent(string path)
        {
            GitHubClient githubClient = new GitHubClient(new ProductHeaderValue("CenturionCRM"), apiAddress)
            {
                Credentials = tokenAuth
            };
            try
            {
                var fileContents = await githubClient.Repository.Content.GetAllContents(owner, repo, path);
                // Empty lines, including those produced by "\r\n" pairs, are dropped, so the array
                // does not keep the file's line numbering.
                return fileContents[0].Content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred in FetchFileContent: {ex.Message}");
            }
            // Reached only after an exception, so callers get an empty array rather than null.
            return new string[0];
        }

        //
        // USAGE OF AUTO UPDATE SYSTEM
        //
        public static async Task HandleNewVersion()
        {
            // Existing files in Updates are kept, and downloads with the same name overwrite them.
            if (!Directory.Exists(updateFolder))
            {
                Directory.CreateDirectory(updateFolder);
            }

            GitHubClient githubClient = new GitHubClient(new ProductHeaderValue("CenturionCRM"), apiAddress)
            {
                Credentials = tokenAuth
            };
            // The updater is started only when the listing and every download succeeded.
            bool downloaded = true;
            try
            {
                var contents = await githubClient.Repository.Content.GetAllContents(owner, repo, appFolder);

                // The synchronous WebClient downloads run on a worker thread so the caller's
                // thread is not blocked while files are saved one after another.
                await Task.Run(() =>
                {
                    foreach (var file in contents)
                    {
                        string fileUrl = file.DownloadUrl;
                        string fileName = Path.Combine(updateFolder, file.Name);

                        // Entries without a download URL, such as subfolders, are skipped and do
                        // not clear the downloaded flag.
                        if (fileUrl != null && fileName != null)
                        {
                            try
                            {
                                using (WebClient webClient = new WebClient())
                                {
                                    webClient.DownloadFile(fileUrl, fileName);
                                    // Only the file name, with the folder prefix stripped, goes to
                                    // the log.
                                    fileName = Tools.RemoveString(fileName, updateFolder + $"\\");
                                    Console.WriteLine($"{fileName} downloaded.");
                                }
                            }
                            catch (Exception error)
                            {
                                Console.WriteLine($"An error occurred during file download: {error.Message}");
                                // One failed file does not stop the loop; the remaining files
                                // still download, but the updater will not be started.
                                downloaded = false;
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An error occurred in AFFR: {ex.Message}");
                downloaded = false;
            }

            if (!downloaded)
            {
                NotifyMainWindow("Error", "Aktualizaci se nepodařilo stáhnout.");
                return;
            }

            // Updater.exe is started from the working directory, and the app then exits at once
            // with code 0.
            System.Diagnostics.Process.Start(Directory.GetCurrentDirectory() + $"/Updater.exe");
            Environment.Exit(0);
        }

        //
        // CREATE NEW ISSUE
        //
        public static async void HandleNewIssue(string title, string description)
        {
            // Because this method is async void, callers cannot await it, and failures surface
            // only through the console and the notification.
            var newIssue = new NewIssue(title)
            {
                Body = description,
            };

            var githubClient = new GitHubClient(new ProductHeaderValue("CenturionCRM"), apiAddress)
            {
                Credentials = tokenAuth
            };
            try
            {
                await githubClient.Issue.Create(owner, repo, newIssue);
            }
            catch (Exception ex)
            {
                // A refused ticket (an empty title, for example) or no connection is reported
                // instead of ending the program.
                Console.WriteLine($"An error occurred in HandleNewIssue: {ex.Message}");
                NotifyMainWindow("Error", "Požadavek se nepodařilo odeslat.");
            }
        }

        // Reports to the main window, as the connectors do; a method of its own, so the async
        // methods above need no window types until an error is reported.
        private static void NotifyMainWindow(string type, string message)
        {
            (System.Windows.Application.Current?.MainWindow as MainWindow)?.HandleNotification(type, message);
        }
    }
}
