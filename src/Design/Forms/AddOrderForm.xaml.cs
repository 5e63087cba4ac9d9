/*
 * Creates an order. On construction it reserves the next order number and fills the customer,
 * priority and employee lists from DynamoDB, each in its own async void call that runs on after
 * the constructor returns. Save_Click checks the required inputs, marks the first missing one with
 * a red border, and writes the full order under the reserved Id. It then appends that Id to the
 * chosen employee's Orders list in Users and to the customer's CustomerOrders list in Customers.
 * The selection handlers keep priorityValue and employeeValue in step with the combo boxes and
 * restore the gray border once a field is corrected.
 */
using Amazon.DynamoDBv2.DocumentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design.Forms
{
    /// <summary>
    /// Interaction logic for AddOrderForm.xaml
    /// </summary>
    public partial class AddOrderForm : UserControl
    {
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        private Amazon.Runtime.AWSCredentials authToken = null;
        /// <summary>
        /// Set only by Employee_SelectionChanged, from the selected item's Tag, which LoadEmployees
        /// fills with the Username key.
        /// </summary>
        private string employeeValue = null;
        /// <summary>
        /// Set only by Priority_SelectionChanged, from the Tag holding the priority's bare Id.
        /// </summary>
        private string priorityValue = null;
        /// <summary>
        /// Error and normal border colours; each change handler swaps its control back to
        /// grayBorder.
        /// </summary>
        private Brush redBorder = new SolidColorBrush(Color.FromRgb(85, 10, 10));
        private Brush grayBorder = new SolidColorBrush(Color.FromRgb(172, 172, 172));
        public AddOrderForm()
        {
            InitializeComponent();
            authToken = mainWindow.authToken;
            // None of these four calls is awaited, so they finish in whatever order their fetches
            // complete, after the constructor has returned.
            SetOrderNumber();
            LoadCustomers();
            LoadPriorities();
            LoadEmployees();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ClearFormLoader();
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in screen order and stop at the first failure, so only one field turns
            // red per click.
            if (comboboxCustomers.SelectedItem == null) { comboboxCustomers.BorderBrush = redBorder; return; }
            if (string.IsNullOrEmpty(textboxSubject.Text)) { textboxSubject.BorderBrush = redBorder; return; }
            if (comboboxPriority.SelectedItem == null) { comboboxPriority.BorderBrush = redBorder; return; }
            if (comboboxEmployees.SelectedItem == null) { comboboxEmployees.BorderBrush = redBorder; return; }
            if (!datepickerDeadline.SelectedDate.HasValue) { datepickerDeadline.BorderBrush = redBorder; return; }
            // A second click while this save is still writing would append the order id twice.
            ((Button)sender).IsEnabled = false;

            string itemCustomer = comboboxCustomers.Text;
            // The deadline is stored as the picker's display text, in its current format, not as a
            // parsed date.
            string itemDeadline = datepickerDeadline.Text;
            string itemEmployee = employeeValue;
            var itemEmployees = new List<string> { itemEmployee };
            var listEmployees = itemEmployees.Select(tag => new Amazon.DynamoDBv2.Model.AttributeValue { S = tag }).ToList();
            string itemPriority = priorityValue;
            string itemSubject = textboxSubject.Text;
            // The id comes from the text block that SetOrderNumber filled, so it is the number
            // reserved when the form opened.
            string itemId = textblockOrderNumber.Text;
            string tableName = "Orders";

            // Status starts at 0, and the four item lists start empty through IsLSet, ready for
            // later appends.
            var itemData = new Dictionary<string, Amazon.DynamoDBv2.Model.AttributeValue>
            {
                { "Id", new Amazon.DynamoDBv2.Model.AttributeValue { N = itemId } },
                { "Customer", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemCustomer } },
                { "Deadline", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemDeadline } },
                { "Employees", new Amazon.DynamoDBv2.Model.AttributeValue { L = listEmployees } },
                { "Priority", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemPriority } },
                { "Status", new Amazon.DynamoDBv2.Model.AttributeValue { N = "0" } },
                { "Subject", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemSubject } },
                { "Chat", new Amazon.DynamoDBv2.Model.AttributeValue { IsLSet = true } },
                { "GrafikaItems", new Amazon.DynamoDBv2.Model.AttributeValue { IsLSet = true } },
                { "PrintItems", new Amazon.DynamoDBv2.Model.AttributeValue { IsLSet = true } },
                { "WorkItems", new Amazon.DynamoDBv2.Model.AttributeValue { IsLSet = true } }
            };
            var itemIdList = new List<string> { itemId };
            // The id is wrapped as a number-typed list element so it can be appended to list
            // attributes.
            var listIds = itemIdList.Select(tag => new Amazon.DynamoDBv2.Model.AttributeValue { N = tag }).ToList();
            // Targets the same Id key as the Id-only row that SetOrderNumber added.
            await AWSConnector.ModifyTableItem(tableName, itemData, "Id", itemId, "number");
            // The employee is matched by Username and the customer by CustomerName, the same
            // strings the combo boxes hold.
            await AWSConnector.ModifyTableItemListAdd("Users", "Username", itemEmployee, "Orders", listIds, "string");
            await AWSConnector.ModifyTableItemListAdd("Customers", "CustomerName", itemCustomer, "CustomerOrders", listIds, "string");
            mainWindow.HandleWorkspace("Orders", "Zakázky");
            mainWindow.ClearFormLoader();
        }

        private async void SetOrderNumber()
        {
            List<Document> orders = await AWSConnector.FetchTableContent("Orders");
            int latestOrder = AWSConnector.ProcessInt(orders, "Id", "Highest");
            int thisYear = Tools.ThisYear();
            int orderYear = Tools.RemoveLastDigits(latestOrder, 4);
            string finalId;
            // When thisYear is greater than orderYear, the id is thisYear's digits with '0001'
            // appended; otherwise it is the highest id plus one, so an id ending 0041 is followed
            // by one ending 0042.
            if (thisYear > orderYear) { finalId = thisYear + "0001"; }
            else
            {
                int processed = latestOrder + 1;
                finalId = processed.ToString();
            }
            var itemData = new Dictionary<string, Amazon.DynamoDBv2.Model.AttributeValue>
            {
                { "Id", new Amazon.DynamoDBv2.Model.AttributeValue { N = finalId } }
            };
            // Adding an Id-only row claims the number at once, before the user fills in anything;
            // Save_Click later writes the full order under this Id.
            await AWSConnector.AddTableItem("Orders", itemData, "Id", finalId, "number");
            textblockOrderNumber.Text = finalId;
        }

        private async void LoadCustomers()
        {
            List<Document> customers = await AWSConnector.FetchTableContent("Customers");
            foreach (Document customerDocument in customers)
            {
                ComboBoxItem customer = new ComboBoxItem();
                // Content is the CustomerName, so comboboxCustomers.Text in Save_Click yields the
                // customer's key.
                customer.Content = customerDocument["CustomerName"];
                comboboxCustomers.Items.Add(customer);
            }
        }

        private async void LoadPriorities()
        {
            List<Document> priorities = await AWSConnector.FetchTableContent("Priorities");
            // Ids are ordered numerically through AsInt, so 10 comes after 9 rather than after 1.
            List<Document> sortedDocuments = priorities.OrderBy(doc => doc["Id"].AsInt()).ToList();
            foreach (Document priorityDocument in sortedDocuments)
            {
                ComboBoxItem priority = new ComboBoxItem();
                priority.Content = priorityDocument["Id"] + " - " + priorityDocument["Value"];
                // The Tag keeps the bare Id, which becomes the order's Priority string once
                // selected.
                priority.Tag = priorityDocument["Id"];
                comboboxPriority.Items.Add(priority);
            }
        }

        private async void LoadEmployees()
        {
            List<Document> users = await AWSConnector.FetchTableContent("Users");
            foreach (Document employeeDocument in users)
            {
                ComboBoxItem user = new ComboBoxItem();
                // JobTitle is optional; without it only the full name is shown.
                user.Content = employeeDocument["Fullname"] + (employeeDocument.ContainsKey("JobTitle") ? " - " + employeeDocument["JobTitle"] : "");
                user.Tag = employeeDocument["Username"];
                comboboxEmployees.Items.Add(user);
            }
        }

        private void Customers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboboxCustomers.BorderBrush = grayBorder;
        }

        private void Subject_TextChanged(object sender, TextChangedEventArgs e)
        {
            textboxSubject.BorderBrush = grayBorder;
        }

        private void Priority_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboboxPriority.BorderBrush = grayBorder;
            if (comboboxPriority.SelectedItem is ComboBoxItem selectedItem)
            {
                // Tag.ToString() throws if an item has no Tag; LoadPriorities sets a Tag on each
                // item it adds.
                priorityValue = selectedItem.Tag.ToString();
            }
        }

        private void Employee_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboboxEmployees.BorderBrush = grayBorder;
            if (comboboxEmployees.SelectedItem is ComboBoxItem selectedItem)
            {
                employeeValue = selectedItem.Tag.ToString();
            }
        }

        private void Deadline_DateChanged(object sender, SelectionChangedEventArgs e)
        {
            datepickerDeadline.BorderBrush = grayBorder;
        }
    }
}
