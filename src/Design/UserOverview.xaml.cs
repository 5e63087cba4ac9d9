/*
 * Shows another user's profile and the orders assigned to them. The caller sets UsernameId, and
 * the work starts on the Loaded event rather than in the constructor, so the property only has to
 * be set before the control is loaded. LoadUserData reads the user's Orders Id list and then
 * starts LoadOrders, which fetches each order and adds a button that opens it. An empty list shows
 * a placeholder text instead.
 */
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Amazon.DynamoDBv2.DocumentModel;
using Centurion_v1._0.Design.Workplaces;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design
{
	public partial class UserOverview : UserControl
	{
        /// <summary>
        /// Username key into the Users table; it is read only in LoadUserData.
        /// </summary>
        public string UsernameId { get; set; }

        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

        private string username = null;
        private Amazon.Runtime.AWSCredentials authToken = null;

        // Orders related.
        private StackPanel ordersStackPanel;
        private List<string> orders = null;
        private string ordersTableName = "Orders";
        
        public UserOverview()
        {
			InitializeComponent();
            // Lets XAML bindings resolve against this control's own properties, such as
            // UsernameId.
            this.DataContext = this;

            // Alias kept so that LoadOrders and NoOrders write into the same XAML panel.
            ordersStackPanel = stackPanelOrders;

            this.Loaded += UserOverview_Loaded;			
		}

        private void UserOverview_Loaded(object sender, RoutedEventArgs e)
        {
            mainWindow.lblWorkspace.Content = "Uživatel";
            LoadUserData();
        }

        private async void LoadUserData()
        {
            Document userDocument = await AWSConnector.FetchTableItem("Users", "Username", UsernameId, "string");
            // Orders must be a list of string Ids; they are also used as number keys into the
            // Orders table. A user without Orders (a new employee) gets the no-orders placeholder.
            orders = userDocument.ContainsKey("Orders") ? userDocument["Orders"].AsListOfString() : new List<string>();

            // LoadOrders is not awaited, so SetUserData fills the profile before the order buttons
            // arrive.
            LoadOrders(ordersStackPanel);            
            SetUserData(userDocument);
        }

        private void SetUserData(Document document)
        {
            if (document == null)
            {
                return;
            }
            textblockFullname.Text = (string)document["Fullname"];            

            if (document.ContainsKey("Company"))
            {
                textblockCompany.Text = (string)document["Company"];
            }

            if (document.ContainsKey("JobTitle"))
            {
                textblockJobTitle.Text = (string)document["JobTitle"];
            }
        }

        /// <summary>
        /// Fetches each order one after another in list order; only Priority "1" changes the button
        /// colour, and every other priority stays transparent.
        /// </summary>
        private async void LoadOrders(StackPanel stackPanel)
        {
            // The Count check needs the non-null list that LoadUserData always assigns before
            // calling this.
            if (orders.Count == 0)
            {
                NoOrders();
                return;
            }

            foreach (var item in orders)
            {
                Button button = new Button();
                button.Background = Brushes.Transparent;
                Document workitemDocument = await AWSConnector.FetchTableItem(ordersTableName, "Id", item, "number");

                button.HorizontalContentAlignment = HorizontalAlignment.Left;
                button.Content = item + " - " + (string)workitemDocument["Customer"] + " - " + (string)workitemDocument["Subject"];
                
                if ((string)workitemDocument["Priority"] == "1") {
                    button.Background = new SolidColorBrush(Color.FromRgb(251, 121, 121));
                };

                button.Padding = new Thickness(5);
                button.Margin = new Thickness(0, 0, 0, 5);
                // The order Id passed to LoadOrderOverview when clicked.
                button.Tag = item.ToString();
                button.Click += HandleOrderLoad;

                stackPanel.Children.Add(button);
            }
        }

        /// <summary>
        /// Placeholder row used when a user has no Orders attribute or an empty list.
        /// </summary>
        private void NoOrders()
        {
            TextBlock textblock = new TextBlock();
            textblock.Text = "Pracovník nemá přidělené žádné zakázky.";
            textblock.Foreground = Brushes.DarkGray;
            textblock.Padding = new Thickness(5);
            textblock.Margin = new Thickness(0, 0, 0, 5);

            ordersStackPanel.Children.Add(textblock);
        }

        private void HandleOrderLoad(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            object tag = button.Tag;
            mainWindow.LoadOrderOverview(tag.ToString());
        }

        /// <summary>
        /// Returns to the employees list rather than the dashboard.
        /// </summary>
        private void backButton_Clicked(object sender, EventArgs e)
		{
            mainWindow.HandleWorkspace("Employees", "Zaměstnanci");
        }
	}
}
