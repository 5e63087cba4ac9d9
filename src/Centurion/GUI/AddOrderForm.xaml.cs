/*
 * Creates a new order from a form. When loaded, it proposes the next order number and fills the
 * customer, priority and contact-type lists from MySQL. Save validates the fields, then writes the
 * order row, the order's SFTP folders, the customer's order list and a history record. Validation
 * marks the first empty or unselected field with a red border and stops, and the change handlers
 * turn that border gray again. The production checkbox builds machine rows in
 * stackPanelEvidenceStroje, which Save reads back by their Tag.
 */
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.CognitoIdentityProvider.Model;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Amazon.DynamoDBv2;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for AddOrderForm.xaml
    /// </summary>
    public partial class AddOrderForm : UserControl
    {
        /// <summary>
        /// The host window that swaps forms in and out. Close, Escape and a finished save all
        /// return through its ClearFormLoader, and Save reads the signed-in username from it.
        /// </summary>
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// Id (Tag) of the chosen priority, set by Priority_SelectionChanged. Save stores this id,
        /// not the displayed text, in the priority column. It stays null until a priority is
        /// selected, which CheckInputFields requires first.
        /// </summary>
        private string priorityValue;

        public AddOrderForm()
        {
            InitializeComponent();

            // Set the Loaded event handler
            this.Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// The four loaders are async void and not awaited, so they run side by side. The form
        /// shows before their reads finish, and each list fills in as its read completes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textboxSubject.Focus();

            SetOrderNumber();
            LoadCustomers();
            LoadPriorities();
            LoadContactTypes();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: first the basic fields, then
        /// either the different-caller fields (when that box is ticked) or a chosen contact, then
        /// the job-type flags and, for production, at least one machine. Only after all of them
        /// pass is the button disabled and anything written.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckInputFields())
                return;

            if (checkboxEvidenceDiffCaller.IsChecked == true)
            {
                if (!CheckDiffCallerFields())
                    return;
            }
            else
            {
                // Without a different caller, a contact of the chosen customer has to be selected.
                if (comboboxContacts.SelectedItem == null)
                {
                    comboboxContacts.BorderBrush = AppDefaults.redBorder;
                    return;
                }
            }

            if (!CheckPriznakyField())
                return;
            // Off while the order is written, so a second click does not save it twice.
            ((Button)sender).IsEnabled = false;

            string selectedCustomer = ((ComboBoxItem)comboboxCustomers.SelectedItem).Tag.ToString();
            string selectedDeadline = datepickerDeadline.Text;
            string selectedPriority = priorityValue;
            string selectedSubject = textboxSubject.Text;
            string selectedOrderNumber = textblockOrderNumber.Text;
            
            // Every child must be a StackPanel whose Tag names the flag, since panel is used
            // without a null check. The flag maps to "true" if any CheckBox inside the row is
            // ticked, else "false". For example, a row tagged X with its box ticked gives
            // X:"true". A repeated Tag would make Add throw.
            List<UIElement> priznakyList = stackpanelEvidencePriznaky.Children.Cast<UIElement>().ToList();
            Dictionary<string, string> evidencePriznakyDB = new Dictionary<string, string>();
            foreach (UIElement uIElement in priznakyList)
            {
                StackPanel panel = uIElement as StackPanel;
                string value = "false";
                foreach (UIElement childUIElement in panel.Children)
                {
                    if (childUIElement is CheckBox)
                    {
                        if (((CheckBox)childUIElement).IsChecked == true)
                        {
                            value = "true";
                        }
                    }
                }
                evidencePriznakyDB.Add(panel.Tag.ToString(), value.ToLower());
            }

            // Same mapping for the machine rows built by LoadEvidenceZarizeni, so the keys are
            // machine names; two machines with the same name would make Add throw.
            List<UIElement> zarizeniList = stackPanelEvidenceStroje.Children.Cast<UIElement>().ToList();
            Dictionary<string, string> evidenceStrojeDB = new Dictionary<string, string>();
            foreach (UIElement uIElement in zarizeniList)
            {
                StackPanel panel = uIElement as StackPanel;
                string value = "false";
                foreach (UIElement childUIElement in panel.Children)
                {
                    if (childUIElement is CheckBox)
                    {
                        if (((CheckBox)childUIElement).IsChecked == true)
                        {
                            value = "true";
                        }
                    }
                }
                evidenceStrojeDB.Add(panel.Tag.ToString(), value.ToLower());
            }

            // The order's columns as OrderOverview and OrdersListing read them; JSON columns start empty.
            var evidenceUser = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", mainWindow.username);
            // Status starts at "1". evidence_caller starts as "{}" and is replaced below only when
            // a different caller is given.
            Dictionary<string, string> docAttributes = new Dictionary<string, string>
                {
                    { "customer", selectedCustomer },
                    { "deadline", selectedDeadline },
                    { "priority", selectedPriority },
                    { "employees", "{}" },
                    { "status", "1" },
                    { "subject", selectedSubject },
                    { "chat", "{}" },
                    { "history", "{}" },
                    { "evidence_user", evidenceUser["id"] },
                    { "evidence_datetime", ServerTime.GetNetworkTime().ToString() },
                    { "evidence_notes", textboxNotes.Text },
                    { "evidence_caller", "{}" },
                    { "evidence_contact_type", comboboxEvidenceContactType.Text },
                    { "evidence_job_type", App.JsonModule.SerializeDictionary(evidencePriznakyDB) },
                    { "evidence_vyroba_machines", App.JsonModule.SerializeDictionary(evidenceStrojeDB) },
                };

            // Add caller informations if checked
            if (checkboxEvidenceDiffCaller.IsChecked == true)
            {
                Dictionary<string, string> callerContent = new Dictionary<string, string>
                    {
                        { "Name", textboxEvidenceDiffCallerName.Text },
                        { "Email", textboxEvidenceDiffCallerEmail.Text },
                        { "PhoneNumber", textboxEvidenceDiffCallerPhone.Text },
                    };
                // The caller's name, email and phone are stored together as one JSON object.
                docAttributes["evidence_caller"] = App.JsonModule.SerializeDictionary(callerContent);
            }

            // Delete obsolete machines
            if (checkBoxEvidencePriznakyVyroba.IsChecked == false)
            {
                docAttributes["evidence_vyroba_machines"] = "{}";
            }

            // The row is created with only its id, and each of the 15 columns is then written by
            // its own update keyed on that id. A failure partway leaves a row with only some
            // columns filled.
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, "INSERT INTO `" + MySQLDefaults.mysqlActiveOrdersTableName + "` (`id`) VALUES (@value);", selectedOrderNumber);
            foreach (var column in docAttributes)
            {
                await MySQLConnector.UpdateTableValue(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", selectedOrderNumber, column.Key, column.Value);
            }

            // The order's folders, where OrderOverview lists its evidence and other files.
            await SFTPConnector.CreateNewFolder("//docker/production/orders", selectedOrderNumber);
            // The evidence and misc folders are created inside the order's folder, so that folder
            // has to be created first.
            await SFTPConnector.CreateNewFolder("//docker/production/orders/" + selectedOrderNumber, "evidence");
            await SFTPConnector.CreateNewFolder("//docker/production/orders/" + selectedOrderNumber, "misc");

            // The customer's order history lists the order, as OrderOverview lists a user's orders.
            var customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", selectedCustomer);
            // The customer's orders column holds JSON that maps order number to date. The new
            // number is added with Tools.TodaysDate() and the whole map is written back.
            var customerOrders = App.JsonModule.DeserializeIntoDictionary(customerData["orders"]);
            customerOrders.Add(selectedOrderNumber, Tools.TodaysDate());
            await MySQLConnector.UpdateTableValue(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", selectedCustomer, "orders", App.JsonModule.SerializeDictionary(customerOrders));

            // The history entry is written as OrderOverview writes and reads its own.
            await App.OrderItemHandler.CreateHistoryRecord(selectedOrderNumber, mainWindow.username, "Evidence zakázky");

            // After saving, the workspace switches to the orders list and the form closes.
            mainWindow.HandleWorkspace("OrdersListing", "Zakázky");
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Number format is year followed by a four-digit counter. For example, if the year is past
        /// the last stored order number's prefix, the result is year plus "0001" (20250001).
        /// Otherwise the number is the last stored one plus one.
        /// </summary>
        private async void SetOrderNumber()
        {
            var orders = await MySQLConnector.ReadFullTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName);
            // With no stored orders, code is 0. Otherwise the last key of the table read is parsed
            // as the newest order number, so the keys must be numeric.
            int code = orders.Count > 0 ? int.Parse(orders.Keys.Last()) : 0;
            string NEW_VAL_NUMBER = "0";

            int thisYear = Tools.ThisYear();
            int truncated = Tools.RemoveLastDigits(code, 4);

            // Example: with thisYear 2025 and truncated 2024, a new year starts at 20250001. If
            // both are 2025 and code is 20250041, the next number is 20250042.
            if (thisYear > truncated)
            {
                NEW_VAL_NUMBER = thisYear.ToString() + "0001";
            }
            else
            {
                int newVal = code + 1;
                NEW_VAL_NUMBER = newVal.ToString();
            }

            // Save later reads this text as the order id for the row, the folders and the
            // customer's order list.
            textblockOrderNumber.Text = NEW_VAL_NUMBER;
        }

        #region CheckInputs

        /// <summary>
        /// Fields are checked top-down, and only the first missing one is marked red. The subject
        /// only has to be non-empty, so whitespace passes.
        /// </summary>
        private bool CheckInputFields()
        {
            if (string.IsNullOrEmpty(textboxSubject.Text))
            {
                textboxSubject.BorderBrush = AppDefaults.redBorder;
                return false;
            }
            if (comboboxCustomers.SelectedItem == null)
            {
                comboboxCustomers.BorderBrush = AppDefaults.redBorder;
                return false;
            }
            if (comboboxPriority.SelectedItem == null)
            {
                comboboxPriority.BorderBrush = AppDefaults.redBorder;
                return false;
            }
            if (datepickerDeadline.SelectedDate == null)
            {
                datepickerDeadline.BorderBrush = AppDefaults.redBorder;
                return false;
            }
            if (comboboxEvidenceContactType.SelectedItem == null)
            {
                comboboxEvidenceContactType.BorderBrush = AppDefaults.redBorder;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks name, then phone, then email; each only has to be non-empty, and no format is
        /// checked.
        /// </summary>
        private bool CheckDiffCallerFields()
        {
            if(string.IsNullOrEmpty(textboxEvidenceDiffCallerName.Text)) {
                textboxEvidenceDiffCallerName.BorderBrush = AppDefaults.redBorder;
                return false;
            }
            if(string.IsNullOrEmpty(textboxEvidenceDiffCallerPhone.Text)) {
                textboxEvidenceDiffCallerPhone.BorderBrush = AppDefaults.redBorder;
                return false;
            }
            if(string.IsNullOrEmpty(textboxEvidenceDiffCallerEmail.Text))
            {
                textboxEvidenceDiffCallerEmail.BorderBrush = AppDefaults.redBorder;
                return false;
            }

            return true;
        }

        /// <summary>
        /// At least one of the four job-type boxes must be ticked, or panelEvidencePriznaky turns
        /// red. If production is ticked, CheckVyrobaField must also find a ticked machine, and that
        /// failure marks the machines panel instead.
        /// </summary>
        private bool CheckPriznakyField()
        {
            if (checkBoxEvidencePriznakyPouzeSluzba.IsChecked == true ||
                checkBoxEvidencePriznakyProdej.IsChecked == true ||
                checkBoxEvidencePriznakySubdodavka.IsChecked == true ||
                checkBoxEvidencePriznakyVyroba.IsChecked == true)
            {
                if (checkBoxEvidencePriznakyVyroba.IsChecked == true)
                {
                    if (!CheckVyrobaField())
                        return false;
                }

                return true;
            }
            else
            {
                panelEvidencePriznaky.BorderBrush = AppDefaults.redBorder;
                return false;
            }
        }

        /// <summary>
        /// Returns true as soon as any CheckBox in any machine row is ticked. With no rows, or none
        /// ticked, the machine panel turns red.
        /// </summary>
        private bool CheckVyrobaField()
        {
            List<UIElement> list = stackPanelEvidenceStroje.Children.Cast<UIElement>().ToList();
            foreach (UIElement uIElement in list)
            {
                StackPanel panel = uIElement as StackPanel;
                foreach (UIElement childUIElement in panel.Children)
                {
                    if (childUIElement is CheckBox)
                    {
                        if (((CheckBox)childUIElement).IsChecked == true)
                            return true;
                    }
                }
            }

            panelEvidenceZarizeni.BorderBrush = AppDefaults.redBorder;
            return false;
        }

        #endregion

        #region LoadContent

        /// <summary>
        /// Each item shows the customer's name and keeps its id in Tag, where
        /// Customers_SelectionChanged and Save read it back.
        /// </summary>
        private async void LoadCustomers()
        {
            var customers = await MySQLConnector.ReadFullTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName);
            foreach (var customer in customers.Values)
            {
                comboboxCustomers.Items.Add(new ComboBoxItem { Content = customer["name"], Tag = customer["id"] });
            }
        }

        /// <summary>
        /// Shows each priority's value and keeps its id in Tag, which Priority_SelectionChanged
        /// copies into priorityValue.
        /// </summary>
        private async void LoadPriorities()
        {
            var priorities = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName);
            foreach (var priority in priorities.Values)
            {
                comboboxPriority.Items.Add(new ComboBoxItem { Content = priority["value"], Tag = priority["id"] });
            }
        }

        private async void LoadContactTypes()
        {
            // Each type's name becomes the item content, so the combo box text that gets saved
            // is the name, as the application settings keep it.
            var contactTypes = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlEvidenceContactTypesTableName);

            foreach (var contactType in contactTypes.Values)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem
                {
                    Content = contactType["name"]
                };

                comboboxEvidenceContactType.Items.Add(comboBoxItem);
            }
        }

        /// <summary>
        /// The contacts combo lists the selected customer's contacts; it is cleared once they are
        /// read, so a quick change of customer lists only the last one's.
        /// </summary>
        private async void LoadContacts(string customerId)
        {
            var customer = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", customerId);
            comboboxContacts.Items.Clear();
            // Each entry of the customer's contacts JSON is expected to have a Name, and only that
            // name is shown.
            foreach (var contact in App.JsonModule.DeserializeIntoDynamicDictionary(customer["contacts"]).Values)
            {
                comboboxContacts.Items.Add(new ComboBoxItem { Content = (string)contact["Name"] });
            }
        }

        /// <summary>
        /// Clears once the machines are read, so repeated clicks on the production checkbox, even
        /// while an earlier read is pending, rebuild the list and do not append to it.
        /// </summary>
        private async void LoadEvidenceZarizeni()
        {
            // The panel is shown before the read, so it stays empty until the machines arrive.
            panelEvidenceZarizeni.Visibility = Visibility.Visible;

            // Machines come in id order, as the application settings keep them.
            var machines = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkMachinesTypesTableName);
            stackPanelEvidenceStroje.Children.Clear();

            foreach (var machine in machines.Values)
            {
                // Each machine becomes a horizontal row tagged with its name and holding one
                // CheckBox and a label. Save and CheckVyrobaField find the CheckBox inside this
                // row.
                StackPanel print_zarizeniEvidenceItemPanel = new StackPanel();
                print_zarizeniEvidenceItemPanel.Orientation = Orientation.Horizontal;
                print_zarizeniEvidenceItemPanel.Tag = machine["name"];

                CheckBox print_zarizeniPrintCheckBox = new CheckBox();
                print_zarizeniPrintCheckBox.Margin = new Thickness(5);
                // Ticking a machine turns the red border set by CheckVyrobaField gray again.
                print_zarizeniPrintCheckBox.Click += ZarizeniCheckBox_Clicked;

                print_zarizeniEvidenceItemPanel.Children.Add(print_zarizeniPrintCheckBox);

                TextBlock print_zarizeniTextBlock = new TextBlock();
                print_zarizeniTextBlock.Margin = new Thickness(5);
                print_zarizeniTextBlock.Text = machine["name"];

                print_zarizeniEvidenceItemPanel.Children.Add(print_zarizeniTextBlock);

                stackPanelEvidenceStroje.Children.Add(print_zarizeniEvidenceItemPanel);
            }
        }

        private void UnloadEvidenceZarizeni()
        {
            // Emptying the rows also empties the machine data Save would collect.
            stackPanelEvidenceStroje.Children.Clear();
            panelEvidenceZarizeni.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Changing the customer reloads the contact list using the id kept in that customer's Tag.
        /// </summary>
        private void Customers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboboxCustomers.BorderBrush = AppDefaults.grayBorder;
            LoadContacts(((ComboBoxItem)comboboxCustomers.SelectedItem).Tag.ToString());
        }

        /// <summary>
        /// Shared by the text boxes: typing turns a red validation border gray again.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.BorderBrush = AppDefaults.grayBorder;
        }

        private void Priority_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboboxPriority.BorderBrush = AppDefaults.grayBorder;

            var selectedItem = comboboxPriority.SelectedItem as ComboBoxItem;

            if (selectedItem != null)
            {
                priorityValue = selectedItem.Tag.ToString();
            }
        }

        private void Deadline_DateChanged(object sender, SelectionChangedEventArgs e)
        {
            datepickerDeadline.BorderBrush = AppDefaults.grayBorder;
        }

        private void DifferentContactCheckBox_Clicked(object sender, EventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.panelDifferentContact.Visibility = Visibility.Visible;
            }
            else
            {
                this.panelDifferentContact.Visibility = Visibility.Collapsed;
            }
        }

        private async void PriznakyCheckBox_Clicked(object sender, EventArgs e)
        {
            panelEvidencePriznaky.BorderBrush = AppDefaults.grayBorder;

            // Only the production box touches the machine list. The list is always cleared first
            // and reloaded only when production is ticked, so unticking hides it and ticking
            // rebuilds it.
            if (((CheckBox)sender).Tag.ToString() == "Vyroba")
            {
                UnloadEvidenceZarizeni();

                if (checkBoxEvidencePriznakyVyroba.IsChecked == true)
                {
                    LoadEvidenceZarizeni();
                }
            }

            Dictionary<string, AttributeValue> evidenceJob = new Dictionary<string, AttributeValue>();
            evidenceJob.Add("Vyroba", new AttributeValue { S = checkBoxEvidencePriznakyVyroba.IsChecked.ToString().ToLower()});
            evidenceJob.Add("PouzeSluzba", new AttributeValue { S = checkBoxEvidencePriznakyPouzeSluzba.IsChecked.ToString().ToLower() });
            evidenceJob.Add("Prodej", new AttributeValue { S = checkBoxEvidencePriznakyProdej.IsChecked.ToString().ToLower() });
            evidenceJob.Add("Subdodavka", new AttributeValue { S = checkBoxEvidencePriznakySubdodavka.IsChecked.ToString().ToLower() });
        }

        private void ZarizeniCheckBox_Clicked(object sender, EventArgs e)
        {
            panelEvidenceZarizeni.BorderBrush = AppDefaults.grayBorder;
        }

        /// <summary>
        /// Escape closes the form without saving, as Close does; other keys pass through.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    mainWindow.ClearFormLoader();
                    break;
            }
        }
        #endregion
    }
}
