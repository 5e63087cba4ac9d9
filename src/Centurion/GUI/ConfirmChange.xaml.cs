/*
 * Four small prompt controls that run inside the main window's form loader. ConfirmChange,
 * ValueInput and RelogPrompt each take the MainWindow when they are built, and call
 * ClearFormLoader to close themselves only after they have raised their own event or logged out.
 * Subscribers therefore run while the prompt is still shown. ContactsSelection reads one customer
 * row from MySQL, parses its "contacts" JSON into a grid, and leaves closing to whoever handles
 * its cancel event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class ConfirmChange : UserControl
    {
        /// <summary>
        /// Carries Value, not the text shown to the user, so the caller must set Value before the
        /// prompt loads.
        /// </summary>
        public event EventHandler<string> InputConfirmed;
        public event EventHandler InputCancelled;
        /// <summary>
        /// Copied into the text block once, on Loaded, so a later change does not update the
        /// displayed text.
        /// </summary>
        public string Description { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Read when the control is constructed; the "as" cast gives null if the application's main
        /// window is not a MainWindow.
        /// </summary>
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public ConfirmChange()
        {
            InitializeComponent();
            // Reading Description on Loaded rather than in the constructor picks up values set
            // through an object initializer.
            Loaded += UserControl_Loaded;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textblockInputField.Text = Description;
            // The prompt opens with keyboard focus on Cancel instead of on the confirm button.
            btnCancel.Focus();
        }

        void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            // Subscribers handle the value before ClearFormLoader removes the prompt.
            InputConfirmed?.Invoke(this, Value);
            mainWindow.ClearFormLoader();
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            InputCancelled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Escape behaves like Cancel: InputCancelled is raised before the prompt closes.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                InputCancelled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }
    }

    public partial class ContactsSelection : UserControl
    {
        /// <summary>
        /// Both Escape and the close button raise this event, and the control does nothing else to
        /// close itself.
        /// </summary>
        public event EventHandler SelectionCanceled;
        public string CustomerId { get; set; }
        /// <summary>
        /// Bound as the grid's ItemsSource, so Clear and Add show up in the grid directly.
        /// </summary>
        private ObservableCollection<ContactItemModel> ContactItems = new ObservableCollection<ContactItemModel>();

        public ContactsSelection()
        {
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The binding is set before the early return, so a missing CustomerId still leaves an
            // empty grid attached.
            dataGridContacts.ItemsSource = ContactItems;
            if (string.IsNullOrEmpty(CustomerId))
            {
                return;
            }

            // Fetches the row whose "id" column equals CustomerId, as a column-name-to-value
            // dictionary.
            Dictionary<string, string> customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", CustomerId);

            // Only a non-null, non-empty contacts column is parsed; otherwise the grid stays
            // empty.
            if (customerData["contacts"] != null && customerData["contacts"] != string.Empty)
            {
                await LoadContacts(App.JsonModule.DeserializeIntoDynamicDictionary(customerData["contacts"]));
            }
        }

        /// <summary>
        /// Each dictionary value becomes one ContactItemModel and the keys are ignored. A null or
        /// empty dictionary returns before Clear, so any existing rows stay.
        /// </summary>
        private async Task LoadContacts(Dictionary<string, dynamic> contacts)
        {
            if (contacts == null || contacts.Count < 1)
            {
                return;
            }

            ContactItems.Clear();
            foreach(KeyValuePair<string, dynamic> entry in contacts)
            {
                ContactItemModel item = new ContactItemModel(entry.Value);
                await CreateContactItem(item);
            }
        }

        /// <summary>
        /// Appends to the bound collection, so each contact appears in the grid as it is added.
        /// </summary>
        private async Task CreateContactItem(ContactItemModel item)
        {
            ContactItems.Add(item);
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                SelectionCanceled?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            SelectionCanceled?.Invoke(this, EventArgs.Empty);
        }
    }

    public partial class RelogPrompt : UserControl
    {
        /// <summary>
        /// Taken from the application's main window when the prompt is built.
        /// </summary>
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        public RelogPrompt()
        {
            InitializeComponent();
        }

        private void LogOutButton_Clicked(object sender, RoutedEventArgs e)
        {
            // The log-out runs first, and the prompt is removed from the form loader afterwards.
            mainWindow.LogOut();
            mainWindow.ClearFormLoader();
        }
    }

    public partial class ValueInput : UserControl
    {
        /// <summary>
        /// Raised only with text that has passed CheckInput.
        /// </summary>
        public event EventHandler<string> InputValue;
        public event EventHandler InputCancelled;
        /// <summary>
        /// Prefilled into the text box on load; null or empty leaves the box's text as it is.
        /// </summary>
        public string ExistingValues { get; set; }
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public ValueInput()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set before any prefill, so it lands on the input field in both cases.
            textboxInputField.Focus();
            if (ExistingValues == null || ExistingValues == string.Empty)
            {
                return;
            }
            else
            {
                textboxInputField.Text = ExistingValues;
            }
        }

        /// <summary>
        /// Fails when Tools.CheckDangerousSymbols returns false or the text is empty. For example,
        /// "" fails on its length even if the symbol check passes.
        /// </summary>
        private bool CheckInput()
        {
            if (!Tools.CheckDangerousSymbols(textboxInputField.Text) || textboxInputField.Text.Length < 1)
            {
                HandleIncorrectInput(textboxInputField);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks the box red and disables Save until the text changes again.
        /// </summary>
        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// The sender is cast with "as", so it must be a TextBox for the border reset to work.
        /// </summary>
        private void ResetError(object inputObject)
        {
            TextBox incorrectObject = inputObject as TextBox;
            incorrectObject.BorderBrush = AppDefaults.grayBorder;
        }

        /// <summary>
        /// Any edit clears the error look and turns Save back on, so the check runs again on the
        /// next click.
        /// </summary>
        void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        void SaveButton_Clicked(object sender, EventArgs e)
        {
            if(!CheckInput())
            {
                return;
            }
            // The text is handed to subscribers before the prompt is removed.
            InputValue?.Invoke(this, textboxInputField.Text);
            mainWindow.ClearFormLoader();
        }

        void Close_Clicked(object sender, EventArgs e)
        {
            // Same close order as Escape: the event first, then ClearFormLoader.
            InputCancelled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// As in ConfirmChange, Escape here also raises InputCancelled before closing.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                InputCancelled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }
    }
}
