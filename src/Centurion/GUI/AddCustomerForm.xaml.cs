/*
 * Collects a new customer's name, address, main contact, email and phone, checks their minimum
 * lengths, and inserts one row into the customers table. Validation and editing share the Save
 * button's state: a failing field turns red and disables Save, and any edit re-enables Save and
 * resets that box's border. Saving packs the contact into a JSON dictionary, escapes the strings
 * and runs the insert, then sends the main window back to the customer listing.
 */
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for AddCustomerForm.xaml
    /// </summary>
    public partial class AddCustomerForm : UserControl
    {
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public AddCustomerForm()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textboxName.Focus();
        }

        /// <summary>
        /// Checks the fields in form order and stops at the first short one, so only that box turns
        /// red on each attempt. The minimum lengths are 3 for name, address and main contact, 6 for
        /// email and 9 for phone; for example, "Al" fails as a name and "Bob" passes.
        /// </summary>
        private bool CheckFormValues()
        {
            if (textboxName.Text.Length < 3 || textboxName.Text == null) { HandleIncorrectInput(textboxName); return false; }
            if (textboxAddress.Text.Length < 3 || textboxAddress.Text == null) { HandleIncorrectInput(textboxAddress); return false; }
            if (textboxMainContact.Text.Length < 3 || textboxMainContact.Text == null) { HandleIncorrectInput(textboxMainContact); return false; }
            if (textboxEmail.Text.Length < 6 || textboxEmail.Text == null) { HandleIncorrectInput(textboxEmail); return false; }
            if (textboxPhone.Text.Length < 9 || textboxPhone.Text == null) { HandleIncorrectInput(textboxPhone); return false; }
            return true;
        }

        private void ResetError(object inputObject)
        {
            (inputObject as TextBox).BorderBrush = AppDefaults.grayBorder;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            buttonSave.IsEnabled = false;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ClearFormLoader();
        }
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // After a failed check, Save stays disabled until TextChanged runs on one of the
            // boxes.
            if (!CheckFormValues()) { buttonSave.IsEnabled = false; return; };
            // Off while the insert runs, so a second click does not add the customer twice.
            buttonSave.IsEnabled = false;

            // The single contact is stored under key "1", and the whole dictionary is serialized
            // to JSON for the contacts column.
            Dictionary<string, dynamic> contactsDictionary = new();
            ContactItemModel contact = new ContactItemModel(textboxMainContact.Text, "-", textboxPhone.Text,textboxEmail.Text);
            contactsDictionary.Add("1", contact.ToObjectDictionary(contact));
            string contactsSerialized = App.JsonModule.SerializeDynamic(contactsDictionary);

            // Each value goes inside single quotes in the query, so backslashes and quotes are
            // doubled first; the JSON is escaped after serialization.
            string name = EscapeSql(textboxName.Text);
            string address = EscapeSql(textboxAddress.Text);
            string mainContact = EscapeSql(textboxMainContact.Text);
            string contacts = EscapeSql(contactsSerialized);

            // The name fills both name and owner, and id is sent as NULL. Matur and discount start
            // at 0 and status at 1, and the doubled braces produce '{}' for orders.
            var q = $"INSERT INTO `customers` (`id`, `name`, `owner`, `main_contact`, `matur`, `discount`, `status`, `address`, `contacts`, `orders`) VALUES (NULL, '{name}', '{name}', '{mainContact}', '0', '0', '1', '{address}', '{contacts}', '{{}}');";
            await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName, q);

            mainWindow.HandleWorkspace("CustomersListing", "Zákazníci");
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Doubles backslashes before quotes, so O'Neil becomes O''Neil; a null input returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Any edit re-enables Save and puts the gray border back on the box that changed.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            buttonSave.IsEnabled = true;
            ResetError(sender);
        }

        /// <summary>
        /// Pressing Escape in a box closes the form without saving.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                mainWindow.ClearFormLoader();
            }
        }
    }
}
