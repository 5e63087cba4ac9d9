/*
 * Editor dialog for one item on an order, with a product, an internal check and a customer check,
 * each check having a note. On Loaded it shows BoxStatus and awaits the order and customer lookups
 * to build an "id - name - subject" line. It then fills the form from ExistingValues when given
 * and focuses the product box. Each check is stored as a date string when ticked and an empty
 * string when not. Save validates the product, copies the fields into the shared zadani model,
 * raises GrafikaItem and clears the form loader. Close and Escape raise OverviewCanceled, and
 * OrderId must be set before loading.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro GrafikaOverview.xaml
    /// </summary>

    public partial class GrafikaOverview : UserControl
    {
        #region Declarations

        /// <summary>
        /// Raised on a valid save; the same zadani instance is passed every time, with its fields
        /// overwritten.
        /// </summary>
        public event EventHandler<GrafikaItemModel> GrafikaItem;
        public event EventHandler OverviewCanceled;

        public string OrderId { get; set; }
        public string BoxStatus { get; set; }
        public GrafikaItemModel ExistingValues { get; set; }

        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Reused across saves, so a subscriber that keeps the reference sees later edits.
        /// </summary>
        GrafikaItemModel zadani = new GrafikaItemModel();

        #endregion

        #region Initialization

        public GrafikaOverview()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textblockHeadline.Text = BoxStatus;
            // Awaiting means focus is set only after the details line and any existing values are
            // shown.
            await LoadValues();
            textboxProdukt.Focus();
        }

        private async Task LoadValues()
        {
            var orderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            // The customer lookup depends on the order row's customer value, so the two reads run
            // one after the other.
            var customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", orderData["customer"]);
            textblockOrderDetails.Text = orderData["id"].ToString() + " - " + customerData["name"] + " - " + orderData["subject"];

            if (ExistingValues == null) { return; }
            SetGrafikaItemValues(ExistingValues);
            // The text assignments above fire TextBoxChanged and enable saving; disabling it here
            // keeps an untouched pre-filled form from being saved.
            btnSave.IsEnabled = false;
        }

        private void SetGrafikaItemValues(GrafikaItemModel values)
        {
            textboxProdukt.Text               = values.Produkt;
            textboxInternalCheckNote.Text     = values.InternalCheckNote;
            textboxCustomerCheckNote.Text     = values.CustomerCheckNote;

            // A stored check longer than five characters counts as done and its text becomes the
            // displayed date; an empty string leaves the box unticked and the date blank.
            checkboxInternalCheck.IsChecked = values.InternalCheck.Length > 5;
            if (values.InternalCheck.Length > 5)
                textblockInternalCheckDate.Text = values.InternalCheck;

            checkboxCustomerCheck.IsChecked = values.CustomerCheck.Length > 5;
            if (values.CustomerCheck.Length > 5)
                textblockCustomerCheckDate.Text = values.CustomerCheck;
        }

        #endregion

        #region Methods

        private void NewDictionaries()
        {
            // Notes are copied as typed; only Produkt goes through CheckInput.
            zadani.Produkt               = textboxProdukt.Text;
            zadani.InternalCheckNote     = textboxInternalCheckNote.Text;
            zadani.CustomerCheckNote     = textboxCustomerCheckNote.Text;
            // A check holds its date: the date already shown, or today's for a new check; "" when unchecked.
            zadani.InternalCheck         = checkboxInternalCheck.IsChecked == true ? (textblockInternalCheckDate.Text.Length > 5 ? textblockInternalCheckDate.Text : Tools.TodaysDate()) : "";
            // For example, ticking a new customer check stores Tools.TodaysDate(). Unticking
            // stores an empty string, so the old date is lost and a later re-tick gets the date of
            // that later save.
            zadani.CustomerCheck         = checkboxCustomerCheck.IsChecked == true ? (textblockCustomerCheckDate.Text.Length > 5 ? textblockCustomerCheckDate.Text : Tools.TodaysDate()) : "";
        }

        /// <summary>
        /// Rejects a product that fails Tools.CheckDangerousSymbols or is shorter than two
        /// characters, marking the box red and disabling saving.
        /// </summary>
        private bool CheckInput()
        {
            if (!Tools.CheckDangerousSymbols(textboxProdukt.Text) ||
                    textboxProdukt.Text.Length < 2)
            {
                HandleIncorrectInput(textboxProdukt);
                return false;
            }
            return true;
        }

        #endregion

        #region Validation/Error Handling

        private void ResetError(object inputObject)
        {
            (inputObject as TextBox).BorderBrush = AppDefaults.grayBorder;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            btnSave.IsEnabled = false;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Wired to every text box, including the note boxes, so editing any field enables saving
        /// again.
        /// </summary>
        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Toggling a check only enables saving; the shown date changes only when the item is
        /// reopened after a save.
        /// </summary>
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Cancel listeners are told before the form is removed.
            OverviewCanceled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            if (!CheckInput()) { return; }
            NewDictionaries();
            // Listeners run before ClearFormLoader removes the form.
            GrafikaItem?.Invoke(this, zadani);
            mainWindow.ClearFormLoader();
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                OverviewCanceled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }

        #endregion
    }
}
