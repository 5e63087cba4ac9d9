/*
 * Loads objednavka item rows from MySQL into a caller-supplied ObservableCollection, attaches
 * download buttons for each item's files, and inserts or updates rows. Like NabidkaItemHandler,
 * both LoadItems overloads funnel into FeedObjednavkaItems, which appends to the given collection.
 * CreateObjednavkaItem stores the value returned by the insert as Id and uploads a generated PDF
 * named "<Id>.pdf" to the objednavky folder, where FeedObjednavkaItems expects it. Unlike the
 * nabidka table, there is no platnost column.
 */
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
    /// Every member is static, so all state lives in the collection and models that callers pass
    /// in.
    /// </summary>
    public class ObjednavkaItemHandler
    {
        /// <summary>
        /// Reads the full table; with no rows the collection comes back untouched, and it is always
        /// the same instance the caller supplied.
        /// </summary>
        public static async Task<ObservableCollection<ObjednavkaItemModel>> LoadItems(ObservableCollection<ObjednavkaItemModel> ObjednavkaItems)
        {
            Dictionary<string, Dictionary<string, string>> objednavkaItems = await MySQLConnector.ReadFullTable(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlObjednavkyItemsTableName);

            if (!objednavkaItems.Any())
            {
                return ObjednavkaItems;
            }

            await FeedObjednavkaItems(ObjednavkaItems, objednavkaItems);

            return ObjednavkaItems;
        }

        /// <summary>
        /// Same as the overload above, but limited to rows whose order_id matches OrderId, with all
        /// columns selected.
        /// </summary>
        public static async Task<ObservableCollection<ObjednavkaItemModel>> LoadItems(ObservableCollection<ObjednavkaItemModel> ObjednavkaItems, string OrderId)
        {
            Dictionary<string, Dictionary<string, string>> objednavkaItems = await MySQLConnector.ReadRowsFromTable(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlObjednavkyItemsTableName, "order_id", OrderId, "*");

            if (!objednavkaItems.Any())
            {
                return ObjednavkaItems;
            }

            await FeedObjednavkaItems(ObjednavkaItems, objednavkaItems);

            return ObjednavkaItems;
        }

        /// <summary>
        /// Builds one model per non-empty row. Its main PDF button is added to Files first, then
        /// one button per name in AdditionalFiles, each awaited in turn, and finally the model is
        /// appended to the caller's collection.
        /// </summary>
        private static async Task<ObservableCollection<ObjednavkaItemModel>> FeedObjednavkaItems(ObservableCollection<ObjednavkaItemModel> ObjednavkaItems, Dictionary<string, Dictionary<string, string>> objednavky)
        {
            

            foreach (Dictionary<string, string> itemData in objednavky.Values)
            {
                if (!itemData.Any()) { continue; }

                ObjednavkaItemModel objednavkaItem = new ObjednavkaItemModel(itemData);

                // For example, Id 7 resolves to "7.pdf" in the objednavky folder; this name must
                // stay in step with the upload in CreateObjednavkaItem.
                string filePath = "//docker/production/documents/objednavky/" + objednavkaItem.Id.ToString() + ".pdf";

                Button file = new Button();
                await CreateObjednavkaFileButton(file, filePath);

                objednavkaItem.Files.Add(file);

                // Only a non-empty AdditionalFilesData string is parsed as JSON. Its entries are
                // file names relative to the objednavky folder.
                if (objednavkaItem.AdditionalFilesData.Any())
                {
                    objednavkaItem.AdditionalFiles = JsonModule.DeserializeIntoList(objednavkaItem.AdditionalFilesData);


                    string extraFilePath = "//docker/production/documents/objednavky/";
                    foreach (string extraFile in objednavkaItem.AdditionalFiles)
                    {
                        Button extraFileButton = new Button();
                        await CreateObjednavkaFileButton(extraFileButton, extraFilePath + extraFile);
                        objednavkaItem.Files.Add(extraFileButton);
                    }
                }

                ObjednavkaItems.Add(objednavkaItem);
            }


            return ObjednavkaItems;
        }

        /// <summary>
        /// Serializes AdditionalFiles first, so the inserted additional_files column reflects the
        /// current list.
        /// </summary>
        public static async Task CreateObjednavkaItem(ObjednavkaItemModel objednavkaItem, string OrderId)
        {
            objednavkaItem.AdditionalFilesData = JsonModule.SerializeDynamic(objednavkaItem.AdditionalFiles);

            // Every value is quoted and passed through EscapeSqlValue; null properties become
            // empty strings.
            string query = $"INSERT INTO `{MySQLDefaults.mysqlObjednavkyItemsTableName}` (`status`, `order_id`, `author`, `vystaveni`, `price_untaxed`, `tax`, `price_taxed`, `additional_files`, `internal_note`, `customer_note`) VALUES ('{EscapeSqlValue(objednavkaItem.StatusRaw)}', '{EscapeSqlValue(OrderId)}', '{EscapeSqlValue(objednavkaItem.AuthorId)}', '{EscapeSqlValue(objednavkaItem.DatumVystaveni)}', '{EscapeSqlValue(objednavkaItem.PriceUntaxed)}', '{EscapeSqlValue(objednavkaItem.Tax)}', '{EscapeSqlValue(objednavkaItem.PriceTaxed)}','{EscapeSqlValue(objednavkaItem.AdditionalFilesData)}', '{EscapeSqlValue(objednavkaItem.InternalNote)}', '{EscapeSqlValue(objednavkaItem.NoteForCustomer)}');";

            objednavkaItem.Id = await MySQLConnector.CustomIncrementalQuery(MySQLDefaults.documentsDatabaseName, query);

            // A zero Id means the insert produced no usable row, so no document is generated.
            if (objednavkaItem.Id == 0) { return; }

            byte[] file;

            // The placeholder PDF text combines the order id and the new Id, for example "Zakázka:
            // 17 | Objednávka: 7".
            file = PDFConstructor.CreateNewPDFByteFile("Zakázka: " + OrderId + " | Objednávka: " + objednavkaItem.Id);

            string uploadFolder = "//docker/production/documents/objednavky/";

            // Upload is skipped when the PDF builder returns null or an empty array.
            if (file != null && file.Length > 0)
            {
                SFTPConnector.UploadByteFile(file, uploadFolder, objednavkaItem.Id.ToString() + ".pdf");
            }
        }

        /// <summary>
        /// Updates status, date, prices, notes and additional_files for the row with this Id.
        /// order_id and author are not touched, and Id goes into the WHERE clause unquoted.
        /// </summary>
        public static async Task UpdateObjednavkaItem(ObjednavkaItemModel objednavkaItem)
        {
            objednavkaItem.AdditionalFilesData = JsonModule.SerializeDynamic(objednavkaItem.AdditionalFiles);

            string query = $"UPDATE `{MySQLDefaults.mysqlObjednavkyItemsTableName}` SET `status` = '{EscapeSqlValue(objednavkaItem.StatusRaw)}', `vystaveni` = '{EscapeSqlValue(objednavkaItem.DatumVystaveni)}', `price_untaxed` = '{EscapeSqlValue(objednavkaItem.PriceUntaxed)}', `tax` = '{EscapeSqlValue(objednavkaItem.Tax)}', `price_taxed` = '{EscapeSqlValue(objednavkaItem.PriceTaxed)}', " +
                $"`internal_note` = '{EscapeSqlValue(objednavkaItem.InternalNote)}', `customer_note` = '{EscapeSqlValue(objednavkaItem.NoteForCustomer)}', `additional_files` = '{EscapeSqlValue(objednavkaItem.AdditionalFilesData)}' WHERE `{MySQLDefaults.mysqlObjednavkyItemsTableName}`.`id` = {objednavkaItem.Id};";

            await MySQLConnector.CustomQuery(MySQLDefaults.documentsDatabaseName, query);
        }

        /// <summary>
        /// Backslashes are doubled before quotes, so a\'b becomes a\\''b. A null value returns
        /// null, which the interpolated query renders as empty text.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value?.ToString().Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Sets up the button's icon, tooltip and borderless look, and attaches a click handler.
        /// Each click checks existence over SFTP, then asks where to save.
        /// </summary>
        public static async Task CreateObjednavkaFileButton(Button button, string path)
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
                // A missing remote file produces an error notification through the main window's
                // dispatcher and ends the click handling.
                if (!await SFTPConnector.CheckFileExists(filePath))
                {
                    MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        mainWindow.HandleNotification("Error", "Soubor nenalezen.");
                    });

                    return;
                }

                SaveFileConstructor saveFileConstructor = new SaveFileConstructor
                {
                    FileName = fileName
                };

                // The remote file is downloaded only after the user confirms a local path.
                // Cancelling just logs a message.
                saveFileConstructor.SavingConfirmed += async (_, savePath) =>
                {
                    MemoryStream ms = await SFTPConnector.DownloadIntoMemory(path);
                    try
                    {
                        // FileMode.Create replaces any existing local file. The in-memory stream
                        // is copied in one ms.Length-sized buffer.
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
                        // Errors while writing the local file are logged and reported to the user,
                        // including the full exception text.
                        Console.WriteLine("Exception during file download: " + ex.Message);

                        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

                        mainWindow.Dispatcher.Invoke(() =>
                        {
                            mainWindow.HandleNotification("Error", "Soubor se nepodařilo stáhnout. Error: " + ex?.ToString());
                        });
                    }

                    // This is logged after both success and a caught failure.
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
