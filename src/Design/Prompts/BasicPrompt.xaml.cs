/*
 * A prompt whose Accept and Cancel buttons both close it by asking the application's main window
 * to clear its form loader.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Design.Prompts
{
    /// <summary>
    /// Interaction logic for BasicPrompt.xaml
    /// </summary>
    public partial class BasicPrompt : UserControl
    {
        public event EventHandler EventTest;
        /// <summary>
        /// Looked up once, when the control is built; it is null if the main window isn't a
        /// MainWindow.
        /// </summary>
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public BasicPrompt()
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
