/*
 * Handles the two results a PrintOverview can send back: one adds a new print item, the other
 * first drops the item last selected for editing. Each handler awaits CreatePrintItem with the
 * received item, unhooks itself and the cancel handler from the sender, awaits UploadPrintItems,
 * and then shows a notification through the Dispatcher.
 */
using Amazon.Auth.AccessControlPolicy;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime.Internal.Util;
using Centurion_v1._0.Centurion.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using static System.Net.Mime.MediaTypeNames;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro OrderOverview.xaml
    /// </summary>
    public partial class OrderOverview : UserControl
    {
        private async void PrintOverview_PrintItemCreated(dynamic sender, dynamic printItem)
        {
            await CreatePrintItem(printItem);
            if (sender is PrintOverview printOverview)
            {
                // Unhooking after the first result means further events from the same
                // PrintOverview will not run this handler again.
                printOverview.PrintItem -= PrintOverview_PrintItemCreated;
                printOverview.OverviewCanceled -= PrintOverview_OverviewCancelled;
            }
            await UploadPrintItems();
            Dispatcher.Invoke(() => 
            {
                mainWindow.HandleNotification("Success", $"Nové zadání přidáno k zakázce {this.OrderId}");
            });
        }

        private async void PrintOverview_PrintItemEdited(dynamic sender, dynamic printItem)
        {
            // This depends on lastSelectedPrintItem still holding the item that was opened for
            // editing when this event arrives.
            PrintItems.Remove(lastSelectedPrintItem);
            await CreatePrintItem(printItem);
            if (sender is PrintOverview printOverview)
            {
                printOverview.PrintItem -= PrintOverview_PrintItemEdited;
                printOverview.OverviewCanceled -= PrintOverview_OverviewCancelled;
            }
            await UploadPrintItems();
            Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", $"Zadání bylo upraveno");
            });
        }
    }
}
