using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for InstalaceOverview.xaml
    /// </summary>
    public partial class InstalaceOverview : UserControl
    {
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        public event EventHandler<InstalaceItemModel> InstalaceItem;
        public event EventHandler OverviewCanceled;
        /// <summary>
        /// Must be set before the control loads; it is matched against the "id" column of the
        /// active orders table.
        /// </summary>
        public string OrderId { get; set; }
        public string BoxStatus { get; set; }
        /// <summary>
        /// Null means a new entry with empty fields; otherwise these values fill the form on load.
        /// </summary>
        public InstalaceItemModel ExistingValues { get; set; }
        /// <summary>
        /// A single instance is kept for the control's lifetime, so each successful save overwrites
        /// its fields and passes the same object to subscribers.
        /// </summary>
        InstalaceItemModel zadani = new InstalaceItemModel();

        #region INITS
        public InstalaceOverview()
        {
            InitializeComponent();
            // Loading is deferred to the Loaded event so that OrderId, BoxStatus and
            // ExistingValues, set by the caller after construction, are available.
            this.Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textblockHeadline.Text = BoxStatus;
            LoadValues();
            this.textboxProdukt.Focus();
        }

        private async void LoadValues()
        {
            Dictionary<string, string> orderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            // This read depends on the first, since the order row's "customer" value is used as
            // the customer id.
            Dictionary<string, string> customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", orderData["customer"]);
            
            // For example, order 42 for customer "Novak" with subject "Roof" shows "42 - Novak -
            // Roof".
            textblockOrderDetails.Text = orderData["id"].ToString() + " - " + customerData["name"] + " - " + orderData["subject"];

            // A new entry stops here with empty fields; an existing one is filled in and Save
            // stays disabled until a field, checkbox or the employee list changes.
            if (ExistingValues == null) return;
            await SetInstalaceItemValues(ExistingValues);
            btnSave.IsEnabled = false;
        }

        private async Task SetInstalaceItemValues(InstalaceItemModel values)
        {
            this.textboxProdukt.Text        = values.Produkt;
            this.textboxAddress.Text        = values.Address;
            this.textboxPlannedDateTime.Text= values.PlannedDateTime;
            this.textboxExpectedTime.Text   = values.ExpectedTime;
            // Each stored entry is turned into a string and looked up by username, so rows appear
            // in the stored order.
            dynamic[] raw_employees         = values.EmployeesRaw;
            foreach(var employee in raw_employees)
            {
                Dictionary<string, string> user = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", employee.ToString());
                AddEmployee(user);
            }
            // Filling the text boxes raises TextChanged, which enables Save; Save is re-disabled
            // by the caller after this method returns.
            this.textboxRealTime.Text       = values.RealTime;
            this.textboxDoprava.Text        = values.Doprava;
        }
        #endregion

        /// <summary>
        /// Copies the form into zadani; it runs only after CheckInput passes, and Material is
        /// always saved as an empty list serialised to JSON.
        /// </summary>
        private void NewDictionaries()
        {
            zadani.Produkt = this.textboxProdukt.Text;
            zadani.Address = this.textboxAddress.Text;
            zadani.PlannedDateTime = this.textboxPlannedDateTime.Text;
            zadani.ExpectedTime = this.textboxExpectedTime.Text;
            
            List<string> usernames = new List<string>();

            // Every child is a row Grid built by AddEmployee, whose Tag holds the username; the
            // list is a snapshot of the panel's children.
            foreach (var child in dockUsers.Children.Cast<UIElement>().ToList())    
            {
                Grid employeeGrid = child as Grid;
                usernames.Add(employeeGrid.Tag.ToString());
                Console.WriteLine("Pridany capek: " + employeeGrid.Tag.ToString());
            }

            // Employees becomes a JSON array of usernames in display order, e.g. two rows give
            // ["jnovak","pdvorak"].
            zadani.Employees = JsonModule.SerializeDynamic(usernames);
            zadani.RealTime = this.textboxRealTime.Text;
            zadani.Material = JsonModule.SerializeDynamic(new List<string>());
            zadani.Doprava = this.textboxDoprava.Text;
        }

        #region EMPLOYEE
        private async Task LoadEmployees(Dictionary<string, string> users)
        {
            await LoadUsersData(users);
            btnSave.IsEnabled = false;
        }

        private async Task LoadUsersData(Dictionary<string, string> users)
        {
            dockUsers.Children.Clear();

            // Only the keys are used, as user ids; the dictionary values are ignored.
            foreach (KeyValuePair<string, string> entry in users)
            {
                Dictionary<string, string> fetched_row = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", entry.Key.ToString());
                AddEmployee(fetched_row);
            }
        }

        /// <summary>
        /// Builds one row with the name button on the left and a remove button on the right, and
        /// appends it to dockUsers. The user row must contain "username", "fullname" and
        /// "job_title".
        /// </summary>
        private void AddEmployee(Dictionary<string, string> user)
        {
            var children_components = dockUsers.Children.Cast<UIElement>().ToList();

            // This Tag is what NewDictionaries reads back when saving.
            Grid grid = new Grid
            {
                Tag = user["username"].ToString()
            };

            Button btnUsername = new Button
            {
                Content = user["fullname"],
            };
            // Replaces the plain fullname Content set above with a two-column layout of name and
            // job title.
            this.SetUserButtonValues(btnUsername, user["fullname"], user["job_title"]);
            btnUsername.Padding = new Thickness(5);
            btnUsername.Margin = new Thickness(0);
            btnUsername.Background = Brushes.White;
            btnUsername.BorderBrush = Brushes.Transparent;
            btnUsername.HorizontalAlignment = HorizontalAlignment.Stretch;
            btnUsername.HorizontalContentAlignment = HorizontalAlignment.Left;
            btnUsername.VerticalContentAlignment = VerticalAlignment.Center;
            btnUsername.Tag = user["username"].ToString();
            btnUsername.Click += HandleUserLoad;

            Button btnRemove = new Button();
            WPFConstructors.SetRemoveButton(btnRemove, RemoveEmployee);
            btnRemove.HorizontalAlignment = HorizontalAlignment.Right;
            // Numbered by position, so adding a third row gives it 3. RemoveEmployee finds the row
            // through Parent, not through this number, so the numbers are not renumbered after a
            // removal.
            btnRemove.Tag = children_components.Count() + 1;

            // The star column lets the name button take the remaining width, and the auto column
            // fits the remove button.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Grid.SetColumn(btnUsername, 0);
            Grid.SetColumn(btnRemove, 1);

            grid.Children.Add(btnUsername);
            grid.Children.Add(btnRemove);
            dockUsers.Children.Add(grid);
        }

        /// <summary>
        /// Walks from the clicked remove button up to its row Grid and then to the containing
        /// StackPanel. It does nothing if either parent is of another type.
        /// </summary>
        private async void RemoveEmployee(object sender, EventArgs e)
        {
            Button senttingButton = (Button)sender;
            Grid parentGrid = new Grid();
            Grid parent = senttingButton.Parent as Grid;
            if (parent != null)
            {
                parentGrid = parent;
            }
            else return;

            StackPanel stackPanel = parentGrid.Parent as StackPanel;
            if (stackPanel != null)
            {
                stackPanel.Children.Remove(parentGrid);
                // Save is enabled only when a row was actually removed.
                btnSave.IsEnabled = true;
            }
        }

        private async void UsersSelection_ItemSelected(object sender, string selectedItem)
        {
            // The picker reports a username, so the full row is fetched before the employee is
            // added.
            Dictionary<string, string> newUser = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", selectedItem);

            AddEmployee(newUser);
            btnSave.IsEnabled = true;

            // Remove container for user selection
            UsersSelection usersSelection = sender as UsersSelection;
            if (usersSelection != null)
            {
                // Both handlers are detached before the picker is dropped from the frame, so it no
                // longer calls into this control.
                usersSelection.ItemSelected -= UsersSelection_ItemSelected;
                usersSelection.SelectionCanceled -= UsersSelection_SelectionCanceled;
                frameContentLoader.Content = null;
            }
        }

        private void UsersSelection_SelectionCanceled(object sender, EventArgs e)
        {
            //remove container for user selection
            UsersSelection usersSelection = sender as UsersSelection;
            if (usersSelection != null)
            {
                usersSelection.ItemSelected -= UsersSelection_ItemSelected;
                usersSelection.SelectionCanceled -= UsersSelection_SelectionCanceled;
                frameContentLoader.Content = null;
            }
        }
        #endregion

        private void HandleAddUser(object sender, EventArgs e)
        {
            // The rows already listed are passed to the picker.
            List<object> ExceptionList = dockUsers.Children.Cast<object>().ToList();

            var add_user_control = new UsersSelection
            {
                ExceptionsList = ExceptionList
            };
            
            add_user_control.ItemSelected += UsersSelection_ItemSelected;
            add_user_control.SelectionCanceled += UsersSelection_SelectionCanceled;

            // The picker stays in the frame until a selection or a cancel clears it.
            frameContentLoader.Content = add_user_control;
        }

        private void HandleUserLoad(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only the product field is validated. It must pass CheckDangerousSymbols and have at
        /// least two characters, so "A" fails, turns red and disables Save. The other fields are
        /// saved as typed.
        /// </summary>
        private bool CheckInput()
        {
            if (!Tools.CheckDangerousSymbols(this.textboxProdukt.Text) || this.textboxProdukt.Text.Length < 2) { HandleIncorrectInput(this.textboxProdukt); return false; }

            return true;
        }

        /// <summary>
        /// Called from TextBoxChanged, so the sender is expected to be a TextBox.
        /// </summary>
        private void ResetError(object inputObject)
        {
            (inputObject as TextBox).BorderBrush = AppDefaults.grayBorder;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            // Disabling Save forces a further edit, which re-enables it through TextBoxChanged,
            // before another attempt.
            btnSave.IsEnabled = false;
        }

        #region CHANGES
        // Handles user control
        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit clears the red error border on that box and enables Save again.
            this.ResetError(sender);
            btnSave.IsEnabled = true;
        }

        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }
        #endregion

        #region ACTIONS
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Subscribers are told about the cancel before the form host is cleared.
            OverviewCanceled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            // When the check fails, nothing is raised and the form stays open with the field
            // marked.
            if (CheckInput())
            {
                NewDictionaries();
                // Subscribers receive the filled model before the form host is cleared.
                InstalaceItem?.Invoke(this, zadani);
                mainWindow.ClearFormLoader();
            }
        }
        #endregion

        #region INSPECTION
        /// <summary>
        /// Lays out the full name in a star column and the job title in an auto-width slate-gray
        /// column inside the given button.
        /// </summary>
        private void SetUserButtonValues(Button button, string fullname, string jobtitle)
        {
            // Create and configure Grid
            var grid = new Grid();

            // Create TextBlocks
            var textBlock1 = new TextBlock
            {
                Text = fullname
            };

            var textBlock2 = new TextBlock
            {
                Text = jobtitle,
                Foreground = System.Windows.Media.Brushes.SlateGray,
                Margin = new Thickness(5,0,5,0)
            };

            // Define column widths
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Set grid column positions
            Grid.SetColumn(textBlock1, 0);
            Grid.SetColumn(textBlock2, 1);

            // Add TextBlocks to the Grid
            grid.Children.Add(textBlock1);
            grid.Children.Add(textBlock2);

            // Set the content of the button to the Grid
            button.Content = grid;
        }
        #endregion

        #region KEYBOARD
        /// <summary>
        /// PreviewKeyDown tunnels down from this control, so Escape is seen even while a child text
        /// box has focus. It runs the same cancel sequence as Close_Click, and the key is not
        /// marked handled.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Cancel if Escape is pressed
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                OverviewCanceled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }
        #endregion
    }
}
