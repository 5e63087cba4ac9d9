/*
 * Shows one order in a WPF user control and edits it: the order's row in the active-orders table
 * is read, and subject, deadline, priority, status, customer and assigned employees are written
 * back. OrderId must be set before the control loads. The Loaded handler binds seven observable
 * collections to their grids, then fills the priority and status combos before LoadOrderData
 * selects entries in them. Customer, priority and status changes are written as soon as their
 * combo handlers pass a flag check. Save writes only subject and deadline, and CancelOrder
 * detaches the order from its users and resets its fields. CustomerId is shared by the contacts
 * view and the customer move.
 */
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class OrderOverview : UserControl
    {
        private string username;
        /// <summary>
        /// Must be assigned after construction and before the control is shown. Every read and
        /// write below looks up the active-orders row by this id, and it is also shown as the
        /// workspace label.
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// Filled by LoadOrderData. HandleCustomerChange reads it as the previous customer and
        /// replaces it only at the end, so it has to match the stored order until a change is
        /// finished.
        /// </summary>
        private string CustomerId { get; set; }
        /// <summary>
        /// One-based position of the matching customer, found by LoadCustomer. It starts at 0, so
        /// with no name match on first load the combo gets index -1, which is no selection.
        /// </summary>
        private int customerIndex;

        /// <summary>
        /// Gates for the three combo handlers. Each handler returns early while its flag is false
        /// and resets it to false after writing, so a selection made by code, such as the one in
        /// LoadOrderData, writes nothing by itself.
        /// </summary>
        private bool customerComboBoxOpened;
        private bool priorityComboBoxOpened;
        private bool statusesComboBoxOpened;

        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// One collection per data grid. UserControl_Loaded binds each one as ItemsSource, and the
        /// load methods clear and refill them in place, so the grids update without rebinding.
        /// </summary>
        ObservableCollection<NabidkaItemModel> NabidkaItems = new ObservableCollection<NabidkaItemModel>();
        ObservableCollection<ObjednavkaItemModel> ObjednavkaItems = new ObservableCollection<ObjednavkaItemModel>();
        ObservableCollection<WorkItemModel> WorkItems = new ObservableCollection<WorkItemModel>();
        ObservableCollection<GrafikaItemModel> GrafikaItems = new ObservableCollection<GrafikaItemModel>();
        ObservableCollection<PrintItemModel> PrintItems = new ObservableCollection<PrintItemModel>();
        ObservableCollection<DilnaItemModel> DilnaItems = new ObservableCollection<DilnaItemModel>();
        ObservableCollection<InstalaceItemModel> InstalaceItems = new ObservableCollection<InstalaceItemModel>();

        private NabidkaItemModel lastSelectedNabidkaItem;
        private ObjednavkaItemModel lastSelectedObjednavkaItem;
        private WorkItemModel lastSelectedWorkItem;
        private GrafikaItemModel lastSelectedGrafikaItem;
        private PrintItemModel lastSelectedPrintItem;
        private DilnaItemModel lastSelectedDilnaItem;
        private InstalaceItemModel lastSelectedInstalaceItem;

        /// <summary>
        /// DataContext is the control itself so the XAML can bind to its public members. Data
        /// loading waits for the Loaded event, which lets the caller set OrderId after
        /// construction.
        /// </summary>
        public OrderOverview()
        {
            this.InitializeComponent();
            username = mainWindow.GetCurrentUsername();
            DataContext = this;

            this.Loaded += UserControl_Loaded;
        }



        /* DRAW */
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The grids are bound before the first await, so items added later by the load methods
            // show up.
            mainWindow.lblWorkspace.Content = OrderId;
            dataGridNabidkaItems.ItemsSource = NabidkaItems;
            dataGridObjednavkaItems.ItemsSource = ObjednavkaItems;
            dataGridWorkItems.ItemsSource = WorkItems;

            dataGridGrafikaItems.ItemsSource = GrafikaItems;
            dataGridPrintItems.ItemsSource = PrintItems;
            dataGridDilnaItems.ItemsSource = DilnaItems;
            dataGridInstalaceItems.ItemsSource = InstalaceItems;

            // Awaited in sequence. Priorities and statuses must be in their combos before
            // LoadOrderData sets selected indexes, and the later loads run only after the order
            // fields are filled.
            await LoadPriorities();
            await LoadStatuses();
            await LoadOrderData();
            await LoadHistory();
            await LoadChatData();
        }

        /* Fetch information about color of selected completed item */
        private async Task<Brush> FetchGreenLineBrush()
        {
            var row = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appDefaultsDatabaseName, MySQLDefaults.mysqlVyrobaGeneralTableName, "id", "VyrobaCompletedItem");
            // The stored value is read as comma-separated red, green and blue, for example
            // "10,200,30", which parses to three ints and becomes a solid brush.
            string[] rgbValues = row["value"].ToString().Split(',');

            Brush brush = Brushes.ForestGreen;

            // Any other shape, such as two parts or a non-number, falls back to ForestGreen. The
            // byte casts keep only the low 8 bits, so a component of 300 gives 44.
            if (rgbValues.Length == 3 && int.TryParse(rgbValues[0], out int r) && int.TryParse(rgbValues[1], out int g) && int.TryParse(rgbValues[2], out int b))
            {
                brush = new SolidColorBrush(Color.FromRgb((byte)r, (byte)g, (byte)b));
            }
            else
            {
                brush = Brushes.ForestGreen;
            }

            return brush;
        }



        /* LOAD DATA FROM DB */
        private async Task LoadOrderData()
        {
            var orderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            // Returns without touching the form when the order row is missing or empty.
            if (orderData == null || orderData.Count < 1) { return; }

            // The order's customer column holds the id used to look up the customer row.
            var customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", orderData["customer"]);
            CustomerId = customerData["id"];
            textboxHeadline.Text = orderData["id"].ToString() + " - " + customerData["name"] + " - " + orderData["subject"];
            textBoxNumber.Text = orderData["id"].ToString();
            textBoxSubject.Text = orderData["subject"];
            datepickerDeadline.Text = orderData["deadline"];
            // Priority and status ids are one-based and combo indexes zero-based, so id 3 selects
            // index 2. This lines up only when the table rows were added to the combos in id order
            // starting at 1.
            comboboxPriority.SelectedIndex = int.Parse(orderData["priority"]) - 1;
            comboboxStatus.SelectedIndex = int.Parse(orderData["status"]) - 1;
            // Status 99 is the cancelled state written by CancelOrder. It selects the last status
            // entry instead of a position computed from the id.
            if (int.Parse(orderData["status"]) == 99) { comboboxStatus.SelectedIndex = comboboxStatus.Items.Count - 1; }

            // Employees are stored as a JSON object keyed by user id.
            var employees = Centurion.App.JsonModule.DeserializeIntoDictionary(orderData["employees"]);

            await LoadEmployees(employees);
            await LoadCustomer(customerData["name"]);
            // Contacts are loaded only when the customer has any stored. Otherwise the primary
            // contact box keeps its current text.
            if (!string.IsNullOrEmpty(customerData["contacts"]))
            {
                await LoadContact(Centurion.App.JsonModule.DeserializeIntoDynamicDictionary(customerData["contacts"]));
            }

            // Save starts disabled once the form has been filled.
            btnSave.IsEnabled = false;
        }

        private async Task LoadPriorities()
        {
            // Each row becomes an item showing "id - value". The id is kept in Tag, and that is
            // what HandlePriorityChange sends to the database.
            var response = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName);
            foreach (var row in response)
            {
                var rowData = row.Value;
                var item = new ComboBoxItem
                {
                    Content = rowData["id"] + " - " + rowData["value"],
                    Tag = rowData["id"]
                };
                comboboxPriority.Items.Add(item);
            }
        }

        private async Task LoadStatuses()
        {
            // Status items show only the value text, and the id goes in Tag for
            // HandleStatusChange.
            var response = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlStatusesTableName);
            foreach (var row in response)
            {
                var rowData = row.Value;
                var item = new ComboBoxItem()
                {
                    Content = rowData["value"],
                    Tag = rowData["id"]
                };
                comboboxStatus.Items.Add(item);
            }
        }

        /// <summary>
        /// Fills the customer combo from the full customer table and remembers which entry has the
        /// current name. itemIndex grows before the comparison, so a match on the third row stores
        /// 3 and selects index 2. With duplicate names the last match wins.
        /// </summary>
        private async Task LoadCustomer(string currentCustomer)
        {
            var response = await MySQLConnector.ReadFullTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName);
            var itemIndex = 0;
            foreach (var row in response)
            {
                var rowData = row.Value;
                var item = new ComboBoxItem()
                {
                    Content = rowData["name"],
                    Tag = rowData["id"]
                };
                comboboxCustomer.Items.Add(item);
                itemIndex += 1;
                if (currentCustomer == rowData["name"]) { customerIndex = itemIndex; }
            }
            comboboxCustomer.SelectedIndex = customerIndex - 1;
        }

        private async Task LoadContact(Dictionary<string, dynamic> customerContacts)
        {
            // Shows only the contact under key "1" as name, phone and email separated by bars. It
            // returns without changes for a null or empty dictionary.
            if (customerContacts == null || customerContacts.Count < 1) { return; }
            textboxPrimaryContact.Text = string.Format("{0} | {1} | {2}", customerContacts["1"].Name, customerContacts["1"].Phone, customerContacts["1"].Email);
        }

        private void MoreContactsButton_Clicked(object sender, EventArgs e)
        {
            // The selection view receives the id of the order's current customer.
            var contactsWindow = new ContactsSelection { CustomerId = this.CustomerId };
            // Subscribed here and removed again in ContactsSelection_SelectionCanceled, so each
            // opened view holds one subscription.
            contactsWindow.SelectionCanceled += ContactsSelection_SelectionCanceled;
            // The view replaces the content of the main window's form frame, which ClearFormLoader
            // empties on cancel.
            mainWindow.frameFormLoader.Content = contactsWindow;
        }

        private void ContactsSelection_SelectionCanceled(object sender, EventArgs e)
        {
            if (sender is ContactsSelection contactsWindow)
            {
                contactsWindow.SelectionCanceled -= ContactsSelection_SelectionCanceled;
                this.mainWindow.ClearFormLoader();
            }
        }


        /* Evidence */
        private async Task LoadEvidenceData()
        {
            // Reads the order row fresh, so the evidence shows the stored state at call time, not
            // what LoadOrderData saw.
            var orderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            var evidenceUser = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", orderData["evidence_user"]);

            textboxEvidenceZaevidoval.Text = "Zaevidoval " + evidenceUser["fullname"] + " " + orderData["evidence_datetime"];
            textboxEvidenceContactType.Text = orderData["evidence_contact_type"];
            textboxEvidenceNotes.Text = orderData["evidence_notes"];

            // The job types are a JSON object of text flags. Each of the four keys is compared
            // with "true" ignoring case, and a match only ticks its checkbox; nothing here clears
            // one.
            var jobTypeData = Centurion.App.JsonModule.DeserializeIntoDictionary(orderData["evidence_job_type"]);
            if (jobTypeData["Vyroba"].ToLower() == "true")
            {
                checkBoxEvidencePriznakyVyroba.IsChecked = true;
                // Machine data is loaded only when the production flag is set.
                await LoadEvidenceZarizeni(orderData["evidence_vyroba_machines"]);
            }

            if (jobTypeData["PouzeSluzba"].ToLower() == "true")
            {
                checkBoxEvidencePriznakyPouzeSluzba.IsChecked = true;
            }

            if (jobTypeData["Prodej"].ToLower() == "true")
            {
                checkBoxEvidencePriznakyProdej.IsChecked = true;
            }

            if (jobTypeData["Subdodavka"].ToLower() == "true")
            {
                checkBoxEvidencePriznakySubdodavka.IsChecked = true;
            }

            var callerData = Centurion.App.JsonModule.DeserializeIntoDictionary(orderData["evidence_caller"]);
            // The caller fields are filled only when the caller object has entries. In that case
            // Name, PhoneNumber and Email are all read from it.
            if (callerData.Any())
            {
                textboxEvidenceObjednavatelName.Text = callerData["Name"].ToString();
                textboxEvidenceObjednavatelTelefon.Text = callerData["PhoneNumber"].ToString();
                textboxEvidenceObjednavatelEmail.Text = callerData["Email"].ToString();
            }

            await LoadEvidencePodklady();
        }



        /* Nabidka */
        private async Task LoadNabidkaData()
        {
            // Clearing first keeps a reload from duplicating rows, because the handler adds into
            // the same bound collection.
            NabidkaItems.Clear();
            await Centurion.App.NabidkaItemHandler.LoadItems(NabidkaItems, OrderId);
        }



        /* Objednavka */
        private async Task LoadObjednavkaData()
        {
            ObjednavkaItems.Clear();
            await Centurion.App.ObjednavkaItemHandler.LoadItems(ObjednavkaItems, OrderId);
        }


        /* Vyroba */
        private async Task LoadVyrobaData()
        {
            // The five production lists load one after another, and each one reads the order row
            // itself.
            await LoadWorkItemsData();
            await LoadGrafikaItemsData();
            await LoadPrintItemsData();
            await LoadDilnaItemsData();
            await LoadInstalaceItemsData();
        }

        private async Task LoadWorkItemsData()
        {
            // Delete starts disabled, because the grid has no selected row once the list is
            // cleared.
            buttonWorkItemDelete.IsEnabled = false;
            WorkItems.Clear();
            var order = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            // The production column holds a JSON object of items. When it is null or empty the
            // method returns after the clear and leaves an empty grid.
            var storedWorkItems = Centurion.App.JsonModule.DeserializeIntoDynamicDictionary(order["vyroba_work_items"]);

            if (storedWorkItems == null || storedWorkItems.Count() < 1) { return; }

            foreach (var workitem in storedWorkItems)
            {
                // Work items are built from their stored value and added synchronously. The other
                // lists await their Create methods.
                WorkItemModel workitemmodel = new WorkItemModel(workitem.Value);
                CreateWorkItem(workitemmodel);
            }
        }

        /// <summary>
        /// Same steps as LoadWorkItemsData for the vyroba_grafika_items column, with
        /// CreateGrafikaItem awaited per entry. The print, dilna and instalace loaders below repeat
        /// this pattern for their own columns.
        /// </summary>
        private async Task LoadGrafikaItemsData()
        {
            buttonGrafikaItemDelete.IsEnabled = false;
            GrafikaItems.Clear();
            var order = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            var storedGrafikaItems = Centurion.App.JsonModule.DeserializeIntoDynamicDictionary(order["vyroba_grafika_items"]);

            if (storedGrafikaItems == null || storedGrafikaItems.Count() < 1) { return; }

            foreach (var item in storedGrafikaItems)
            {
                await CreateGrafikaItem(item.Value);
            }
        }

        private async Task LoadPrintItemsData()
        {
            buttonPrintItemDelete.IsEnabled = false;
            PrintItems.Clear();
            var order = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            var storedPrintItems = Centurion.App.JsonModule.DeserializeIntoDynamicDictionary(order["vyroba_print_items"]);

            if (storedPrintItems == null || storedPrintItems.Count() < 1) { return; }

            foreach (var item in storedPrintItems)
            {
                await CreatePrintItem(item.Value);
            }
        }

        private async Task LoadDilnaItemsData()
        {
            buttonDilnaItemDelete.IsEnabled = false;
            DilnaItems.Clear();
            var order = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            var storedDilnaItems = Centurion.App.JsonModule.DeserializeIntoDynamicDictionary(order["vyroba_dilna_items"]);

            if (storedDilnaItems == null || storedDilnaItems.Count() < 1) { return; }

            foreach (var item in storedDilnaItems)
            {
                await CreateDilnaItem(item.Value);
            }
        }

        private async Task LoadInstalaceItemsData()
        {
            buttonInstalaceItemDelete.IsEnabled = false;
            InstalaceItems.Clear();
            var order = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            var storedInstalaceItems = Centurion.App.JsonModule.DeserializeIntoDynamicDictionary(order["vyroba_instalace_items"]);

            if (storedInstalaceItems == null || storedInstalaceItems.Count() < 1) { return; }

            foreach (var item in storedInstalaceItems)
            {
                await CreateInstalaceItem(item.Value);
            }
        }




        /* Save/Cancel */
        private async Task SaveOrder()
        {
            // The stored row is read first so RecordTextfieldChanges can compare the subject
            // against it.
            var row = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            await RecordTextfieldChanges(row);

            // The notification is shown through the dispatcher, so it runs on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", "Uloženo");
            });
        }

        private async Task CancelOrder()
        {
            // Cancelling first removes this order from every assigned user's orders, then marks the
            // order cancelled (status 99, priority 5, deadline today) with no employees and no
            // production items; history and chat stay.
            var order = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            // Employee keys are user ids. Each user's orders JSON has this order's id removed and
            // is written back, with one read and one write per user.
            foreach (var userId in Centurion.App.JsonModule.DeserializeIntoDictionary(order["employees"]).Keys)
            {
                var user = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", userId);
                var userOrders = Centurion.App.JsonModule.DeserializeIntoDictionary(user["orders"]);
                userOrders.Remove(OrderId);
                await MySQLConnector.UpdateTableValue(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", userId, "orders", Centurion.App.JsonModule.SerializeDictionary(userOrders));
            }
            // Each entry is written as its own update in the listed order. The deadline uses the
            // current culture's short date format, and the subject keeps whatever text is in the
            // box.
            var cancelledValues = new Dictionary<string, string>
            {
                { "deadline", DateTime.Today.ToShortDateString() },
                { "employees", "{}" },
                { "priority", "5" },
                { "status", "99" },
                { "subject", textBoxSubject.Text },
                { "vyroba_work_items", "{}" },
                { "vyroba_grafika_items", "{}" },
                { "vyroba_print_items", "{}" },
                { "vyroba_dilna_items", "{}" },
                { "vyroba_instalace_items", "{}" }
            };
            foreach (var value in cancelledValues)
            {
                await MySQLConnector.UpdateTableValue(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId, value.Key, value.Value);
            }
            // The alert is shown on the UI thread only after every column has been written.
            this.Dispatcher.Invoke(() => mainWindow.HandleNotification("Alert", "Zakázka zrušena."));
        }

        private async Task RecordTextfieldChanges(Dictionary<string, string> order)
        {
            // Only the subject and the deadline are saved here; customer, priority and status are
            // saved immediately by their combo handlers.
            if (order["subject"] != textBoxSubject.Text)
            {
                // The subject is written, and a history record added, only when the text differs
                // from the stored value.
                await MySQLConnector.UpdateTableValue(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId, "subject", textBoxSubject.Text);
                await AddHistoryRecord("Subjekt zakázky změněn z " + order["subject"] + " na " + textBoxSubject.Text + ".");
            }
            // The deadline is written on every save, changed or not, as the date picker's text.
            await MySQLConnector.UpdateTableValue(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId, "deadline", datepickerDeadline.Text);
        }



        /* Handle Comboboxes*/
        private async Task HandlePriorityChange()
        {
            if (!priorityComboBoxOpened)
            {
                return;
            }
            var item = comboboxPriority.SelectedItem as ComboBoxItem;
            // Tag holds the priority id from LoadPriorities, while the notification shows the
            // visible "id - value" text.
            await Centurion.App.OrderItemHandler.UpdateOrderPriority(OrderId, item.Tag.ToString());
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", "Priorita změněna na " + item.Content?.ToString());
            });
            // Cleared after the write, so the next selection change made by code is ignored again.
            priorityComboBoxOpened = false;
        }

        private async Task HandleStatusChange()
        {
            if (!statusesComboBoxOpened)
            {
                return;
            }
            var item = comboboxStatus.SelectedItem as ComboBoxItem;
            // Tag holds the status id from LoadStatuses.
            await Centurion.App.OrderItemHandler.UpdateOrderStatus(OrderId, item.Tag.ToString());
            // Save then takes the cancel path when the new status is the cancelled one (99).
            btnSave.IsEnabled = true;
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", "Status změněn na " + item.Content?.ToString());
            });
            statusesComboBoxOpened = false;
        }

        private async Task HandleCustomerChange()
        {
            if (!customerComboBoxOpened)
            {
                return;
            }
            var item = comboboxCustomer.SelectedItem as ComboBoxItem;
            // The new customer's row is read by the id in the item's Tag. Its contacts refresh the
            // primary contact box before anything is written.
            var customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", item.Tag.ToString());
            if (!string.IsNullOrEmpty(customerData["contacts"]))
            {
                await LoadContact(Centurion.App.JsonModule.DeserializeIntoDynamicDictionary(customerData["contacts"]));
            }
            await MySQLConnector.UpdateTableValue(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId, "customer", item.Tag.ToString());
            // The order moves from the previous customer's order history to the new one's.
            var previousCustomer = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", CustomerId);
            // The previous customer's orders JSON has this order's id removed and is saved back.
            var previousOrders = Centurion.App.JsonModule.DeserializeIntoDictionary(previousCustomer["orders"]);
            previousOrders.Remove(OrderId);
            await MySQLConnector.UpdateTableValue(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", CustomerId, "orders", Centurion.App.JsonModule.SerializeDictionary(previousOrders));
            var customerOrders = Centurion.App.JsonModule.DeserializeIntoDictionary(customerData["orders"]);
            // Orders maps an order id to the date it was added. An entry for this order that
            // already exists is overwritten with today's date.
            customerOrders[OrderId] = Tools.TodaysDate();
            await MySQLConnector.UpdateTableValue(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", item.Tag.ToString(), "orders", Centurion.App.JsonModule.SerializeDictionary(customerOrders));
            // Updated only after both customers have been rewritten, because the lines above still
            // need the previous id.
            CustomerId = item.Tag.ToString();
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", "Zákazník změněn na " + customerData["name"]);
            });
            customerComboBoxOpened = false;
        }



        /* Load employees */
        private async Task LoadEmployees(Dictionary<string, string> users)
        {
            // Save is disabled again after the employee list has been rebuilt.
            await LoadUsersData(users);
            btnSave.IsEnabled = false;
        }

        private async Task LoadUsersData(Dictionary<string, string> users)
        {
            // The dock is cleared first so a reload does not duplicate employee lines. Users are
            // fetched and added one at a time, in the dictionary's order.
            dockUsers.Children.Clear();

            foreach (KeyValuePair<string, string> user in users)
            {
                var row = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", user.Key);
                await AddEmployee(row);
            }
        }

        private async Task AddEmployee(Dictionary<string, string> user)
        {
            // A snapshot of the lines already in the dock, used only to number the remove button.
            var employeeList = dockUsers.Children.Cast<UIElement>().ToList();
            // The line and its name button both carry the username in Tag.
            Grid userLine = new Grid { Tag = user["username"].ToString() };

            Button userControl = new Button { Content = user["fullname"] };

            // The profile picture is read over SFTP from the user's folder, found by username.
            BitmapImage bitmapImage = await SFTPConnector.LoadImageIntoMemory("//docker/users/" + user["username"] + "/profile.png");
            App.UserItemHandler.SetUserButtonValues(userControl, bitmapImage, user["fullname"], user["job_title"]);

            userControl.Padding = new Thickness(5);
            userControl.Margin = new Thickness(0);
            userControl.Background = Brushes.White;
            userControl.BorderBrush = Brushes.Transparent;
            userControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            userControl.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            userControl.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            userControl.Tag = user["username"].ToString();
            userControl.Click += HandleUserLoad;

            var removeButton = new Button { };
            WPFConstructors.SetRemoveButton(removeButton, RemoveEmployee);
            removeButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            // Holds the one-based position of this line when it was added, for example 3 for the
            // third employee.
            removeButton.Tag = employeeList.Count() + 1;

            // The name button takes all remaining width. A default GridLength is Auto, so the
            // second column is only as wide as the remove button.
            userLine.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            userLine.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength() });

            Grid.SetColumn(userControl, 0);
            Grid.SetColumn(removeButton, 1);

            userLine.Children.Add(userControl);
            userLine.Children.Add(removeButton);
            dockUsers.Children.Add(userLine);
        }
    }
}
