/*
 * Saves items submitted from the Nabidka and Objednavka forms against the current OrderId. Each
 * handler awaits the create call, detaches itself and the cancel handler from the form that raised
 * the event, shows a success notification through mainWindow, and then reloads the matching list.
 */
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
        private async void NabidkaOverview_NabidkaItemCreated(object sender, dynamic nabidkaItem)
        {
            await NabidkaItemHandler.CreateNabidkaItem(nabidkaItem, OrderId);

            // Detaching both handlers stops a reused form from calling this control again; a
            // sender of any other type leaves them attached.
            if(sender is NabidkaOverview nabidkaOverview)
            {
                nabidkaOverview.NabidkaItem -= NabidkaOverview_NabidkaItemCreated;
                nabidkaOverview.OverviewCancelled -= NabidkaOverview_OverviewCancelled;
            }

            // Dispatcher.Invoke runs the notification synchronously on this control's UI thread.
            Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"Nabídka přidána k zakázce {OrderId}");
            });


            // The reload comes after the awaited create, so the refreshed list can include the new
            // item.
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

            Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"Objednávka přidána k zakázce {OrderId}");
            });

            await LoadObjednavkaData();
        }
    }
}
