/*
 * Lists every customer from the customers table in one grid, giving each row one button per order
 * id found in its orders dictionary, with each id resolved against the active orders table.
 * Double-clicking a row or pressing an order button asks the main window to open that customer's
 * or that order's overview. Deleting a customer goes through a ConfirmChange form that carries the
 * customer id; confirming deletes the row and reloads the whole list.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI {
    /// <summary>
    /// Interaction logic for CustomersListing.xaml
    /// </summary>
    public partial class CustomersListing : UserControl
    {
        /// <summary>
        /// Resolved at construction; the constructor below reads from it right away, so the main
        /// window must exist before this control is created.
        /// </summary>
        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        private ObservableCollection<CustomerItemModel> CustomerItems = new ObservableCollection<CustomerItemModel>();
        private CustomerItemModel lastSelectedCustomerItem;
        private string username;
        private Amazon.Runtime.AWSCredentials authToken;

        public CustomersListing() {
            InitializeComponent();
            // The username and credentials are copied once, at construction, rather than read on
            // each use.
            username = mainWindow.GetCurrentUsername();
            authToken = mainWindow.authToken;
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Set data contexts
            dataGridCustomers.ItemsSource = CustomerItems;

            // Load data into the section
            await LoadCustomersData();
        }

        private async Task LoadCustomersData() {
            Dictionary<string, Dictionary<string, string>> customers = await MySQLConnector.ReadFullTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName);
            // Cleared before the empty check, so the grid empties when the table has no rows, for
            // example after the last customer is deleted.
            CustomerItems.Clear();
            if (customers == null || customers.Count < 1) { return; }

            // Rows are processed one at a time; each one waits for its order lookups before the
            // next row starts.
            foreach (Dictionary<string, string> item in customers.Values) {
                CustomerItemModel customer = new CustomerItemModel(item);
                await CreateNewLine(customer);
            }
        }

        private async Task CreateNewLine(CustomerItemModel customer) {
            // Count and create orders
            customer.Orders.Clear();
            foreach (KeyValuePair<string, string> item in customer.OrdersDictionary) {
                // Makes one active-orders read per order key; the button shows the returned id and
                // carries it in Tag for HandleOrderLoad.
                Dictionary<string, string> orderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", item.Key);
                Button orderButton = new Button {
                    Content = orderData["id"],
                    Tag = orderData["id"],
                    Height = 24,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(4, 0, 4, 0),
                };
                orderButton.Click += HandleOrderLoad;
                customer.Orders.Add(orderButton);
            }

            // The customer is added only after all its order buttons exist, so a row never appears
            // without its orders.
            CustomerItems.Add(customer);
        }


        private void HandleOrderLoad(object sender, RoutedEventArgs e) {
            object tag = ((Button)sender).Tag;

            mainWindow.LoadOrderOverview(tag.ToString());
        }

        private void HandleCustomerLoad(object sender, RoutedEventArgs e) {
            object tag = ((Button)sender).Tag;

            // Expects a button whose Tag holds a customer id.
            mainWindow.LoadCustomerOverview(tag.ToString());
        }


        /*
         * Minor actions
         */
        private void AddCustomerItemButton_Clicked(object sender, RoutedEventArgs e) {
            mainWindow.HandleForm("AddCustomerForm");
        }

        private void RemoveCustomerItemButton_Clicked(object sender, RoutedEventArgs e) {
            CustomerItemModel selectedItem = dataGridCustomers.SelectedItem as CustomerItemModel;
            if (selectedItem != null) {
                // The id travels in Value and returns as the string argument of
                // CustomerConfirmRemoval_Confirmed.
                ConfirmChange confirmRemovalBox = new ConfirmChange {
                    Description = "Zákazník \"" + selectedItem.Name + "\" bude odstraněn",
                    Value = selectedItem.Id.ToString()
                };
                confirmRemovalBox.InputConfirmed += CustomerConfirmRemoval_Confirmed;
                confirmRemovalBox.InputCancelled += ConfirmChange_Cancelled;
                mainWindow.frameFormLoader.Content = confirmRemovalBox;
            }
        }

        private async void CustomerConfirmRemoval_Confirmed(object sender, string value) {
            // The row is read before it is deleted, so its name is still available for the
            // notification.
            Dictionary<string, string> customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", value);
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", value);

            ConfirmChange existingForm = sender as ConfirmChange;
            if (existingForm != null) {
                existingForm.InputConfirmed -= CustomerConfirmRemoval_Confirmed;
                existingForm.InputCancelled -= ConfirmChange_Cancelled;
            }

            Dispatcher.Invoke(() => {
                mainWindow.HandleNotification("Alert", "Zákazník \"" + customerData["name"] + "\" byl odstraněn.");
            });
            // The whole list is reloaded rather than just the removed row.
            await LoadCustomersData();
        }


        private void DataGrid_PreviewMouseDoubleClick(object sender, RoutedEventArgs e) {
            CustomerItemModel selectedItem = dataGridCustomers.SelectedItem as CustomerItemModel;
            if (selectedItem != null) {
                object tag = selectedItem.Id;
                mainWindow.LoadCustomerOverview(tag.ToString());
            }
        }

        private void CustomersItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e) {
            // Delete is enabled only while a customer is selected.
            if (dataGridCustomers.SelectedItem != null) {
                buttonCustomerItemDelete.IsEnabled = true;
                lastSelectedCustomerItem = dataGridCustomers.SelectedItem as CustomerItemModel;
            } else {
                buttonCustomerItemDelete.IsEnabled = false;
            }
        }
        private void ConfirmChange_Cancelled(object sender, EventArgs e) {
            // Detaches both handlers, so a cancelled form leaves no subscription behind.
            ConfirmChange existingForm = sender as ConfirmChange;
            if (existingForm != null) {
                existingForm.InputConfirmed -= CustomerConfirmRemoval_Confirmed;
                existingForm.InputCancelled -= ConfirmChange_Cancelled;
            }
        }

    }
}
