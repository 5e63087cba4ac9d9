using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro OrderOverview.xaml
    /// </summary>
    public partial class OrderOverview : UserControl
    {
        /// <summary>
        /// Rebuilds the print-item list from the order row's stored JSON, so the list always
        /// mirrors the database rather than local edits.
        /// </summary>
        private async System.Threading.Tasks.Task LoadOrderPrintItems()
        {
            // The delete button is switched off while the list is rebuilt, since any earlier
            // selection is gone.
            buttonPrintItemDelete.IsEnabled = false;
            // Clearing first keeps a reload after an append from showing items twice.
            PrintItems.Clear();

            Dictionary<string, dynamic> deserializedOrderAsDictionary;
            var printItemsJson = (await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId))["vyroba_print_items"];

            deserializedOrderAsDictionary = JsonModule.DeserializeIntoDynamicDictionary(printItemsJson);

            // A null or empty result leaves the list empty and the method returns without error.
            if (deserializedOrderAsDictionary != null)
            {
                if (deserializedOrderAsDictionary.Count() > 0)
                {
                    foreach (var printItem in deserializedOrderAsDictionary)
                    {
                        // Items are awaited one by one, so they are added in the dictionary's
                        // enumeration order.
                        await CreatePrintItem(printItem.Value);
                    }
                }
            }
        }

        private async void NabidkaOverview_NabidkaItemCreated(object sender, dynamic nabidkaItem)
        {
            await NabidkaItemHandler.CreateNabidkaItem(nabidkaItem, OrderId);

            if(sender is NabidkaOverview nabidkaOverview)
            {
                // Detaching both handlers means a later event from this same overview instance
                // cannot add the offer to the order a second time.
                nabidkaOverview.NabidkaItem -= NabidkaOverview_NabidkaItemCreated;
                nabidkaOverview.OverviewCancelled -= NabidkaOverview_OverviewCancelled;
            }

            // The notification is shown through this control's dispatcher.
            Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Success", $"Nabídka přidána k zakázce {OrderId}");
            }));


            await LoadNabidkaData();
        }

        private async void ObjednavkaOverview_ObjednavkaItemCreated(object sender, dynamic objednavkaItem)
        {
            await ObjednavkaItemHandler.CreateObjednavkaItem(objednavkaItem, OrderId);

            if (sender is ObjednavkaOverview objednavkaOverview)
            {
                objednavkaOverview.ObjednavkaItem -= ObjednavkaOverview_ObjednavkaItemCreated;
                objednavkaOverview.OverviewCancelled -= ObjednavkaOverview_OverviewCancelled;
            }

            Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Success", $"Objednávka přidána k zakázce {OrderId}");
            }));

            await LoadObjednavkaData();
        }
    }
}
