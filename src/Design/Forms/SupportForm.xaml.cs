using Centurion_v1._0.Design.Forms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#pragma warning disable CS8632
namespace Centurion_v1._0.Design.Forms
{
    public partial class SupportForm : UserControl
    {
        /// <summary>
        /// Resolved once when the control is created; if the app's main window is not a MainWindow
        /// this stays null and every close path silently does nothing.
        /// </summary>
        MainWindow? mainWindow = Application.Current.MainWindow as MainWindow;

        public SupportForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the window focused on the ticket title box once this control loads
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ticketTitle.Focus();
        }

        /// <summary>
        /// Closes the support window, reverting the viewport back to the main form loader
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            mainWindow?.ClearFormLoader();
        }

        /// <summary>
        /// Send a new issue through the `GitHubUpdater` wrapper,
        /// and revert the viewport back to the main form loader
        /// </summary>
        private void Send_Click(object sender, RoutedEventArgs e)
        {
            string ticketTitleText = ticketTitle.Text;
            string ticketDescriptionText = ticketDesc.Text;

            // Send the issue form off to the `GitHubUpdater` wrapper
            GitHubUpdater.HandleNewIssue(ticketTitleText, ticketDescriptionText);

            mainWindow?.ClearFormLoader();
        }

        /// <summary>
        /// Support newline user input when pressing the `Return` key
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Only ticketDesc is wired to this handler, and its AcceptsReturn is False, so
                // without this insert the description would stay single-line and Enter would add
                // nothing.
                TextBox textBox = (TextBox)sender;
                int caretIndex = textBox.CaretIndex;

                // Insert a newline character at the caret position
                textBox.Text = textBox.Text.Insert(caretIndex, "\n");

                // Restore the caret position and mark the event as handled
                textBox.CaretIndex = caretIndex + 1;
                // Marking the event handled stops the Return key from reaching the TextBox's own
                // handling after the manual insert.
                e.Handled = true;
            }

        }

        /// <summary>
        /// Close the support window when pressing the `Escape` key
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This handler sits on the whole UserControl as a preview event, so Escape closes the
            // panel from either text box or a focused button.
            if (e.Key == Key.Escape)
            {
                mainWindow?.ClearFormLoader();
            }
        }
    }
}
