/*
 * Builds WPF file rows for two sources: every file directly inside a local folder, or one remote
 * file reached over SFTP. Each row is a Grid with two panels. The left panel holds a 32×32 shell
 * icon and the file name. The right panel holds action buttons: open and delete for local files,
 * download and delete for remote ones, with the remote actions going through SFTPConnector. Icons
 * come from the Windows shell through SHGetFileInfo and are turned into a BitmapSource, and the
 * native icon handle is released once the row is built. A file whose icon cannot be produced gets
 * no row and is only logged to the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.Infrastructure
{
    internal class FileLoader
    {
        /// <summary>
        /// Managed mirror of the Win32 SHFILEINFO structure that SHGetFileInfo fills. The fields
        /// must keep this order and these sizes, because the struct is marshalled by layout and its
        /// size is passed as cbFileInfo. CharSet.Auto matches the import below, so both use the
        /// same string width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// Shell call that fills the SHFILEINFO passed by ref. A zero return means failure, and
        /// with SHGFI_ICON the caller owns the icon handle placed in hIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
        /// <summary>
        /// Releases an icon handle returned by SHGetFileInfo once the managed image has been built
        /// from it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// Shell flag values used to build the uFlags argument. SHGFI_LARGEICON is zero, so large
        /// size simply means SHGFI_SMALLICON is absent.
        /// </summary>
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_LARGEICON = 0x000000000;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// Appends one row to outputPanel for each file in directoryPath, without going into
        /// subfolders. A missing directory adds nothing and only writes to the console. Existing
        /// children of the panel are kept, so calling this twice lists the files twice.
        /// </summary>
        public static void LoadFiles(string directoryPath, StackPanel outputPanel)
        {
            if (Directory.Exists(directoryPath))
            {
                // Directory.GetFiles returns full paths. The handlers open and delete by that full
                // path, while only the name part is shown in the label.
                string[] files = Directory.GetFiles(directoryPath);
                Console.WriteLine($"Found {files.Length} files in directory: {directoryPath}");
                foreach (var file in files)
                {
                    // No row or column definitions are set, so both side panels share the single
                    // cell, and their Left and Right alignments push them to opposite edges of the
                    // row.
                    Grid filePanel = new Grid
                    {
                        Margin = new Thickness(5),
                        HorizontalAlignment = HorizontalAlignment.Stretch                        
                    };

                    IntPtr iconHandle;
                    var icon = GetFileIcon(file, true, out iconHandle); // Set to true for large icons
                    // A null icon means both the shell lookup and the default fallback failed, and
                    // the file is then left out of the list.
                    if (icon != null)
                    {
                        StackPanel leftSidePanel = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            HorizontalAlignment = HorizontalAlignment.Left
                        };
                        Image image = new Image
                        {
                            Width = 32, // Set the desired icon width
                            Height = 32, // Set the desired icon height
                            Source = icon
                        };
                        leftSidePanel.Children.Add(image);
                        Label label = new Label
                        {
                            Content = Path.GetFileName(file),
                            Margin = new Thickness(5, 0, 0, 0) // Adjust the margin for better spacing
                        };
                        leftSidePanel.Children.Add(label);
                        StackPanel rightSidePanel = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            HorizontalAlignment = HorizontalAlignment.Right
                        };
                        var openFileBtn = new Button
                        {
                            Content = "Otevřit",
                            Margin = new Thickness(5),
                            Height = 25,
                            Padding = new Thickness(5, 0, 5, 0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Background = Brushes.DodgerBlue,
                            Foreground = Brushes.White,
                            BorderBrush = Brushes.Transparent,
                            BorderThickness = new Thickness(0)
                        };
                        // Each foreach iteration has its own file variable, so every handler opens
                        // the file of its own row rather than the last file listed.
                        openFileBtn.Click += (sender, args) =>
                        {                            
                            // UseShellExecute lets Windows start whatever program is registered
                            // for the file's extension, instead of running the file itself as a
                            // process image.
                            ProcessStartInfo startInfo = new ProcessStartInfo(file)
                            {
                                UseShellExecute = true
                            };
                            try
                            {
                                Process.Start(startInfo);
                            }
                            catch (Exception ex)
                            {
                                // A file removed since the listing, or one with no program to open it.
                                var mainWindow = Application.Current.MainWindow as MainWindow;
                                mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification("Error", "Soubor se nepodařilo otevřít. Error: " + $"{ex}"));
                            }
                        };
                        rightSidePanel.Children.Add(openFileBtn);

                        var deleteBtn = new Button
                        {
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                            Margin = new Thickness(0),
                            Height = 25,
                            Width = 25,
                            Background = AppDefaults.RedButton,
                            BorderBrush = Brushes.Transparent,
                            BorderThickness = new Thickness(0)
                        };
                        WPFConstructors.SetSmallButtonValues(deleteBtn, "close");
                        // Deletion runs only after the user answers Yes in the confirmation box.
                        // On failure the row stays and the error notification carries the full
                        // exception text.
                        deleteBtn.Click += (sender, args) =>
                        {             
                            var mainWindow = Application.Current.MainWindow as MainWindow;
                            if (MessageBox.Show("Opravdu chcete smazat " + file + "?" , "Odstranit soubor", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                            {
                                try
                                {
                                    File.Delete(file);
                                    mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Soubor byl odstraněn."));
                                    // Removal comes after File.Delete and the notification, so a
                                    // row disappears only when the delete call returned without
                                    // throwing.
                                    outputPanel.Children.Remove(filePanel);
                                }
                                catch(Exception ex)
                                {
                                    mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification("Error", "Soubor se nepodařilo odstarnit. Error: " + $"{ex}"));
                                }
                            }                            
                        };
                        rightSidePanel.Children.Add(deleteBtn);

                        filePanel.Children.Add(leftSidePanel);
                        filePanel.Children.Add(rightSidePanel);

                        outputPanel.Children.Add(filePanel);
                        // The image has already been built from the handle, so the native icon is
                        // released here, after the row is in the panel.
                        DestroyIcon(iconHandle);
                    }
                    else
                    {
                        Console.WriteLine("Failed to load icon for file: " + file);
                    }                    
                }
            }
            else
            {
                Console.WriteLine("Directory not found!");
            }
        }
        /// <summary>
        /// Adds a single row for the remote file at path; the full remote path is kept for the SFTP
        /// calls and only its name is shown. The method body itself awaits nothing, and all network
        /// work happens later inside the click handlers.
        /// </summary>
        public static async Task LoadSingleSftpFile(string path, StackPanel outputPanel)
        {
            Grid filePanel = new Grid
            {
                Margin = new Thickness(5),
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            var file = Path.GetFileName(path);

            IntPtr iconHandle;
            // The remote path goes straight to the shell. Because GetFileIcon asks by file
            // attributes, only the name's extension matters.
            var icon = GetFileIcon(path, true, out iconHandle); // Set to true for large icons
            if (icon != null)
            {
                StackPanel leftSidePanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                Image image = new Image
                {
                    Width = 32, // Set the desired icon width
                    Height = 32, // Set the desired icon height
                    Source = icon
                };
                leftSidePanel.Children.Add(image);
                Label label = new Label
                {
                    Content = file,
                    Margin = new Thickness(5, 0, 0, 0) // Adjust the margin for better spacing
                };
                leftSidePanel.Children.Add(label);
                StackPanel rightSidePanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Right
                };
                var downloadFileBtn = new Button
                {
                    Content = "Download",
                    Margin = new Thickness(5),
                    Height = 25,
                    Width = 25,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Background = Brushes.DodgerBlue,
                    Foreground = Brushes.White,
                    BorderBrush = Brushes.Transparent,
                    BorderThickness = new Thickness(0)
                };
                WPFConstructors.SetSmallButtonValues(downloadFileBtn, "download_w");

                // Each click opens a fresh save dialog prefilled with the remote file name, and
                // the chosen local path arrives through SavingConfirmed.
                downloadFileBtn.Click += (sender, e) =>
                {
                    SaveFileConstructor customDialog = new SaveFileConstructor
                    {
                        FileName = file // Set the default filename
                    };

                    // Order of work: confirm the file still exists on the server, download it
                    // whole into memory, then create or overwrite the local file at filePath.
                    customDialog.SavingConfirmed += async (_, filePath) =>
                    {
                        // The whole remote file is held in memory before it is written; a file gone
                        // since the listing is reported, and no local file is written for it.
                        if (!await SFTPConnector.CheckFileExists(path))
                        {
                            var mainWindow = Application.Current.MainWindow as MainWindow;
                            mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification("Error", "Soubor nenalezen."));
                            return;
                        }
                        // DownloadIntoMemory reports its own errors and still returns a non-null
                        // stream, so this code writes whatever that stream holds.
                        var memoryStream = await SFTPConnector.DownloadIntoMemory(path);
                        try
                        {
                            // Download file and save in local location
                            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                            {
                                // The buffer is sized to the whole stream. For example, a
                                // 4,096-byte download gives a 4,096-byte buffer that is read and
                                // written in single calls.
                                byte[] buffer = new byte[memoryStream.Length];
                                memoryStream.Read(buffer, 0, (int)memoryStream.Length);
                                fileStream.Write(buffer, 0, buffer.Length);
                                memoryStream.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"Exception during file download: {ex.Message}");
                            var mainWindow = Application.Current.MainWindow as MainWindow;
                            mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification("Error", "Soubor se nepodařilo stáhnout. Error: " + $"{ex}"));
                        }
                        
                        // Logged after the try block, so this line is written whether or not the
                        // local write succeeded.
                        Console.WriteLine("Saving confirmed. File path: " + filePath);
                    };

                    customDialog.SavingCancelled += (_, args) =>
                    {
                        Console.WriteLine("Saving cancelled.");
                    };

                    // Both handlers are attached before the prompt is shown, so the dialog's
                    // outcome reaches them.
                    customDialog.PromptSavingFile();
                };
                rightSidePanel.Children.Add(downloadFileBtn);

                var deleteFileBtn = new Button
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    Margin = new Thickness(0),
                    Height = 25,
                    Width = 25,
                    Background = AppDefaults.RedButton,
                    BorderBrush = Brushes.Transparent,
                    BorderThickness = new Thickness(0)
                };
                WPFConstructors.SetSmallButtonValues(deleteFileBtn, "close");
                // Same confirm-then-remove flow as for local files, but the deletion runs on the
                // server through DeleteTheFile.
                deleteFileBtn.Click += async (sender, args) =>
                {
                    var mainWindow = Application.Current.MainWindow as MainWindow;
                    if (MessageBox.Show("Opravdu chcete smazat " + file + "?", "Odstranit soubor", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            // DeleteTheFile catches ArgumentException and
                            // InvalidOperationException itself and returns normally after them.
                            // Only other exception types reach the catch below.
                            await SFTPConnector.DeleteTheFile(path);
                            mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Soubor byl odstraněn."));
                            // Runs only after the awaited delete returned, so the row stays in
                            // place while the server call is in progress.
                            outputPanel.Children.Remove(filePanel);
                        }
                        catch (Exception ex)
                        {
                            mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification("Error", "Soubor se nepodařilo odstarnit. Error: " + $"{ex}"));
                        }
                    }
                };
                rightSidePanel.Children.Add(deleteFileBtn);

                filePanel.Children.Add(leftSidePanel);
                filePanel.Children.Add(rightSidePanel);

                outputPanel.Children.Add(filePanel);

                DestroyIcon(iconHandle);
            }
            else
            {
                Console.WriteLine("Failed to load icon for file: " + file);
            }

        }

        /// <summary>
        /// Returns the shell icon for fileName's type and passes the native handle back through
        /// iconHandle, which the caller releases with DestroyIcon. The flags combine as, for
        /// example, large: 0x100 | 0x10 | 0x0 = 0x110, and small: 0x111. When the lookup fails,
        /// both the image and the handle come from GetDefaultIcon instead, which can give null and
        /// a zero handle.
        /// </summary>
        private static BitmapSource GetFileIcon(string fileName, bool largeIcon, out IntPtr iconHandle)
        {
            SHFILEINFO shfi = new SHFILEINFO();
            // SHGFI_LARGEICON is 0; SHGFI_USEFILEATTRIBUTES makes the shell pick the icon from the
            // name's extension without touching the (remote) path.
            uint flags = SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (largeIcon ? SHGFI_LARGEICON : SHGFI_SMALLICON);
            // The size of the managed struct is passed so the shell knows how many bytes it may
            // write into shfi.
            IntPtr ret = SHGetFileInfo(fileName, FILE_ATTRIBUTE_NORMAL, ref shfi, (uint)Marshal.SizeOf(shfi), flags);

            iconHandle = shfi.hIcon;
            // Success needs both a non-zero return and a non-zero handle. If either is missing,
            // the code falls through to the default icon, which overwrites iconHandle.
            if (ret != IntPtr.Zero && iconHandle != IntPtr.Zero)
            {
                BitmapSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                    iconHandle,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                return iconSource;
            }

            // If the specific file type wasn't found, set a default icon
            return GetDefaultIcon(out iconHandle);
        }

        /// <summary>
        /// Fallback icon taken from the shell32.dll file on disk. Unlike GetFileIcon, no
        /// SHGFI_USEFILEATTRIBUTES is passed, so the shell looks at the real file at that path.
        /// </summary>
        private static BitmapSource GetDefaultIcon(out IntPtr iconHandle)
        {
            // Specify the path to an icon file (e.g., a generic document icon)
            string defaultIconPath = @"C:\Windows\System32\shell32.dll";

            // Load the default icon from the shell32.dll library
            SHFILEINFO shfi = new SHFILEINFO();
            uint flags = SHGFI_ICON;
            // The attribute argument of 0 plays no part, because the shell reads it only together
            // with SHGFI_USEFILEATTRIBUTES. The return value is not checked, only the handle.
            SHGetFileInfo(defaultIconPath, 0, ref shfi, (uint)Marshal.SizeOf(shfi), flags);

            // Get the icon handle from the SHFILEINFO structure
            iconHandle = shfi.hIcon;

            // Convert the icon handle to a BitmapSource and use it
            if (iconHandle != IntPtr.Zero)
            {
                BitmapSource iconSource = Imaging.CreateBitmapSourceFromHIcon(
                    iconHandle,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                return iconSource;
            }

            // Null with a zero handle. LoadFiles and LoadSingleSftpFile then skip the file, and
            // GetSystemIcon passes the null on.
            return null;
        }
        /// <summary>
        /// Public helper that gets an icon from a name or extension alone. The native handle is
        /// released before returning, so callers receive only the managed BitmapSource, or null
        /// when both lookups fail.
        /// </summary>
        public static BitmapSource GetSystemIcon(string name)
        {
            IntPtr iconHandle;
            var icon = FileLoader.GetFileIcon(name, true, out iconHandle); // Set to true for large icons

            DestroyIcon(iconHandle);

            return icon;
        }
    }
}
