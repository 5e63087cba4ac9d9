/*
 * Lets the user pick one user from the "Users" table, leaving out anyone already listed in
 * ExceptionsList. Each list row shows the full name and keeps the username as its tag. Selecting a
 * row stores that username. The Add button or Enter then raises ItemSelected with it and closes
 * the prompt. The close button raises SelectionCanceled and closes, while Escape closes without
 * raising either event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design.Prompts
{
    public partial class UsersSelection : UserControl
    {
        public event EventHandler<string> ItemSelected;
        public event EventHandler SelectionCanceled;

        /// <summary>
        /// Only Grid elements whose Tag is a string count; a username equal to such a tag is left
        /// out of the list.
        /// </summary>
        public List<UIElement> ExceptionsList { get; set; }

        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

        private string employeeValue = null;

        public UsersSelection()
        {
            InitializeComponent();
            // LoadEmployees is async void and started here, so rows appear only after the fetch
            // completes.
            LoadEmployees();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            usersListbox.Focus();
        }

        private async void LoadEmployees() { // Add all users to the ListBox
            List<Amazon.DynamoDBv2.DocumentModel.Document> usersDocuments = await AWSConnector.FetchTableContent("Users"); 

            usersDocuments.RemoveAll(doc => ExceptionsList.Any(ui => ui is Grid grid && grid.Tag is string tag && tag == (string)doc["Username"]));

            foreach (var document in usersDocuments)
            {
                ListBoxItem user = new ListBoxItem();
                // The row shows Fullname, while its Tag holds the Username that ItemSelected later
                // delivers.
                user.Content = document["Fullname"];
                user.Tag = document["Username"];
                usersListbox.Items.Add(user);
            }
        }

        private void Users_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem selectedItem = usersListbox.SelectedItem as ListBoxItem;
            // When the selection is cleared, SelectedItem is null and employeeValue keeps the
            // earlier username.
            if (selectedItem != null)
            {
                buttonAdd.IsEnabled = true;
                employeeValue = selectedItem.Tag.ToString();
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            AddEmployee();
        }
        private void AddEmployee() {
            ItemSelected?.Invoke(this, employeeValue);

            mainWindow.ClearFormLoader();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            SelectionCanceled?.Invoke(this, EventArgs.Empty);

            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Escape closes the prompt without raising SelectionCanceled, unlike the close button.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e) { // Close the control
            if (e.Key == Key.Escape)
            {
                mainWindow.ClearFormLoader();
            }
        }

        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                // Enter does nothing until a user has been selected at least once.
                if(employeeValue != null)
                {
                    AddEmployee();
                }
            }
        }
    }
}
