/*
 * Handles the items sent back by the grafika and dilna overview forms for this order. Each handler
 * awaits saving the received item, detaches its handlers from the sending overview, and awaits the
 * matching list upload. It then shows a notification through the dispatcher. The edit handler
 * first removes the last selected dilna item from the list before saving the new one.
 */
using Centurion_v1._0.Centurion.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for OrderOverview.xaml
    /// </summary>
    public partial class OrderOverview : UserControl
    {
        private async void CreateGrafikaItem(dynamic sender, dynamic grafikaItem)
        {
            await CreateGrafikaItem(grafikaItem);

            // If the sender is not a GrafikaOverview, the cast gives null and only the handler
            // detach is skipped; saving and upload still run.
            GrafikaOverview grafikaOverview = sender as GrafikaOverview;
            if (grafikaOverview != null)
            {
                grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemCreated;
                grafikaOverview.OverviewCanceled -= GrafikaOverview_OverviewCancelled;
            }
            await UploadGrafikaItems();
            Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"Nové zadání přidáno k zakázce {OrderId}");
            });
        }

        private async void DilnaOverview_DilnaItemCreated(dynamic sender, dynamic dilnaItem)
        {
            await CreateDilnaItem(dilnaItem);

            DilnaOverview dilnaOverview = sender as DilnaOverview;
            if (dilnaOverview != null)
            {
                dilnaOverview.DilnaItem -= DilnaOverview_DilnaItemCreated;
                dilnaOverview.OverviewCanceled -= DilnaOverview_OverviewCancelled;
            }

            await UploadDilnaItems();
            Dispatcher.Invoke(() => mainWindow.HandleNotification("Success", $"Nové zadání přidáno k zakázce {OrderId}"));
        }

        private async void DilnaOverview_DilnaItemEdited(dynamic sender, dynamic dilnaItem)
        {
            // Removing the old entry before the create stops the list from holding both the old
            // and the edited versions.
            DilnaItems.Remove(lastSelectedDilnaItem);

            // The edit is saved through the create path.
            await CreateDilnaItem(dilnaItem);

            DilnaOverview dilnaOverview = sender as DilnaOverview;
            if (dilnaOverview != null)
            {
                // Detaching this handler means a later item from the same overview is not handled
                // as an edit.
                dilnaOverview.DilnaItem -= DilnaOverview_DilnaItemEdited;
                dilnaOverview.OverviewCanceled -= DilnaOverview_OverviewCancelled;
            }

            await UploadDilnaItems();

            Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", $"Zadání bylo upraveno");
            });
        }
    }
}
