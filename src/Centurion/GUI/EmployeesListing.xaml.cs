/*
 * Shows all employees in a data grid, each row with a button for each active order and a profile
 * picture. On load the grid is bound to an observable collection and users are fetched through
 * App.UserItemHandler. Each user gets order buttons from the active-orders table and an image
 * loaded over SFTP, and is then added to the grid. Order buttons open the order overview, and
 * double-clicking a row opens that user's overview.
 */
using Amazon.Runtime;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for EmployeesListing.xaml
    /// </summary>
    public partial class EmployeesListing : UserControl
    {
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        ObservableCollection<Core.UserItemModel> UserItems = new();

        Core.UserItemModel? lastSelectedUserItem;
        string? username;
        AWSCredentials? authToken;

        public EmployeesListing()
        {
            InitializeComponent();
            username = mainWindow.GetCurrentUsername();
            authToken = mainWindow.authToken;
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Bound before loading, so each user shows in the grid as soon as it is added to
            // UserItems.
            dataGridEmployees.ItemsSource = UserItems;
            await LoadEmployeesData();
        }

        private async Task LoadEmployeesData()
        {
            ObservableCollection<Core.UserItemModel>? data = await App.UserItemHandler.LoadItems();
            // When nothing comes back, any rows already shown are kept.
            if (data == null || data.Count < 1) return; 

            UserItems.Clear();

            // Users are processed one at a time, so rows appear in the order the handler returned
            // them.
            foreach (var user in data)
                await CreateNewLine(user);
        }

        private async Task CreateNewLine(Core.UserItemModel user)
        {
            // Clearing first means a user that is loaded again does not get its order buttons
            // twice.
            user.Orders.Clear();
            foreach (var order in user.OrdersDictionary)
            {
                Dictionary<string, string> orderValues = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", order.Key);

                Button orderButton = new Button();
                orderButton.Content = orderValues["id"];
                orderButton.Tag = orderValues["id"];
                orderButton.Height = 24;
                orderButton.BorderThickness = new Thickness(0);
                orderButton.Margin = new Thickness(4,0,4,0);

                orderButton.Click += HandleOrderLoad;
                
                user.Orders.Add(orderButton);
            }

            // The path uses the lowercased username; for example, user ABC reads
            // //docker/users/abc/profile.png.
            user.ProfilePicture = await SFTPConnector.LoadImageIntoMemory("//docker/users/" + user.Username.ToLower() + "/profile.png");
            
            UserItems.Add(user);
        }

        private void HandleOrderLoad(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            object orderNumber = button.Tag;
            mainWindow.LoadOrderOverview(orderNumber.ToString());
        }

        /// <summary>
        /// Opens the selected user's overview by username; if no row is selected, nothing happens.
        /// </summary>
        private void DataGrid_PreviewMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            Core.UserItemModel? user = dataGridEmployees.SelectedItem as Core.UserItemModel;
            if (user != null)
            {
                object id = user.Username;
                mainWindow.LoadUserOverview(id.ToString());
            }
        }

        private void UserItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Keeps the last non-null selection, so clearing the selection does not reset it.
            if (dataGridEmployees.SelectedItem != null)
                lastSelectedUserItem = dataGridEmployees.SelectedItem as Core.UserItemModel; 
        }
    }
}
