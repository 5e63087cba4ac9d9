/*
 * Shows a list of documents that is rebuilt on every load. The stack panel is cleared, then
 * FileItemHandler fills it from two network folders. The back button returns the workspace to the
 * Dashboard.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Amazon.Runtime;
using Centurion_v1._0.Centurion.App;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class DocumentsListing : UserControl
    {
        AWSCredentials authToken;
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public DocumentsListing()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textBlockHeadline.Text = "Dokumenty";
            await LoadAllDocuments();
        }

        private async Task LoadAllDocuments()
        {
            // Clearing first stops repeated loads from duplicating entries; the "nabidky" folder
            // is appended before "misc".
            stackpanelDocuments.Children.Clear();
            await FileItemHandler.LoadFilesIntoStackpanel(stackpanelDocuments, "//docker/production/documents/nabidky");
            await FileItemHandler.LoadFilesIntoStackpanel(stackpanelDocuments, "//docker/production/documents/misc");
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }
    }
}
