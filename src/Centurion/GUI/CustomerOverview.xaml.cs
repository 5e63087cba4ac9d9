/*
 * Shows and edits one customer record, keyed by CustomerId, which the host sets before the control
 * loads. On load the customer row is read from the customers table, its fields fill the form, and
 * its JSON contacts and orders columns are expanded into the two grid collections, with each order
 * enriched by status, priority and employee lookups. The save button writes the plain fields back
 * in one UPDATE, while adding, editing or deleting a contact rewrites the whole contacts column
 * and then reloads it. Rename and contact forms open in the main window's form frame and report
 * back through events that the handlers detach once they fire.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI {
    public partial class CustomerOverview : UserControl
    {
        /// <summary>
        /// Must be set before Loaded fires, because LoadCustomerData reads the row by this id and
        /// every UPDATE in this class uses it in its WHERE clause.
        /// </summary>
        public string CustomerId { get; set; }
        /// <summary>
        /// Holds the name from the last load and is used in notifications; during a rename it still
        /// holds the old name until LoadCustomerData runs again.
        /// </summary>
        private string CustomerName { get; set; }
        private OrderItemModel lastSelectedOrderItem;
        private ContactItemModel lastSelectedContactItem;
        private string username;
        private Amazon.Runtime.AWSCredentials authToken;
        /// <summary>
        /// Resolved once at construction; the as-cast yields null if the application's main window
        /// is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// The grids are bound to these instances once, so loaders clear and refill them rather
        /// than replacing them.
        /// </summary>
        private ObservableCollection<OrderItemModel> OrderItems = new ObservableCollection<OrderItemModel>();
        private ObservableCollection<ContactItemModel> ContactItems = new ObservableCollection<ContactItemModel>();


        public CustomerOverview() {
            InitializeComponent();
            // Lets XAML bindings resolve against this control's own members.
            DataContext = this;
            // Loading waits for Loaded, so a CustomerId assigned in an object initializer after
            // the constructor has run is already in place.
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Shows the raw id until the name is read, after which LoadCustomerData replaces it
            // with the name.
            mainWindow.lblWorkspace.Content = CustomerId;

            // Update data contexts
            dataGridContacts.ItemsSource = ContactItems;
            // ItemsSource is assigned before loading, so rows appear in the grids as they are
            // added.
            dataGridOrders.ItemsSource = OrderItems;

            // Load data into view
            await LoadCustomerData();
        }

        private async Task LoadCustomerData() {
            // Every indexer below throws KeyNotFoundException if the returned row lacks that
            // column.
            Dictionary<string, string> customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", CustomerId);

            CustomerName = customerData["name"];
            mainWindow.lblWorkspace.Content = CustomerName;
            textBlockHeadline.Text = customerData["name"];
            textBoxAddress.Text = customerData["address"];
            // Only ever checks the box; a false status leaves the box in whatever state it already
            // had.
            if (Convert.ToBoolean(customerData["status"]) == true) {
                checkBoxStatus.IsChecked = true;
            }
            textBoxOwner.Text = customerData["owner"];
            textBoxMainContact.Text = customerData["main_contact"];
            textBoxMatur.Text = customerData["matur"];
            textBoxDiscount.Text = customerData["discount"];

            // When the column is null or empty, LoadContacts is skipped and the contacts grid
            // keeps its current rows.
            if (customerData["contacts"] != null && customerData["contacts"] != string.Empty) {
                await LoadContacts(JsonModule.DeserializeIntoDynamicDictionary(customerData["contacts"]));
            }

            if (customerData["orders"] != null && customerData["orders"] != string.Empty) {
                // Only the keys of this dictionary are used, as order ids passed to
                // OrderItemHandler.LoadItem.
                await LoadOrders(JsonModule.DeserializeIntoDictionary(customerData["orders"]));
            }

            // Filling the text boxes can raise TextBoxChanged, which enables Save; disabling it
            // last leaves it off until the user makes a real edit.
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Doubles backslashes and single quotes for use inside a single-quoted SQL literal, so
        /// O'Neil\x becomes O''Neil\\x; null is returned as null, which concatenates as an empty
        /// string.
        /// </summary>
        private static string EscapeSqlValue(string value) {
            if (value == null) { return null; }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Writes owner, main contact, address, status, maturity and discount in one statement; the
        /// name is changed only through the rename flow.
        /// </summary>
        private async Task UploadCustomerChanges() {
            string databaseName = MySQLDefaults.appIdentitiesDatabaseName;

            // IsChecked is a nullable bool, so both false and null are stored as "0".
            string statusValue = "0";
            if (checkBoxStatus.IsChecked == true) {
                statusValue = "1";
            }
            string statement = "UPDATE `" + MySQLDefaults.mysqlCustomersTableName + "` SET " +
                               "`owner` = '" + EscapeSqlValue(textBoxOwner.Text) + "', " +
                               "`main_contact` = '" + EscapeSqlValue(textBoxMainContact.Text) + "', " +
                               "`address` = '" + EscapeSqlValue(textBoxAddress.Text) + "'," +
                               "`status` = '" + statusValue + "', " +
                               "`matur` = '" + EscapeSqlValue(textBoxMatur.Text) + "', " +
                               "`discount` = '" + EscapeSqlValue(textBoxDiscount.Text) + "' WHERE " +
                               "`" + MySQLDefaults.mysqlCustomersTableName + "`.`id` = '" + EscapeSqlValue(CustomerId) + "';";

            await MySQLConnector.CustomQuery(databaseName, statement);
            // Runs the notification on the dispatcher thread that owns this control.
            Dispatcher.Invoke(() => {
                mainWindow.HandleNotification("Success", "Změny u zákazníka " + CustomerName + " byly uloženy.");
            });
        }

        /*
         * Orders
         */
        private async Task LoadOrders(Dictionary<string, string> orders) {
            // A null or empty dictionary returns before Clear, so existing order rows stay on
            // screen.
            if (orders == null || orders.Count < 1) { return; }

            OrderItems.Clear();
            // Each order is loaded and resolved before the next one starts, so rows are added in
            // the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> item in orders) {
                OrderItemModel orderItem = await OrderItemHandler.LoadItem(item.Key);
                await CreateOrderItem(orderItem);
            }
        }
        /// <summary>
        /// Resolves the item's raw status and priority ids and its employee ids into display
        /// values, then adds it to the grid last, so a failing lookup leaves the order out of the
        /// grid.
        /// </summary>
        private async Task CreateOrderItem(OrderItemModel item) {
            // Load status and value from database and set it as the status
            Dictionary<string, string> statusData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlStatusesTableName, "id", item.StatusRaw.ToString());
            item.Status = statusData["value"];

            // Load priority data from the priorities table and create the priority block
            Dictionary<string, string> priorityData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName, "id", item.PriorityRaw.ToString());
            // A new TextBlock is built for each order, because one WPF element can sit in only one
            // visual parent.
            TextBlock priorityTextBlock = new TextBlock {
                Text = priorityData["value"],
                Height = 22,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(4),
                Background = new System.Windows.Media.SolidColorBrush(Tools.TranslateColorFromString(priorityData["colour"])),
            };
            item.PriorityBackground = new System.Windows.Media.SolidColorBrush(Tools.TranslateColorFromString(priorityData["colour"]));
            // Priority and Employees are cleared first, so processing the same item again does not
            // duplicate its entries.
            item.Priority.Clear();
            item.Priority.Add(priorityTextBlock);

            item.Employees.Clear();
            // Makes one users-table read per employee key; each button's Tag carries the username
            // that HandleUserLoad passes on.
            foreach (KeyValuePair<string, string> userItem in item.EmployeesDictionary) {
                Dictionary<string, string> userData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", userItem.Key);
                Button employeeButton = new Button {
                    Content = userData["fullname"],
                    Tag = userData["username"],
                    Height = 24,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(0, 0, 5, 0),
                };
                employeeButton.Click += HandleUserLoad;
                item.Employees.Add(employeeButton);
            }

            OrderItems.Add(item);
        }


        private void HandleUserLoad(object sender, RoutedEventArgs e) {
            // The cast assumes the handler is attached only to the employee buttons built above.
            object tag = ((Button)sender).Tag;

            mainWindow.LoadUserOverview(tag.ToString());
        }


        /*
         * Load Contacts from database
         */
        private async Task LoadContacts(Dictionary<string, dynamic> contacts) {
            // Like LoadOrders, an empty input returns without clearing the grid.
            if (contacts == null || contacts.Count < 1) { return; }

            ContactItems.Clear();
            foreach (KeyValuePair<string, dynamic> item in contacts) {
                // The dictionary keys are discarded, because UploadContactItems renumbers the
                // contacts each time it saves them.
                ContactItemModel itemModel = new ContactItemModel(item.Value);
                await CreateContactItem(itemModel);
            }
        }
        /// <summary>
        /// Re-reads only the contacts column, so the grid shows exactly what was stored after a
        /// contact upload.
        /// </summary>
        private async Task ReloadContacts() {
            Dictionary<string, string> customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", CustomerId);
            if (customerData["contacts"] != null && customerData["contacts"] != string.Empty) {
                await LoadContacts(JsonModule.DeserializeIntoDynamicDictionary(customerData["contacts"]));
            }
        }

        /// <summary>
        /// Contains no await, so it completes synchronously; it exists so that the create, edit and
        /// load paths add contacts in the same way.
        /// </summary>
        private async Task CreateContactItem(ContactItemModel item) {
            ContactItems.Add(item);
        }

        /// <summary>
        /// Rebuilds the whole contacts column from the grid in display order, keyed "1", "2", and
        /// so on; for example, deleting the second of three contacts stores the remaining two under
        /// keys 1 and 2.
        /// </summary>
        private async Task UploadContactItems() {
            Dictionary<string, dynamic> itemsDict = new Dictionary<string, dynamic>();

            int i = 0;
            foreach (ContactItemModel item in ContactItems) {
                i += 1;
                Dictionary<string, dynamic> singleItemDictionary = item.ToObjectDictionary(item);
                itemsDict.Add(i.ToString(), singleItemDictionary);
            }
            string arrayToAdd = JsonModule.SerializeDynamic(itemsDict);

            // The serialized JSON is escaped too, so backslashes from JSON escape sequences are
            // doubled and reach MySQL intact, and any single quotes are doubled.
            string statement = "UPDATE `" + MySQLDefaults.mysqlCustomersTableName + "` SET " +
                               "`contacts` = '" + EscapeSqlValue(arrayToAdd) + "' WHERE " +
                               "`" + MySQLDefaults.mysqlCustomersTableName + "`.`id` = '" + EscapeSqlValue(CustomerId) + "';";

            await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName, statement);
            await ReloadContacts(); // reload contacts
        }

        private async Task DeleteContactItem(ContactItemModel item) {
            // Removed from the grid first, so the upload that follows leaves this contact out.
            ContactItems.Remove(item);
            await UploadContactItems();
            Dispatcher.Invoke(() => {
                mainWindow.HandleNotification("Alert", "Kontakt odstraněn.");
            });
        }

        /*
         * Add contact item
         */
        private async void ContactOverview_ContactItemCreated(object sender, ContactItemModel contactItem) {
            // The new contact is added to the grid before uploading, because UploadContactItems
            // serializes only the grid's contents.
            await CreateContactItem(contactItem);

            ContactOverview existingForm = sender as ContactOverview;
            if (existingForm != null) {
                existingForm.ContactItem -= ContactOverview_ContactItemCreated;
                existingForm.OverviewCanceled -= ContactOverview_OverviewCancelled;
            }

            await UploadContactItems();

            Dispatcher.Invoke(() => {
                mainWindow.HandleNotification("Success", "Nové kontakt přidán k " + CustomerName);
            });
        }

        /*
         * Edit contact item
         */
        private async void ContactOverview_ContactItemEdited(object sender, ContactItemModel contactItem) {
            // Replaces the row recorded by ContactItems_SelectionChanged; the edited contact is
            // appended, so it moves to the end of the list and is stored in that position.
            ContactItems.Remove(lastSelectedContactItem);
            await CreateContactItem(contactItem);

            ContactOverview existingForm = sender as ContactOverview;
            if (existingForm != null) {
                existingForm.ContactItem -= ContactOverview_ContactItemEdited;
                existingForm.OverviewCanceled -= ContactOverview_OverviewCancelled;
            }

            await UploadContactItems();

            Dispatcher.Invoke(() => {
                mainWindow.HandleNotification("Alert", "Kontakt upraven.");
            });
        }


        /// <summary>
        /// One handler serves both the add form and the edit form, so it detaches both item
        /// handlers; removing a handler that was never attached has no effect.
        /// </summary>
        private void ContactOverview_OverviewCancelled(object sender, EventArgs e) {
            ContactOverview existingForm = sender as ContactOverview;
            if (existingForm != null) {
                existingForm.ContactItem -= ContactOverview_ContactItemCreated;
                existingForm.ContactItem -= ContactOverview_ContactItemEdited;
                existingForm.OverviewCanceled -= ContactOverview_OverviewCancelled;
            }
        }

        // Name change
        private async void NewValue_CustomerNameInputted(object sender, string value) {
            // The name is written immediately and on its own, apart from the save button and its
            // fields.
            string statement = "UPDATE `" + MySQLDefaults.mysqlCustomersTableName + "` SET " +
                   "`name` = '" + EscapeSqlValue(value) + "' WHERE " +
                   "`" + MySQLDefaults.mysqlCustomersTableName + "`.`id` = '" + EscapeSqlValue(CustomerId) + "';";

            await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName, statement);

            ValueInput existingForm = sender as ValueInput;
            if (existingForm != null) {
                existingForm.InputValue -= NewValue_CustomerNameInputted;
                existingForm.InputCancelled -= NewValue_InputCancelled;
            }

            Dispatcher.Invoke(() => {
                // CustomerName still holds the previous name here, which lets the message show
                // both the old and the new name.
                mainWindow.HandleNotification("Alert", "Zákazník přejmenován z \"" + CustomerName + "\" na \"" + value + "\".");
            });
            // The reload refreshes the headline and workspace label with the new name and disables
            // Save again.
            await LoadCustomerData();
        }
        private void NewValue_InputCancelled(object sender, EventArgs e) {
            ValueInput existingForm = sender as ValueInput;
            if (existingForm != null) {
                existingForm.InputValue -= NewValue_CustomerNameInputted;
                existingForm.InputCancelled -= NewValue_InputCancelled;
            }
        }



        /*
         * Checkbox and TextboxActions
         */
        private void TextBoxChanged(object sender, TextChangedEventArgs e) {
            // Any text edit enables Save, and SaveButton_Clicked disables it again after a
            // successful upload.
            btnSave.IsEnabled = true;
        }

        private void DataGrid_PreviewMouseDoubleClick(object sender, RoutedEventArgs e) {
            // Opens the order that is selected at the moment of the double-click; if nothing is
            // selected, nothing happens.
            OrderItemModel selectedItem = dataGridOrders.SelectedItem as OrderItemModel;
            if (selectedItem != null) {
                object tag = selectedItem.Id;
                mainWindow.LoadOrderOverview(tag.ToString());
            }
        }

        private void OrderItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e) {
            if (dataGridOrders.SelectedItem != null) {
                // Only a non-null selection is recorded, so clearing the selection keeps the
                // previous value.
                lastSelectedOrderItem = dataGridOrders.SelectedItem as OrderItemModel;
            }
        }

        private void AddContactItemButton_Clicked(object sender, EventArgs e) {
            // The form is hosted in the main window's frame, and its events are wired before it is
            // shown so no result is missed.
            ContactOverview addForm = new ContactOverview {
                BoxStatus = "Nový kontakt"
            };
            addForm.ContactItem += ContactOverview_ContactItemCreated;
            addForm.OverviewCanceled += ContactOverview_OverviewCancelled;
            mainWindow.frameFormLoader.Content = addForm;
        }
        
        private void EditContactItemButton_Clicked(object sender, EventArgs e) {
            ContactItemModel selectedContactItem = dataGridContacts.SelectedItem as ContactItemModel;
            if (selectedContactItem != null) {
                // The selected contact becomes ExistingValues; it is also the
                // lastSelectedContactItem that ContactOverview_ContactItemEdited removes.
                ContactOverview editForm = new ContactOverview {
                    BoxStatus = "Editace kontaktu",
                    ExistingValues = selectedContactItem
                };
                editForm.ContactItem += ContactOverview_ContactItemEdited;
                editForm.OverviewCanceled += ContactOverview_OverviewCancelled;
                mainWindow.frameFormLoader.Content = editForm;
            }
        }

        private async void RemoveContactItemButton_Clicked(object sender, EventArgs e) {
            // Get selected item and delete it
            ContactItemModel selectedContactItem = dataGridContacts.SelectedItem as ContactItemModel;
            if (selectedContactItem != null) {
                await DeleteContactItem(selectedContactItem);
            }
            // Disabled after the delete, because the removed row can no longer be the selection.
            buttonContactItemDelete.IsEnabled = false;
        }

        private void ContactItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e) {
            // Edit and delete are enabled only while a contact row is selected.
            if (dataGridContacts.SelectedItem != null) {
                buttonContactItemEdit.IsEnabled = true;
                buttonContactItemDelete.IsEnabled = true;
                lastSelectedContactItem = dataGridContacts.SelectedItem as ContactItemModel;
            } else {
                buttonContactItemEdit.IsEnabled = false;
                buttonContactItemDelete.IsEnabled = false;
            }
        }

        private void Checkbox_Clicked(object sender, RoutedEventArgs e) {
            btnSave.IsEnabled = true;
        }



        private void RenameButton_Clicked(object sender, EventArgs e) {
            // The input form is prefilled with the current name; its result arrives in
            // NewValue_CustomerNameInputted.
            ValueInput addForm = new ValueInput {
                ExistingValues = CustomerName
            };

            addForm.InputValue += NewValue_CustomerNameInputted;
            addForm.InputCancelled += NewValue_InputCancelled;
            mainWindow.frameFormLoader.Content = addForm;
        }

        private async void SaveButton_Clicked(object sender, EventArgs e) {
            // Maturity and discount are whole-number columns; other text would fail the whole update.
            if (!int.TryParse(textBoxMatur.Text, out _) || !int.TryParse(textBoxDiscount.Text, out _)) {
                // Nothing is uploaded and Save stays enabled, so the user can correct the fields;
                // for example, "30" passes while "2.5" fails.
                mainWindow.HandleNotification("Error", "Splatnost a sleva musí být celá čísla.");
                return;
            }
            await UploadCustomerChanges();
            // Save is disabled again only after the update has been awaited.
            btnSave.IsEnabled = false;
        }

        private void backButton_Clicked(object sender, EventArgs e) {
            // Returns the workspace to the customer list.
            mainWindow.HandleWorkspace("CustomersListing", "Zákazníci");
        }

    }
}
