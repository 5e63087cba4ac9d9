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
        /// Resolved once when the form is constructed, so it is null if the application's main
        /// window is not a MainWindow.
        /// </summary>
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// Holds the Tag of the selected priority item rather than its display text; stays null
        /// until a priority is picked.
        /// </summary>
        private string priorityValue;

        public AddOrderForm()
        {
            InitializeComponent();

            // Set the Loaded event handler
            this.Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// Focus is set before the loaders run; the contact types load asynchronously and fill in
        /// after this handler returns.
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
        /// Validation runs in a fixed order and stops at the first failure, so only one field is
        /// outlined red per click.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckInputFields())
                return;

            // A separate caller replaces the contact selection, so the contact combo box is
            // required only when the checkbox is unchecked.
            if (checkboxEvidenceDiffCaller.IsChecked == true)
            {
                if (!CheckDiffCallerFields())
                    return;
            }
            else
            {
                if (comboboxContacts.SelectedItem == null)
                {
                    comboboxContacts.BorderBrush = AppDefaults.redBorder;
                    return;
                }
            }

            if (!CheckPriznakyField())
                return;

            string selectedCustomer = comboboxCustomers.Text;
            string selectedDeadline = datepickerDeadline.Text;
            string selectedPriority = priorityValue;
            string selectedSubject = textboxSubject.Text;
            string selectedOrderNumber = textblockOrderNumber.Text;
            
            // Each child is expected to be a StackPanel with a Tag; any other child makes the cast
            // yield null and the loop throws.
            List<UIElement> priznakyList = stackpanelEvidencePriznaky.Children.Cast<UIElement>().ToList();
            Dictionary<string, AttributeValue> evidencePriznakyDB = new Dictionary<string, AttributeValue>();
            foreach (UIElement uIElement in priznakyList)
            {
                StackPanel panel = uIElement as StackPanel;
                // A panel counts as "true" if any checkbox inside it is checked; a panel with no
                // checkbox stays "false".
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
                // Keys come from panel tags, so two panels with the same tag throw on Add.
                evidencePriznakyDB.Add(panel.Tag.ToString(), new AttributeValue { S = value.ToLower() });
            }

            // When production is unchecked this panel has been cleared, leaving an empty map that
            // is replaced below.
            List<UIElement> zarizeniList = stackPanelEvidenceStroje.Children.Cast<UIElement>().ToList();
            Dictionary<string, AttributeValue> evidenceStrojeDB = new Dictionary<string, AttributeValue>();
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
                evidenceStrojeDB.Add(panel.Tag.ToString(), new AttributeValue { S = value.ToLower() });
            }

            // List and map attributes start out flagged as set but empty, so the record carries
            // those keys even before anything is added.
            Dictionary<string, AttributeValue> docAttributes = new Dictionary<string, AttributeValue>
                {
                    { "Id", new AttributeValue { N = selectedOrderNumber } },
                    { "Customer", new AttributeValue { S = selectedCustomer } },
                    { "Deadline", new AttributeValue { S = selectedDeadline } },
                    { "Priority", new AttributeValue { S = selectedPriority } },
                    { "Employees", new AttributeValue { IsLSet = true } },
                    { "Status", new AttributeValue { N = "1" } },
                    { "Subject", new AttributeValue { S = selectedSubject} },
                    { "Chat", new AttributeValue { IsLSet = true } },
                    { "History", new AttributeValue { IsLSet = true } },
                    { "EvidenceUser", new AttributeValue { S = mainWindow.username.ToLower() } },
                    { "EvidenceDateTime", new AttributeValue { S = ServerTime.GetNetworkTime().ToString() } },
                    { "EvidenceNotes", new AttributeValue { S = textboxNotes.Text } },
                    { "EvidenceMaterials", new AttributeValue { IsLSet = true } },
                    { "EvidenceCaller", new AttributeValue { IsMSet = true } },
                    { "EvidenceContactType", new AttributeValue { S = comboboxEvidenceContactType.Text } },
                    { "EvidenceJobType", new AttributeValue { M = evidencePriznakyDB } },
                    { "EvidenceVyrobaMachines", new AttributeValue { M = evidenceStrojeDB } },
                    { "VyrobaWorkItems", new AttributeValue { IsLSet = true } },
                    { "VyrobaGrafikaItems", new AttributeValue { IsLSet = true } },
                    { "VyrobaPrintItems", new AttributeValue { IsLSet = true } },
                    { "VyrobaDilnaItems", new AttributeValue { IsLSet = true } },
                    { "VyrobaInstalaceItems", new AttributeValue { IsLSet = true } },
                };

            // Add caller informations if checked
            if (checkboxEvidenceDiffCaller.IsChecked == true)
            {
                Dictionary<string, AttributeValue> callerContent = new Dictionary<string, AttributeValue>
                    {
                        { "Name", new AttributeValue { S = textboxEvidenceDiffCallerName.Text } },
                        { "Email", new AttributeValue { S = textboxEvidenceDiffCallerEmail.Text } },
                        { "PhoneNumber", new AttributeValue { S = textboxEvidenceDiffCallerPhone.Text } },
                    };
                // Replaces the empty caller map set above only when a separate caller is given.
                docAttributes["EvidenceCaller"] = new AttributeValue { M = callerContent };
            }

            // Delete obsolete machines
            if (checkBoxEvidencePriznakyVyroba.IsChecked == false)
            {
                // Without production the machine selection is dropped and stored as an empty map.
                docAttributes["EvidenceVyrobaMachines"] = new AttributeValue { IsMSet = true };
            }

            List<AttributeValue> workhistorychange = new List<string>() { selectedOrderNumber }.Select(tag => new AttributeValue { N = tag }).ToList();

            // The entry has the form "<server time> | <lowercased user> | Evidence zakázky".
            string changetext = ServerTime.GetNetworkTime().ToString() + " | " + mainWindow.username.ToLower() + " | Evidence zakázky";
            List<AttributeValue> workhistorychangeList = new List<string>() { changetext }.Select(tag => new AttributeValue { S = tag }).ToList();

            mainWindow.HandleWorkspace("Orders", "Zákázky");
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Number format is year followed by a four-digit counter. For example, if the year is past
        /// the stored prefix, the result is year plus "0001" (20250001). Otherwise the number is
        /// the previous value plus one.
        /// </summary>
        private async void SetOrderNumber()
        {
            int code = 2025;
            string NEW_VAL_NUMBER = "0";

            int thisYear = Tools.ThisYear();
            // Removes the last four digits, leaving the year prefix of the stored number.
            int truncated = Tools.RemoveLastDigits(code, 4);

            // The counter starts again at 0001 only when the current year is later than the stored
            // prefix.
            if (thisYear > truncated)
            {
                NEW_VAL_NUMBER = thisYear.ToString() + "0001";
            }
            else
            {
                int newVal = code + 1;
                NEW_VAL_NUMBER = newVal.ToString();
            }

            Dictionary<string, AttributeValue> orderIdItem = new Dictionary<string, AttributeValue>();
            orderIdItem.Add("Id", new AttributeValue { N = NEW_VAL_NUMBER });

            textblockOrderNumber.Text = NEW_VAL_NUMBER;
        }

        #region CheckInputs

        /// <summary>
        /// Checks are done in the on-screen order and return false at the first empty field, after
        /// outlining that field in red.
        /// </summary>
        private bool CheckInputFields()
        {
            // Only an empty subject is rejected; whitespace-only text passes.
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
        /// At least one job kind must be ticked; production additionally needs at least one
        /// machine.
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
        /// Passes as soon as any checkbox in any machine panel is checked; an empty list always
        /// fails.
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

        private async void LoadCustomers()
        {
        }

        private async void LoadPriorities()
        {
        }

        private async void LoadContactTypes()
        {
            // Each document's Id becomes the item content, so the combo box text that gets saved
            // is the Id value.
            List<Document> documents = await AWSConnector.FetchTableContent("EvidenceContactTypes");

            // Iterate over the list of documents
            foreach (Document doc in documents)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem
                {
                    Content = doc["Id"]
                };

                comboboxEvidenceContactType.Items.Add(comboBoxItem);
            }
        }

        /// <summary>
        /// Clears before fetching, so repeated clicks on the production checkbox rebuild the list
        /// and do not append to it.
        /// </summary>
        private async void LoadEvidenceZarizeni()
        {
            stackPanelEvidenceStroje.Children.Clear();
            panelEvidenceZarizeni.Visibility = Visibility.Visible;

            List<Document> documents = await AWSConnector.FetchTableContent("WorkMachineTypes");
            // Orders machines numerically by Id; a document whose Id is missing or not numeric
            // throws here.
            var orderedDocuments = documents.OrderBy(doc => doc["Id"].AsInt()).ToList();

            foreach (Document doc in orderedDocuments)
            {
                StackPanel print_zarizeniEvidenceItemPanel = new StackPanel();
                print_zarizeniEvidenceItemPanel.Orientation = Orientation.Horizontal;
                // The tag is the key under which this machine's flag is saved, so names must be
                // unique.
                print_zarizeniEvidenceItemPanel.Tag = doc["Name"].ToString();

                CheckBox print_zarizeniPrintCheckBox = new CheckBox();
                print_zarizeniPrintCheckBox.Margin = new Thickness(5);
                print_zarizeniPrintCheckBox.Click += ZarizeniCheckBox_Clicked;

                print_zarizeniEvidenceItemPanel.Children.Add(print_zarizeniPrintCheckBox);

                TextBlock print_zarizeniTextBlock = new TextBlock();
                print_zarizeniTextBlock.Margin = new Thickness(5);
                print_zarizeniTextBlock.Text = doc["Name"];

                print_zarizeniEvidenceItemPanel.Children.Add(print_zarizeniTextBlock);

                stackPanelEvidenceStroje.Children.Add(print_zarizeniEvidenceItemPanel);
            }
        }

        private void UnloadEvidenceZarizeni()
        {
            stackPanelEvidenceStroje.Children.Clear();
            panelEvidenceZarizeni.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// These handlers reset a red validation border to gray as soon as the user changes the
        /// field.
        /// </summary>
        private void Customers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboboxCustomers.BorderBrush = AppDefaults.grayBorder;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assumes the handler is attached only to TextBoxes; any other sender would make the
            // cast null and throw.
            TextBox textBox = sender as TextBox;
            textBox.BorderBrush = AppDefaults.grayBorder;
        }

        private void Priority_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboboxPriority.BorderBrush = AppDefaults.grayBorder;

            var selectedItem = comboboxPriority.SelectedItem as ComboBoxItem;

            if (selectedItem != null)
            {
                // A null Tag on a priority item throws here.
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

            // Only the production checkbox triggers the machine list; the other job kinds just
            // clear the error border.
            if (((CheckBox)sender).Tag.ToString() == "Vyroba")
            {
                // Always unloads first, so unchecking hides the panel and checking reloads it
                // fresh.
                UnloadEvidenceZarizeni();

                if (checkBoxEvidencePriznakyVyroba.IsChecked == true)
                {
                    LoadEvidenceZarizeni();
                }
            }

            Dictionary<string, AttributeValue> evidenceJob = new Dictionary<string, AttributeValue>();
            // A nullable bool prints as "True" or "False", which ToLower turns into "true" or
            // "false"; a null value prints as an empty string.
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
        /// Escape closes the form without saving.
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
