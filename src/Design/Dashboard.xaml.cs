using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design
{
    /// <summary>
    /// Logika interakce pro Dashboard.xaml
    /// </summary>
    public partial class Dashboard : UserControl
    {
        // Získání instance MainWindow a inicializace potřebných proměnných
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        private string username = null;
        private string fullname = null;
        private string permLevel = null;
        private string jobTitle = null;
        private List<string> orders = null;
        private Amazon.Runtime.AWSCredentials authToken = null;

        // Definice konstantních proměnných pro názvy tabulek v databázi
        private string newsTableName = "News"; // Název tabulky pro zaměstnanecké novinky
        private string newsAdminTableName = "AdminNews"; // Název tabulky pro vedoucí-admin novinky
        private string ordersTableName = "Orders"; // Název tabulky zakázek

        // Stackpanely pro zobrazení dynamického obsahu
        private StackPanel newsStackPanel; // Stackpanel pro obsah novinek - zaměstnanci
        private StackPanel newsAdminStackPanel; // Stackpanel pro obsah novinek - vedoucí-admini
        private StackPanel ordersStackPanel; // Stackpanel pro zobrazení zakázek

        public Dashboard()
        {
            InitializeComponent();
            username = mainWindow.GetCurrentUsername(); // Získání aktuálního uživatelského jména
            authToken = mainWindow.authToken; // Získání přístupového tokenu

            // Nastavení stackpanelů
            newsStackPanel = dashboardNewsContent;
            newsAdminStackPanel = dashboardAdminNewsContent;
            ordersStackPanel = dashboardOrdersContent;

            // LoadDashboard is async void, so the constructor returns before user data arrives;
            // the boards fill in later and any exception inside it is not caught here.
            LoadDashboard(); // Načtení dat dashboardu
            labelNewsHeader.Content = $"Novinky - {AppInfo.company}"; // Nastavení názvu sekce novinek podle názvu firmy
        }
        private async void LoadDashboard()
        {
            // If the fetch yields null, both following calls return early and the dashboard stays
            // empty, with only the news header set.
            Amazon.DynamoDBv2.DocumentModel.Document document = await AWSConnector.FetchTableItem("Users", "Username", username, "string"); // Získání informací o aktuálním uživateli
            SetDashboardData(document); // Nastavení dat pro dashboard na základě získaných informací o uživateli
            CreateBoards(document); // Vytvoření a načtení obsahu desek dashboardu
        }
        private void SetDashboardData(Amazon.DynamoDBv2.DocumentModel.Document document)
        {
            if (document == null) return;

            // Nastavení dat pro dashboard na základě získaných informací o uživateli
            fullname = (string)document["Fullname"]; // Nastavení celého jména uživatele
            permLevel = (string)document["PermLevel"]; // Nastavení oprávnění uživatele
            if (document.ContainsKey("JobTitle")) jobTitle = (string)document["JobTitle"]; // Nastavení pracovní pozice uživatele
            // Orders must be assigned before CreateBoards runs, because LoadOrders reads this
            // field and skips everything while it is still null (as for a user without Orders).
            if (document.ContainsKey("Orders")) orders = document["Orders"].AsListOfString(); // Nastavení seznamu zakázek uživatele
        }
        private void CreateBoards(Amazon.DynamoDBv2.DocumentModel.Document document)
        {
            if (document == null) return;

            // Načtení novinek a zakázek pro všechny uživatele
            LoadBoard(newsTableName, newsStackPanel); // Načtení novinek pro uživatele
            LoadOrders(ordersStackPanel); // Načtení zakázek

            // Vytvoření a načtení obsahu pro administrátory
            int intPermLevel = Convert.ToInt32((string)document["PermLevel"]); // Převod úrovně oprávnění uživatele na integer

            // Only PermLevel 3 or higher shows the management board; a non-numeric PermLevel makes
            // Convert.ToInt32 throw, and a missing one converts to 0.
            if (intPermLevel < 3) return; // Zkontroluji oprávnění uživatele - jestli je admin či ne

            // Načtení a zobrazení obsahu pro administrátory - desky s admin novinkami
            gridDashboardAdminBoard.Visibility = Visibility.Visible;
            // The admin grid starts Collapsed in XAML, so it has to be made visible before its
            // news content is worth loading.
            LoadBoard(newsAdminTableName, newsAdminStackPanel);
        }
        /// <summary>
        /// LoadBoard is async void and is called twice without awaiting, so the regular and
        /// management boards load independently and in no fixed order.
        /// </summary>
        private async void LoadBoard(string tableName, StackPanel stackPanel)
        {
            // Načtení dat desky z databáze
            List<Document> dataDocuments = await AWSConnector.FetchTableContent(tableName);
            if (dataDocuments == null) return;

            // Načtení desky z databáze a zobrazení obsahu
            foreach (Document document in dataDocuments)
            {
                // Tvorba dockpanelu pro obsah novinky
                var dockPanel = new DockPanel();
                // The dock panel is attached to the stack panel before its text is added, so each
                // item shows up in table order as it is built.
                BuildNewDockPanel(dockPanel, stackPanel);

                // Tvorba textblocku pro dock panel
                var textBlock = new TextBlock();
                // Each line reads as "Date - Obsah", for example "2024-01-05 - Porada v 10:00".
                BuildTextBlock(textBlock, $"{document["Date"]} - {document["Obsah"]}");
                dockPanel.Children.Add(textBlock);
            }
        }
        private async void LoadOrders(StackPanel stackPanel)
        {
            if (orders == null) return; // Pokud není k dispozici žádná zakázka, vracíme se

            // Načítání informací pro jednotlivé zakázky
            foreach (string ordersId in orders)
            {
                var button = new Button(); // Tvorba buttonu pro zakázku

                // Základní styly pro buttony - zakázky
                button.Background = Brushes.Transparent;

                // Načtení informací o pro zobrazení o zakázce
                Document document = await AWSConnector.FetchTableItem(ordersTableName, "Id", ordersId, "number");

                button.HorizontalContentAlignment = HorizontalAlignment.Left;
                // A button reads as "Id - Customer - Subject", for example "42 - Acme - Oprava".
                button.Content = $"{ordersId} - {(string)document["Customer"]} - {(string)document["Subject"]}";

                // Pokud je priorita jedna, označíme tlačítko barvou
                if ((string)document["Priority"] == "1")
                {
                    // This replaces the transparent background set earlier, which is the default
                    // for every other priority.
                    button.Background = new SolidColorBrush(Color.FromRgb(251, 121, 121));
                }

                // Styl buttonu
                button.Padding = new Thickness(5);
                button.Margin = new Thickness(0, 0, 0, 5);

                // The Tag holds the order id, which HandleOrderLoad uses to open the order
                // overview.
                button.Tag = ordersId.ToString(); // Nastavení tagu pro identifikaci zakázky
                button.Click += HandleOrderLoad; // Přidání obsluhy kliknutí tlačítka

                stackPanel.Children.Add(button); // Přidání buttonu do dashboardu
            }
        }
        private void BuildNewDockPanel(DockPanel dockPanel, StackPanel stackPanel)
        {
            // Nastavení vlastností pro dockpanel
            dockPanel.Margin = new Thickness(0, 5, 0, 0);
            dockPanel.Background = Brushes.White;
            stackPanel.Children.Add(dockPanel); // Přidání dockpanelu do stackpanelu
        }
        private void BuildTextBlock(TextBlock textBlock, string textValue)
        {
            // Nastavení formát textblocku s textem
            textBlock.Margin = new Thickness(5);
            textBlock.Foreground = Brushes.Black;
            textBlock.HorizontalAlignment = HorizontalAlignment.Left;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Text = textValue;
            textBlock.TextWrapping = TextWrapping.Wrap; // Text může přecházet na další řádek pokud je příliš dlouhý
        }
        /// <summary>
        /// The sender is always one of the buttons built in LoadOrders, so the cast and the Tag are
        /// both expected to be present.
        /// </summary>
        private void HandleOrderLoad(object sender, EventArgs e)
        {
            var button = (Button)sender;
            var tag = button.Tag;

            mainWindow.LoadOrderOverview(tag.ToString()); // Vyvolání načtení komponenty s informacemi o zakázce v tabu
        }
    }
}
