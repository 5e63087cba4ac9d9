/*
 * Builds the orders list as rows appended to stackPanelOrders in a fixed order: a toolbar with an
 * add button, then a bold header row once the Orders table has been fetched, then one clickable
 * row for each document that has a Customer attribute. Each order row fetches its priority label
 * from the Priorities table and lays out five equal columns that line up with the header's five
 * columns. Every row goes through BuildNewRow, which increments the shared stackNumber counter so
 * that row backgrounds alternate. Clicking a row passes the order's Id to the main window.
 */
using Amazon.DynamoDBv2.DocumentModel;
using Centurion_v1._0.Design.Workplaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;


namespace Centurion_v1._0.Design
{
    public partial class Orders : UserControl
    {
        /// <summary>
        /// Resolved at field initialization, before the constructor body runs; if the application's
        /// main window is not a MainWindow, the 'as' cast yields null and the constructor's first
        /// call on it throws.
        /// </summary>
        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

        private string username = null;
        private Amazon.Runtime.AWSCredentials authToken = null;

        /// <summary>
        /// Counts every row built by BuildNewRow, including the toolbar and the header, so the
        /// toolbar gets 1, the header 2 and the first order row 3; Tools.IsOdd of this value picks
        /// the background.
        /// </summary>
        private int stackNumber = 0;

        private string tableName = "Orders";
        
        public Orders()
        {
            InitializeComponent();

            username = mainWindow.GetCurrentUsername();
            authToken = mainWindow.authToken;

            // Async void, so the constructor returns before any data arrives; rows appear as each
            // await completes, and exceptions thrown inside cannot be caught by the caller.
            LoadOrdersData();
        }

        private async void LoadOrdersData()
        {
            // Built before the fetch, so the add button is shown even when the fetch returns null.
            BuildToolbar();

            var dataDocuments = await AWSConnector.FetchTableContent(tableName);
            // A null result leaves only the toolbar: the header and the order rows are never
            // built.
            if (dataDocuments == null) return;

            BuildInfoRow();

            foreach (var document in dataDocuments)
            {
                // Only Customer is checked; Id, Subject, Priority, Deadline, Status and Employees
                // are read below without checks. A skipped document builds no row and does not
                // advance stackNumber, because BuildNewRow runs only after this check.
                if (!document.Contains("Customer"))
                {
                    continue;
                }

                StackPanel stackPanel = new StackPanel();
                // The row panel is attached to stackPanelOrders here, before its content exists,
                // so an empty 30-pixel row stays visible while the Priorities fetch below is
                // awaited.
                BuildNewRow(stackPanel);

                // Orders zákazníka.
                TextBlock orderTextBlock = new TextBlock();
                SetTextBlock(orderTextBlock, (string)document["Id"] + " - " + (string)document["Customer"] + " - " + (string)document["Subject"], false);

                // Priorita ze struktury priorit.
                TextBlock priorityTextBlock = new TextBlock();
                // Priority is compared as a string: "0" to "5" each pick a colour, and any other
                // value, including "10", falls to the default, which matches "0". For example, "2"
                // gives DarkOrange.
                switch ((string)document["Priority"])
                {
                    case "0":
                        priorityTextBlock.Background = Brushes.AntiqueWhite;
                        break;
                    case "1":
                        priorityTextBlock.Background = Brushes.IndianRed;
                        break;
                    case "2":
                        priorityTextBlock.Background = Brushes.DarkOrange;
                        break;
                    case "3":
                        priorityTextBlock.Background = Brushes.LightBlue;
                        break;
                    case "4":
                        priorityTextBlock.Background = Brushes.LightGreen;
                        break;
                    case "5":
                        priorityTextBlock.Background = Brushes.White;
                        break;
                    default:
                        priorityTextBlock.Background = Brushes.AntiqueWhite;
                        break;
                }
                // One extra fetch per order, awaited inside the loop, so orders load one after
                // another; the priority string is used as a number key into Priorities, and "2"
                // plus a Value of, say, "High" is shown as "2 - High".
                var priorityDocument = await AWSConnector.FetchTableItem("Priorities", "Id", (string)document["Priority"], "number");
                SetTextBlock(priorityTextBlock, (string)document["Priority"] + " - " + (string)priorityDocument["Value"], false);

                // Deadline.
                TextBlock deadlineTextBlock = new TextBlock();
                SetTextBlock(deadlineTextBlock, (string)document["Deadline"], false);

                // Status.
                TextBlock statusTextBlock = new TextBlock();
                SetTextBlock(statusTextBlock, (string)document["Status"], false);

                // Employees attached.
                WrapPanel employeesWrapPanel = new WrapPanel();
                // Employees must be stored as a list of strings; each name becomes a
                // Wheat-coloured tag that wraps inside the fifth column, and no click handler is
                // attached to it.
                List<string> dynamoDBList = document["Employees"].AsListOfString();
                foreach (var item in dynamoDBList)
                {
                    TextBlock employeeTextBlock = new TextBlock();
                    employeeTextBlock.Text = item;
                    employeeTextBlock.Padding = new Thickness(5);
                    employeeTextBlock.Margin = new Thickness(5, 0, 5, 0);
                    employeeTextBlock.Background = Brushes.Wheat;
                    employeeTextBlock.Tag = item.ToString();

                    employeesWrapPanel.Children.Add(employeeTextBlock);
                }
                

                // Grid.
                Grid grid = new Grid();
                // Five equal star columns; this count and order must match BuildInfoRow's grid, or
                // the headers stop lining up with the values.
                for (int i = 0; i < 5; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                }

                Grid.SetColumn(orderTextBlock, 0);
                Grid.SetColumn(priorityTextBlock, 1);
                Grid.SetColumn(deadlineTextBlock, 2);
                Grid.SetColumn(statusTextBlock, 3);
                Grid.SetColumn(employeesWrapPanel, 4);

                grid.Children.Add(orderTextBlock);
                grid.Children.Add(priorityTextBlock);
                grid.Children.Add(deadlineTextBlock);
                grid.Children.Add(statusTextBlock);
                grid.Children.Add(employeesWrapPanel);


                // Button.
                Button orderButton = new Button();
                // Stretch content alignment lets the grid fill the full width of the button
                // instead of shrinking to its content, which keeps the columns aligned with the
                // header.
                orderButton.Content = grid;
                orderButton.Padding = new Thickness(0, 0, 0, 0);
                orderButton.Background = Brushes.Transparent;
                orderButton.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                orderButton.BorderBrush = Brushes.Transparent;
                // The Id string stored here is the only data HandleOrderLoad receives.
                orderButton.Tag = document["Id"].ToString();
                orderButton.Click += HandleOrderLoad;


                stackPanel.Children.Add(orderButton);
            }
        }

        /// <summary>
        /// Turns the sender's Tag into a string and opens that user's overview; the sender must be
        /// a Button with a non-null Tag, or the cast or ToString throws.
        /// </summary>
        private void HandleUserLoad(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            object tag = button.Tag;
            mainWindow.LoadUserOverview(tag.ToString());
        }

        /// <summary>
        /// Accepts EventArgs, which still fits the RoutedEventHandler used by Button.Click because
        /// delegate parameters are contravariant.
        /// </summary>
        private void HandleOrderLoad(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            object tag = button.Tag;
            mainWindow.LoadOrderOverview(tag.ToString());
        }

        /// <summary>
        /// Shared row factory: it sets the size and alternating background, then appends the panel
        /// to stackPanelOrders, so callers only fill the panel they pass in.
        /// </summary>
        private void BuildNewRow(StackPanel stackPanel)
        {
            stackNumber++;
            stackPanel.Orientation = Orientation.Vertical;
            stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            stackPanel.VerticalAlignment = VerticalAlignment.Center;
            // Fixed height: an employee wrap panel that needs a second line is clipped to 30
            // pixels.
            stackPanel.Height = 30;
            stackPanel.Background = Brushes.WhiteSmoke;
            if (Tools.IsOdd(stackNumber))
            {
                stackPanel.Background = Brushes.White;
            }
            stackPanelOrders.Children.Add(stackPanel);
        }

        /// <summary>
        /// Bold is only ever turned on and never reset, which is enough because each TextBlock
        /// passed in is new.
        /// </summary>
        private void SetTextBlock(TextBlock textBlock, string textValue, bool textBold)
        {
            textBlock.Text = textValue;
            textBlock.Padding = new Thickness(5);
            if (textBold)
            {
                textBlock.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// Uses the first row slot, so it always gets stackNumber 1.
        /// </summary>
        private void BuildToolbar()
        {
            StackPanel stackPanel = new StackPanel();
            BuildNewRow(stackPanel);

            Button addButton = new Button();
            SetButtonValues(addButton, "plus_w");
            addButton.Click += AddOrder;

            stackPanel.Children.Add(addButton);
        }

        /// <summary>
        /// Column texts and count must stay in step with the five columns that LoadOrdersData
        /// builds for each order.
        /// </summary>
        private void BuildInfoRow()
        {
            StackPanel stackPanel = new StackPanel();
            BuildNewRow(stackPanel);

            // Create info text blocks.
            TextBlock orderTextBlock = new TextBlock();
            SetTextBlock(orderTextBlock, "Zakázka", true);

            TextBlock priorityTextBlock = new TextBlock();
            SetTextBlock(priorityTextBlock, "Priorita", true);

            TextBlock deadlineTextBlock = new TextBlock();
            SetTextBlock(deadlineTextBlock, "Deadline", true);

            TextBlock statusTextBlock = new TextBlock();
            SetTextBlock(statusTextBlock, "Status", true);

            TextBlock employeesTextBlock = new TextBlock();
            SetTextBlock(employeesTextBlock, "Pracovníci", true);

            // Grid.
            Grid grid = new Grid();
            for (int i = 0; i < 5; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            Grid.SetColumn(orderTextBlock, 0);
            Grid.SetColumn(priorityTextBlock, 1);
            Grid.SetColumn(deadlineTextBlock, 2);
            Grid.SetColumn(statusTextBlock, 3);
            Grid.SetColumn(employeesTextBlock, 4);

            grid.Children.Add(orderTextBlock);
            grid.Children.Add(priorityTextBlock);
            grid.Children.Add(deadlineTextBlock);
            grid.Children.Add(statusTextBlock);
            grid.Children.Add(employeesTextBlock);

            stackPanel.Children.Add(grid);
        }

        /// <summary>
        /// Loads the icon from a relative URI, for example "plus_w" becomes
        /// "/Assets/icons/plus_w.png", at 25 by 25 pixels inside a 30 by 30 button.
        /// </summary>
        private void SetButtonValues(Button button, string value)
        {
            string path = "/Assets/icons/" + value + ".png";

            Image image = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.Relative)),
                Width = 25,
                Height = 25
            };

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

        /// <summary>
        /// Only asks the main window to show "AddOrderForm"; this list is not refreshed here.
        /// </summary>
        private void AddOrder(object sender, RoutedEventArgs e)
        {
            mainWindow.HandleForm("AddOrderForm");
        }
    }
}
