using Amazon.Extensions.CognitoAuthentication;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Logic interpretation for OrderOverview.xaml file
    /// </summary>
    public partial class OrderOverview : System.Windows.Controls.UserControl
    {
        // Local variables initialization (instead at each function),
        // plus temporary working variable for ordered files dataset
        // temporary property for the file path
        string TempFileData { get; set; }

        // setup reference to the parent
        MainWindow? mainWindow = Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// The control only wires its Loaded handler; order data is filled by LoadOrderData, which
        /// reads mainWindow.orderId, so that id must be set before it runs.
        /// </summary>
        public OrderOverview()
        {
            // Initialize the UserControl
            InitializeComponent();

            // Attach Loaded event handler
            Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// Kept empty on purpose: filling fields here from local variables would run before they
        /// are assigned and populate the page with nulls.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // PUT HERE SETUP FUNCTIONS ONLY !!!
            // DO NOT PUT LOAD FUNCTIONS HERE IF YOU USE LOCAL VARIABLE;
            // THIS WILL RESULT TO NULL ASYNC FILL !!!
        }

        /// <summary>
        /// Function that reacts for back button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackButton_Clicked(object sender, RoutedEventArgs e)
        {
            // Navigation is delegated to the main window, which replaces this control with the
            // orders listing.
            this.mainWindow.LoadListing();
        }

        /// <summary>
        /// Function that is load on the start of opening user settings page
        /// </summary>
        private async void LoadOrderData()
        {
            // get predefined values for the workspace
            Dictionary<string, string> order = await OrderItemHandler.GetOrderDataById(this.mainWindow.orderId);
            // load the data to the page
            await SetUserData(order);
        }

        /// <summary>
        /// Function that loads the order data to the page labels
        /// </summary>
        /// <param name="orderInfo"></param>
        /// <returns></returns>
        private async Task SetUserData(Dictionary<string, string> orderInfo)
        {
            // A null dictionary means the order could not be read; the page is left unchanged
            // rather than partly filled.
            if (orderInfo == null)
            {
                return;
            }

            // Any missing key or unparsable id throws inside this block and is reported as a
            // notification, so later sections of the page stay empty once one fails.
            try
            {
                // specified fields have to be there always; once they are missing, method shouldnt be redirected here
                this.OrderName.Text = orderInfo["order_name"];
                // Fields are copied as stored strings; dates are shown exactly as they come from
                // the order row without reformatting.
                this.txtboxAnnotation.Text = orderInfo["annotation"];
                // The id is displayed with a leading hash, for example 42 becomes "#42".
                this.txtOrderId.Text = "#" + orderInfo["order_id"];
                this.txtProductionStartDate.Text = orderInfo["production_start"];
                this.txtDepartureDate.Text = orderInfo["departure"];

                // load priority information
                Dictionary<string, string> priority = await PriorityItemHandler.GetPriorityDataById(Int32.Parse(orderInfo["priority_id"]));
                // Priority is shown as a coloured badge added to spPriority; calling this twice
                // would add a second badge, since the panel is not cleared first.
                TextBlock content = new TextBlock();
                content.Text = priority["value"];
                content.Height = 22;
                content.VerticalAlignment = VerticalAlignment.Center;
                content.Margin = new Thickness(4);
                // The colour string from the priority row is converted by
                // Tools.TranslateColorFromString; an unreadable value throws and lands in the
                // catch below.
                content.Background = new SolidColorBrush(Tools.TranslateColorFromString(priority["colour"]));
                this.spPriority.Children.Add(content);

                // load status information
                Dictionary<string, string> status = await StatusItemHandler.GetStatusDataById(Int32.Parse(orderInfo["status_id"]));
                // Status uses the same badge layout as priority, added to spStatus without
                // clearing it.
                TextBlock content2 = new TextBlock();
                content2.Text = status["value"];
                content2.Height = 22;
                content2.VerticalAlignment = VerticalAlignment.Center;
                content2.Margin = new Thickness(4);
                content2.Background = new SolidColorBrush(Tools.TranslateColorFromString(status["colour"]));
                this.spStatus.Children.Add(content2);

                // load manager profile information
                Dictionary<string, string> ordermanager = await UserItemHandler.GetUserDataById(Int32.Parse(orderInfo["order_manager"]));
                // The username is stored in Tag as well, matching how listing buttons carry a
                // username for opening a user overview.
                this.OrderManager.Text = ordermanager["username"];
                this.OrderManager.Tag = ordermanager["username"];
                // Profile pictures live on the file server under a per-user folder, each as
                // profile.png.
                BitmapImage image = await SFTPConnector.LoadImageIntoMemory("//docker/users/" + ordermanager["username"] + "/profile.png");
                this.OrderManagerProfilePicture.Source = image;

            }
            catch (Exception ex)
            {
                // Written to the console as well as shown to the user, so the message is kept even
                // if the notification is dismissed.
                Console.WriteLine("Exception: " + ex.Message);

                // A local mainWindow lookup shadows the field here; both resolve to the
                // application's main window.
                MainWindow? mainWindow = Application.Current.MainWindow as MainWindow;
                // Invoke marshals the notification onto the main window's UI thread.
                mainWindow.Dispatcher.Invoke(() =>
                {
                    // The method name is prefixed so the notification shows where the failure
                    // happened.
                    mainWindow.HandleNotification("Error", "SetUserData - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Function that reacts for the invoice list selection being changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InvoiceList_PreviewMouseUp(object sender, RoutedEventArgs e)
        {

        }

        private async void ExportInvoice_Click(object sender, RoutedEventArgs e)
        {

        }

        private async void AddInvoice_Click(object sender, RoutedEventArgs e)
        {

        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {

        }
    }
}
