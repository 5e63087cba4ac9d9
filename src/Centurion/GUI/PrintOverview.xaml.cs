/*
 * A user control that shows one order's heading from the database and lets the user enter a
 * product and quantity, which it hands back through an event. On load it shows BoxStatus as the
 * headline. It then reads the order row by OrderId and, from that row's customer value, the
 * customer row. When ExistingValues is set, it fills the boxes from it. Save checks the product
 * box, fills the shared zadani model and raises PrintItem, while Close and Escape raise
 * OverviewCanceled. Each of these three paths then calls ClearFormLoader on the main window.
 * OrderId, BoxStatus and ExistingValues need to be set before the control loads.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI {
    public partial class PrintOverview : UserControl {
        //události do main
        public event EventHandler<PrintItemModel> PrintItem;
        public event EventHandler OverviewCanceled;
        //properties
        public string OrderId { get; set; }
        public string BoxStatus { get; set; }
        public PrintItemModel ExistingValues { get; set; }


        /// <summary>
        /// Taken once, when the control is built, from the application's main window; save, close
        /// and Escape call ClearFormLoader on it.
        /// </summary>
        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// One instance is reused, so each Save overwrites its fields and passes the same object to
        /// PrintItem.
        /// </summary>
        PrintItemModel zadani = new PrintItemModel();

        public PrintOverview() {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            textblockHeadline.Text = BoxStatus;
            LoadValues();

            textboxProdukt.Focus();
        }
        /// <summary>
        /// The order row is read first because its "customer" value is the key for the customer
        /// lookup. The details line joins order id, customer name and subject, for example "12 -
        /// name - subject".
        /// </summary>
        private async void LoadValues() {
            Dictionary<string, string> orderData = await MySQLConnector.ReadRowFromTable(
                MySQLDefaults.ordersDatabaseName,
                MySQLDefaults.mysqlActiveOrdersTableName,
                "id",
                OrderId);

            Dictionary<string, string> customerData = await MySQLConnector.ReadRowFromTable(
                MySQLDefaults.appIdentitiesDatabaseName,
                MySQLDefaults.mysqlCustomersTableName,
                "id",
                orderData["customer"]);

            textblockOrderDetails.Text = orderData["id"].ToString() + " - " + customerData["name"] + " - " + orderData["subject"];

            if (ExistingValues == null) return;

            SetPrintItemValues(ExistingValues);
            // Filling the fields fires TextChanged on the product and quantity boxes, which enables Save;
            // disabling it here afterwards keeps an unedited item from being saved again.
            btnSave.IsEnabled = false;
        }
        private void SetPrintItemValues(PrintItemModel values) {
            textboxProdukt.Text = values.Produkt;
            textboxMnozstvi.Text = values.Mnozstvi;
        }
        /// <summary>
        /// Copies both boxes into zadani, sets Material to the serialized form of an empty list and
        /// sets DateTime to an empty string.
        /// </summary>
        private void NewDictionaries() {
            zadani.Produkt = textboxProdukt.Text;
            zadani.Mnozstvi = textboxMnozstvi.Text;
            List<string> matList = new List<string> { };

            zadani.Material = JsonModule.SerializeDynamic(matList);
            zadani.DateTime = "";
        }
        /// <summary>
        /// Fails when the product text does not pass the symbol check or is under two characters,
        /// for example "A"; the box turns red and Save is disabled. The quantity is not checked
        /// here.
        /// </summary>
        private bool CheckInput() {
            if (!Tools.CheckDangerousSymbols(textboxProdukt.Text)
                || textboxProdukt.Text.Length < 2) {
                HandleIncorrectInput(textboxProdukt);
                return false;
            }
            return true;
        }
        private void ResetError(object inputObject) {
            (inputObject as TextBox).BorderBrush = AppDefaults.grayBorder;
        }
        private void HandleIncorrectInput(TextBox inputObject) {
            inputObject.BorderBrush = AppDefaults.redBorder;
            btnSave.IsEnabled = false;
        }
        private void TextBoxChanged(object sender, TextChangedEventArgs e) {
            // The product and quantity boxes are wired to this handler, so editing either
            // re-enables Save.
            ResetError(sender);
            btnSave.IsEnabled = true;
        }
        /// <summary>
        /// A change to any checkbox wired here enables Save again.
        /// </summary>
        private void CheckBoxChanged(object sender, System.Windows.RoutedEventArgs e) {
            btnSave.IsEnabled = true;
        }

        private void Close_Click(object sender, System.Windows.RoutedEventArgs e) {
            OverviewCanceled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }
        /// <summary>
        /// Checking comes first, so invalid input leaves zadani unchanged and raises no event.
        /// </summary>
        private void SaveButton_Clicked(object sender, System.EventArgs e) {
            if(!CheckInput()) return;

            NewDictionaries();
            PrintItem?.Invoke(this, zadani);
            mainWindow.ClearFormLoader();
        }
        /// <summary>
        /// Escape in a wired box acts like Close.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Escape) {
                OverviewCanceled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }
        private void PrintItems_SelectionChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e) {
            var selectedItem = dataGridPrintMaterials.SelectedItem;
        }
    }
}
