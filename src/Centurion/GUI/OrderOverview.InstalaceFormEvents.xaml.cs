/*
 * Handles the two results of an InstalaceOverview form for this order: a new item or an edited
 * one. Both handlers await CreateInstalaceItem with the received item, detach themselves and the
 * cancel handler from the sending form, await UploadInstalaceItems, then show a notification. The
 * edit path first removes lastSelectedInstalaceItem from InstalaceItems, so the edited item takes
 * its place instead of sitting beside it.
 */
using Amazon.DynamoDBv2.Model;
using Centurion_v1._0.Centurion.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class OrderOverview : UserControl
    {
        private async void InstalaceOverview_InstalaceItemCreated(object sender, dynamic instalaceItem)
        {
            await CreateInstalaceItem(instalaceItem);

            // Odebrání obslužné rutiny
            if (sender is InstalaceOverview instalaceOverview)
            {
                // Detaching here means a later event from the same form does not run this handler
                // again.
                instalaceOverview.InstalaceItem -= InstalaceOverview_InstalaceItemCreated;
                instalaceOverview.OverviewCanceled -= InstalaceOverview_OverviewCancelled;
            }

            await UploadInstalaceItems();
            // Invoke runs the notification on the control's UI thread and waits for it to finish.
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"Nové zadání přidáno k zakázce {OrderId}");
            });
        }

        private async void InstalaceOverview_InstalaceItemEdited(object sender, dynamic instalaceItem)
        {
            // Depends on lastSelectedInstalaceItem still referring to the item that was opened for
            // editing.
            InstalaceItems.Remove(lastSelectedInstalaceItem);
            await CreateInstalaceItem(instalaceItem);
            Console.WriteLine("Vytvoreno.");
            // Odebrání obslužné rutiny
            if (sender is InstalaceOverview instalaceOverview)
            {
                instalaceOverview.InstalaceItem -= InstalaceOverview_InstalaceItemEdited;
                instalaceOverview.OverviewCanceled -= InstalaceOverview_OverviewCancelled;
            }

            await UploadInstalaceItems();
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", "Zadání bylo upraveno");
            });
        }
    }
}
