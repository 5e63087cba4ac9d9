/*
 * Shows one order and collects a description for it, then hands the result to whoever subscribed
 * to GrafikaItem. When loaded, it shows BoxStatus as the headline and fetches the order from
 * "Orders" to show its Id, customer and subject. If ExistingValues is set, it pre-fills the
 * description and disables Save until something changes. Saving validates the text, fills the
 * shared dictionary, raises GrafikaItem and clears the form loader. Closing raises
 * OverviewCanceled instead.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design.Forms
{
    public partial class GrafikaOverview : UserControl
    {
        /// <summary>
        /// Subscribers receive the single zadani instance, which this control overwrites on each
        /// later save.
        /// </summary>
        public event EventHandler<Dictionary<string, string>> GrafikaItem;
        public event EventHandler OverviewCanceled;

        /// <summary>
        /// OrderId, BoxStatus and ExistingValues are only read in the Loaded handler, so set them
        /// before the control is shown.
        /// </summary>
        public string OrderId { get; set; }
        public string BoxStatus { get; set; }
        public string ExistingValues { get; set; }

        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

        private Dictionary<string, string> zadani = new Dictionary<string, string>();

        private System.Windows.Media.Brush redBorder = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 10, 10));
        private System.Windows.Media.Brush grayBorder = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(172, 172, 172));

        public GrafikaOverview()
        {
            InitializeComponent();
            // Waiting for Loaded matters because object-initializer assignments run after the
            // constructor, so the properties would still be unset inside it.
            this.Loaded += GrafikaOverview_Loaded;
        }

        private void GrafikaOverview_Loaded(object sender, RoutedEventArgs e)
        {
            textblockHeadline.Text = BoxStatus;

            LoadValues();
        }
        private async void LoadValues()
        {
            var order = await AWSConnector.FetchTableItem("Orders", "Id", OrderId, "number"); // Get existing order details and load them

            // The header reads "Id - Customer - Subject", e.g. "12 - Customer - Subject". Customer
            // and Subject are cast to string.
            textblockOrderDetails.Text = order["Id"].ToString() + " - " + (string)order["Customer"] + " - " + (string)order["Subject"];

            // With no existing values this is a new entry, so there is nothing to pre-fill.
            if (string.IsNullOrEmpty(ExistingValues)) { return; }

            char delimiter = '|';
            // Only the first '|' segment is used. "abc | x" fills the box with "abc", and text
            // without '|' is used whole.
            string[] substrings = ExistingValues.Split(delimiter);

            SetGrafikaItemValues(substrings);

            // Disabling comes after the pre-fill, so unchanged values are not saved again until an
            // edit or checkbox change enables Save.
            btnSave.IsEnabled = false;
        }

        private void SetGrafikaItemValues(string[] substrings) {
            textboxPopis.Text = substrings[0].Trim();
        }

        private void NewDictionaries()
        {
            zadani["Popis"] = textboxPopis.Text;
            // Checked and Completed are reset to "False" on every save, whatever they were before.
            zadani["Checked"] = "False";
            zadani["Completed"] = "False";
        }

        private bool CheckInput()
        {
            // Rejected when CheckDangerousSymbols returns false or the text is shorter than two
            // characters; "A" fails, "AB" passes the length check.
            if(!Tools.CheckDangerousSymbols(textboxPopis.Text) || textboxPopis.Text.Length < 2)
            {
                HandleIncorrectInput(textboxPopis);
                return false;
            }

            else
            {
                return true;
            }
        }

        private void ResetError(object inputObject)
        {
            TextBox textBox = inputObject as TextBox;
            textBox.BorderBrush = grayBorder;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = redBorder;
            btnSave.IsEnabled = false;
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Toggling a checkbox only re-enables Save; nothing from the checkboxes goes into zadani.
        /// </summary>
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The cancel event is raised before the loader is cleared, so subscribers react while
            // the form is still in place.
            OverviewCanceled?.Invoke(this, EventArgs.Empty);

            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Order matters: validation can return early, and the dictionary is only filled and sent
        /// after it passes.
        /// </summary>
        private void SaveButton_Clicked(object sender, EventArgs e) {
            if (!CheckInput())
            {
                return;
            }

            NewDictionaries();
            GrafikaItem?.Invoke(this, zadani);

            mainWindow.ClearFormLoader();
        }
    }
}
