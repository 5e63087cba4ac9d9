/*
 * Shows one user's profile: name, company, job title, picture and a button per assigned order. On
 * Loaded it fetches the user row by UsernameId and wraps it in a UserItemModel. It then fills
 * text, picture and orders in that order, since the last two read UserData. Each order button
 * looks up its order and customer rows and is tinted from the priority table when priority is "1".
 * Clicking it opens that order on the main window.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class UserOverview : UserControl
    {
        /// <summary>
        /// Set in the Loaded handler before LoadUserData runs, and all three load steps rely on it.
        /// </summary>
        private UserItemModel UserData { get; set; }
        /// <summary>
        /// Must be set before the control is loaded, since the Loaded handler looks the user up by
        /// it.
        /// </summary>
        public string UsernameId { get; set; }

        /// <summary>
        /// Captured once at construction, so Application.Current.MainWindow must already be a
        /// MainWindow by then.
        /// </summary>
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public UserOverview()
        {
            InitializeComponent();
            DataContext = this;

            this.Loaded += UserOverview_Loaded;
        }

        private async void UserOverview_Loaded(
            object sender,
            RoutedEventArgs e)
        {
            // Sets the main window's workspace label before the user data loads.
            mainWindow.lblWorkspace.Content = "Uživatel";

            Dictionary<string, string> columns = await UserItemHandler. GetUserDataByUsername(
                UsernameId);

            UserData = new UserItemModel(columns);

            await LoadUserData();
        }

        /// <summary>
        /// Order matters: text first, then the picture, then orders, with each step awaited before
        /// the next starts.
        /// </summary>
        private async Task LoadUserData()
        {
            SetUserData(UserData);
            await SetUserPicture();
            await LoadOrders();
        }

        /// <summary>
        /// A null user leaves the text blocks unchanged. An exception while setting them is written
        /// to the console and reported through the main window's notification.
        /// </summary>
        private void SetUserData(UserItemModel user)
        {
            if(user == null)
            {
                return;
            }

            try
            {
                textblockFullname.Text = user.Fullname;
                textblockCompany.Text = user.Company;
                textblockJobTitle.Text = user.JobTitle;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification(
                   "Error", "SetUserData - " + ex.Message);
                });
            }
        }

        private async Task SetUserPicture()
        {
            BitmapImage profilePicture = await UserItemHandler.FetchProfilePicture(
                UserData.Username);

            imageProfilePicture.Source = profilePicture;
        }

        private async Task LoadOrders()
        {
            UserData.OrdersDictionary = await UserItemHandler.ParseUsersOrders(
                UserData.OrdersData);

            // A null or empty map shows the placeholder text and adds no buttons.
            if (UserData.OrdersDictionary == null || UserData.OrdersDictionary.Count < 1)
            {
                NoOrders();
                return;
            }

            // Orders are loaded one at a time. Each needs two row reads plus one more for priority
            // "1", so three orders with one at priority "1" take seven reads.
            foreach (KeyValuePair<string, string> item in UserData.OrdersDictionary)
            {
                Button newButton = new Button();
                newButton.Background = Brushes.Transparent;

                // Reads the order row by the map key, then the customer row by that order's
                // customer column. A missing column key throws KeyNotFoundException.
                Dictionary<string, string> activeOrderData = await MySQLConnector.
                    ReadRowFromTable(
                    MySQLDefaults.ordersDatabaseName,
                    MySQLDefaults.mysqlActiveOrdersTableName,
                    "id",
                    item.Key);

                Dictionary<string, string> customerData = await MySQLConnector.
                    ReadRowFromTable(
                    MySQLDefaults.appIdentitiesDatabaseName,
                    MySQLDefaults.mysqlCustomersTableName,
                    "id",
                    activeOrderData["customer"]);

                newButton.HorizontalContentAlignment = HorizontalAlignment.Left;
                newButton.Content = item.Key + " - " +
                    customerData["name"] +
                    " - " + activeOrderData["subject"];

                if (activeOrderData["priority"] == "1")
                {
                    Dictionary<string, string> priorityData = await MySQLConnector.
                        ReadRowFromTable(
                        MySQLDefaults.appWorkflowDatabaseName,
                        MySQLDefaults.mysqlPrioritiesTableName,
                        "id",
                        "1");

                    // Colour text is expected as "r,g,b". For example, "255,200,0" gives that RGB
                    // colour, while fewer parts or non-integer text such as "255,x,0" fall back to
                    // white.
                    string[] rgbValues = priorityData["colour"].
                        ToString().Split(',');

                    Color rgbColor = new Color();

                    if (rgbValues.Length == 3 &&
                        int.TryParse(rgbValues[0], out int r) &&
                        int.TryParse(rgbValues[1], out int g) &&
                        int.TryParse(rgbValues[2], out int b))
                    {
                        //if all okay, set them to given colors
                        rgbColor = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    }
                    else
                    {
                        //else default to white
                        rgbColor = Color.FromRgb(
                            255,
                            255,
                            255);
                    }

                    newButton.Background = new SolidColorBrush(rgbColor);
                }

                newButton.Padding = new Thickness(5);
                newButton.Margin = new Thickness(0, 0, 0, 5);
                // The order id in Tag is what HandleOrderLoad passes on to open the order.
                newButton.Tag = item.Key.ToString();
                newButton.Click += HandleOrderLoad;

                stackpanelOrders.Children.Add(newButton);
            }
        }

        private void NoOrders()
        {
            TextBlock noOrders = new TextBlock();
            noOrders.Text = "Pracovník nemá přidělené žádné zakázky.";
            noOrders.Foreground = Brushes.DarkGray;
            noOrders.Padding = new Thickness(5);
            noOrders.Margin = new Thickness(0, 0, 0, 5);

            stackpanelOrders.Children.Add(noOrders);
        }

        /// <summary>
        /// Reads the clicked button's Tag, which holds the order id set in LoadOrders.
        /// </summary>
        private void HandleOrderLoad(object sender, EventArgs e)
        {
            object? tag = (sender as Button).Tag;

            mainWindow.LoadOrderOverview(tag.ToString());
        }

        #region EventHandlers
        /// <summary>
        /// Switches the main window to the "EmployeesListing" workspace with its label.
        /// </summary>
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("EmployeesListing", "Zaměstnanci");
        }
        #endregion
    }
}
