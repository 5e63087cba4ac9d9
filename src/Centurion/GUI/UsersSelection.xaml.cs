/*
 * A user-picking control that, once loaded, focuses its list and fills it with full names from the
 * users table of the identities database, each tagged with its username. Usernames matching the
 * string Tag of any Grid in ExceptionsList are skipped. ExceptionsList must be set before loading,
 * since the filter reads it. Selecting an entry enables the add button and remembers the username.
 * The add button or Return raises ItemSelected with that username, while the close button or
 * Escape raises SelectionCanceled.
 */
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI {
    /// <summary>
    /// Interaction logic for UsersSelection.xaml
    /// </summary>
    public partial class UsersSelection : UserControl {

        /// <summary>
        /// Username of the current selection, or null when nothing is selected; this is what
        /// ItemSelected sends.
        /// </summary>
        private string employeeValue;

        public event EventHandler<string> ItemSelected;
        public event EventHandler SelectionCanceled;

        public List<object> ExceptionsList { get; set; }

        public UsersSelection() {
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e) {

            usersListbox.Focus();
            await LoadEmployees();
        }

        private async System.Threading.Tasks.Task LoadEmployees() {

            List<Dictionary<string,string>> employeeList = (await MySQLConnector.ReadFullTable(
                MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName)).Values.ToList();

            // Only Grid entries whose Tag is a string take part in the filter, so other kinds of
            // ExceptionsList items hide nobody.
            employeeList.RemoveAll(doc => ExceptionsList.Any(ui => ui is Grid grid && grid.Tag is string tag && tag == doc["username"]));

            // Loaded runs again when the control is re-added, so the list is refilled, not appended to.
            usersListbox.Items.Clear();
            foreach (var employee in employeeList) {

                ListBoxItem item = new ListBoxItem();

                item.Content = employee["fullname"];
                // The username goes in Tag so the selection handler can send it instead of the
                // displayed full name.
                item.Tag = employee["username"];
                usersListbox.Items.Add(item);
            }

        }

        private void Users_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            ListBoxItem selectedItem = usersListbox.SelectedItem as ListBoxItem;

            // Clearing the selection disables the button and nulls employeeValue, which keeps
            // Return from sending a null username.
            if (selectedItem != null) {
                buttonAdd.IsEnabled = true;
                employeeValue = selectedItem.Tag.ToString();
            } else {
                buttonAdd.IsEnabled = false;
                employeeValue = null;
            }

        }

        private void buttonAdd_Click(object sender, System.EventArgs e) {
            AddEmployee();
        }

        private void AddEmployee() {
            ItemSelected?.Invoke(this, employeeValue);
        }

        private void ButtonClose_Click(object sender, EventArgs e) {
            SelectionCanceled?.Invoke(this, EventArgs.Empty);
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e) {

            // Escape cancels just as the close button does.
            if (e.Key == Key.Escape) {
                SelectionCanceled?.Invoke(this, EventArgs.Empty);
            }
        
        }

        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e) {

            // Return only adds while some item is selected, since employeeValue is null
            // otherwise.
            if (e.Key == Key.Return && employeeValue != null) {
                AddEmployee();
            }

        }

    }
}
