/*
 * Performs SFTP operations with SSH.NET against the server, port, user name and password held in
 * static fields of MainWindow. Every operation opens its own SftpClient, connects, checks
 * IsConnected, does one piece of work and disconnects in a finally block, so no connection is
 * shared between calls. Failures are written to the console and shown to the user through
 * NotifyMainWindow. Which exceptions are caught differs per method, and the query methods turn
 * failures into null, false or empty results instead of throwing.
 */
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.Infrastructure
{
    public class SFTPConnector
    {
        /// <summary>
        /// Creates a new, unconnected client on each call. int.Parse throws FormatException for a
        /// non-numeric port, and in methods that call this outside their try block that exception
        /// reaches the caller.
        /// </summary>
        private static SftpClient ConnectionDetails()
        {
            SftpClient client = new SftpClient(MainWindow.sftpServer, int.Parse(MainWindow.sftpPort), MainWindow.sftpUsername, MainWindow.sftpPassword);
            return client;
        }
        /// <summary>
        /// Connection check only: it connects, disconnects and writes the outcome to the console.
        /// It notifies the user when the client is not connected or an InvalidOperationException
        /// occurs, and other exception types pass to the caller.
        /// </summary>
        public static void TestSSHConnection()
        {
            using (var client = ConnectionDetails())
            {
                try
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        Console.WriteLine("SSH klient připojen");
                    }
                    else
                    {
                        Console.WriteLine("SSH klient se nepřipojil");
                        NotifyMainWindow("Error", "SSH client se nepřipojil");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine($"InvalidOperationException: {ex.Message}");
                    NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                }
                finally
                {
                    // Runs on every path, including after a failed Connect, and the using block
                    // then disposes the client.
                    client.Disconnect();
                }
            }
        }
        /// <summary>
        /// Same steps as TestSSHConnection, with SFTP wording in its messages.
        /// </summary>
        public static void TestSFTPConnection()
        {
            using (var client = ConnectionDetails())
            {
                try
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        Console.WriteLine("SFTP klient připojen");
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine($"InvalidOperationException: {ex.Message}");
                    NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                }
                finally
                {
                    client.Disconnect();
                }
            }

        }
        /// <summary>
        /// Creates location/folderName on the server, joined with '/'; for example "/data" and
        /// "reports" give "/data/reports". Only InvalidOperationException is caught here.
        /// </summary>
        public static async Task CreateNewFolder(string location, string folderName)
        {
            using (var client = ConnectionDetails())
            {
                try
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        await client.CreateDirectoryAsync($"{location}/{folderName}");
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine($"InvalidOperationException: {ex.Message}");
                    NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                }
                finally
                {
                    client.Disconnect();
                }
            }
        }
        /// <summary>
        /// Uploads the local file under its own name into the remote folder outputLocation; for
        /// example "C:\in\a.txt" with "/up" becomes "/up/a.txt". If the local file is missing,
        /// File.OpenRead throws an exception this method does not catch.
        /// </summary>
        public static void UploadTheFile(string inputLocation, string outputLocation)
        {
            using (var client = ConnectionDetails())
            {
                try
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        Console.WriteLine("SFTP klient připojen");
                        using (var fileStream = File.OpenRead(inputLocation))
                        {
                            string inputFileName = Path.GetFileName(inputLocation);
                            client.UploadFile(fileStream, $"{outputLocation}/{inputFileName}");
                        }
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine($"InvalidOperationException: {ex.Message}");
                    NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                }
                finally
                {
                    client.Disconnect();
                }
            }
        }
        /// <summary>
        /// Uploads the local file under newName instead of its own name. The true argument lets an
        /// existing remote file with that name be overwritten, and the null callback means no
        /// progress is reported.
        /// </summary>
        public static void UploadTheFile(string inputLocation, string outputLocation, string newName)
        {
            using (var client = ConnectionDetails())
            {
                try
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        Console.WriteLine("SFTP klient připojen");
                        Action<ulong> uploadCallback = null;
                        using (var fileStream = File.OpenRead(inputLocation))
                        {
                            client.UploadFile(fileStream, $"{outputLocation}/{newName}", true, uploadCallback);
                        }
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine($"InvalidOperationException: {ex.Message}");
                    NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                }
                finally
                {
                    client.Disconnect();
                }
            }
        }
        /// <summary>
        /// Uploads an in-memory byte array as outputLocation/newName, with the same overwrite rule
        /// as the renaming UploadTheFile.
        /// </summary>
        public static void UploadByteFile(byte[] data, string outputLocation, string newName)
        {
            using (var client = ConnectionDetails())
            {
                try
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        Console.WriteLine("SFTP klient připojen");
                        Action<ulong> uploadCallback = null;
                        using (var fileStream = new MemoryStream(data))
                        {
                            fileStream.Position = 0; // Reset the stream's position to the beginning
                            client.UploadFile(fileStream, $"{outputLocation}/{newName}", true, uploadCallback);
                        }
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine($"InvalidOperationException: {ex.Message}");
                    NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                }
                finally
                {
                    client.Disconnect();
                }
            }
        }
        /// <summary>
        /// Deletes the remote file at location. An ArgumentException from the delete, or an
        /// InvalidOperationException, is reported and the method then returns normally, while other
        /// exceptions propagate. When the client is not connected, it only logs to the console.
        /// </summary>
        public static async Task DeleteTheFile(string location)
        {
            using (var client = ConnectionDetails())
            {
                using (var source = new CancellationTokenSource())
                {
                    CancellationToken cancellationToken = source.Token;
                    try
                    {
                        client.Connect();
                        if (client.IsConnected)
                        {
                            try
                            {
                                await client.DeleteFileAsync(location, cancellationToken);
                            }
                            catch (ArgumentException ex)
                            {
                                Console.WriteLine($"ArgumentException: {ex.Message}");
                                NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                            }
                        }
                        else
                        {
                            Console.WriteLine("SFTP klient se nepřipojil");
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        Console.WriteLine($"InvalidOperationException: {ex.Message}");
                        NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                    }
                    finally
                    {
                        client.Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// Lists the remote folder. Every exception is caught, and in that case or after a failed
        /// connection the method returns null, so callers must check for null before enumerating.
        /// </summary>
        public static async Task<IEnumerable<Renci.SshNet.Sftp.ISftpFile>> ListFilesInDirectory(string location)
        {
            using (var client = ConnectionDetails())
            {
                IEnumerable<Renci.SshNet.Sftp.ISftpFile> fileList = null;
                try
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        fileList = client.ListDirectory(location);
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Exception: {ex.Message}");
                    NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                }
                finally
                {
                    client.Disconnect();
                }

                // Returned after Disconnect has already run in the finally block.
                return fileList;
            }
        }
        /// <summary>
        /// Reports whether GetAsync finds anything at location. Any exception from the lookup gives
        /// false; only ArgumentException is also shown to the user, and other types are silent. A
        /// client that is not connected only logs before returning false. From Connect, only
        /// InvalidOperationException is caught, and the finally block disconnects before the result
        /// reaches the caller.
        /// </summary>
        public static async Task<bool> CheckFileExists(string location)
        {
            using (var client = ConnectionDetails())
            {
                using (var source = new CancellationTokenSource())
                {
                    CancellationToken cancellationToken = source.Token;
                    try
                    {
                        client.Connect();
                        if (client.IsConnected)
                        {
                            try
                            {

                                var file = await client.GetAsync(location, cancellationToken);
                                if (file != null)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            catch (ArgumentException ex)
                            {
                                Console.WriteLine($"ArgumentException: {ex.Message}");
                                NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                                return false;
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            Console.WriteLine("SFTP klient se nepřipojil");
                            return false;
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        Console.WriteLine($"InvalidOperationException: {ex.Message}");
                        NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                        return false;
                    }
                    finally
                    {
                        client.Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// Downloads the whole remote file into a new MemoryStream, which the caller owns and
        /// closes. It never returns null. On any failure, including a bad port, the error is
        /// reported and the stream comes back empty or holding whatever arrived, with its position
        /// not rewound.
        /// </summary>
        public static async Task<MemoryStream> DownloadIntoMemory(string location)
        {
            MemoryStream memoryStream = new MemoryStream();

            try
            {
                using (var client = ConnectionDetails())
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        Console.WriteLine("SFTP klient připojen");
                        try
                        {
                            client.DownloadFile(location, memoryStream);
                            // Rewinding is needed because DownloadFile leaves the position at the
                            // end of the written data. Without it, a reader starting from Position
                            // would read nothing.
                            memoryStream.Position = 0;
                            string inputFileName = Path.GetFileName(location);
                            // The "Download" notification carries only the file name and is sent
                            // before the caller has used the data.
                            NotifyMainWindow("Download", inputFileName);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"Exception during file download: {ex.Message}");
                            NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                        }
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Unexpected exception: {ex.Message}");
                NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
            }
            return memoryStream;
        }
        /// <summary>
        /// Downloads the remote file and decodes it into a frozen BitmapImage. Returns null when
        /// the client is not connected, when the download or decode fails, or when
        /// ConnectionDetails throws.
        /// </summary>
        public static async Task<BitmapImage> LoadImageIntoMemory(string location)
        {
            BitmapImage bitmapImage = null;

            try
            {
                using (var client = ConnectionDetails())
                {
                    client.Connect();
                    if (client.IsConnected)
                    {
                        Console.WriteLine("SFTP klient připojen");
                        using (var memoryStream = new MemoryStream())
                        {
                            try
                            {
                                client.DownloadFile(location, memoryStream);
                                memoryStream.Position = 0;

                                bitmapImage = new BitmapImage();
                                bitmapImage.BeginInit();
                                bitmapImage.StreamSource = memoryStream;
                                // OnLoad makes EndInit read and decode the whole stream at once.
                                // That lets the using block dispose the MemoryStream afterwards
                                // while the image stays usable.
                                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                                bitmapImage.EndInit();
                                // A frozen image is read-only and can be used from threads other
                                // than the one that built it.
                                bitmapImage.Freeze();
                            }
                            catch (Exception ex)
                            {
                                // A file that does not decode leaves no half-built image behind.
                                bitmapImage = null;
                                Console.WriteLine($"Exception during file download: {ex.Message}");
                                NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("SFTP klient se nepřipojil");
                        NotifyMainWindow("Error", "SFTP client se nepřipojil");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Unexpected exception: {ex.Message}");
                NotifyMainWindow("Error", $"Chyba SFTP konektoru: {ex.Message}");
            }
            return bitmapImage;
        }
        /// <summary>
        /// Shows a notification on the UI thread. Dispatcher.Invoke blocks until HandleNotification
        /// returns, and nothing happens when the current main window is not a MainWindow.
        /// </summary>
        private static void NotifyMainWindow(string type, string message)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification(type, message));
            }
        }
    }
}
