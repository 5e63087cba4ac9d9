/*
 * A form control that creates or edits a NabidkaItemModel record. When ExistingValues is null it
 * starts from OrderId and the network date and hides the file drop panel. Otherwise it fills each
 * field from that record, selects its status and lists the record's PDF and additional files found
 * over SFTP. Saving validates the input, copies the fields into the private nabidka instance and
 * raises NabidkaItem, while the close button or Escape raises OverviewCancelled; both paths then
 * call ClearFormLoader. Files dropped or picked for an existing record are uploaded, appended to
 * its AdditionalFiles list, and the serialized list is written back to the database.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Centurion_v1._0.Centurion.Core.NabidkaItemModel;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class NabidkaOverview : UserControl
    {
        /// <summary>
        /// Raised after a valid save with the nabidka instance, which is created once per control,
        /// so repeated saves pass the same object.
        /// </summary>
        public event EventHandler<NabidkaItemModel> NabidkaItem;
        /// <summary>
        /// Raised by the close button and by Escape, with no data attached.
        /// </summary>
        public event EventHandler OverviewCancelled;

        public string NabidkaId { get; set; }
        /// <summary>
        /// NewDictionaries reads this with int.Parse, so it must hold an integer by save time; when
        /// editing, SetItemValues replaces it with the record's order id.
        /// </summary>
        public string OrderId { get; set; }
        public string BoxStatus { get; set; }

        /// <summary>
        /// Null means a new record. When set, uploads add names to its AdditionalFiles list in
        /// place, so the object passed in sees them too.
        /// </summary>
        public NabidkaItemModel ExistingValues { get; set; }

        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Collects the form values on save and is the object passed to NabidkaItem.
        /// </summary>
        private NabidkaItemModel nabidka = new NabidkaItemModel();

        public NabidkaOverview()
        {
            InitializeComponent();
            // Fields are filled on Loaded, so properties set after construction are already in
            // place.
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textblockHeadline.Text = BoxStatus;
            await LoadValues().ConfigureAwait(true);
            textboxInternalNote.Focus();

            // Filling the fields fires TextBoxChanged, which enables Save. Disabling it here and
            // hooking the combobox only now means loaded values do not count as edits.
            btnSave.IsEnabled = false;
            comboboxStatus.SelectionChanged += ComboboxChanged;
        }

        private async Task LoadValues()
        {
            // The panel is hidden for a new record because uploaded names are built from
            // ExistingValues.Id.
            DragAndDropPanel.Visibility = Visibility.Hidden;

            if (ExistingValues == null)
            {
                LoadFreshValues();
                return;
            }

            DragAndDropPanel.Visibility = Visibility.Visible;

            await SetItemValues(ExistingValues).ConfigureAwait(true);
        }

        private void LoadFreshValues()
        {
            textboxOrder.Text = OrderId;
            textboxVystaveni.Text = ServerTime.GetNetworkDate();
            // A new record has no author to show; NewDictionaries takes the current user's id
            // instead.
            textboxAuthor.Visibility = Visibility.Hidden;
        }

        private async Task SetItemValues(NabidkaItemModel values)
        {
            // The author lookup is awaited before any field is filled, so the whole form waits for
            // it.
            UserItemModel author = new UserItemModel(await App.UserItemHandler.GetUserDataById(values.AuthorId.ToString()).ConfigureAwait(true));
            textblockNabidkaDetails.Text = "Nabídka: " + values.Id.ToString();
            // Replaced so that NewDictionaries saves the record's own order id.
            OrderId = values.OrderId.ToString();
            textboxAuthor.Text = "Vytvořil: " + author.Fullname;
            textboxOrder.Text = values.OrderId.ToString();
            textboxVystaveni.Text = values.DatumVystaveni;
            textboxInternalNote.Text = values.InternalNote;
            textboxCustomerNote.Text = values.NoteForCustomer;
            textboxPlatnost.Text = values.DelkaPlatnosti.ToString();
            textboxPrice.Text = values.PriceUntaxed.ToString();
            textboxTax.Text = values.Tax.ToString();
            await LoadStatus(values.StatusRaw).ConfigureAwait(true);
            await LoadSoubory(values.AdditionalFiles).ConfigureAwait(true);
        }

        private async Task LoadStatus(NabidkaStatus nabidkaStatus)
        {
            // Maps each status to combobox positions 0 to 3 in the order of the cases; an unknown
            // value falls back to 0, like CekaNaSchvaleni.
            switch (nabidkaStatus)
            {
                case NabidkaStatus.CekaNaSchvaleni:
                    comboboxStatus.SelectedIndex = 0;
                    break;
                case NabidkaStatus.Schvaleno:
                    comboboxStatus.SelectedIndex = 1;
                    break;
                case NabidkaStatus.Zamitnuto:
                    comboboxStatus.SelectedIndex = 2;
                    break;
                case NabidkaStatus.Zruseno:
                    comboboxStatus.SelectedIndex = 3;
                    break;
                default:
                    comboboxStatus.SelectedIndex = 0;
                    break;
            }
        }

        private async Task LoadSoubory(List<string> AdditionalFiles)
        {
            // Cleared first, so calls after each upload rebuild the list instead of appending
            // duplicates.
            stackpanelSoubory.Children.Clear();
            // The main document is named by the record id plus .pdf and is listed first, only if
            // it exists on the server.
            string documentpath = "//docker/production/documents/nabidky/" + ExistingValues.Id.ToString() + ".pdf";
            if (await SFTPConnector.CheckFileExists(documentpath))
            {
                await FileLoader.LoadSingleSftpFile(documentpath, stackpanelSoubory);
            }

            // Additional names are relative to the same folder; names with no file on the server
            // are skipped.
            if (AdditionalFiles.Any())
            {
                string path = "//docker/production/documents/nabidky/";
                foreach (var file in AdditionalFiles)
                {
                    if (await SFTPConnector.CheckFileExists(path + file))
                    {
                        await FileLoader.LoadSingleSftpFile(path + file, stackpanelSoubory);
                    }
                }
            }
        }

        private void CalculateTaxedPrice()
        {
            // With either box empty, the taxed fields keep their last values.
            if (textboxPrice.Text == string.Empty || textboxTax.Text == string.Empty)
            {
                return;
            }

            // Input is parsed with the current culture, so the decimal separator follows system
            // settings; a partial or non-numeric value leaves the taxed fields as they are.
            if (!double.TryParse(textboxPrice.Text, out double price) || !double.TryParse(textboxTax.Text, out double tax))
            {
                return;
            }
            // The difference box shows taxed minus untaxed price; for example, if this returns 121
            // for price 100, it shows 21.
            double taxedPrice = TaxesCalculationsHandler.CalculateTaxedPrice(price, tax);

            textboxPriceTaxed.Text = taxedPrice.ToString();
            textboxTaxDiff.Text = (taxedPrice - price).ToString();
        }

        /// <summary>
        /// The checks run in screen order and stop at the first failure, so only one field is
        /// marked red at a time. The notes are not checked here, and tax only when it is filled.
        /// </summary>
        private bool CheckInput()
        {
            // The date only needs to pass the symbol check and have at least six characters; its
            // format is not parsed.
            if (!Tools.CheckDangerousSymbols(textboxVystaveni.Text) || textboxVystaveni.Text.Length < 6)
            {
                HandleIncorrectInput(textboxVystaveni);
                return false;
            }

            if (!Tools.CheckDangerousSymbols(textboxPlatnost.Text) || textboxPlatnost.Text.Length < 1 || !int.TryParse(textboxPlatnost.Text, out _))
            {
                HandleIncorrectInput(textboxPlatnost);
                return false;
            }

            if (!Tools.CheckDangerousSymbols(textboxPrice.Text) || textboxPrice.Text.Length < 1 || !double.TryParse(textboxPrice.Text, out _))
            {
                HandleIncorrectInput(textboxPrice);
                return false;
            }

            // An empty tax box is allowed; a filled one must parse as a double.
            if (textboxTax.Text.Any() && !double.TryParse(textboxTax.Text, out _))
            {
                HandleIncorrectInput(textboxTax);
                return false;
            }

            return true;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            // Save stays disabled until the next text change, which also resets this border.
            inputObject.BorderBrush = AppDefaults.redBorder;
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Runs on every text change and expects the sender to be a TextBox.
        /// </summary>
        private void ResetError(object inputObject)
        {
            (inputObject as TextBox).BorderBrush = AppDefaults.grayBorder;
        }

        private void NewDictionaries()
        {
            nabidka.OrderId = int.Parse(OrderId);
            // The status is read from the selected item's Name, not its index, so these strings
            // must match the item names; any other name saves CekaNaSchvaleni.
            switch ((comboboxStatus.SelectedItem as ComboBoxItem).Name)
            {
                case "CekaNaSchaveleni":
                    nabidka.StatusRaw = NabidkaStatus.CekaNaSchvaleni;
                    break;
                case "Schvaleno":
                    nabidka.StatusRaw = NabidkaStatus.Schvaleno;
                    break;
                case "Zamitnuto":
                    nabidka.StatusRaw = NabidkaStatus.Zamitnuto;
                    break;
                case "Zruseno":
                    nabidka.StatusRaw = NabidkaStatus.Zruseno;
                    break;
                default:
                    nabidka.StatusRaw = NabidkaStatus.CekaNaSchvaleni;
                    break;
            }
            nabidka.DatumVystaveni = textboxVystaveni.Text;
            nabidka.InternalNote = textboxInternalNote.Text;
            nabidka.NoteForCustomer = textboxCustomerNote.Text;
            nabidka.DelkaPlatnosti = int.Parse(textboxPlatnost.Text);
            nabidka.PriceUntaxed = double.Parse(textboxPrice.Text);

            // Tax is only assigned when the box is filled; otherwise nabidka keeps whatever Tax it
            // already holds.
            if (textboxTax.Text.Any())
            {
                nabidka.Tax = double.Parse(textboxTax.Text);
                nabidka.PriceTaxed = double.Parse(textboxPriceTaxed.Text);
            }

            if (textboxPriceTaxed.Text.Any())
            {
                nabidka.PriceTaxed = double.Parse(textboxPriceTaxed.Text);
            }

            // A new record gets the current user as author and no Id; an edit keeps the stored Id,
            // author and file lists so saving does not drop them.
            if (ExistingValues == null)
            {
                nabidka.AuthorId = mainWindow.UserData.Id;
                return;
            }

            nabidka.Id = ExistingValues.Id;
            nabidka.AuthorId = ExistingValues.AuthorId;
            nabidka.Files = ExistingValues.Files;
            nabidka.AdditionalFiles = ExistingValues.AdditionalFiles;
        }

        private async void DragAndDropPanel_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop yields full paths, one per dropped file.
                string[] path = (string[])e.Data.GetData(DataFormats.FileDrop);

                Console.WriteLine("Mam soubor: " + path[0]);

                for (int i = 0; i < path.Count(); i++)
                {
                    string filename = Path.GetFileName(path[i]);
                    // Removes every non-digit from the network time text, so a time printed as
                    // 12:30:05 becomes 123005.
                    string validTime = Regex.Replace(ServerTime.GetNetworkTime().ToString(), @"\D", "");
                    // Builds the stored name as id_digits_filename; for record 15 and a.pdf that
                    // is 15_123005_a.pdf, which keeps repeated uploads of one file apart.
                    string documentName = ExistingValues.Id.ToString() + '_' + validTime + '_' + filename;

                    // Stored in the same folder that LoadSoubory reads.
                    SFTPConnector.UploadTheFile(path[i], @"//docker/production/documents/nabidky", documentName);
                    Dispatcher.Invoke(() =>
                    {
                        mainWindow.HandleNotification("Success", "Soubor přidán.");
                    });

                    // Added in place, so later saves and LoadSoubory see the new name.
                    ExistingValues.AdditionalFiles.Add(documentName);
                }

                // The full list is written once, after all dropped files are added, to the
                // additional_files column of the row whose id matches.
                string serializedList = JsonModule.SerializeDynamic(ExistingValues.AdditionalFiles);
                await MySQLConnector.UpdateTableValue(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlNabidkaItemsTableName, "id", ExistingValues.Id.ToString(), "additional_files", serializedList);
            }

            (sender as Grid).Opacity = 1;
            // Opacity is restored even when the drop held no files, since hovering dimmed the
            // panel.
            await LoadSoubory(ExistingValues.AdditionalFiles);

        }

        /// <summary>
        /// Dims the panel while a drag is over it; leave and drop restore it.
        /// </summary>
        private void DragAndDropPanel_Hover(object sender, DragEventArgs e)
        {
            (sender as Grid).Opacity = 0.5;
        }

        private void DragAndDropPanel_Leave(object sender, DragEventArgs e)
        {
            (sender as Grid).Opacity = 1;
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);

            TextBox box = sender as TextBox;
            // Only the price and tax boxes trigger recalculation; these names must match the
            // control names.
            if (box.Name == "textboxTax" || box.Name == "textboxPrice")
            {
                CalculateTaxedPrice();
            }

            // Any edit enables Save, even one that CheckInput will later reject.
            btnSave.IsEnabled = true;
        }

        private void ComboboxChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Listeners are notified before the form is removed.
            OverviewCancelled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            // On failure the form stays open with the first bad field marked.
            if (!CheckInput())
            {
                return;
            }

            NewDictionaries();
            // Raised before the form is cleared, with the same nabidka instance each time.
            NabidkaItem?.Invoke(this, nabidka);
            mainWindow.ClearFormLoader();
        }

        private async void AddNabidkaFileButton_Clicked(object sender, EventArgs e)
        {
            OpenFileConstructor fileOpen = new OpenFileConstructor();
            // Runs after the user confirms a file and uses the same naming and database update as
            // a drop, for one file at a time.
            fileOpen.LocationConfirmed += async (error, filePath) =>
            {
                string filename = Path.GetFileName(filePath);
                string validTime = Regex.Replace(ServerTime.GetNetworkTime().ToString(), @"\D", "");
                string documentName = ExistingValues.Id.ToString() + '_' + validTime + '_' + filename;


                SFTPConnector.UploadTheFile(filePath, @"//docker/production/documents/nabidky", documentName);
                Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Success", "Podklad přidán.");
                });

                ExistingValues.AdditionalFiles.Add(documentName);

                string serializedList = JsonModule.SerializeDynamic(ExistingValues.AdditionalFiles);
                await MySQLConnector.UpdateTableValue(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlNabidkaItemsTableName, "id", ExistingValues.Id.ToString(), "additional_files", serializedList).ConfigureAwait(true);

                await LoadSoubory(ExistingValues.AdditionalFiles).ConfigureAwait(true);
            };

            // Cancelling the prompt only logs it; nothing is uploaded.
            fileOpen.PromptCancelled += (error, args) =>
            {
                Console.WriteLine("Saving cancelled.");
            };

            fileOpen.PromptOpeningFile();
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape behaves like the close button.
            if (e.Key == Key.Escape)
            {
                OverviewCancelled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }
    }
}
