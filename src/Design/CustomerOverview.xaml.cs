/*
 * Fills a customer detail view from one item of the Customers table, using the value in CustomerId
 * as the CustomerName key. On load the workspace label shows that key, and LoadCustomerData
 * fetches the item and writes its fields into the form. It then fills the contacts combo box and
 * starts building one button per order. Only after that is the first contact selected, which fires
 * the selection handler that splits the contact into three text blocks. Order buttons and the back
 * button hand navigation over to the main window.
 */
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design
{
    public partial class CustomerOverview : UserControl
    {
        //
        // INITIALIZE DATA
        //
        public string CustomerId { get; set; }

        List<string> contacts;
        List<string> orders;

        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        string username = null;
        AWSCredentials authToken = null;
        StackPanel ordersStackPanel;
        int stackNumber = 0;

        string ordersTableName = "Orders";

        //
        // COMMENCE
        //
        public CustomerOverview()
        {
            InitializeComponent();
            this.DataContext = this;
            ordersStackPanel = stackPanelOrders;
            this.Loaded += CustomerOverview_Loaded;
        }
        private async void CustomerOverview_Loaded(object sender, RoutedEventArgs e)
        {
            mainWindow.lblWorkspace.Content = CustomerId;
            // Awaited so that the combo box already holds its items when index 0 is selected
            // below.
            await LoadCustomerData();

            // Set first item in contacts list
            comboboxContacts.SelectedIndex = 0;
        }
        //
        // LOAD ALL CUSTOMER DATA
        //
        private async Task LoadCustomerData()
        {
            // get table item 

            Document customer = await AWSConnector.FetchTableItem("Customers", "CustomerName", CustomerId, "string");

            // Load Header
            textBlockHeadline.Text = (string)customer["CustomerName"];

            // Load Address
            textBoxAddress.Text = (string)customer["CustomerAddress"];

            // Load activity
            DynamoDBBool dynamoDBBoolValue = (DynamoDBBool)customer["CustomerActive"];
            // The DynamoDBBool is unwrapped to a plain bool; the box is only ever checked here, so
            // an active customer leaves it at its default.
            bool actualBoolValue = dynamoDBBoolValue.Value;
            if (actualBoolValue == false)
            {
                checkBoxInactive.IsChecked = true;
            }

            // Load Contacts
            contacts = customer["CustomerContact"].AsListOfString();

            // Load orders list
            if (customer.ContainsKey("CustomerOrders"))
            {
                // Without a CustomerOrders attribute the field stays null and LoadOrders adds no
                // buttons.
                orders = customer["CustomerOrders"].AsListOfString();
            }

            // Load maturity
            textBlockMatur.Text = (string)customer["CustomerMatur"];

            // Load discount
            textBoxDiscount.Text = (string)customer["CustomerDiscount"];

            // Build content for combobox
            LoadContacts(contacts);

            // Build content for orders
            LoadOrders(ordersStackPanel);
        }

        //
        // BUILD CONTENT FOR COMBOBOX
        //
        // Load contacts from data and create Items for Combobox
        private void LoadContacts(List<string> contacts)
        {
            if (contacts == null)
            {
                return;
            }
            // Create a ComboBoxItem for each item in the list
            foreach (string item in contacts)
            {
                // The raw contact string becomes the item content unchanged, so the selection
                // handler later gets back the full '|'-separated text.
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = item;

                // Add the ComboBoxItem to the ComboBox
                comboboxContacts.Items.Add(comboBoxItem);
            }
        }
        // Loads contact information to textblocks
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                // A cleared selection (SelectedItem null) or an item that is not a ComboBoxItem
                // leaves the text blocks as they are.
                if (comboBox.SelectedItem is ComboBoxItem selectedItem)
                {
                    LoadInformations(selectedItem.Content.ToString());
                }
            }
        }
        private void LoadInformations(string inputString)
        {
            var divider = '|';

            // For example "A | B | C" splits into "A ", " B ", " C", which the Trim calls turn
            // into A, B and C; only the first three pieces are shown.
            string[] parts = inputString.Split(divider);

            activeTextBlock0.Text = parts[0].Trim();
            activeTextBlock1.Text = parts[1].Trim();
            activeTextBlock2.Text = parts[2].Trim();
        }

        //
        // BUILD CONTENT FOR ORDERS
        //
        private async void LoadOrders(StackPanel stackPanel)
        {
            // LoadOrders is async void and is started without await, so LoadCustomerData returns
            // before the order buttons exist and they appear one by one as each fetch completes.
            if (orders == null) return;

            foreach (string order in orders)
            {
                Button stackButton = new Button();
                stackButton.Background = Brushes.Transparent;

                // One fetch per order, each awaited in turn and keyed by the order string as a
                // numeric Id, so the buttons keep the order of the CustomerOrders list.
                Document orderDetails = await AWSConnector.FetchTableItem(ordersTableName, "Id", order, "number");

                stackButton.HorizontalContentAlignment = HorizontalAlignment.Left;
                stackButton.Content = order + $" - {(string)orderDetails["Customer"]}" + $" - {(string)orderDetails["Subject"]}";

                // Priority "1" gets the same red as an error alert; any other value keeps the
                // transparent background set above.
                if ((string)orderDetails["Priority"] == "1")
                {
                    stackButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(251, 121, 121));
                }

                stackButton.Padding = new Thickness(5);
                stackButton.Margin = new Thickness(0, 0, 0, 5);
                // The tag carries the order id that HandleOrderLoad passes to the main window.
                stackButton.Tag = order.ToString();
                stackButton.Click += HandleOrderLoad;

                stackPanel.Children.Add(stackButton);
            }
        }
        private void HandleOrderLoad(object sender, EventArgs e)
        {
            Button clickedButton = (Button)sender;
            object tag = clickedButton.Tag;

            mainWindow.LoadOrderOverview(tag.ToString());
        }

        //
        // NAVIGATION
        //
        private void backButton_Clicked(object sender, EventArgs e)
        {
            // Returns to the customer list by asking the main window to show the Customers
            // workspace with its title.
            mainWindow.HandleWorkspace("Customers", "Zákazníci");
        }
    }
}
