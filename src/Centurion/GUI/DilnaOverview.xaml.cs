/*
 * Editor dialog for one item attached to an order. On Loaded it shows BoxStatus as the headline,
 * reads the order row and then its customer row to build an "id - name - subject" line, and fills
 * the product box from ExistingValues when that is set. Save validates the product text and fills
 * the shared zadani model with the product, an empty serialized material list and an empty
 * DateTime. It then raises DilnaItem and clears the form loader, while Close and Escape raise
 * OverviewCanceled instead. The host must set OrderId before the control loads.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro DilnaOverview.xaml
    /// </summary>

    public partial class DilnaOverview : UserControl
    {
        #region Declarations

        /// <summary>
        /// Raised on a valid save; subscribers get the same zadani instance each time.
        /// </summary>
        public event EventHandler<DilnaItemModel> DilnaItem;
        public event EventHandler OverviewCanceled;

        public string OrderId { get; set; }
        public string BoxStatus { get; set; }
        /// <summary>
        /// When set, its Produkt pre-fills the form; when null the form starts empty.
        /// </summary>
        public DilnaItemModel ExistingValues { get; set; }

        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Reused across saves: NewDictionaries overwrites its fields instead of creating a new
        /// model.
        /// </summary>
        DilnaItemModel zadani = new DilnaItemModel();

        #endregion

        #region Initialization

        public DilnaOverview()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textblockHeadline.Text = BoxStatus;
            // LoadValues is async void and is not awaited, so focus moves to the product box
            // before the order details arrive.
            LoadValues();
            textboxProdukt.Focus();
        }

        private async void LoadValues()
        {
            var orderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            // The customer lookup is keyed by the order row's customer value, so it runs only
            // after the order read has finished.
            var customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", orderData["customer"]);
            textblockOrderDetails.Text = orderData["id"].ToString() + " - " + customerData["name"] + " - " + orderData["subject"];

            if (ExistingValues == null) { return; }
            SetDilnaItemValues(ExistingValues);
            // Setting the text fires TextBoxChanged, which enables saving; disabling it afterwards
            // means an unchanged pre-filled form cannot be saved.
            btnSave.IsEnabled = false;
        }

        private void SetDilnaItemValues(DilnaItemModel values)
        {
            textboxProdukt.Text               = values.Produkt;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Material is always reset to a serialized empty list and DateTime to an empty string,
        /// whatever ExistingValues held.
        /// </summary>
        private void NewDictionaries()
        {
            zadani.Produkt = textboxProdukt.Text;

            List<string> emptyMaterial = new List<string> { };
            zadani.Material = JsonModule.SerializeDynamic(emptyMaterial);
            zadani.DateTime = "";
        }

        /// <summary>
        /// Rejects text that fails Tools.CheckDangerousSymbols or is shorter than two characters; a
        /// one-letter product, for example, turns the box red and returns false.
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

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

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
            DilnaItem?.Invoke(this, zadani);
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

        private void DilnaItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var currentRowData = dataGridDilnaMaterials.SelectedItem;
        }

        #endregion
    }
}
