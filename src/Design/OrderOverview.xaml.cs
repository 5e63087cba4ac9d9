/*
 * Shows and edits one order stored in the DynamoDB Orders table, identified by OrderId, inside a
 * WPF user control. On load it fills the priority and status combos, then starts separate async
 * loaders for the header fields, customer, contacts, employees, chat and three item lists. The
 * order loader, the chat loader and the three item loaders each fetch the order item again. Chat
 * messages and items are stored in the order as strings of fields joined by " | ", parsed into
 * small models for the grids and re-joined on upload. Item and employee changes are written as
 * soon as they happen, while header fields are written only when Save is pressed. The user picker
 * and the item forms are shown in the main window's frame and report back through events that are
 * detached after one result or a cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Centurion_v1._0.Design.Forms;
using Centurion_v1._0.Design.Prompts;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Runtime;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design
{
    public partial class OrderOverview : UserControl
    {
        /// <summary>
        /// Id of the order to show. It is first read by the Loaded handler and is sent to DynamoDB
        /// as a number key. It must therefore be set before the control loads and hold a numeric
        /// string.
        /// </summary>
        public string OrderId { get; set; }
        private AWSCredentials authToken = null;
        /// <summary>
        /// Resolved once, when the control is built, from the application's main window. Every
        /// notification, navigation and form display in this control goes through it, so that
        /// window is expected to be a MainWindow.
        /// </summary>
        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// These are ObservableCollections, so Add and Remove on them update the bound grids
        /// directly. Each mirrors one list attribute of the order and is the source its matching
        /// Upload method writes back.
        /// </summary>
        private ObservableCollection<GrafikaItemModel> GrafikaItems = new ObservableCollection<GrafikaItemModel>();
        private ObservableCollection<PrintItemModel> PrintItems = new ObservableCollection<PrintItemModel>();
        private ObservableCollection<WorkItemModel> WorkItems = new ObservableCollection<WorkItemModel>();
        /// <summary>
        /// Last non-null selection in each grid, recorded by the SelectionChanged handlers. The
        /// Edited handlers remove this instance before appending the edited copy, so it must still
        /// be the row the edit form was opened for.
        /// </summary>
        private GrafikaItemModel lastSelectedGrafikaItem;
        private PrintItemModel lastSelectedPrintItem;
        private WorkItemModel lastSelectedWorkItem;
        /// <summary>
        /// Name of the signed-in user, taken when the control is built. Chat messages store it in
        /// lower case as their author.
        /// </summary>
        private string username = null;
        /// <summary>
        /// One-based position of the order's customer in the customer combo, set by LoadCustomers.
        /// It stays 0 if no name matches on the first load.
        /// </summary>
        private int customerIndex = 0;
        public OrderOverview()
        {
            InitializeComponent();
            username = mainWindow.GetCurrentUsername();
            // The control is its own DataContext, so XAML bindings resolve against its members.
            // Loading waits for the Loaded event so that OrderId, set after construction, is
            // available.
            this.DataContext = this;
            this.Loaded += OrderOverview_Loaded;
        }

        /// <summary>
        /// The grids are bound to the collections before any load starts, so items added later by
        /// the async loaders show up without rebinding. The priority and status lists are awaited
        /// first, so that LoadOrderData selects the order's entries in filled combos. The other
        /// loaders are async void, so they all start at once and finish in no fixed order.
        /// </summary>
        private async void OrderOverview_Loaded(object sender, RoutedEventArgs e)
        {
            mainWindow.lblWorkspace.Content = OrderId;
            dataGridWorkItems.ItemsSource = WorkItems;
            dataGridGrafikaItems.ItemsSource = GrafikaItems;
            dataGridPrintItems.ItemsSource = PrintItems;
            await Task.WhenAll(LoadPriorities(), LoadStatuses());
            LoadOrderData();
            LoadChatData();
            LoadGrafikaItemsData();
            LoadPrintItemsData();
            LoadWorkItemsData();
        }

        /// <summary>
        /// Fetches the order by numeric Id and fills the header fields. It then fetches the
        /// customer by name and hands off to the employee, customer and contact loaders. Setting
        /// the controls fires the change handlers that enable Save, so Save is disabled again at
        /// the end. LoadCustomers finishes later on its own and resets Save as well.
        /// </summary>
        private async void LoadOrderData()
        {
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            // The headline joins id, customer name and subject with dashes, for example "42 - A -
            // B".
            textBlockHeadline.Text = order["Id"].ToString() + " - " + (string)order["Customer"] + " - " + (string)order["Subject"];
            textBoxNumber.Text = order["Id"].ToString();
            textBoxSubject.Text = (string)order["Subject"];
            datepickerDeadline.Text = (string)order["Deadline"];
            // The priority combo is sorted by numeric Id, so a stored priority maps to index Id
            // minus one: priority "3" selects index 2. This mapping holds only while the priority
            // Ids run 1, 2, 3 without gaps.
            comboboxPriority.SelectedIndex = int.Parse((string)order["Priority"]) - 1;
            // The status combo is also sorted by Id, so status "2" selects index 2. This only
            // lines up when status Ids start at 0 and have no gaps.
            comboboxStatus.SelectedIndex = int.Parse((string)order["Status"]);
            // Status 99 has no matching index, so the last entry of the sorted list is chosen;
            // that is where the highest Id ends up. SaveButton_Clicked treats a Tag of 99 as a
            // cancelled order.
            if (int.Parse((string)order["Status"]) == 99)
            {
                comboboxStatus.SelectedIndex = comboboxStatus.Items.Count - 1;
            }
            // The order stores the customer's name rather than an id, so the customer record is
            // looked up by CustomerName. The same name then preselects the customer combo.
            Document customer = await AWSConnector.FetchTableItem("Customers", "CustomerName", (string)order["Customer"], "string");
            // These three loaders run after the await above, so the customer document is already
            // present when they start.
            LoadEmployees(order["Employees"].AsListOfString());
            LoadCustomers((string)customer["CustomerName"]);
            LoadContacts(customer);
            btnSave.IsEnabled = false;
        }
        /// <summary>
        /// Adds one combo entry per string in the customer's CustomerContact list, then selects the
        /// first entry. A null list returns early and leaves the combo untouched.
        /// </summary>
        private void LoadContacts(Document customer)
        {
            List<string> contacts = customer["CustomerContact"].AsListOfString();
            if (contacts == null) return;
            foreach (string item in contacts)
            {
                ComboBoxItem contact = new ComboBoxItem
                {
                    Content = item
                };
                comboboxContacts.Items.Add(contact);
            }
            comboboxContacts.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns Task rather than void so OrderOverview_Loaded can await it. Items are sorted by
        /// numeric Id so combo index follows Id order, which LoadOrderData relies on. Each entry
        /// shows "Id - Value" and keeps the Id entry in Tag; SaveOrder writes that Tag back as the
        /// priority.
        /// </summary>
        private async Task LoadPriorities()
        {
            List<Document> priorities = await AWSConnector.FetchTableContent("Priorities");
            List<Document> sortedDocuments = priorities.OrderBy(doc => doc["Id"].AsInt()).ToList();
            foreach (Document document in sortedDocuments)
            {
                ComboBoxItem priority = new ComboBoxItem
                {
                    Content = (string)document["Id"] + " - " + (string)document["Value"],
                    Tag = document["Id"]
                };
                comboboxPriority.Items.Add(priority);
            }
            btnSave.IsEnabled = false;
        }
        /// <summary>
        /// Same pattern as LoadPriorities, but each entry shows only Value. The Id kept in Tag is
        /// written back by SaveOrder as the status number and compared with "99" by
        /// SaveButton_Clicked.
        /// </summary>
        private async Task LoadStatuses()
        {
            List<Document> statuses = await AWSConnector.FetchTableContent("Statuses");
            List<Document> sortedDocuments = statuses.OrderBy(doc => doc["Id"].AsInt()).ToList();
            foreach (Document document in sortedDocuments)
            {
                ComboBoxItem status = new ComboBoxItem
                {
                    Content = document["Value"],
                    Tag = document["Id"]
                };
                comboboxStatus.Items.Add(status);
            }
            btnSave.IsEnabled = false;
        }
        /// <summary>
        /// Adds every customer to the combo in table order and remembers where the current one
        /// sits. itemIndex is incremented before the name check, so positions are one-based and the
        /// selection subtracts one. A match on the third document gives customerIndex 3 and
        /// SelectedIndex 2. With no match on a fresh control, customerIndex stays 0 and
        /// SelectedIndex becomes -1, so nothing is selected.
        /// </summary>
        private async void LoadCustomers(string currentCustomer)
        {
            int itemIndex = 0;
            List<Document> customers = await AWSConnector.FetchTableContent("Customers");
            foreach (Document document in customers)
            {
                ComboBoxItem customer = new ComboBoxItem
                {
                    Content = document["CustomerName"],
                    Tag = document["CustomerId"]
                };
                comboboxCustomers.Items.Add(customer);
                itemIndex++;
                if (currentCustomer == (string)document["CustomerName"])
                {
                    customerIndex = itemIndex;
                }
            }
            comboboxCustomers.SelectedIndex = customerIndex - 1;
            // This loader finishes after LoadOrderData has already disabled Save. Selecting the
            // customer can raise the combo change handler that enables Save, so Save is disabled
            // again here.
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds the grafika grid from the order's GrafikaItems list. Edit and Delete start
        /// disabled because the grid is cleared and nothing is selected. Each entry is split on '|'
        /// and each piece trimmed, which undoes the " | " joins of UploadGrafikaItems: "A | B | C"
        /// gives Popis A, Checked B and Completed C. An entry with fewer than three pieces throws.
        /// </summary>
        private async void LoadGrafikaItemsData()
        {
            buttonGrafikaItemEdit.IsEnabled = false;
            buttonGrafikaItemDelete.IsEnabled = false;
            GrafikaItems.Clear();
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            List<string> list = order["GrafikaItems"].AsListOfString();
            if (!list.Any()) return;
            foreach (string item in list)
            {
                string[] substrings = item.Split('|');
                Dictionary<string, string> grafikaItem = new Dictionary<string, string>
                {
                    { "Popis", substrings[0].Trim() },
                    { "Checked", substrings[1].Trim() },
                    { "Completed", substrings[2].Trim() }
                };
                CreateGrafikaItem(grafikaItem);
            }
        }
        /// <summary>
        /// Uses the same parsing as the grafika loader. Only the first three pieces are read into
        /// each print item.
        /// </summary>
        private async void LoadPrintItemsData()
        {
            buttonPrintItemEdit.IsEnabled = false;
            buttonPrintItemDelete.IsEnabled = false;
            PrintItems.Clear();
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            List<string> list = order["PrintItems"].AsListOfString();
            if (!list.Any()) return;
            foreach (string item in list)
            {
                string[] substrings = item.Split('|');
                Dictionary<string, string> printItem = new Dictionary<string, string>
                {
                    { "Popis", substrings[0].Trim() },
                    { "Checked", substrings[1].Trim() },
                    { "Completed", substrings[2].Trim() }
                };
                CreatePrintItem(printItem);
            }
        }
        /// <summary>
        /// Work entries carry five pieces, in the order UploadWorkItems joins them: Popis, Checked,
        /// Completed, Rozmery, Mnozstvi. An entry with fewer than five pieces throws.
        /// </summary>
        private async void LoadWorkItemsData()
        {
            buttonWorkItemEdit.IsEnabled = false;
            buttonWorkItemDelete.IsEnabled = false;
            WorkItems.Clear();
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            List<string> list = order["WorkItems"].AsListOfString();
            if (!list.Any()) return;
            foreach (string item in list)
            {
                string[] substrings = item.Split('|');
                Dictionary<string, string> workItem = new Dictionary<string, string>
                {
                    { "Popis", substrings[0].Trim() },
                    { "Checked", substrings[1].Trim() },
                    { "Completed", substrings[2].Trim() },
                    { "Rozmery", substrings[3].Trim() },
                    { "Mnozstvi", substrings[4].Trim() }
                };
                CreateWorkItem(workItem);
            }
        }
        /// <summary>
        /// Writes the header fields back to the Orders item. The employee list comes from the rows
        /// shown on screen. Chat, GrafikaItems, PrintItems and WorkItems are re-read from the database
        /// just before the write, so they are written back as currently stored.
        /// </summary>
        private async void SaveOrder()
        {
            List<string> userList = new List<string>();
            // Each row Grid was built by AddEmployee with the username in its Tag.
            List<UIElement> usersList = dockUsers.Children.Cast<UIElement>().ToList();
            foreach (UIElement user in usersList)
            {
                Grid userObject = user as Grid;
                string username = userObject.Tag.ToString();
                userList.Add(username);
            }
            // uloz list uzivatelu
            List<AttributeValue> listEmployees = userList.Select(tag => new AttributeValue { S = tag }).ToList();
            // The customer is saved by its display name, while priority and status are saved by
            // the Id held in their Tag. A combo with no selection makes these reads throw.
            ComboBoxItem selectedCustomer = comboboxCustomers.SelectedItem as ComboBoxItem;
            string itemCustomer = selectedCustomer.Content.ToString();
            ComboBoxItem selectedPriority = comboboxPriority.SelectedItem as ComboBoxItem;
            string itemPriority = selectedPriority.Tag.ToString();
            ComboBoxItem selectedStatus = comboboxStatus.SelectedItem as ComboBoxItem;
            string itemStatus = selectedStatus.Tag.ToString();
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            List<string> orderChat = order["Chat"].AsListOfString();
            List<AttributeValue> listChats = orderChat.Select(tag => new AttributeValue { S = tag }).ToList();
            List<string> orderWorkItems = order["WorkItems"].AsListOfString();
            List<AttributeValue> listWorkItems = orderWorkItems.Select(tag => new AttributeValue { S = tag }).ToList();
            List<string> orderGrafikaItems = order["GrafikaItems"].AsListOfString();
            List<AttributeValue> listGrafikaItems = orderGrafikaItems.Select(tag => new AttributeValue { S = tag }).ToList();
            List<string> orderPrintItems = order["PrintItems"].AsListOfString();
            List<AttributeValue> listPrintItems = orderPrintItems.Select(tag => new AttributeValue { S = tag }).ToList();
            // Id and Status are written as DynamoDB numbers, and Priority, Deadline and Subject as
            // strings. LoadOrderData reads these values back as strings and parses priority and
            // status.
            Dictionary<string, AttributeValue> orderData = new Dictionary<string, AttributeValue>
            {
                { "Id", new AttributeValue { N = OrderId } },
                { "Customer", new AttributeValue { S = itemCustomer } },
                { "Deadline", new AttributeValue { S = datepickerDeadline.Text } },
                { "Employees", new AttributeValue { L = listEmployees } },
                { "Priority", new AttributeValue { S = itemPriority } },
                { "Status", new AttributeValue { N = itemStatus } },
                { "Subject", new AttributeValue { S = textBoxSubject.Text } },
                { "Chat", new AttributeValue { L = listChats } },
                { "GrafikaItems", new AttributeValue { L = listGrafikaItems } },
                { "PrintItems", new AttributeValue { L = listPrintItems } },
                { "WorkItems", new AttributeValue { L = listWorkItems } }
            };
            // In the AWS SDK an AttributeValue whose L is empty counts as unset. Setting IsLSet =
            // true stores an explicit empty list instead.
            if (!listEmployees.Any())
            {
                orderData["Employees"] = new AttributeValue { IsLSet = true };
            }
            if (!listWorkItems.Any())
            {
                orderData["WorkItems"] = new AttributeValue { IsLSet = true };
            }
            if (!listGrafikaItems.Any())
            {
                orderData["GrafikaItems"] = new AttributeValue { IsLSet = true };
            }
            if (!listPrintItems.Any())
            {
                orderData["PrintItems"] = new AttributeValue { IsLSet = true };
            }
            // Sends the assembled attributes for the order's numeric key. The notification is
            // raised through the Dispatcher once the write call returns.
            await AWSConnector.ModifyTableItem("Orders", orderData, "Id", OrderId, "number");
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Success", "Uloženo"));
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Marks the order cancelled. First it removes OrderId from the Orders list of each user
        /// shown in dockUsers, one user at a time. It then rewrites the order with status 99,
        /// priority 5, today's date as deadline, no employees and empty item lists. Subject and
        /// customer come from the screen, and the chat is re-read so its messages are kept.
        /// </summary>
        private async void CancelOrder()
        {
            List<UIElement> usersList = dockUsers.Children.Cast<UIElement>().ToList();
            foreach (UIElement user in usersList)
            {
                Grid userObject = user as Grid;
                string username = userObject.Tag.ToString();
                Document userDoc = await AWSConnector.FetchTableItem("Users", "Username", username, "string");
                List<string> userOrdersList = userDoc["Orders"].AsListOfString();
                // List.Remove drops only the first matching entry and does nothing if the order is
                // absent. The remaining ids are written back as numbers.
                userOrdersList.Remove(OrderId);
                List<AttributeValue> userOrders = userOrdersList.Select(tag => new AttributeValue { N = tag }).ToList();
                await AWSConnector.ModifyTableItemListReplace("Users", "Username", username, "Orders", userOrders, "string");
            }
            ComboBoxItem selectedCustomer = comboboxCustomers.SelectedItem as ComboBoxItem;
            string itemCustomer = selectedCustomer.Content.ToString();
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            List<string> orderChat = order["Chat"].AsListOfString();
            List<AttributeValue> listChats = orderChat.Select(tag => new AttributeValue { S = tag }).ToList();
            Dictionary<string, AttributeValue> orderData = new Dictionary<string, AttributeValue>
            {
                { "Id", new AttributeValue { N = OrderId } },
                { "Customer", new AttributeValue { S = itemCustomer } },
                { "Deadline", new AttributeValue { S = Tools.TodaysDate() } },
                { "Employees", new AttributeValue { IsLSet = true } },
                { "Priority", new AttributeValue { S = "5" } },
                { "Status", new AttributeValue { N = "99" } },
                { "Subject", new AttributeValue { S = textBoxSubject.Text } },
                { "Chat", new AttributeValue { L = listChats } },
                { "GrafikaItems", new AttributeValue { IsLSet = true } },
                { "PrintItems", new AttributeValue { IsLSet = true } },
                { "WorkItems", new AttributeValue { IsLSet = true } }
            };
            await AWSConnector.ModifyTableItem("Orders", orderData, "Id", OrderId, "number");
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zakázka zrušena."));
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Clears the chat panel and rebuilds it from the order's Chat list. SendChatMessage writes
        /// each entry as "NNN | username | message | time".
        /// </summary>
        private async void LoadChatData()
        {
            stackpanelChat.Children.Clear();
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            List<string> list = order["Chat"].AsListOfString();
            if (!list.Any())
            {
                return;
            }
            // Remove(3) keeps just the first three characters, the zero-padded counter. A string
            // sort therefore puts "002" before "010", the same as a numeric sort, while counters
            // stay three digits wide. An entry shorter than three characters throws.
            List<string> sortedList = list.OrderBy(item => item.Remove(3)).ToList();
            foreach (string message in sortedList)
            {
                char delimiter = '|';
                string[] substrings = message.Split(delimiter);
                // The author is fetched inside the loop and awaited before each message is added,
                // so messages appear in sorted order. Only the username is trimmed; the message
                // and time keep the spaces around the separators.
                Document user = await AWSConnector.FetchTableItem("Users", "Username", substrings[1].Trim(), "string");
                CreateChatMessage((string)user["Fullname"], substrings[2], substrings[3]);
            }
        }
        /// <summary>
        /// Builds one chat entry as a grid. An auto-width column holds a 30x30 user icon, and a
        /// star column holds a header row above the wrapped message text. The finished grid is
        /// appended to stackpanelChat.
        /// </summary>
        private void CreateChatMessage(string name, string message, string date)
        {
            Grid Result = new Grid();
            Result.Margin = new Thickness(5);
            //cols
            Result.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto)});
            Result.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // img
            string userPath = "/Assets/icons/account_circle.png";
            Image imageObject = new System.Windows.Controls.Image
            {
                Source = new BitmapImage(new Uri(userPath, UriKind.Relative)),
                Width = 30,
                Height = 30,
                Margin = new Thickness(5),
                VerticalAlignment = VerticalAlignment.Top
            };
            Grid.SetColumn(imageObject, 0);
            Result.Children.Add(imageObject);
            // parts
            StackPanel content = new StackPanel();
            // A DockPanel fills its last child by default. The timestamp therefore takes the
            // remaining width, and its right alignment pushes it to the far edge while the name
            // stays on the left.
            DockPanel info = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            content.Children.Add(info);
            TextBlock userName = new TextBlock
            {
                Text = name,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Bold
            };
            info.Children.Add(userName);
            TextBlock timestamp = new TextBlock
            {
                Text = date,
                Foreground = Brushes.Gray,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            info.Children.Add(timestamp);
            TextBlock textMessage = new TextBlock
            {
                Text = message,
                TextWrapping = TextWrapping.Wrap,
                Background = Brushes.AliceBlue,
                Padding = new Thickness(0, 5, 0, 5)
            };
            content.Children.Add(textMessage);
            Grid.SetColumn(content, 1);
            Result.Children.Add(content);
            stackpanelChat.Children.Add(Result);
        }
        /// <summary>
        /// The message goes through Tools.RemoveString with the '|' separator before it is joined,
        /// because LoadChatData splits entries on that character. The counter is the current
        /// message count plus one, padded to three digits. The 8th message gets "008" and the 42nd
        /// gets "042"; from 100 on, the number is used as is.
        /// </summary>
        private async void SendChatMessage(string message)
        {
            message = Tools.RemoveString(message, "|");
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            int number = order["Chat"].AsListOfString().Count + 1;
            string finalNumber = "0";
            if (number < 10 && number.ToString().Length == 1)
            {
                finalNumber = "00" + number.ToString();
            }
            else if (number < 100 && number.ToString().Length == 2)
            {
                finalNumber = "0" + number.ToString();
            }
            else
            {
                finalNumber = number.ToString();
            }
            // The username is lower-cased here, and LoadChatData looks up the author by this exact
            // text.
            string value = finalNumber + " | " + username.ToLower() + " | " + message + " | " + Tools.CurrentTime();
            List<string> itemList = new List<string> { value };
            // uloz zpravu
            List<AttributeValue> listMessage = itemList.Select(tag => new AttributeValue { S = tag }).ToList();
            // The entry is appended to the Chat list rather than replacing it, and the whole chat
            // is then reloaded from the database. LoadChatData is not awaited, so the text box is
            // cleared while the reload is still running.
            await AWSConnector.ModifyTableItemListAdd("Orders", "Id", OrderId, "Chat", listMessage, "number");
            LoadChatData();
            textboxChatbox.Text = null;
        }

        /// <summary>
        /// Save is disabled at once, while LoadUsersData may still be fetching users.
        /// </summary>
        private void LoadEmployees(List<string> users)
        {
            LoadUsersData(users);
            btnSave.IsEnabled = false;
        }
        /// <summary>
        /// Fetches each user in list order and awaits every fetch before adding its row. Row
        /// positions, and the one-based tags AddEmployee gives the remove buttons, therefore follow
        /// the list order.
        /// </summary>
        private async void LoadUsersData(List<string> users)
        {
            dockUsers.Children.Clear();
            foreach (string item in users)
            {
                Document user = await AWSConnector.FetchTableItem("Users", "Username", item, "string");
                AddEmployee(user);
            }
        }
        /// <summary>
        /// Builds one employee row: a Grid tagged with the username, a wide button that opens the
        /// user's overview, and a remove button in an auto-width column. The remove button's Tag is
        /// the row's one-based position when it is added; with two rows already present, the new
        /// one gets 3. RemoveEmployee uses that number as an index, so rows must be rebuilt
        /// whenever one is taken out.
        /// </summary>
        private void AddEmployee(Document user)
        {
            List<UIElement> childrenList = dockUsers.Children.Cast<UIElement>().ToList();
            Grid UserBox = new Grid
            {
                Tag = user["Username"].ToString()
            };
            Button UserButton = new Button
            {
                Content = user["Fullname"],
                Padding = new Thickness(5),
                Margin = new Thickness(0),
                Background = Brushes.White,
                BorderBrush = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Tag = user["Username"].ToString()
            };
            UserButton.Click += HandleUserLoad;
            Button removeButton = new Button
            {
                Margin = new Thickness(0),
                Background = new SolidColorBrush(Color.FromRgb(216, 85, 85)),
                HorizontalAlignment = HorizontalAlignment.Right,
                Tag = childrenList.Count() + 1
            };
            SetButtonValues(removeButton, "close");
            removeButton.Click += RemoveEmployee;
            UserBox.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            UserBox.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(UserButton, 0);
            Grid.SetColumn(removeButton, 1);
            UserBox.Children.Add(UserButton);
            UserBox.Children.Add(removeButton);
            dockUsers.Children.Add(UserBox);
        }
        /// <summary>
        /// Finds the row from the button's position Tag minus one. It removes the order from the
        /// user's Orders list and the user from the order's Employees list; each list is read fresh
        /// and written back whole. LoadUsersData then rebuilds every row, which renumbers the tags:
        /// removing tag 2 from rows 1, 2 and 3 leaves two rows tagged 1 and 2.
        /// </summary>
        private async void RemoveEmployee(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            int position = int.Parse(b.Tag.ToString());
            var employeeList = dockUsers.Children.Cast<UIElement>().ToList();
            Grid removedGrid = employeeList[position - 1] as Grid;
            // The username is lower-cased before the lookups and before the list removal, so
            // Employees entries are expected in lower case.
            string removedUsername = removedGrid.Tag.ToString().ToLower();
            Document userDoc = await AWSConnector.FetchTableItem("Users", "Username", removedUsername, "string");
            Document orderDoc = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            List<string> userOrdersList = userDoc["Orders"].AsListOfString();
            List<string> orderUsersList = orderDoc["Employees"].AsListOfString();
            userOrdersList.Remove(OrderId);
            orderUsersList.Remove(removedUsername);
            // uloz pracovniku zakazky
            List<AttributeValue> userOrders = userOrdersList.Select(tag => new AttributeValue { N = tag }).ToList();
            await AWSConnector.ModifyTableItemListReplace("Users", "Username", removedUsername, "Orders", userOrders, "string");
            // uloz zakaznika pracovnika
            List<AttributeValue> orderEmployees = orderUsersList.Select(tag => new AttributeValue { S = tag }).ToList();
            await AWSConnector.ModifyTableItemListReplace("Orders", "Id", OrderId, "Employees", orderEmployees, "number");
            // aktualizuj zakazku
            employeeList.RemoveAt(position - 1);
            List<string> userList = new List<string>();
            foreach (UIElement user in employeeList)
            {
                Grid userObject = user as Grid;
                string username = userObject.Tag.ToString();
                userList.Add(username);
            }
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", (string)userDoc["Fullname"] + " odebrán ze zakázky."));
            LoadUsersData(userList);
        }
        /// <summary>
        /// Runs when the UsersSelection form reports a chosen username. The row is added on screen
        /// first; then the order id is appended to the user's Orders list and the username to the
        /// order's Employees list. Both handlers are then detached from that form instance.
        /// </summary>
        private async void UsersSelection_ItemSelected(object sender, string selectedItem)
        {
            Document user = await AWSConnector.FetchTableItem("Users", "Username", selectedItem, "string");
            // aktualizuj uzivatelovo
            AddEmployee(user);
            // uloz uzivateli
            List<string> itemIdList = new List<string> { OrderId };
            List<AttributeValue> listIds= itemIdList.Select(tag => new AttributeValue { N = tag }).ToList();
            await AWSConnector.ModifyTableItemListAdd("Users", "Username", selectedItem, "Orders", listIds, "string");
            // uloz objednavku
            List<string> itemEmployees = new List<string> { selectedItem };
            List<AttributeValue> listEmployees = itemEmployees.Select(tag => new AttributeValue { S = tag }).ToList();
            await AWSConnector.ModifyTableItemListAdd("Orders", "Id", OrderId, "Employees", listEmployees, "number");
            // poslech eventu
            if (sender is UsersSelection usersSelection)
            {
                usersSelection.ItemSelected -= UsersSelection_ItemSelected;
                usersSelection.SelectionCanceled -= UsersSelection_SelectionCanceled;
            }
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Success", (string)user["Fullname"] + " přiřazen k zakázce " + OrderId));
        }
        /// <summary>
        /// Only detaches the handlers that HandleAddUser attached; nothing is written.
        /// </summary>
        private void UsersSelection_SelectionCanceled(object sender, EventArgs e)
        {
            if (sender is UsersSelection usersSelection)
            {
                usersSelection.ItemSelected -= UsersSelection_ItemSelected;
                usersSelection.SelectionCanceled -= UsersSelection_SelectionCanceled;
            }
        }
        /// <summary>
        /// Opens a UsersSelection form in the main window's frame, passes the current employee rows
        /// as ExceptionsList, and subscribes to the form's result events. The two handlers above
        /// remove these subscriptions again.
        /// </summary>
        private void HandleAddUser(object sender, EventArgs e)
        {
            var childrenList = dockUsers.Children.Cast<UIElement>().ToList();
            UsersSelection usersSelection = new UsersSelection 
            { 
                ExceptionsList = childrenList
            };
            usersSelection.ItemSelected += UsersSelection_ItemSelected;
            usersSelection.SelectionCanceled += UsersSelection_SelectionCanceled;
            mainWindow.frameFormLoader.Content = usersSelection;
        }
        /// <summary>
        /// The user button's Tag holds the username, which the main window uses to open that user's
        /// overview.
        /// </summary>
        private void HandleUserLoad(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            object data = b.Tag;
            mainWindow.LoadUserOverview(data.ToString());
        }

        /// <summary>
        /// Appends a model built from the three parsed fields; the grid updates through the
        /// ObservableCollection.
        /// </summary>
        private void CreateGrafikaItem(Dictionary<string, string> grafikaItem)
        {
            GrafikaItems.Add(new GrafikaItemModel
            {
                Popis = grafikaItem["Popis"],
                Checked = grafikaItem["Checked"],
                Completed = grafikaItem["Completed"]
            });
        }
        /// <summary>
        /// Removes the selected row if there is one, then re-uploads the whole list. With no
        /// selection, the stored list is rewritten unchanged.
        /// </summary>
        private void DeleteGrafikaItem()
        {
            if (dataGridGrafikaItems.SelectedItem is GrafikaItemModel selectedItem)
            {
                GrafikaItems.Remove(selectedItem);
            }
            UploadGrafikaItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zadání bylo smazáno."));
        }
        /// <summary>
        /// Re-joins every row with " | " in the order the loader splits them, then replaces the
        /// order's GrafikaItems list with the result. The database thus mirrors the grid after each
        /// add, edit or delete. This method is async void, so callers carry on before the write
        /// finishes.
        /// </summary>
        private async void UploadGrafikaItems()
        {
            List<string> grafikaItemsList = new List<string>();
            foreach (GrafikaItemModel item in GrafikaItems)
            {
                string values = item.Popis + " | " + item.Checked + " | " + item.Completed;
                grafikaItemsList.Add(values);
            }
            // uloz do zakazky
            List<AttributeValue> listGrafikaItems = grafikaItemsList.Select(tag => new AttributeValue { S = tag }).ToList();
            await AWSConnector.ModifyTableItemListReplace("Orders", "Id", OrderId, "GrafikaItems", listGrafikaItems, "number");
        }
        /// <summary>
        /// Takes a new item from GrafikaOverview: adds it locally, detaches both handlers attached
        /// in AddGrafikaItemButton_Clicked, then uploads.
        /// </summary>
        private void GrafikaOverview_GrafikaItemCreated(object sender, Dictionary<string, string> grafikaItem)
        {
            CreateGrafikaItem(grafikaItem);
            if (sender is GrafikaOverview grafikaOverview)
            {
                grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemCreated;
                grafikaOverview.OverviewCanceled -= GrafikaOverview_OverviewCancelled;
            }
            UploadGrafikaItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Success", "Nové zadání přidáno k zakázce " + OrderId));
        }
        /// <summary>
        /// The previously selected instance is removed and the edited copy is appended. An edited
        /// item therefore moves to the end of the grid and of the stored list: editing B in A, B, C
        /// gives A, C, B'.
        /// </summary>
        private void GrafikaOverview_GrafikaItemEdited(object sender, Dictionary<string, string> grafikaItem)
        {
            GrafikaItems.Remove(lastSelectedGrafikaItem);
            CreateGrafikaItem(grafikaItem);
            if (sender is GrafikaOverview grafikaOverview)
            {
                grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemEdited;
                grafikaOverview.OverviewCanceled -= GrafikaOverview_OverviewCancelled;
            }
            UploadGrafikaItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zadání bylo upraveno"));
        }
        /// <summary>
        /// Detaches both the Created and the Edited handler, because either may be attached
        /// depending on which button opened the form. Removing a handler that is not attached does
        /// nothing.
        /// </summary>
        private void GrafikaOverview_OverviewCancelled(object sender, EventArgs e)
        {
            if (sender is GrafikaOverview grafikaOverview)
            {
                grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemCreated;
                grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemEdited;
                grafikaOverview.OverviewCanceled -= GrafikaOverview_OverviewCancelled;
            }
        }

        /// <summary>
        /// Only the three shared fields are copied into the print model.
        /// </summary>
        private void CreatePrintItem(Dictionary<string, string> printItem)
        {
            PrintItems.Add(new PrintItemModel
            {
                Popis = printItem["Popis"],
                Checked = printItem["Checked"],
                Completed = printItem["Completed"]
            });
        }
        /// <summary>
        /// Same steps as DeleteGrafikaItem, for the print list.
        /// </summary>
        private void DeletePrintItem()
        {
            if (dataGridPrintItems.SelectedItem is PrintItemModel selectedItem)
            {
                PrintItems.Remove(selectedItem);
            }
            UploadPrintItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zadání bylo smazáno."));
        }
        /// <summary>
        /// Writes Popis, Checked and Completed for each print row, matching the three pieces
        /// LoadPrintItemsData reads.
        /// </summary>
        private async void UploadPrintItems()
        {
            List<string> printItemsList = new List<string>();
            foreach (PrintItemModel item in PrintItems)
            {
                string values = item.Popis + " | " + item.Checked + " | " + item.Completed;
                printItemsList.Add(values);
            }
            // uloz do zakazky
            List<AttributeValue> listPrintItems = printItemsList.Select(tag => new AttributeValue { S = tag }).ToList();
            await AWSConnector.ModifyTableItemListReplace("Orders", "Id", OrderId, "PrintItems", listPrintItems, "number");
        }
        /// <summary>
        /// Same steps as the grafika created handler, for print items.
        /// </summary>
        private void PrintOverview_PrintItemCreated(object sender, Dictionary<string, string> printItem)
        {
            CreatePrintItem(printItem);
            if (sender is PrintOverview printOverview)
            {
                printOverview.PrintItem -= PrintOverview_PrintItemCreated;
                printOverview.OverviewCanceled -= PrintOverview_OverviewCancelled;
            }
            UploadPrintItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Success", "Nové zadání přidáno k zakázce " + OrderId));
        }
        /// <summary>
        /// As with grafika items, the edited print item is removed and re-added at the end of the
        /// list.
        /// </summary>
        private void PrintOverview_PrintItemEdited(object sender, Dictionary<string, string> printItem)
        {
            PrintItems.Remove(lastSelectedPrintItem);
            CreatePrintItem(printItem);
            if (sender is PrintOverview printOverview)
            {
                printOverview.PrintItem -= PrintOverview_PrintItemEdited;
                printOverview.OverviewCanceled -= PrintOverview_OverviewCancelled;
            }
            UploadPrintItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zadání bylo upraveno"));
        }
        /// <summary>
        /// Detaches whichever result handler is attached, along with itself.
        /// </summary>
        private void PrintOverview_OverviewCancelled(object sender, EventArgs e)
        {
            if (sender is PrintOverview printOverview)
            {
                printOverview.PrintItem -= PrintOverview_PrintItemCreated;
                printOverview.PrintItem -= PrintOverview_PrintItemEdited;
                printOverview.OverviewCanceled -= PrintOverview_OverviewCancelled;
            }
        }

        /// <summary>
        /// Copies all five fields, including Rozmery and Mnozstvi, into the work model.
        /// </summary>
        private void CreateWorkItem(Dictionary<string, string> workItem)
        {
            WorkItems.Add(new WorkItemModel
            {
                Popis = workItem["Popis"],
                Checked = workItem["Checked"],
                Completed = workItem["Completed"],
                Rozmery = workItem["Rozmery"],
                Mnozstvi = workItem["Mnozstvi"]
        });
        }
        /// <summary>
        /// Same steps as DeleteGrafikaItem, for the work list.
        /// </summary>
        private void DeleteWorkItem()
        {
            if (dataGridWorkItems.SelectedItem is WorkItemModel selectedItem)
            {
                WorkItems.Remove(selectedItem);
            }
            UploadWorkItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zadání bylo smazáno."));
        }
        /// <summary>
        /// Joins five pieces per row, in the order that LoadWorkItemsData and
        /// EditWorkButton_Clicked use.
        /// </summary>
        private async void UploadWorkItems()
        {
            List<string> workItemsList = new List<string>();
            foreach (WorkItemModel item in WorkItems)
            {
                string values = item.Popis + " | " + item.Checked + " | " + item.Completed + " | " + item.Rozmery + " | " + item.Mnozstvi;
                workItemsList.Add(values);
            }
            // uloz do zakazky
            List<AttributeValue> listWorkItems = workItemsList.Select(tag => new AttributeValue { S = tag }).ToList();
            await AWSConnector.ModifyTableItemListReplace("Orders", "Id", OrderId, "WorkItems", listWorkItems, "number");
        }
        private void WorkOverview_WorkItemCreated(object sender, Dictionary<string, string> workItem)
        {
            CreateWorkItem(workItem);
            if (sender is WorkOverview workOverview)
            {
                workOverview.WorkItem -= WorkOverview_WorkItemCreated;
                workOverview.OverviewCanceled -= WorkOverview_OverviewCancelled;
            }
            UploadWorkItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Success", "Nové zadání přidáno k zakázce " + OrderId));
        }
        /// <summary>
        /// As with grafika items, the edited work item is removed and re-added at the end of the
        /// list.
        /// </summary>
        private void WorkOverview_WorkItemEdited(object sender, Dictionary<string, string> workItem)
        {
            WorkItems.Remove(lastSelectedWorkItem);
            CreateWorkItem(workItem);
            if (sender is WorkOverview workOverview)
            {
                workOverview.WorkItem -= WorkOverview_WorkItemEdited;
                workOverview.OverviewCanceled -= WorkOverview_OverviewCancelled;
            }
            UploadWorkItems();
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zadání bylo upraveno"));
        }
        /// <summary>
        /// Detaches whichever result handler is attached, along with itself.
        /// </summary>
        private void WorkOverview_OverviewCancelled(object sender, EventArgs e)
        {
            if (sender is WorkOverview workOverview)
            {
                workOverview.WorkItem -= WorkOverview_WorkItemCreated;
                workOverview.WorkItem -= WorkOverview_WorkItemEdited;
                workOverview.OverviewCanceled -= WorkOverview_OverviewCancelled;
            }
        }

        // funkce
        private void SetButtonValues(Button button, string value)
        {
            // Replaces the button's content with a 25x25 icon loaded from
            // /Assets/icons/<value>.png as a relative URI, so value must name an icon file there.
            // AddEmployee passes "close".
            string path = $"/Assets/icons/{value}.png";
            Image icon = new System.Windows.Controls.Image
            {
                Source = new BitmapImage(new Uri(path, UriKind.Relative)),
                Width = 25,
                Height = 25
            };
            button.Content = icon;
            button.Foreground = Brushes.White;
            button.BorderBrush = Brushes.Transparent;
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            button.VerticalContentAlignment = VerticalAlignment.Center;
        }

        // udalosti
        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit of a header text box enables Save. The loaders disable it again after their
            // own programmatic changes.
            btnSave.IsEnabled = true;
        }
        private void ChatboxChanged(object sender, TextChangedEventArgs e)
        {
            // Restores the border color after SendButton_Clicked has marked an empty message.
            textboxChatbox.BorderBrush = new SolidColorBrush(Color.FromRgb(171, 173, 179));
        }
        private void ComboboxChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }
        private void DeadlineChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }
        private void WorkItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Edit and Delete follow whether a row is selected. The last non-null selection is
            // kept for the Edited handler, and clearing the selection leaves it unchanged.
            object selItem = dataGridWorkItems.SelectedItem;
            if (selItem != null)
            {
                buttonWorkItemEdit.IsEnabled = true;
                buttonWorkItemDelete.IsEnabled = true;
                lastSelectedWorkItem = dataGridWorkItems.SelectedItem as WorkItemModel;
            }
            else
            {
                buttonWorkItemEdit.IsEnabled = false;
                buttonWorkItemDelete.IsEnabled = false;
            }
        }
        private void GrafikaItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Same logic as the work grid handler, for grafika rows.
            object selItem = dataGridGrafikaItems.SelectedItem;
            if (selItem != null)
            {
                buttonGrafikaItemEdit.IsEnabled = true;
                buttonGrafikaItemDelete.IsEnabled = true;
                lastSelectedGrafikaItem = dataGridGrafikaItems.SelectedItem as GrafikaItemModel;
            }
            else
            {
                buttonGrafikaItemEdit.IsEnabled = false;
                buttonGrafikaItemDelete.IsEnabled = false;
            }
        }
        private void PrintItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Same logic as the work grid handler, for print rows.
            object selItem = dataGridPrintItems.SelectedItem;
            if (selItem != null)
            {
                buttonPrintItemEdit.IsEnabled = true;
                buttonPrintItemDelete.IsEnabled = true;
                lastSelectedPrintItem = dataGridPrintItems.SelectedItem as PrintItemModel;
            }
            else
            {
                buttonPrintItemEdit.IsEnabled = false;
                buttonPrintItemDelete.IsEnabled = false;
            }
        }
        // tlacitka
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("Orders", "Zakázky");
        }
        private void RefreshButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.LoadOrderOverview(OrderId);
        }
        private void SendButton_Clicked(object sender, EventArgs e)
        {
            // An empty message is not sent. The border is highlighted instead, and ChatboxChanged
            // restores it on the next edit.
            if (string.IsNullOrEmpty(textboxChatbox.Text))
            {
                textboxChatbox.BorderBrush = new SolidColorBrush(Color.FromRgb(216, 85, 85));
            }
            else SendChatMessage(textboxChatbox.Text);
        }
        private void AddGrafikaItemButton_Clicked(object sender, EventArgs e)
        {
            // A new form is created for each add. The Created handler attached here is removed
            // again on a result or a cancel.
            GrafikaOverview grafikaOverview = new GrafikaOverview
            {
                OrderId = OrderId,
                BoxStatus = "Nové zadání"
            };
            grafikaOverview.GrafikaItem += GrafikaOverview_GrafikaItemCreated;
            grafikaOverview.OverviewCanceled += GrafikaOverview_OverviewCancelled;
            mainWindow.frameFormLoader.Content = grafikaOverview;
        }
        private void EditGrafikaItemButton_Clicked(object sender, EventArgs e)
        {
            GrafikaItemModel selectedItem = dataGridGrafikaItems.SelectedItem as GrafikaItemModel;
            if (selectedItem != null)
            {
                // Existing values are passed in the same " | " joined form used in the database.
                string existingValues = selectedItem.Popis + " | " + selectedItem.Checked + " | " + selectedItem.Completed;
                GrafikaOverview grafikaOverview = new GrafikaOverview
                {
                    OrderId = OrderId,
                    BoxStatus = "Editace zadání",
                    ExistingValues = existingValues
                };
                grafikaOverview.GrafikaItem += GrafikaOverview_GrafikaItemEdited;
                grafikaOverview.OverviewCanceled += GrafikaOverview_OverviewCancelled;
                mainWindow.frameFormLoader.Content = grafikaOverview;
            }
        }
        private void RemoveGrafikaItemButton_Clicked(object sender, EventArgs e)
        {
            // Delete stays disabled after removal until the selection handler enables it again for
            // a newly selected row.
            DeleteGrafikaItem();
            buttonGrafikaItemDelete.IsEnabled = false;
        }
        private void AddWorkButton_Clicked(object sender, EventArgs e)
        {
            WorkOverview workOverview = new WorkOverview
            {
                OrderId = OrderId,
                BoxStatus = "Nové zadání"
            };
            workOverview.WorkItem += WorkOverview_WorkItemCreated;
            workOverview.OverviewCanceled += WorkOverview_OverviewCancelled;
            mainWindow.frameFormLoader.Content = workOverview;
        }
        private void EditWorkButton_Clicked(object sender, EventArgs e)
        {
            WorkItemModel selectedItem = dataGridWorkItems.SelectedItem as WorkItemModel;
            if (selectedItem != null)
            {
                // All five work fields are joined in stored order for the edit form.
                string existingValues = selectedItem.Popis + " | " + selectedItem.Checked + " | " + selectedItem.Completed + " | " + selectedItem.Rozmery + " | " + selectedItem.Mnozstvi;
                WorkOverview workOverview = new WorkOverview
                {
                    OrderId = OrderId,
                    BoxStatus = "Editace zadání",
                    ExistingValues = existingValues
                };
                workOverview.WorkItem += WorkOverview_WorkItemEdited;
                workOverview.OverviewCanceled += WorkOverview_OverviewCancelled;
                mainWindow.frameFormLoader.Content = workOverview;
            }
        }
        private void RemoveWorkButton_Clicked(object sender, EventArgs e)
        {
            DeleteWorkItem();
            buttonWorkItemDelete.IsEnabled = false;
        }
        private void AddPrintItemButton_Clicked(object sender, EventArgs e)
        {
            PrintOverview printOverview = new PrintOverview
            {
                OrderId = OrderId,
                BoxStatus = "Nové zadání"
            };
            printOverview.PrintItem += PrintOverview_PrintItemCreated;
            printOverview.OverviewCanceled += PrintOverview_OverviewCancelled;
            mainWindow.frameFormLoader.Content = printOverview;
        }
        private void EditPrintItemButton_Clicked(object sender, EventArgs e)
        {
            PrintItemModel selectedItem = dataGridPrintItems.SelectedItem as PrintItemModel;
            if (selectedItem != null)
            {
                string existingValues = selectedItem.Popis + " | " + selectedItem.Checked + " | " + selectedItem.Completed;
                PrintOverview printOverview = new PrintOverview
                {
                    OrderId = OrderId,
                    BoxStatus = "Editace zadání",
                    ExistingValues = existingValues
                };
                printOverview.PrintItem += PrintOverview_PrintItemEdited;
                printOverview.OverviewCanceled += PrintOverview_OverviewCancelled;
                mainWindow.frameFormLoader.Content = printOverview;
            }
        }
        private void RemovePrintItemButton_Clicked(object sender, EventArgs e)
        {
            DeletePrintItem();
            buttonPrintItemDelete.IsEnabled = false;
        }
        /// <summary>
        /// The selected status Tag decides the path: "99" runs CancelOrder, anything else runs
        /// SaveOrder. Both are async void, so Save is disabled and the console line printed before
        /// the write finishes. With no status selected, reading the Tag throws.
        /// </summary>
        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            ComboBoxItem selectedItem = comboboxStatus.SelectedItem as ComboBoxItem;
            if (selectedItem.Tag.ToString() == "99")
            {
                CancelOrder();
            }
            else
            {
                SaveOrder();
            }
            Console.WriteLine("Ulozeno");
            btnSave.IsEnabled = false;
        }
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Only disables Save; the edited fields keep their values on screen.
            Console.WriteLine("Zruseno");
            btnSave.IsEnabled = false;
        }

        // datove modely
        private class GrafikaItemModel
        {
            /// <summary>
            /// One parsed GrafikaItems entry, held as trimmed strings.
            /// </summary>
            public string Popis { get; set; }
            public string Checked { get; set; }
            public string Completed { get; set; }
        }
        private class PrintItemModel
        {
            public string Popis { get; set; }
            public string Checked { get; set; }
            public string Completed { get; set; }
            public string Rozmery { get; set; }
            public string Mnozstvi { get; set; }
        }
        private class WorkItemModel
        {
            /// <summary>
            /// One parsed WorkItems entry; UploadWorkItems writes all five strings back in this
            /// order.
            /// </summary>
            public string Popis { get; set; }
            public string Checked { get; set; }
            public string Completed { get; set; }
            public string Rozmery { get; set; }
            public string Mnozstvi { get; set; }
        }
    }
}
