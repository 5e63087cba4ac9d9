/*
 * Accept and Cancel both dismiss this control through the main window's form loader, so neither
 * choice is passed anywhere else.
 */
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Design.Prompts
{
    /// <summary>
    /// Interaction logic for ChangePrompt.xaml
    /// </summary>
    public partial class ChangePrompt : UserControl
    {
        /// <summary>
        /// Captured at construction from Application.Current.
        /// </summary>
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        public ChangePrompt()
        {
            InitializeComponent();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ClearFormLoader();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ClearFormLoader();

        }
    }
}
