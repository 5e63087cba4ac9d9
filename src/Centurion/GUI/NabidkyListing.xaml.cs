/*
 * Lists offer items in a grid filled by NabidkaItemHandler. A double-click on a row opens a
 * NabidkaOverview for that item in the main window's form loader, with both of its events
 * subscribed. An edit saves the item, unsubscribes, shows a success notification and reloads. A
 * cancel only unsubscribes and reloads.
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
    public partial class NabidkyListing : UserControl
    {
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Serves as the grid's ItemsSource, so every reload clears and refills this same instance.
        /// </summary>
        private ObservableCollection<NabidkaItemModel> NabidkaItems = new ObservableCollection<NabidkaItemModel>();

        public NabidkyListing() {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e) {
            dataGridNabidkaItems.ItemsSource = NabidkaItems;
            textBlockHeadline.Text = "Nabídky";
            await LoadNabidky();
        }

        /// <summary>
        /// The collection is cleared before the handler fills it, so the grid never shows an old
        /// list next to a new one.
        /// </summary>
        private async Task LoadNabidky() {
            NabidkaItems.Clear();
            await NabidkaItemHandler.LoadItems(NabidkaItems);
        }

        /// <summary>
        /// The update is awaited before the reload, so the grid shows the saved values. Detaching
        /// both handlers stops that overview instance from reaching this listing again.
        /// </summary>
        private async void NabidkaOverview_NabidkaItemEdited(object sender, NabidkaItemModel nabidkaItem) {

            await NabidkaItemHandler.UpdateNabidkaItem(nabidkaItem);

            if (sender is NabidkaOverview)
            {
                ((NabidkaOverview)sender).NabidkaItem -= NabidkaOverview_NabidkaItemEdited;
                ((NabidkaOverview)sender).OverviewCancelled -= NabidkaOverview_OverviewCancelled;
            }
            // The notification is marshalled to the UI thread through the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", "Nabídka " + nabidkaItem.Id.ToString() + " upravena.");
            });
            await LoadNabidky();
        }

        /// <summary>
        /// Nothing is saved here; the list is reloaded after the handlers are detached.
        /// </summary>
        private async void NabidkaOverview_OverviewCancelled(object sender, EventArgs e) {
            if (sender is NabidkaOverview) {
                ((NabidkaOverview)sender).NabidkaItem -= NabidkaOverview_NabidkaItemEdited;
                ((NabidkaOverview)sender).OverviewCancelled -= NabidkaOverview_OverviewCancelled;
            }
            await LoadNabidky();
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }

        private void DataGrid_PreviewMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // A double-click outside the rows (header, empty space) leaves the selected row closed.
            if (ItemsControl.ContainerFromElement(dataGridNabidkaItems, e.OriginalSource as DependencyObject) == null) return;
            // Uses the grid's current selection; if nothing is selected, or the selection is not a
            // NabidkaItemModel, nothing opens.
            NabidkaItemModel item = dataGridNabidkaItems.SelectedItem as NabidkaItemModel;
            if (item != null) {
                // The overview gets the id as a string, a status caption and the selected model
                // itself as ExistingValues.
                NabidkaOverview nabidkaOverview = new NabidkaOverview {
                    NabidkaId = item.Id.ToString(),
                    BoxStatus = "Editace nabídky",
                    ExistingValues = item
                };
                // Handlers are attached per overview and removed again by whichever of the two
                // events fires.
                nabidkaOverview.NabidkaItem += NabidkaOverview_NabidkaItemEdited;
                nabidkaOverview.OverviewCancelled += NabidkaOverview_OverviewCancelled;
                mainWindow.frameFormLoader.Content = nabidkaOverview;
            }
        }
    }
}
