using Amazon.Runtime;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Central user control is reacting for listing orders and presenting it to the user UI
    /// </summary>
    public partial class OrdersListing : UserControl
    {
        /// <summary>
        /// Captured once in the constructor from the main window; the user is assumed not to change
        /// while this control exists.
        /// </summary>
        string username = string.Empty;
        AWSCredentials? authToken = null;

        // setup reference to the parent
        MainWindow? mainWindow = Application.Current.MainWindow as MainWindow;

        // Collection holding order data
        private ObservableCollection<OrderItemModel> OrderItems = new ObservableCollection<OrderItemModel>();

        public OrdersListing()
        {
            // get every important component right at the start
            InitializeComponent();
            // Requires Application.Current.MainWindow to be a MainWindow already; otherwise
            // mainWindow is null and this throws.
            this.username = this.mainWindow.GetCurrentUsername();
            this.authToken = this.mainWindow.authToken;

            // Attach Loaded event handler
            this.Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// The grid is bound to OrderItems before loading, so rows appear one by one as
        /// CreateNewLine adds them.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // initiate the collection for the grid
            this.dataGridOrders.ItemsSource = OrderItems;

            // call function to create data
            await this.LoadOrdersData();
        }

        /// <summary>
        /// Async function that asks MySQL to get all data ans
        /// forwards them to UI creation method
        /// </summary>
        /// <returns></returns>
        private async Task LoadOrdersData()
        {
            // try asking for orders and leave scope if the list is null;
            // otherwise proceed with the assembly
            ObservableCollection<OrderItemModel> orders = await OrderItemHandler.LoadItems();
            // clear collection always when user control is loaded, so an empty or failed result
            // leaves no rows from a previous load
            OrderItems.Clear();
            if (orders == null || orders.Count < 1)
            {
                // Nothing to show; the grid stays empty.
                return;
            }

            // Iterate through the MySQL data and generate UI for it
            foreach (OrderItemModel order in orders)
            {
                // Lines are built sequentially, each awaiting its own database and file server
                // reads, so total load time grows with orders times assigned employees.
                await CreateNewLine(order);
            }
        }

        /// <summary>
        /// Method creating the actual orders table line
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private async Task CreateNewLine(OrderItemModel order)
        {
            // Assembly customer (anticipating incomming id number)
            Dictionary<string, string> customerInfo = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", order.CustomerId.ToString());
            // Customer, status and priority are looked up by id per order; a missing row or column
            // throws and stops the whole listing load.
            order.CustomerName = customerInfo["name"];

            // Assembly user status
            Dictionary<string, string> orderStatus = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlStatusesTableName, "id", order.StatusRaw.ToString());
            // Status is stored as its display value only; unlike priority it gets no background
            // brush here.
            order.Status = orderStatus["value"];

            // Assembly user priority
            Dictionary<string, string> orderPriority = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName, "id", order.PriorityRaw.ToString());
            // This TextBlock is put into order.Priority, while PriorityBackground carries the same
            // colour for bindings that only need the brush.
            TextBlock content = new TextBlock();
            content.Text = orderPriority["value"];
            content.Height = 22;
            content.VerticalAlignment = VerticalAlignment.Stretch;
            content.Margin = new Thickness(4);
            content.Background = new SolidColorBrush(Tools.TranslateColorFromString(orderPriority["colour"]));
            // The colour string is translated twice, once for the badge and once for the model's
            // brush, so both always match.
            order.PriorityBackground = new SolidColorBrush(Tools.TranslateColorFromString(orderPriority["colour"]));
            // Cleared first so reloading the same model instance does not stack several priority
            // badges.
            order.Priority.Clear();
            // Priority is expected to hold a single TextBlock.
            order.Priority.Add(content);  // expected usage of TextBlock only

            // Assembly required employees (List<Button>)
            order.Employees.Clear();
            // Keys of EmployeesDictionary are user ids; each one costs a database read and a file
            // download.
            foreach (var element in order.EmployeesDictionary)
            {
                // Read the data for referenced user id
                Dictionary<string, string> userData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", element.Key);

                // Create the button that will hold the image
                Button userButton = new Button();

                // Load the image from the given path, and set it as button value (yeah, just image as button)
                BitmapImage image = await SFTPConnector.LoadImageIntoMemory("//docker/users/" + userData["username"].ToLower() + "/profile.png");
                // The button shows only the picture; a failed image load leaves an empty button
                // that still opens the user.
                Image profilePicture = new Image();
                profilePicture.Source = image;
                userButton.Content = profilePicture;

                // Set the tag, tooltip and assign the button function
                userButton.Tag = userData["username"];
                // Tooltip shows the full name while Tag holds the username that HandleUserLoad
                // passes on.
                userButton.ToolTip = userData["fullname"];
                userButton.Height = 24;
                userButton.BorderThickness = new Thickness(0);
                userButton.Margin = new Thickness(0, 0, 2, 0);
                // Clicking a picture opens that user's overview; hover handlers dim it to show it
                // is clickable.
                userButton.Click += this.HandleUserLoad;
                userButton.MouseEnter += UserButton_MouseEnter;
                userButton.MouseLeave += UserButton_MouseLeave;

                // Attach button to the list of users user entity
                order.Employees.Add(userButton);
            }

            // Added only after all lookups succeed, so an order whose employees fail to load never
            // appears.
            OrderItems.Add(order);
        }

        /// <summary>
        /// Function that changes button opacity when it ends it being hovered over
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserButton_MouseLeave(object sender, MouseEventArgs e)
        {
            // Assuming 'sender' is your button
            if (sender is Button button)
            {
                // Restores full opacity set back from the hover state.
                button.Opacity = 1.0;
            }
        }

        /// <summary>
        /// Function that changes button opacity when it starts it being hovered over
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Button button)
            {
                // Half opacity marks the hovered employee picture.
                button.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Function that reacts for button invoiced in userlising page that is load clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleUserLoad(object sender, RoutedEventArgs e)
        {
            // Call the workspace loader method
            Button userButton = (Button)sender;
            // Tag holds the username set in CreateNewLine; a button without a Tag would throw on
            // ToString.
            var username = userButton.Tag;
            this.mainWindow.LoadUserOverview(username.ToString());
        }

        /// <summary>
        /// Function that reacts for button invoiced in userlising page that is order clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleOrderLoad(object sender, EventArgs e)
        {
            // Call the workspace loader method
            Button orderButton = (Button)sender;
            // Expects the order id in the button's Tag.
            var orderId = orderButton.Tag;
            this.mainWindow.LoadOrderOverview(orderId.ToString());
        }

        /// <summary>
        /// Function that reacts for the order entry UI creation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddOrderItemButton_Clicked(object sender, RoutedEventArgs e)
        {
            mainWindow.HandleForm("AddOrderForm");
        }

        /// <summary>
        /// Double-click opens the overview of the selected order; clicks with no selected row do
        /// nothing.
        /// </summary>
        private void DataGrid_PreviewMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            OrderItemModel selectedItem = this.dataGridOrders.SelectedItem as OrderItemModel;
            if (selectedItem != null)
            {
                var orderId = selectedItem.Id;
                this.mainWindow.LoadOrderOverview(orderId.ToString());
            }
        }
    }
}
