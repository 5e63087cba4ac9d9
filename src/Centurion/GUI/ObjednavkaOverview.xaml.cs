using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro ObjednavkaOverview.xaml
    /// </summary>
    public partial class ObjednavkaOverview : UserControl
    {
        // Otevřené událostí:
        // Uzavření okna s odpovědí pokud bylo dáno Save, předání dat z formuláře.
        public event EventHandler<ObjednavkaItemModel> ObjednavkaItem;
        // Uzavření okna v případě, že uživatel v okně klepne na ESC nebo Close
        public event EventHandler OverviewCancelled;
        public string ObjednavkaId { get; set; }
        public string OrderId { get; set; }
        public string BoxStatus { get; set; }

        public ObjednavkaItemModel ExistingValues { get; set; }

        private readonly MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        private readonly ObjednavkaItemModel objednavka = new ObjednavkaItemModel();

        public ObjednavkaOverview()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Nastavení stavu
            textblockHeadline.Text = BoxStatus;
            // Načtení dat (soubory), zajištění vyzrazluzací hodnoty
            await LoadValues();
            // Nastavení focusu
            textboxInternalNote.Focus();
            // Save is disabled only after loading finishes, because filling the text boxes in
            // SetItemValues raises TextBoxChanged, which would enable it. The status handler is
            // attached after this for the same reason, so the selection made by LoadStatus does
            // not count as an edit.
            btnSave.IsEnabled = false;
            // Nastavení událostí pro nastavení enable=true
            comboboxStatus.SelectionChanged += ComboboxChanged;
        }

        /// <summary>
        /// Pokud hodnoty nabídky jsou nahrány hned za sebou
        /// </summary>
        /// <returns></returns>
        private async Task LoadValues()
        {
            // Schování dragndrop panelu, pokud nejde o existující objednávku
            DragAndDropPanel.Visibility = Visibility.Collapsed;
            // A null ExistingValues means a new order. The drop panel stays hidden because
            // uploaded file names and the database row are keyed by ExistingValues.Id.
            if (ExistingValues == null)
            {
                LoadFreshValues();
                return;
            }

            DragAndDropPanel.Visibility = Visibility.Visible;
            await SetItemValues(ExistingValues);
        }

        private void LoadFreshValues()
        {
            textboxOrder.Text = OrderId;
            textboxVystaveni.Text = ServerTime.GetNetworkDate();
            textboxAuthor.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Nastavení hodnot do formuláře v případě, že je načtena existující nabídka
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private async Task SetItemValues(ObjednavkaItemModel values)
        {
            UserItemModel author = new UserItemModel(await UserItemHandler.GetUserDataById(values.AuthorId.ToString()));

            textblockObjednavkaDetails.Text = $"Objednávka: {values.Id}";
            // OrderId is overwritten from the stored order so that NewDictionaries parses the
            // stored value, not whatever the caller set.
            OrderId = values.OrderId.ToString();
            textboxAuthor.Text = $"Vytvořil: {author.Fullname}";
            textboxOrder.Text = values.OrderId.ToString();
            textboxVystaveni.Text = values.DatumVystaveni;
            textboxInternalNote.Text = values.InternalNote;
            textboxCustomerNote.Text = values.NoteForCustomer;
            textboxPrice.Text = values.PriceUntaxed.ToString();
            textboxTax.Text = values.Tax.ToString();
            textboxPriceTaxed.Text = values.PriceTaxed.ToString();
            await LoadStatus(values.StatusRaw);
            await LoadSoubory(values.AdditionalFiles);
        }

        /// <summary>
        /// The combobox index must follow the item order in the XAML. An unknown status falls back
        /// to the first item.
        /// </summary>
        private async Task LoadStatus(ObjednavkaItemModel.ObjednavkaStatus objednavkaStatus)
        {
            switch (objednavkaStatus)
            {
                case ObjednavkaItemModel.ObjednavkaStatus.CekaNaSchvaleni:
                    comboboxStatus.SelectedIndex = 0;
                    break;
                case ObjednavkaItemModel.ObjednavkaStatus.Schvaleno:
                    comboboxStatus.SelectedIndex = 1;
                    break;
                case ObjednavkaItemModel.ObjednavkaStatus.Zamitnuto:
                    comboboxStatus.SelectedIndex = 2;
                    break;
                case ObjednavkaItemModel.ObjednavkaStatus.Zruseno:
                    comboboxStatus.SelectedIndex = 3;
                    break;
                default:
                    comboboxStatus.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the file list from scratch. The main document named after the order id comes
        /// first, then the additional files in list order.
        /// </summary>
        private async Task LoadSoubory(List<string> AdditionalFiles)
        {
            stackpanelSoubory.Children.Clear();
            var documentPath = $"//docker/production/documents/objednavky/{ExistingValues.Id}.pdf";
            if (await SFTPConnector.CheckFileExists(documentPath))
            {
                await FileLoader.LoadSingleSftpFile(documentPath, stackpanelSoubory);
            }

            if (AdditionalFiles.Any())
            {
                string path = "//docker/production/documents/objednavky/";
                foreach (var file in AdditionalFiles)
                {
                    // Entries whose file is not on the server are skipped silently and stay in the
                    // list.
                    if (!await SFTPConnector.CheckFileExists(path + file)) continue;

                    await FileLoader.LoadSingleSftpFile(path + file, stackpanelSoubory);
                }
            }
        }

        private void CalculateTaxedPrice()
        {
            // Recalculates only when both fields hold numbers, parsed with the current culture; a
            // partial or non-numeric value leaves the taxed fields as they are.
            if (textboxPrice.Text == string.Empty || textboxTax.Text == string.Empty) return;
            if (!Double.TryParse(textboxPrice.Text, out double priceUntaxed) || !Double.TryParse(textboxTax.Text, out double tax)) return;
            double priceTaxed = TaxesCalculationsHandler.CalculateTaxedPrice(priceUntaxed, tax);
            textboxPriceTaxed.Text = priceTaxed.ToString();
            // The difference is the tax amount. If the helper returns 1210 for a price of 1000,
            // the field shows 210.
            textboxTaxDiff.Text = (priceTaxed - priceUntaxed).ToString();
        }

        private bool CheckInput()
        {

            // The issue date must pass the symbol check and be at least 6 characters long.
            if (!Tools.CheckDangerousSymbols(textboxVystaveni.Text) || textboxVystaveni.Text.Length < 6)
            {
                HandleIncorrectInput(textboxVystaveni);
                return false;
            }

            if (!Tools.CheckDangerousSymbols(textboxPrice.Text) || textboxPrice.Text.Length < 1 || !Double.TryParse(textboxPrice.Text, out _))
            {
                HandleIncorrectInput(textboxPrice);
                return false;
            }

            // Tax is optional, but when filled it must be a number.
            if (textboxTax.Text.Any() && !Double.TryParse(textboxTax.Text, out _))
            {
                HandleIncorrectInput(textboxTax);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Nastavení chybbového cervneho textu u Textboxu
        /// </summary>
        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            // Save stays disabled until the next text change re-enables it in TextBoxChanged.
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Vrácení chybového Textboxu do normálu
        /// </summary>
        /// <param name="inputObject"></param>
        private void ResetError(object inputObject)
        {
            // Expects a TextBox sender.
            var inputBox = inputObject as TextBox;
            inputBox.BorderBrush = AppDefaults.grayBorder;
        }

        private void NewDictionaries()
        {
            // OrderId must hold integer text. Int32.Parse throws otherwise.
            objednavka.OrderId = Int32.Parse(OrderId);
            switch ((comboboxStatus.SelectedItem as ComboBoxItem).Name)
            {
                case "CekaNaSchaveleni":
                    objednavka.StatusRaw = ObjednavkaItemModel.ObjednavkaStatus.CekaNaSchvaleni;
                    break;
                case "Schvaleno":
                    objednavka.StatusRaw = ObjednavkaItemModel.ObjednavkaStatus.Schvaleno;
                    break;
                case "Zamitnuto":
                    objednavka.StatusRaw = ObjednavkaItemModel.ObjednavkaStatus.Zamitnuto;
                    break;
                case "Zruseno":
                    objednavka.StatusRaw = ObjednavkaItemModel.ObjednavkaStatus.Zruseno;
                    break;
                default:
                    objednavka.StatusRaw = ObjednavkaItemModel.ObjednavkaStatus.CekaNaSchvaleni;
                    break;
            }

            objednavka.DatumVystaveni = textboxVystaveni.Text;
            objednavka.InternalNote = textboxInternalNote.Text;
            objednavka.NoteForCustomer = textboxCustomerNote.Text;
            // CheckInput has made sure the price, and the tax when filled, are numbers.
            objednavka.PriceUntaxed = Double.Parse(textboxPrice.Text);

            // The same objednavka instance is reused across saves. When a field is empty, the
            // value from the previous save stays.
            if (textboxTax.Text.Any())
            {
                objednavka.Tax = Double.Parse(textboxTax.Text);
                objednavka.PriceTaxed = Double.Parse(textboxPriceTaxed.Text);
            }

            if (textboxPriceTaxed.Text.Any())
            {
                objednavka.PriceTaxed = Double.Parse(textboxPriceTaxed.Text);
            }
            
            // Pokud hodnoty existují, pak je nezapisuj znovu
            if (ExistingValues == null)
            {
                // A new order is attributed to the logged-in user.
                objednavka.AuthorId = mainWindow.UserData.Id;
                return;
            }

            // An edited order keeps its id, author and file lists, so they cannot be changed from
            // the form.
            objednavka.Id = ExistingValues.Id;
            objednavka.AuthorId = ExistingValues.AuthorId;
            objednavka.Files = ExistingValues.Files;
            objednavka.AdditionalFiles = ExistingValues.AdditionalFiles;
        }

        /*----------------- Události --------------------*/

        /// <summary>
        /// Událost - přesun souboru v okně (MouseHover -> MouseDrop)
        /// </summary>
        private async void DragAndDropPanel_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are handled. Other data only restores the panel opacity and reloads
            // the list.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                Console.WriteLine("Mam soubor: " + files[0]);
                
                for (int i = 0; i < files.Count(); i++)
                {
                    // Jméno souboru
                    string fileName = System.IO.Path.GetFileName(files[i]);
                    // Jméno souboru - s unikátní zárukou
                    string validTime = Regex.Replace(ServerTime.GetNetworkTime().ToString(), @"\D", "");
                    // Cílová složka je vždy docker/prod/dokumenty/objednavky
                    string targetFile = ExistingValues.Id.ToString() + '_' + validTime + '_' + fileName;
                    // The stored name is order id, then the server time reduced to its digits,
                    // then the original name. This keeps uploads of the same file apart when they
                    // happen at different times.
                    SFTPConnector.UploadTheFile(files[i], @"//docker/production/documents/objednavky", targetFile);
                    // Pro dispatcher a jiné vlákno
                    this.Dispatcher.Invoke(() => { mainWindow.HandleNotification("Success", "Soubor přidán."); });
                    // Přidání nového souboru do objektů k nabídce
                    ExistingValues.AdditionalFiles.Add(targetFile);
                }

                // The whole list is serialized and written to the additional_files column,
                // replacing what was stored. The list must therefore hold every file, not just the
                // new ones.
                var json = JsonModule.SerializeDynamic(ExistingValues.AdditionalFiles);
                await MySQLConnector.UpdateTableValue(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlObjednavkyItemsTableName, "id", ExistingValues.Id.ToString(), "additional_files", json);
            }
            ((Grid)sender).Opacity = 1.0;

            // Reloads the list from the server so that only files that actually exist are shown.
            await LoadSoubory(ExistingValues.AdditionalFiles);
        }

        /// <summary>
        /// Událost - příjem souboru (MouseHover, bez akce)
        /// </summary>
        private void DragAndDropPanel_Hover(object sender, DragEventArgs e)
        {
            ((Grid)sender).Opacity = 0.5;
        }

        /// <summary>
        /// Událost - odchod souboru z Gridu (MouseLeave)
        /// </summary>
        private void DragAndDropPanel_Leave(object sender, DragEventArgs e)
        {
            ((Grid)sender).Opacity = 1.0;
        }

        /// <summary>
        /// Událost - změna textu v textboxech pro formátování chybného vstupu
        /// POUZE pokud byl vstup v minulosti považován za chybný, není volána pokud je vstup původně validní
        /// </summary>
        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Every change clears the red error border, whether or not the box was marked.
            ResetError(sender);
            var element = sender as TextBox;
            // Pokud byla změněna hodnota v DPH, nebo celkového účtu, tak spočítej total
            if (element.Name == "textboxTax" || element.Name == "textboxPrice")
            {
                CalculateTaxedPrice();
            }
            // Any text edit enables Save again, including edits to the note fields.
            btnSave.IsEnabled = true;
        }

        private void ComboboxChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Událost - vyvolaná klepnutím na CLOSE
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is raised before the loader is cleared, so subscribers still see this control
            // in place.
            OverviewCancelled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Událost - uložení hodnot
        /// </summary>
        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            // Invalid input leaves the form open with the offending box marked.
            if (!CheckInput()) return;

            NewDictionaries();
            // Subscribers receive the form's own model instance, which later saves from this form
            // modify.
            ObjednavkaItem?.Invoke(this, objednavka);
            mainWindow.ClearFormLoader();
        }

        private async void AddObjednavkaFileButton_Clicked(object sender, EventArgs e)
        {
            var openFile = new OpenFileConstructor();

            // Runs the same steps as a drop for a single picked file: upload, add it to the list,
            // store the whole list and reload.
            openFile.LocationConfirmed += async (object error, string filePath) =>
            {
                // Jméno souboru
                string fileName = System.IO.Path.GetFileName(filePath);
                // Jméno souboru - s unikátní zárukou
                string validTime = Regex.Replace(ServerTime.GetNetworkTime().ToString(), @"\D", "");
                // Cílová složka je vždy docker/prod/dokumenty/objednavky
                string targetFile = ExistingValues.Id.ToString() + '_' + validTime + '_' + fileName;
                SFTPConnector.UploadTheFile(filePath, @"//docker/production/documents/objednavky", targetFile);
                // Pro dispatcher a jiné vlákno
                this.Dispatcher.Invoke(() => { mainWindow.HandleNotification("Success", "Podklad přidán."); });

                // Přidání nového souboru do objektů k nabídce
                ExistingValues.AdditionalFiles.Add(targetFile);
                var json = JsonModule.SerializeDynamic(ExistingValues.AdditionalFiles);
                await MySQLConnector.UpdateTableValue(MySQLDefaults.documentsDatabaseName, MySQLDefaults.mysqlObjednavkyItemsTableName, "id", ExistingValues.Id.ToString(), "additional_files", json);
                await LoadSoubory(ExistingValues.AdditionalFiles);
            };

            openFile.PromptCancelled += (object error, EventArgs args) =>
            {
                Console.WriteLine("Saving cancelled.");
            };

            // The dialog reports its result only through the two handlers above.
            openFile.PromptOpeningFile();
        }

        /// <summary>
        /// Řešení klepnutí ESC pro zrušení okna.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape behaves like Close and raises the cancel event.
            if (e.Key == Key.Escape)
            {
                OverviewCancelled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }
    }
}
