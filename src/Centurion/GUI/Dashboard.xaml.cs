/*
 * Builds the signed-in user's dashboard. On load it reads the user's row and stores their profile
 * fields and order map, then fills a news board and a list of their orders; for permission level 4
 * and above it also fills an admin board of known issues. The user row must be stored before the
 * boards are built, because the orders list comes from it. Each news item and each issue becomes a
 * white DockPanel holding a wrapped TextBlock. Each order becomes a button whose Tag holds the
 * order id and opens that order's overview in the main window.
 */
using Amazon.Runtime;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : UserControl
    {
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        AWSCredentials? authToken;
        string? username;
        string? fullname;
        string? permLevel;
        string? jobTitle;

        StackPanel newsStackPanel;
        StackPanel newsAdminStackPanel;
        StackPanel ordersStackPanel;

        /// <summary>
        /// Starts empty, so LoadOrders shows nothing when no user row was found; SetDashboardData
        /// replaces it with the user's deserialized orders.
        /// </summary>
        Dictionary<string, string> orders = new();
  
        public Dashboard()
        {
            InitializeComponent();
            username = mainWindow.GetCurrentUsername();
            authToken = mainWindow.authToken;

            newsStackPanel = dashboardNewsContent;
            newsAdminStackPanel = dashboardAdminNewsContent;
            ordersStackPanel = dashboardOrdersContent;
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The header label is set only after every board has finished loading.
            await LoadDashboard();

            labelNewsHeader.Content = "Novinky - " + AppInfo.company;
        }

        private async Task LoadDashboard()
        {
            // Reads the users-table row whose username matches the one taken from the main window
            // in the constructor.
            Dictionary<string, string>? userInfo = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", username);
            SetDashboardData(userInfo);
            await CreateBoards(userInfo);
        }

        private void SetDashboardData(Dictionary<string, string> userInfo)
        {
            // A null or empty row leaves the profile fields unset and orders empty.
            if (userInfo == null || userInfo.Count < 1) return;
            fullname = userInfo["fullname"];
            permLevel = userInfo["permission_level"];
            jobTitle = userInfo["job_title"];
            orders = App.JsonModule.DeserializeIntoDictionary(userInfo["orders"]);
        }

        private async Task CreateBoards(Dictionary<string, string> userInfo)
        {
            // Without a user row no board is built, not even the news.
            if (userInfo == null) return;

            await LoadBoard(newsStackPanel);
            await LoadOrders(ordersStackPanel);

            // Levels below 4 stop here. For example, "3" returns, while "4" shows the admin grid
            // and loads the issues.
            if (Convert.ToInt32(userInfo["permission_level"]) < 4) return;

            gridDashboardAdminBoard.Visibility = Visibility.Visible;
            await LoadAdminBoard(newsAdminStackPanel);
        }

        private async Task LoadBoard(StackPanel stackpanel)
        {
            // Reads the whole news table at once; the items are added in the dictionary's
            // enumeration order.
            Dictionary<string, Dictionary<string, string>>? newsData = await MySQLConnector.ReadFullTable(MySQLDefaults.appUtilitiesDatabaseName, MySQLDefaults.mysqlNewsTableName);
            if (newsData == null || newsData.Count < 1) return;

            foreach (var news in newsData)
            {
                Dictionary<string, string> currentNews = news.Value;

                // A row whose visible column converts to false stays in the table but is not shown
                // on the board.
                if (!Convert.ToBoolean(currentNews["visible"])) continue;

                DockPanel dockPanel = new DockPanel();
                // The panel is added to the board before it has any content; the TextBlock added
                // afterwards still appears.
                BuildNewDockPanel(dockPanel, stackpanel);

                TextBlock textBlock = new TextBlock();
                BuildTextBlock(textBlock, currentNews["date"] + " - " + currentNews["text"]);

                dockPanel.Children.Add(textBlock);
            }
        }

        private async Task LoadAdminBoard(StackPanel stackpanel)
        {
            // Fetches the known-issues file through GitHubUpdater as an array of lines.
            string[] fetchedIssues = await GitHubUpdater.FetchFileContent("KNOWNISSUES.MD");

            foreach (string line in fetchedIssues)
            {
                // Any line containing four hashes counts as an issue, and its first five
                // characters are cut off, so "#### Login slow" shows as "Login slow".
                if (line.Contains("####"))
                {
                    string currentIssue = line.Substring(5);

                    DockPanel dockPanel = new DockPanel();
                    BuildNewDockPanel(dockPanel, stackpanel);

                    TextBlock textBlock = new TextBlock();
                    BuildTextBlock(textBlock, currentIssue);

                    dockPanel.Children.Add(textBlock);
                }
            }
        }
        private async Task LoadOrders(StackPanel stackPanel)
        {
            // The keys of the order map are order ids; its values are not used here.
            if (orders == null || orders.Count  < 1) return;

            foreach (var order in orders)
            {
                Button button = new Button();
                button.Background = Brushes.Transparent;

                // Makes two reads per order, one after the other: the active-order row by id, then
                // the customer row named by that order's customer field.
                Dictionary<string, string> activeOrderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", order.Key);
                Dictionary<string, string> customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", activeOrderData["customer"]);
                button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                button.Content = order.Key + " - " + customerData["name"] + " - " + activeOrderData["subject"];

                // Only priority "1" gets a colour, read as comma-separated RGB from the priority
                // row with id 1; for example, "255,0,0" gives red. Text that does not split into
                // three integers leaves the button white.
                if (activeOrderData["priority"] == "1")
                { 
                    string[] colors = (await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName, "id", "1"))["colour"].ToString().Split(',');

                    Color color = Color.FromRgb(255,255,255);
                    if (colors.Length == 3 &&
                        int.TryParse(colors[0], out int r) &&
                        int.TryParse(colors[1], out int g) &&
                        int.TryParse(colors[2], out int b))
                    {
                        color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                    }
                    button.Background = new SolidColorBrush(color);
                }

                button.Padding = new Thickness(5);
                button.Margin = new Thickness(0,0,0,5);
                // The Tag holds the order id, so HandleOrderLoad can open the order without
                // another lookup.
                button.Tag = order.Key.ToString();

                button.Click += HandleOrderLoad;
                stackPanel.Children.Add(button);
            }
        }

        /// <summary>
        /// Attaches the panel to the given board right away, with a 5-pixel top gap.
        /// </summary>
        private void BuildNewDockPanel(DockPanel dockPanel, StackPanel stackPanel)
        {
            dockPanel.Margin = new Thickness(0, 5, 0, 0);
            dockPanel.Background = Brushes.White;

            stackPanel.Children.Add(dockPanel);
        }

        private void BuildTextBlock(TextBlock textBlock, string textValue)
        {
            textBlock.Margin = new Thickness(5);
            textBlock.Foreground = Brushes.Black;
            textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Text = textValue;
            textBlock.TextWrapping = TextWrapping.Wrap;
        }

        /// <summary>
        /// Shared by all order buttons; the clicked button's Tag holds the order id set in
        /// LoadOrders.
        /// </summary>
        private void HandleOrderLoad(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            object orderNumber = button.Tag;
            mainWindow.LoadOrderOverview(orderNumber.ToString());
        }
    }
}
