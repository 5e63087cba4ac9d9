/*
 * Edits one contact in a WPF control. When it loads, it shows BoxStatus as the headline and, if
 * ExistingValues is set, copies that contact into the text boxes with Save disabled. Save
 * validates name, email and phone, copies the boxes into the shared contact field, raises
 * ContactItem and has the main window clear the form. Cancel or Escape raises OverviewCanceled and
 * clears the form the same way. Both properties are only read in the Loaded handler, so set them
 * before the control loads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Centurion_v1._0.Centurion.Core;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for ContactOverview.xaml
    /// </summary>
    public partial class ContactOverview : UserControl
    {
        public event EventHandler<ContactItemModel> ContactItem;
        public event EventHandler OverviewCanceled;

        public string BoxStatus { get; set; }
        public ContactItemModel ExistingValues { get; set; }

        /// <summary>
        /// Captured once at construction; every close path calls ClearFormLoader on it.
        /// </summary>
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// The same instance is filled and passed to ContactItem on each save; no new model is
        /// created per save.
        /// </summary>
        ContactItemModel contact = new ContactItemModel();

        public ContactOverview()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textblockHeadline.Text = BoxStatus;

            // Focus moves to the name box only after the existing values are in place.
            await LoadValues();

            textboxName.Focus();
        }

        private async Task LoadValues()
        {
            if (ExistingValues == null) { return; }

            await SetContactItemValues(ExistingValues);

            // This runs after the fields are filled, so an opened contact starts with Save off
            // until an edit re-enables it.
            btnSave.IsEnabled = false;
        }

        private async Task SetContactItemValues(ContactItemModel values)
        {
            textboxName.Text = values.Name;
            textboxJobTitle.Text = values.JobTitle;
            textboxEmail.Text = values.Email;
            textboxContactNumber.Text = values.Phone;
        }

        /// <summary>
        /// Fields are checked in the order name, email, phone, and only the first failing one is
        /// marked. For example, the phone "12345678" has 8 characters and fails the minimum of 9.
        /// Job title is not validated.
        /// </summary>
        private bool CheckInput()
        {
            if (!Tools.CheckDangerousSymbols(textboxName.Text) || textboxName.Text.Length < 2)
            {
                HandleIncorrectInput(textboxName); return false;
            }
            if (!Tools.CheckDangerousSymbols(textboxEmail.Text) || textboxEmail.Text.Length < 2)
            {
                HandleIncorrectInput(textboxEmail); return false;
            }
            if (!Tools.CheckDangerousSymbols(textboxContactNumber.Text) || textboxContactNumber.Text.Length < 9)
            {
                HandleIncorrectInput(textboxContactNumber); return false;
            }

            return true;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Receives the event sender, so it is cast back to a TextBox.
        /// </summary>
        private void ResetError(dynamic inputObject)
        {
            (inputObject as TextBox).BorderBrush = AppDefaults.grayBorder;
        }

        private void NewDictionaries()
        {
            contact.Name = textboxName.Text;
            contact.Email = textboxEmail.Text;
            contact.Phone = textboxContactNumber.Text;
            // An empty job title is stored as "-", but whitespace still counts as text.
            if (textboxJobTitle.Text.Any())
                contact.JobTitle = textboxJobTitle.Text;
            else
                contact.JobTitle = "-";
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // An edit clears that box's red border and allows saving again.
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The Cancel and X buttons and Escape raise OverviewCanceled before the form is cleared.
            OverviewCanceled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            if (!CheckInput())
            {
                return;
            }

            // The boxes are copied into contact before it is handed to subscribers.
            NewDictionaries();
            ContactItem?.Invoke(this, contact);
            mainWindow.ClearFormLoader();
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape is caught in the preview phase, so it works in whichever box has focus.
            if (e.Key == Key.Escape)
            {
                OverviewCanceled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }


    }
}
