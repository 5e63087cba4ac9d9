/*
 * Shows the access-levels screen: the constructor sets its headline, and the back button returns
 * the workspace to the Dashboard. A Loaded handler is attached, but its body contains no
 * statements.
 */
using System;
using Amazon.Runtime;
using System.Windows;
using System.Windows.Controls;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Newtonsoft.Json;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class PermissionsManager : UserControl
    {
        AWSCredentials authToken;
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public PermissionsManager()
        {
            InitializeComponent();
            // The headline is set in the constructor, before the control has loaded, unlike the
            // other listings, which set it in Loaded.
            textBlockHeadline.Text = "Úrovně přístupu";
            Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }
    }
}
