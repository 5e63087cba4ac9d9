/*
 * Lists order items in a grid that ObjednavkaItemHandler fills. Double-clicking a row places an
 * ObjednavkaOverview for it in the main window's form loader and subscribes to its edit and cancel
 * events. An edit persists the item, drops both subscriptions, notifies success and reloads the
 * grid. A cancel drops the subscriptions and reloads without saving.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.GUI;
using Centurion_v1._0.Centurion.App;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class ObjednavkyListing : UserControl
    {
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Bound once as the grid's ItemsSource; reloads clear and refill this same instance.
        /// </summary>
        private ObservableCollection<ObjednavkaItemModel> ObjednavkaItems = new ObservableCollection<ObjednavkaItemModel>();

        public ObjednavkyListing() {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e) {
            dataGridObjednavkaItems.ItemsSource = ObjednavkaItems;
            textBlockHeadline.Text = "Objednávky";
            await LoadObjednavky();
        }

        /// <summary>
        /// Clearing comes before loading so the refreshed rows replace the old ones rather than
        /// adding to them.
        /// </summary>
        private async Task LoadObjednavky() {
            ObjednavkaItems.Clear();
            await ObjednavkaItemHandler.LoadItems(ObjednavkaItems);
        }

        /// <summary>
        /// Saving is awaited first so the following reload reads the updated order. Both
        /// subscriptions are removed so that overview cannot call this listing again.
        /// </summary>
        private async void ObjednavkaOverview_ObjednavkaItemEdited(object sender, ObjednavkaItemModel objednavkaItem) {

            await ObjednavkaItemHandler.UpdateObjednavkaItem(objednavkaItem);

            if (sender is ObjednavkaOverview)
            {
                ((ObjednavkaOverview)sender).ObjednavkaItem -= ObjednavkaOverview_ObjednavkaItemEdited;
                ((ObjednavkaOverview)sender).OverviewCancelled -= ObjednavkaOverview_OverviewCancelled;
            }
            // Dispatcher.Invoke runs the success notification on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", "Objednávka " + objednavkaItem.Id.ToString() + " upravena.");
            });
            await LoadObjednavky();
        }

        /// <summary>
        /// The cancel path saves nothing; it unsubscribes and refreshes the grid.
        /// </summary>
        private async void ObjednavkaOverview_OverviewCancelled(object sender, EventArgs e) {
            if (sender is ObjednavkaOverview) {
                ((ObjednavkaOverview)sender).ObjednavkaItem -= ObjednavkaOverview_ObjednavkaItemEdited;
                ((ObjednavkaOverview)sender).OverviewCancelled -= ObjednavkaOverview_OverviewCancelled;
            }
            await LoadObjednavky();
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }

        private void DataGrid_PreviewMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // A double-click outside the rows (header, empty space) leaves the selected row closed.
            if (ItemsControl.ContainerFromElement(dataGridObjednavkaItems, e.OriginalSource as DependencyObject) == null) return;
            // Reads the current selection; a null or non-ObjednavkaItemModel selection opens
            // nothing.
            ObjednavkaItemModel item = dataGridObjednavkaItems.SelectedItem as ObjednavkaItemModel;
            if (item != null) {
                // Passes the id as text, the editing caption and the selected model as
                // ExistingValues.
                ObjednavkaOverview objednavkaOverview = new ObjednavkaOverview {
                    ObjednavkaId = item.Id.ToString(),
                    BoxStatus = "Editace objednávky",
                    ExistingValues = item
                };
                // These subscriptions live only until the overview raises either event.
                objednavkaOverview.ObjednavkaItem += ObjednavkaOverview_ObjednavkaItemEdited;
                objednavkaOverview.OverviewCancelled += ObjednavkaOverview_OverviewCancelled;
                mainWindow.frameFormLoader.Content = objednavkaOverview;
            }
        }
    }
}
