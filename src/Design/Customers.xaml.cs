/*
 * Builds the customer list as rows added to stackPanelCustomers: a toolbar with an add button, a
 * bold header row, then one clickable row per item of the Customers table. The constructor reads
 * the current user and token from the main window and starts the async load without awaiting it,
 * so rows arrive after construction. Every row goes through BuildNewRow, which also advances a
 * shared counter that alternates row backgrounds. Clicking a customer row or the add button passes
 * control to the main window. The enable and disable handlers write the CustomerActive flag and
 * then reload the workspace.
 */
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Runtime;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design
{
    public partial class Customers : UserControl
    {
        //
        // INITIALIZE DATA
        //
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        string username = null;
        AWSCredentials authToken = null;
        /// <summary>
        /// Counts every row built, toolbar and header included, so the stripe pattern continues
        /// across all of them.
        /// </summary>
        int stackNumber = 0;
        string tableName = "Customers";

        //
        // COMMENCE
        //
        public Customers()
        {
            InitializeComponent();

            // Check for stored authentication token
            username = mainWindow.GetCurrentUsername();
            authToken = mainWindow.authToken;

            // check data on AWS
            LoadCustomersData();
        }

        //
        // FETCH DATA FROM AWS
        //
        private async void LoadCustomersData()
        {
            // The toolbar is added before the fetch, so it shows even when the table cannot be
            // read; the header row follows only when data came back.
            BuildToolbar();
            var dataDocuments = await AWSConnector.FetchTableContent(tableName);
            if (dataDocuments == null) return;
            BuildInfoRow();
            foreach (var document in dataDocuments)
            {
                // The row panel is already attached to the list inside BuildNewRow before any
                // content is added to it.
                StackPanel stackPanel = new StackPanel();
                BuildNewRow(stackPanel);

                TextBlock textblock = new TextBlock();
                SetTextBlock(textblock, (string)document["CustomerName"], false);

                TextBlock textblock1 = new TextBlock();
                SetTextBlock(textblock1, (string)document["CustomerId"], false);

                TextBlock textblock2 = new TextBlock();
                SetTextBlock(textblock2, (string)document["CustomerMainContact"], false);

                TextBlock textblock3 = new TextBlock();
                bool actualBoolValue = ((DynamoDBBool)document["CustomerActive"]).Value;
                // Only inactive customers get a status text, and the RosyBrown background replaces
                // the stripe color chosen in BuildNewRow; active rows leave the fourth column
                // empty.
                if (actualBoolValue == false)
                {
                    textblock3.Text = "Neaktivní";
                    stackPanel.Background = Brushes.RosyBrown;
                }
                textblock3.Padding = new Thickness(0, 5, 0, 5);

                // Create a Grid to arrange items in a table-like layout
                Grid grid = new Grid();
                // Four equal columns, matching the header row, so the columns line up from row to
                // row.
                for (int i = 0; i < 4; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                }

                // Set textblocks in Grid
                Grid.SetColumn(textblock, 0);
                Grid.SetColumn(textblock1, 1);
                Grid.SetColumn(textblock2, 2);
                Grid.SetColumn(textblock3, 3);

                // Add the TextBlocks to the Grid
                grid.Children.Add(textblock);
                grid.Children.Add(textblock1);
                grid.Children.Add(textblock2);
                grid.Children.Add(textblock3);

                // Create button to fit stackPanel
                Button stackButton = new Button();
                // The grid sits inside a transparent, borderless button stretched across the row,
                // so the whole row is clickable.
                stackButton.Content = grid;
                stackButton.Padding = new Thickness(0);
                stackButton.Background = Brushes.Transparent;
                stackButton.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                stackButton.BorderBrush = Brushes.Transparent;
                // The customer name, not CustomerId, is the value handed to the main window on
                // click.
                stackButton.Tag = document["CustomerName"].ToString();
                stackButton.Click += HandleCustomerLoad;

                // Add Button to StackPanel
                stackPanel.Children.Add(stackButton);
            }
        }
        private void HandleCustomerLoad(object sender, RoutedEventArgs e)
        {
            Button clickedButton = (Button)sender;
            object tag = clickedButton.Tag;

            mainWindow.LoadCustomerOverview(tag.ToString());
        }
        //
        // BUILD GENERAL STACKPANEL FOR USE
        //
        private void BuildNewRow(StackPanel stackPanel)
        {
            // Incremented before the Tools.IsOdd check, so the first row built is tested with 1,
            // the second with 2, and so on; rows where that check is true get White instead of
            // WhiteSmoke.
            stackNumber++;
            stackPanel.Orientation = Orientation.Vertical;
            stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            stackPanel.VerticalAlignment = VerticalAlignment.Center;
            // A fixed 30-unit height fits one line of text with its 5-unit top and bottom padding,
            // as well as the 30-unit toolbar button.
            stackPanel.Height = 30;
            stackPanel.Background = Brushes.WhiteSmoke;
            if (Tools.IsOdd(stackNumber))
            {
                stackPanel.Background = Brushes.White;
            }
            stackPanelCustomers.Children.Add(stackPanel);
        }
        private void BuildToolbar()
        {
            StackPanel stackPanel = new StackPanel();
            BuildNewRow(stackPanel);

            // Setting button to add new customers
            Button addNew = new Button();
            // Loads /Assets/icons/plus_w.png as the button image.
            SetButtonValues(addNew, "plus_w");
            addNew.Click += AddCustomer;

            // Add button to the toolbar row
            stackPanel.Children.Add(addNew);
        }
        private void BuildInfoRow()
        {
            // Create new stackpanel to hold grid
            StackPanel stackPanel = new StackPanel();
            BuildNewRow(stackPanel);

            // Setting information row
            TextBlock textblock = new TextBlock();
            SetTextBlock(textblock, "Zákazník", true);

            TextBlock textblock1 = new TextBlock();
            SetTextBlock(textblock1, "Číslo zákazníka", true);

            TextBlock textblock2 = new TextBlock();
            SetTextBlock(textblock2, "Hlavní kontakt", true);

            TextBlock textblock3 = new TextBlock();
            SetTextBlock(textblock3, "Status", true);

            // Create a Grid to arrange items in a table-like layout
            Grid grid = new Grid();
            for (int i = 0; i < 4; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // Set textblocks in Grid
            Grid.SetColumn(textblock, 0);
            Grid.SetColumn(textblock1, 1);
            Grid.SetColumn(textblock2, 2);
            Grid.SetColumn(textblock3, 3);

            // Add the TextBlocks to the Grid
            grid.Children.Add(textblock);
            grid.Children.Add(textblock1);
            grid.Children.Add(textblock2);
            grid.Children.Add(textblock3);

            // Unlike the data rows, the header grid goes straight into the row with no button
            // around it, so it does not respond to clicks.
            stackPanel.Children.Add(grid);
        }
        //
        // BUILD FOR INFOROW
        //
        private void SetTextBlock(TextBlock textBlock, string textValue, bool textBold)
        {
            textBlock.Text = textValue;
            textBlock.Padding = new Thickness(0, 5, 0, 5);
            // Non-bold text keeps the inherited font weight; only the header cells pass true.
            if (textBold)
            {
                textBlock.FontWeight = FontWeights.Bold;
            }
        }
        //
        // BUILD SET BUTTON VALUES
        //
        private void SetButtonValues(Button button, string value)
        {
            // Create a new image
            string imageSource = $"/Assets/icons/{value}.png";
            // The relative URI is resolved against the application, so the icon has to exist at
            // that path under Assets/icons.
            Image image = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imageSource, UriKind.Relative)),
                Width = 25,
                Height = 25
            };

            // set button
            button.Content = image;
            button.Background = Brushes.DodgerBlue;
            button.Foreground = Brushes.White;
            button.Width = 30;
            button.Height = 30;
            button.Margin = new Thickness(5, 0, 5, 0);
            button.VerticalAlignment = VerticalAlignment.Center;
            button.HorizontalAlignment = HorizontalAlignment.Left;
            button.BorderThickness = new Thickness(0);
        }
        //
        // BUILD CUSTOMER BUTTON CLICKED EVENTS
        //
        // Add user button clicked
        private void AddCustomer(object sender, RoutedEventArgs e)
        {
            // The main window opens the add form by its name.
            mainWindow.HandleForm("AddCustomerForm");
        }
        //
        // [EDIT] Disable customer button clicked
        private async void DisableCustomer(object sender, RoutedEventArgs e)
        {
            // Extract tag from clicked button
            Button clickedButton = (Button)sender;
            // The tag is expected to hold the customer name, which is the key used in the update
            // below.
            object customerId = clickedButton.Tag;

            Console.WriteLine("Disabling: " + customerId?.ToString());

            string valueName = "CustomerActive";
            // Writes false to CustomerActive of the item whose CustomerName equals the tag, with
            // the key passed as a string.
            await AWSConnector.ModifyTableItemBool(tableName, "CustomerName", customerId.ToString(), valueName, false, "string");

            // Reloading the workspace rebuilds the list so that the row shows its new status.
            mainWindow.HandleWorkspace("Customers", "Zákazníci");
        }
        // [EDIT] Enable customer button clicked
        private async void EnableCustomer(object sender, RoutedEventArgs e)
        {
            // Extract tag from clicked button
            Button clickedButton = (Button)sender;
            object customerId = clickedButton.Tag;

            Console.WriteLine("Enabling: " + customerId?.ToString());

            string valueName = "CustomerActive";
            // Same update as DisableCustomer but with true, which removes the inactive label and
            // color after the reload.
            await AWSConnector.ModifyTableItemBool(tableName, "CustomerName", customerId.ToString(), valueName, true, "string");

            mainWindow.HandleWorkspace("Customers", "Zákazníci");
        }
    }
}
