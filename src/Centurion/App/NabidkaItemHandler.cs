/*
 * Loads nabidka item rows from MySQL into a caller-supplied ObservableCollection, builds a
 * download button for each item's files, and writes new or edited items back. Both LoadItems
 * overloads fetch rows, either the whole table or only those matching an order id, and pass them
 * to FeedNabidkaItems, which appends models to the given collection instead of replacing it.
 * CreateNabidkaItem inserts a row, stores the value returned by the insert as the item's Id, and
 * then uploads a generated PDF named after that Id over SFTP. FeedNabidkaItems later looks for a
 * file under that same name. The SFTP existence check and the download happen only when a button
 * is clicked.
 */
using Amazon.CognitoIdentityProvider.Model;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.App
{
    /// <summary>
    /// Every member is static, so the class keeps no state of its own; all state lives in the
    /// collection and models passed in.
    /// </summary>
    public class NabidkaItemHandler
    {
        /// <summary>
        /// An empty result returns the collection unchanged. The returned object is the same
        /// instance that was passed in, so callers can ignore the return value.
        /// </summary>
        public static async Task<ObservableCollection<NabidkaItemModel>> LoadItems(ObservableCollection<NabidkaItemModel> NabidkaItems)
        {
            Dictionary<string, Dictionary<string, string>> nabidkaItems = await MySQLConnector.ReadFullTable(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlNabidkaItemsTableName);

            if (!nabidkaItems.Any())
            { 
                return NabidkaItems; 
            }

            await FeedNabidkaItems(NabidkaItems, nabidkaItems);

            return NabidkaItems;
        }

        /// <summary>
        /// Reads all columns, but only for rows whose order_id equals OrderId; apart from that
        /// filter it behaves like the overload above.
        /// </summary>
        public static async Task<ObservableCollection<NabidkaItemModel>> LoadItems(ObservableCollection<NabidkaItemModel> NabidkaItems, string OrderId)
        {
            Dictionary<string, Dictionary<string, string>> nabidkaItems = await MySQLConnector.ReadRowsFromTable(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlNabidkaItemsTableName, "order_id", OrderId, "*");

            if (!nabidkaItems.Any())
            {
                return NabidkaItems;
            }

            await FeedNabidkaItems(NabidkaItems, nabidkaItems);

            return NabidkaItems;
        }

        /// <summary>
        /// Rows are processed and their file buttons built one after another, because each
        /// CreateNabidkaFileButton call is awaited. Files always gets the main PDF first, followed
        /// by the extra files in the order they are stored, so Files[0] is the main document.
        /// </summary>
        private static async Task<ObservableCollection<NabidkaItemModel>> FeedNabidkaItems(ObservableCollection<NabidkaItemModel> NabidkaItems, Dictionary<string, Dictionary<string, string>> nabidky)
        {
            

            foreach (Dictionary<string, string> itemData in nabidky.Values)
            {
                // A row dictionary with no columns produces no model and is skipped silently.
                if (!itemData.Any()) { continue; }

                NabidkaItemModel nabidkaItem = new NabidkaItemModel(itemData);
                
                // The main PDF is located by Id alone; for example, Id 42 gives "42.pdf" in the
                // nabidky folder, the same name CreateNabidkaItem uploads.
                string filePath = "//docker/production/documents/nabidky/" + nabidkaItem.Id.ToString() + ".pdf";

                Button file = new Button();
                // The button is built even if the file is missing on the server; existence is only
                // checked when the button is clicked.
                await CreateNabidkaFileButton(file, filePath);

                nabidkaItem.Files.Add(file);

                // AdditionalFilesData holds the JSON written by CreateNabidkaItem or
                // UpdateNabidkaItem. Only a non-empty value is deserialized, and each entry is
                // treated as a file name inside the same folder as the main PDF.
                if (nabidkaItem.AdditionalFilesData.Any())
                {
                    nabidkaItem.AdditionalFiles = JsonModule.DeserializeIntoList(nabidkaItem.AdditionalFilesData);

                    string extraFilePath = "//docker/production/documents/nabidky/";
                    foreach (string extraFile in nabidkaItem.AdditionalFiles)
                    {
                        Button extraFileButton = new Button();
                        await CreateNabidkaFileButton(extraFileButton, extraFilePath + extraFile);
                        nabidkaItem.Files.Add(extraFileButton);
                    }
                }

                NabidkaItems.Add(nabidkaItem);
            }


            return NabidkaItems;
        }

        /// <summary>
        /// AdditionalFiles is serialized before the query is built so that the stored
        /// additional_files column matches the in-memory list.
        /// </summary>
        public static async Task CreateNabidkaItem(NabidkaItemModel nabidkaItem, string OrderId)
        {
            nabidkaItem.AdditionalFilesData = JsonModule.SerializeDynamic(nabidkaItem.AdditionalFiles);

            // Each value sits inside single quotes and passes through EscapeSqlValue first; a null
            // property ends up as an empty string literal.
            string query = $"INSERT INTO `{MySQLDefaults.mysqlNabidkaItemsTableName}` (`status`, `order_id`, `author`, `platnost`, `vystaveni`, `price_untaxed`, `tax`, `price_taxed`, `additional_files`, `internal_note`, `customer_note`) VALUES ('{EscapeSqlValue(nabidkaItem.StatusRaw)}', '{EscapeSqlValue(OrderId)}', '{EscapeSqlValue(nabidkaItem.AuthorId)}','{EscapeSqlValue(nabidkaItem.DelkaPlatnosti)}', '{EscapeSqlValue(nabidkaItem.DatumVystaveni)}', '{EscapeSqlValue(nabidkaItem.PriceUntaxed)}', '{EscapeSqlValue(nabidkaItem.Tax)}', '{EscapeSqlValue(nabidkaItem.PriceTaxed)}', '{EscapeSqlValue(nabidkaItem.AdditionalFilesData)}', '{EscapeSqlValue(nabidkaItem.InternalNote)}', '{EscapeSqlValue(nabidkaItem.NoteForCustomer)}');";

            nabidkaItem.Id = await MySQLConnector.CustomIncrementalQuery(MySQLDefaults.documentsDatabaseName, query);

            // An Id of zero is treated as a failed insert, so no PDF is created or uploaded.
            if (nabidkaItem.Id == 0) { return; }

            byte[] file;

            // The new PDF's text combines the order id and the new item Id, for example "Zakázka:
            // 17 | Nabidka: 42".
            file = PDFConstructor.CreateNewPDFByteFile("Zakázka: " + OrderId + " | Nabidka: " + nabidkaItem.Id);

            string uploadFolder = "//docker/production/documents/nabidky/";

            // The upload happens only when the PDF builder returned at least one byte. The file is
            // named "<Id>.pdf", which matches the path FeedNabidkaItems builds.
            if (file != null && file.Length > 0)
            {
                SFTPConnector.UploadByteFile(file, uploadFolder, nabidkaItem.Id.ToString() + ".pdf");
            }
        }

        /// <summary>
        /// Rewrites every editable column of the row selected by Id, but leaves order_id and author
        /// as they are. Id is inserted as a bare number, not a quoted literal.
        /// </summary>
        public static async Task UpdateNabidkaItem(NabidkaItemModel nabidkaItem)
        {
            nabidkaItem.AdditionalFilesData = JsonModule.SerializeDynamic(nabidkaItem.AdditionalFiles);

            string query = $"UPDATE `{MySQLDefaults.mysqlNabidkaItemsTableName}` SET `status` = '{EscapeSqlValue(nabidkaItem.StatusRaw)}', `platnost` = '{EscapeSqlValue(nabidkaItem.DelkaPlatnosti)}', `vystaveni` = '{EscapeSqlValue(nabidkaItem.DatumVystaveni)}', `price_untaxed` = '{EscapeSqlValue(nabidkaItem.PriceUntaxed)}', `tax` = '{EscapeSqlValue(nabidkaItem.Tax)}', `price_taxed` = '{EscapeSqlValue(nabidkaItem.PriceTaxed)}', " +
                $"`internal_note` = '{EscapeSqlValue(nabidkaItem.InternalNote)}', `customer_note` = '{EscapeSqlValue(nabidkaItem.NoteForCustomer)}', `additional_files` = '{EscapeSqlValue(nabidkaItem.AdditionalFilesData)}' WHERE `{MySQLDefaults.mysqlNabidkaItemsTableName}`.`id` = {nabidkaItem.Id};";

            await MySQLConnector.CustomQuery(MySQLDefaults.documentsDatabaseName, query);
        }

        /// <summary>
        /// Doubles backslashes first and then single quotes, so a value like O'Brien\x becomes
        /// O''Brien\\x. A null value returns null, which string interpolation turns into empty
        /// text.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value?.ToString().Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Dresses the given button as an icon-only file link, with the file name as its tooltip,
        /// and attaches a click handler that downloads the file.
        /// </summary>
        public static async Task CreateNabidkaFileButton(Button button, string path)
        {
            string filePath = path;
            string fileName = Path.GetFileName(filePath);

            BitmapSource icon = FileLoader.GetSystemIcon(filePath);

            Image fileIcon = new Image();
            fileIcon.Source = icon;
            fileIcon.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            button.Content = fileIcon;
            button.ToolTip = fileName;
            button.Background = Brushes.Transparent;
            button.BorderThickness = new Thickness(0);

            button.Click += async (sender, e) =>
            {
                // If the file is missing on the SFTP server, an error notification is shown
                // through the main window's dispatcher and no save dialog opens.
                if (!await SFTPConnector.CheckFileExists(filePath))
                {
                    MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.HandleNotification("Error", "Soubor nenalezen.");
                    });

                    return;
                }

                // The save dialog is prefilled with the remote file name. Both handlers are
                // attached before PromptSavingFile so that either outcome is observed.
                SaveFileConstructor saveFileConstructor = new SaveFileConstructor
                {
                    FileName = fileName
                };

                saveFileConstructor.SavingConfirmed += async (_, savePath) =>
                {
                    // The whole remote file is loaded into memory, and only after the user has
                    // picked a local path.
                    MemoryStream ms = await SFTPConnector.DownloadIntoMemory(path);
                    try
                    {
                        // FileMode.Create overwrites any existing file at savePath. The buffer is
                        // sized to ms.Length and written in one call.
                        using (FileStream fs = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                        {
                            byte[] buffer = new byte[ms.Length];
                            ms.Read(buffer, 0, (int)ms.Length);
                            fs.Write(buffer, 0, buffer.Length);
                            ms.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures while opening or writing the local file are logged to the
                        // console and shown to the user with the full exception text.
                        Console.WriteLine("Exception during file download: " + ex.Message);

                        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            mainWindow.HandleNotification("Error", "Soubor se nepodařilo stáhnout. Error: " + ex?.ToString());
                        });
                    }

                    // This line is logged whether or not the write succeeded.
                    Console.WriteLine("Saving confirmed. File path: " + savePath);
                };

                saveFileConstructor.SavingCancelled += (_, args) =>
                {
                    Console.WriteLine("Saving cancelled.");
                };

                saveFileConstructor.PromptSavingFile();
            };
        }
    }
}
