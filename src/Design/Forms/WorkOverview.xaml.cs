/*
 * Shows one work item of an order for entry or editing and hands the result back to its host
 * through events. The host sets OrderId, BoxStatus and ExistingValues. On Loaded the headline is
 * set, the order's id, customer and subject are fetched and shown, and any existing pipe-separated
 * values fill the fields. Saving validates the three text fields, copies all five inputs into the
 * shared zadani dictionary, raises WorkItem with it and clears the form; closing raises
 * OverviewCanceled instead.
 */
using Amazon.DynamoDBv2.DocumentModel;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design.Forms
{
    /// <summary>
    /// Interaction logic for WorkOverview.xaml
    /// </summary>
    public partial class WorkOverview : UserControl
    {
        public event EventHandler<Dictionary<string, string>> WorkItem;
        public event EventHandler OverviewCanceled;
        public string OrderId { get; set; }
        public string BoxStatus { get; set; }
        public string ExistingValues { get; set; }
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// One dictionary is reused for every save, so a WorkItem handler gets the same instance
        /// each time and must copy it to keep the values.
        /// </summary>
        private Dictionary<string, string> zadani = new Dictionary<string, string>();
        private Brush redBorder = new SolidColorBrush(Color.FromRgb(85, 10, 10));
        private Brush grayBorder = new SolidColorBrush(Color.FromRgb(172, 172, 172));
        public WorkOverview()
        {
            InitializeComponent();
            // Waiting for Loaded lets values assigned after construction, such as OrderId and
            // BoxStatus, be read.
            Loaded += WorkOverview_Loaded;
        }
        private void WorkOverview_Loaded(object sender, RoutedEventArgs e)
        {
            textblockHeadline.Text = BoxStatus;
            LoadValues();
        }
        private async void LoadValues()
        {
            Document order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number");
            textblockOrderDetails.Text = order["Id"] + " - " + order["Customer"] + " - " + order["Subject"];
            if (string.IsNullOrEmpty(ExistingValues)) return;
            char delimiter = '|';
            // ExistingValues is split on '|'. Index 0 is the description, 1 and 2 the Vyrobeno and
            // Pripraveno flags, 3 the dimensions and 4 the quantity. Fewer than five parts throws
            // IndexOutOfRangeException.
            string[] substrings = ExistingValues.Split(delimiter);
            SetWorkItemValues(substrings);
            // Disabled only after the fields are filled, since TextBoxChanged and CheckBoxChanged
            // turn IsEnabled back on when they fire; save then stays off until the user changes
            // something.
            btnSave.IsEnabled = false;
        }
        private void SetWorkItemValues(string[] substrings)
        {
            textboxPopis.Text = substrings[0].Trim();
            // Only the exact text 'True' after trimming checks a box, matching what
            // IsChecked.ToString() produces in NewDictionaries.
            checkboxVyrobeno.IsChecked = substrings[1].Trim() == "True";
            checkboxPripraveno.IsChecked = substrings[2].Trim() == "True";
            textboxRozmery.Text = substrings[3].Trim();
            textboxMnozstvi.Text = substrings[4].Trim();
        }
        private void NewDictionaries()
        {
            zadani["Popis"] = textboxPopis.Text;
            // Vyrobeno is stored under Checked and Pripraveno under Completed; a null IsChecked
            // yields an empty string.
            zadani["Checked"] = checkboxVyrobeno.IsChecked.ToString();
            zadani["Completed"] = checkboxPripraveno.IsChecked.ToString();
            zadani["Rozmery"] = textboxRozmery.Text;
            zadani["Mnozstvi"] = textboxMnozstvi.Text;
        }
        private bool CheckInput()
        {
            // Fields are checked in order and only the first failing one is marked; Popis needs at
            // least two characters, the other two at least one.
            if (!Tools.CheckDangerousSymbols(textboxPopis.Text) || textboxPopis.Text.Length < 2)
            {
                HandleIncorrectInput(textboxPopis); return false;
            }
            else if (!Tools.CheckDangerousSymbols(textboxRozmery.Text) || textboxRozmery.Text.Length < 1)
            {
                HandleIncorrectInput(textboxRozmery); return false;
            }
            else if (!Tools.CheckDangerousSymbols(textboxMnozstvi.Text) || textboxMnozstvi.Text.Length < 1)
            {
                HandleIncorrectInput(textboxMnozstvi); return false;
            }
            else 
            {
                return true;
            }
        }
        private void ResetError(object inputObject)
        {
            // The sender must be a TextBox; any other sender makes the cast null and the next line
            // throws.
            TextBox toChange = inputObject as TextBox;
            toChange.BorderBrush = grayBorder;
        }
        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = redBorder;
            // Save stays off until a text or check box change turns it back on.
            btnSave.IsEnabled = false;
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The cancel event fires before ClearFormLoader is called.
            OverviewCanceled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            if (!CheckInput()) return;
            NewDictionaries();
            // No event is raised when validation fails, and the form then stays open.
            WorkItem?.Invoke(this, zadani);
            mainWindow.ClearFormLoader();
        }
    }
}
