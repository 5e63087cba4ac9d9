// Stand-in for Updater.exe, which GitHubUpdater.HandleNewVersion starts (no arguments) from the program's folder
// after downloading the new files into Updates/, just before the program exits: it moves Updates/* over the
// program's files and starts the program again.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

string dir = AppContext.BaseDirectory, updates = Path.Combine(dir, "Updates");
foreach (string file in Directory.Exists(updates) ? Directory.GetFiles(updates) : [])
{
    string name = Path.GetFileName(file);
    for (int attempt = 1; ; attempt++)
    {
        try { File.Move(file, Path.Combine(dir, name), true); Console.WriteLine($"{name} updated."); break; }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // the exiting program may still hold its files for a moment
            if (attempt == 60) { Console.WriteLine($"{name} not updated: {e.Message}"); break; }
            Thread.Sleep(500);
        }
    }
}
Process.Start(new ProcessStartInfo(Path.Combine(dir, OperatingSystem.IsWindows() ? "Centurion.exe" : "Centurion")) { WorkingDirectory = dir });
