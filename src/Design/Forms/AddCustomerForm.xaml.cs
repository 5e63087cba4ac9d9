/*
 * Adds a customer row to the Customers table from the form's text boxes. Save_Click reads the
 * fields and stops with a console message at the first failed check. It then fetches the whole
 * table to derive the next CustomerId and writes the item keyed by CustomerName. Last, it tells
 * the main window to show the Customers workspace and clear the form. Close_Click only clears the
 * form.
 */
using Amazon.DynamoDBv2.DocumentModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design.Forms
{
    /// <summary>
    /// Interaction logic for AddCustomerForm.xaml
    /// </summary>
    public partial class AddCustomerForm : UserControl
    {
        /// <summary>
        /// Resolved once when the form is built; if the application's main window is not a
        /// MainWindow, the cast yields null and the constructor throws when it reads authToken.
        /// </summary>
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        private Amazon.Runtime.AWSCredentials authToken = null;
        public AddCustomerForm()
        {
            InitializeComponent();
            authToken = mainWindow.authToken;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ClearFormLoader();
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // The customer row is built from the raw text boxes. Only the name, date, maturity and
            // discount are validated; the last two must be numbers, as they are stored as numbers.
            string itemName = textboxName.Text;
            string itemAddress = textboxAddress.Text;
            string itemMainContact = textboxMainContact.Text;
            string itemPhone = textboxPhone.Text;
            string itemEmail = textboxEmail.Text;
            string itemDiscount = textboxDiscount.Text;
            string itemMatur = textboxMatur.Text;
            string itemSince = Tools.TodaysDate();
            // All contact details become one string, so contact 'N', phone 'P' and email 'E' give
            // 'N | P | E', stored as the only element of the CustomerContact list.
            string itemContact = itemMainContact + " | " + itemPhone + " | " + itemEmail;
            var itemContacts = new List<string> { itemContact };
            var contactAttributeValues = itemContacts.Select(tag => new Amazon.DynamoDBv2.Model.AttributeValue { S = tag }).ToList();
            if (!Tools.CheckUsernameValidity(itemName)) { Console.WriteLine("Error itemName"); return; }
            if (!Tools.CheckReturnTrue(itemSince)) { Console.WriteLine("Error itemSince"); return; }
            // Both parses use the invariant culture, so '2.5' passes but a decimal comma such as
            // '2,5' fails and aborts the save; the values are written back in the same culture for
            // the N attributes.
            if (!decimal.TryParse(itemMatur, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal matur) || !decimal.TryParse(itemDiscount, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal discount)) { Console.WriteLine("Error itemMatur or itemDiscount"); return; }

            string tableName = "Customers";
            List<Document> customers = await AWSConnector.FetchTableContent(tableName);
            int highestId = AWSConnector.ProcessInt(customers, "CustomerId", "Highest");
            // The id is one above the value ProcessInt returns for CustomerId with 'Highest' over
            // the full table just fetched, so 41 gives the new customer 42.
            int itemId = highestId + 1;
            bool itemActive = true;
            if (checkboxInactive.IsChecked == true) { itemActive = false; }

            // CustomerName, not CustomerId, is the key passed to AddTableItem; the order form
            // later looks customers up by this name.
            string primaryKey = itemName;
            // CustomerOrders starts as an empty list, with IsLSet marking the empty L as set, so
            // order ids can later be appended to it.
            var itemData = new Dictionary<string, Amazon.DynamoDBv2.Model.AttributeValue>
            {
               { "CustomerName", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemName } },
               { "CustomerActive", new Amazon.DynamoDBv2.Model.AttributeValue { BOOL = itemActive } },
               { "CustomerId", new Amazon.DynamoDBv2.Model.AttributeValue { N = itemId.ToString() } },
               { "CustomerSince", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemSince } },
               { "CustomerAddress", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemAddress } },
               { "CustomerMainContact", new Amazon.DynamoDBv2.Model.AttributeValue { S = itemMainContact } },
               { "CustomerContact", new Amazon.DynamoDBv2.Model.AttributeValue { L = contactAttributeValues } },
               { "CustomerMatur", new Amazon.DynamoDBv2.Model.AttributeValue { N = matur.ToString(CultureInfo.InvariantCulture) } },
               { "CustomerDiscount", new Amazon.DynamoDBv2.Model.AttributeValue { N = discount.ToString(CultureInfo.InvariantCulture) } },
               { "CustomerOrders", new Amazon.DynamoDBv2.Model.AttributeValue { IsLSet = true } }
            };
            await AWSConnector.AddTableItem(tableName, itemData, "CustomerName", primaryKey, "string");
            // Shows the Customers workspace again, with its Czech caption, before the form is
            // removed.
            mainWindow.HandleWorkspace("Customers", "Zákazníci");
            mainWindow.ClearFormLoader();
        }
    }
}
