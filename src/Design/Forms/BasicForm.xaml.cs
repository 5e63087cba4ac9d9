/*
 * Shows a DataGrid bound to an ObservableCollection seeded with two sample rows; both buttons only
 * clear the form through the main window, and text boxes wired to the key handler take Return as a
 * line break.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Design.Forms
{
    /// <summary>
    /// Interaction logic for BasicForm.xaml
    /// </summary>
    public partial class BasicForm : UserControl
    {
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        public ObservableCollection<MyDataModel> DataItems { get; set; }
        public BasicForm()
        {
            InitializeComponent();
            DataItems = new ObservableCollection<MyDataModel>
            {
                new MyDataModel { Name = "John", Age = 30 },
                new MyDataModel { Name = "Alice", Age = 25 },
            };
            // The grid reads the collection directly, so rows added to or removed from DataItems
            // appear without resetting ItemsSource.
            myDataGrid.ItemsSource = DataItems;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ClearFormLoader();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.ClearFormLoader();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox textBox = (TextBox)sender;
                int caretIndex = textBox.CaretIndex;
                // The newline goes in at the caret without replacing any selection, so caret 3 in
                // 'abcdef' gives 'abc\ndef' with the caret moved to 4; marking the event handled
                // keeps the key from its default handling.
                textBox.Text = textBox.Text.Insert(caretIndex, "\n");
                textBox.CaretIndex = caretIndex + 1;
                e.Handled = true;
            }
        }
        public class MyDataModel
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }
    }
}
