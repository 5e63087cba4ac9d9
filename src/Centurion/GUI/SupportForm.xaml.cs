/*
 * Collects a title and description and, on Send, passes them to GitHubUpdater.HandleNewIssue
 * before closing the form through the main window's ClearFormLoader. Close and Escape close it
 * without sending. Return in a text box inserts a line break at the caret instead of doing its
 * default action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for SupportForm.xaml
    /// </summary>
    public partial class SupportForm : UserControl
    {
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public SupportForm()
        {
            InitializeComponent();

            // Set the Loaded event handler
            this.Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ticketTitle.Focus();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.mainWindow.ClearFormLoader();
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is checked before sending, so an empty title or description is passed on as
            // it is.
            string title = this.ticketTitle.Text;
            string body = this.ticketDesc.Text;

            GitHubUpdater.HandleNewIssue(title, body);
            this.mainWindow.ClearFormLoader();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Example: with text "ab" and the caret at 1, Return gives "a\nb" with the caret
                // at 2. Marking the event handled stops the key's default handling.
                TextBox textBox = (TextBox)sender;
                int caretIndex = textBox.CaretIndex;
                textBox.Text = textBox.Text.Insert(caretIndex, "\n");
                textBox.CaretIndex = caretIndex + 1;
                e.Handled = true; // Key event has been handled
            }
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    mainWindow.ClearFormLoader();
                    break;
            }
        }
    }
}
