/*
 * Event handlers for the order overview control. Double-clicking a row in one of the item grids
 * opens the matching detail form in the main window's frame, with the row as its existing values.
 * The add buttons open the same forms empty, and each form reports back through the created,
 * edited or cancelled handlers subscribed here. The evidence checkboxes write their flags to the
 * active order's database row. The file picker and drag-and-drop upload files to the order's
 * evidence folder over SFTP and then reload the lists. Save runs either the cancel path or the
 * save path, depending on the chosen status.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Net.Mail; 

namespace Centurion_v1._0.Centurion.GUI
{
	///<summary>
	/// This class represents the user control that is used in work places for order overview.
	///</summary>
	public partial class OrderOverview : UserControl
	{

		/// <summary>
		/// The switch keys on the grid's XAML Name. Each case reads SelectedItem from the named
		/// grid field rather than from sender. When nothing is selected, for example after a
		/// double-click on a header or an empty area, the cast gives null and nothing opens.
		/// </summary>
		private void DataGrid_PreviewMouseDoubleClick(object sender, RoutedEventArgs e)
		{
			// The cast uses `as`, so this handler must be attached only to DataGrid controls; any
			// other sender makes dataGrid null before Name is read.
			var dataGrid = sender as System.Windows.Controls.DataGrid;
			switch (dataGrid.Name)
			{
			case "dataGridNabidkaItems":
					var nabidkaItem = dataGridNabidkaItems.SelectedItem as NabidkaItemModel;
					if (nabidkaItem != null)
					{
						var detailOverview = new NabidkaOverview();
						// The offer form gets the row's own Id, while the work-type grids further
						// down pass the order's OrderId instead.
						detailOverview.NabidkaId = nabidkaItem.Id.ToString();
						detailOverview.BoxStatus = "Editace nabídky";
						detailOverview.ExistingValues = nabidkaItem;
						// Subscribing the Edited handler, not the Created one, lets the form's
						// result update the existing row instead of adding a new one.
						detailOverview.NabidkaItem += NabidkaOverview_NabidkaItemEdited;
						detailOverview.OverviewCancelled += NabidkaOverview_OverviewCancelled;
						// Setting the frame's Content replaces whatever form the main window was
						// showing; the handlers subscribed just above are the only way the result
						// returns to this control.
						mainWindow.frameFormLoader.Content = detailOverview;
					}
					break;
			case "dataGridObjednavkaItems":
					var objednavkaItem = dataGridObjednavkaItems.SelectedItem as ObjednavkaItemModel;
					if (objednavkaItem != null)
					{
						var detailOverview = new ObjednavkaOverview();
						detailOverview.ObjednavkaId = objednavkaItem.Id.ToString();
						detailOverview.BoxStatus = "Editace objednávky";
						detailOverview.ExistingValues = objednavkaItem;
						detailOverview.ObjednavkaItem += ObjednavkaOverview_ObjednavkaItemEdited;
						detailOverview.OverviewCancelled += ObjednavkaOverview_OverviewCancelled;
						mainWindow.frameFormLoader.Content = detailOverview;
					}
					break;
			case "dataGridWorkItems":
					var workItem = dataGridWorkItems.SelectedItem as WorkItemModel;
					if (workItem != null)
					{
						var detailOverview = new WorkOverview();
						detailOverview.OrderId = OrderId;
						detailOverview.BoxStatus = "Editace zadání";
						detailOverview.ExistingValues = workItem;
						detailOverview.WorkItem += WorkOverview_WorkItemEdited;
						detailOverview.OverviewCanceled += WorkOverview_OverviewCancelled;
						mainWindow.frameFormLoader.Content = detailOverview;
					}
					break;
			case "dataGridGrafikaItems":
					var grafikaItem = dataGridGrafikaItems.SelectedItem as GrafikaItemModel;
					if (grafikaItem != null)
					{
						var detailOverview = new GrafikaOverview();
						detailOverview.OrderId = OrderId;
						detailOverview.BoxStatus = "Editace zadání";
						detailOverview.ExistingValues = grafikaItem;
						detailOverview.GrafikaItem += GrafikaOverview_GrafikaItemEdited;
						detailOverview.OverviewCanceled += GrafikaOverview_OverviewCancelled;
						mainWindow.frameFormLoader.Content = detailOverview;
					}
					break;
			case "dataGridPrintItems":
					var printItem = dataGridPrintItems.SelectedItem as PrintItemModel;
					if (printItem != null)
					{
						var detailOverview = new PrintOverview();
						detailOverview.OrderId = OrderId;
						detailOverview.BoxStatus = "Editace zadání";
						detailOverview.ExistingValues = printItem;
						detailOverview.PrintItem += PrintOverview_PrintItemEdited;
						detailOverview.OverviewCanceled += PrintOverview_OverviewCancelled;
						mainWindow.frameFormLoader.Content = detailOverview;
					}
					break;
			case "dataGridDilnaItems":
					var dilnaItem = dataGridDilnaItems.SelectedItem as DilnaItemModel;
					if (dilnaItem != null)
					{
						var detailOverview = new DilnaOverview();
						detailOverview.OrderId = OrderId;
						detailOverview.BoxStatus = "Editace zadání";
						detailOverview.ExistingValues = dilnaItem;
						detailOverview.DilnaItem += DilnaOverview_DilnaItemEdited;
						detailOverview.OverviewCanceled += DilnaOverview_OverviewCancelled;
						mainWindow.frameFormLoader.Content = detailOverview;
					}
					break;
			case "dataGridInstalaceItems":
					var instalaceItem = dataGridInstalaceItems.SelectedItem as InstalaceItemModel;
					if (instalaceItem != null)
					{
						var detailOverview = new InstalaceOverview();
						detailOverview.OrderId = OrderId;
						detailOverview.BoxStatus = "Editace zadání";
						detailOverview.ExistingValues = instalaceItem;
						detailOverview.InstalaceItem += InstalaceOverview_InstalaceItemEdited;
						detailOverview.OverviewCanceled += InstalaceOverview_OverviewCancelled;
						mainWindow.frameFormLoader.Content = detailOverview;
					}
					break;
			}
		}

		// Evidence
		private async void EvidencePriznakyCheckBox_Clicked(object sender, EventArgs e)
		{
			// Tag must be set on every checkbox wired here, because it is read with ToString. The
			// equipment list is always unloaded when the Vyroba box is clicked and is reloaded
			// only if the box is now checked, so unchecking it leaves the list empty.
			if (((CheckBox)sender).Tag.ToString() == "Vyroba")
			{
				UnloadEvidenceZarizeni();
				if (checkBoxEvidencePriznakyVyroba.IsChecked == true)
				{
					await LoadEvidenceZarizeni();
				}
			}

			// Every click rebuilds all four flags, not only the clicked one. IsChecked is a
			// nullable bool: true or false becomes "true" or "false" after ToLower, and an
			// indeterminate box becomes an empty string. For example, with only Vyroba checked the
			// values are true, false, false, false.
			var jobType = new Dictionary<string, string>
			{
				{ "Vyroba", checkBoxEvidencePriznakyVyroba.IsChecked.ToString().ToLower() },
				{ "PouzeSluzba", checkBoxEvidencePriznakyPouzeSluzba.IsChecked.ToString().ToLower() },
				{ "Prodej", checkBoxEvidencePriznakyProdej.IsChecked.ToString().ToLower() },
				{ "Subdodavka", checkBoxEvidencePriznakySubdodavka.IsChecked.ToString().ToLower() }
			};
			var json = JsonModule.SerializeDictionary(jobType);
			// The serialized JSON overwrites the whole evidence_job_type value of the row whose id
			// equals OrderId; it is placed inside single quotes in the query text.
			var query = $"UPDATE `{MySQLDefaults.mysqlActiveOrdersTableName}` SET `evidence_job_type` = '{json}' WHERE `{MySQLDefaults.mysqlActiveOrdersTableName}`.`id` = {OrderId};";
			await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);
		}

		private void AddEvidenceFileButton_Clicked(object sender, EventArgs e)
		{
				// The upload, notification and reload happen inside the LocationConfirmed
				// callback, so nothing is uploaded until the user confirms a file.
				var openDialog = new OpenFileConstructor();
				openDialog.LocationConfirmed += (error, filePath) =>
				{
						var fileName = Path.GetFileName(filePath);
						// The target folder is built from OrderId, so each order has its own
						// evidence directory. The `?? ""` only matters if filePath is null.
						SFTPConnector.UploadTheFile(filePath, $"//docker/production/orders/{OrderId}/evidence/", fileName ?? "");
						// Dispatcher.Invoke runs the notification on this control's UI thread.
						Dispatcher.Invoke(() => { mainWindow.HandleNotification("Success", "Podklad přidán."); });
						// Here LoadEvidencePodklady is neither awaited nor followed by
						// LoadSouboryData, unlike the drop handler below.
						LoadEvidencePodklady();
				};
				openDialog.PromptCancelled += (error, args) =>
				{
						Console.WriteLine("Saving cancelled.");
				};
				openDialog.PromptOpeningFile();
		}

		private async void DragAndDropPanel_Drop(object sender, System.Windows.DragEventArgs e)
		{
			// check if it contains a filedrop
			if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
			{
				//pak je to file
				string[] pole = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
				// Only the first dropped path is logged, but the loop below uploads every dropped
				// file, showing one success notification per file.
				Console.WriteLine("Mam soubor: " + pole[0]);

				//projdu  je cyklem
				for (int index = 0; index < pole.Count(); index++)
				{
					//vytvorim nazev souboru
					string nazevSouboru = Path.GetFileName(pole[index]);
					// Dropped files go to the same per-order evidence folder as files chosen with
					// the picker.
					SFTPConnector.UploadTheFile(pole[index], "//docker/production/orders/" + OrderId + "/evidence/", nazevSouboru ?? "");
					Dispatcher.Invoke(() => { mainWindow.HandleNotification("Success", "Podklad přidán."); });
				}
			}
			((System.Windows.Controls.Grid)sender).Opacity = 1;
			// Both lists are reloaded one after the other, the second only after the first
			// finishes.
			await LoadEvidencePodklady();
			await LoadSouboryData();
		}

		/// <summary>
		/// Halving the opacity is the visual cue that a drag is over the panel; Leave and Drop set
		/// it back to 1.
		/// </summary>
		private void DragAndDropPanel_Hover(object sender, System.Windows.DragEventArgs e)
		{
			((System.Windows.Controls.Grid)sender).Opacity = 0.5;
		}

		private void DragAndDropPanel_Leave(object sender, System.Windows.DragEventArgs e)
		{
			((System.Windows.Controls.Grid)sender).Opacity = 1;
		}

		/// <summary>
		/// New-item forms get no ExistingValues and are wired to the Created handler, so their
		/// result is added as a new entry.
		/// </summary>
		private void AddNabidkaItemButton_Clicked(object sender, EventArgs e)
		{
				var detailOverview = new NabidkaOverview();
				detailOverview.OrderId = OrderId;
				detailOverview.BoxStatus = "Nová nabídka";
				detailOverview.NabidkaItem += NabidkaOverview_NabidkaItemCreated;
				detailOverview.OverviewCancelled += NabidkaOverview_OverviewCancelled;
				mainWindow.frameFormLoader.Content = detailOverview;
		}

		private void AddObjednavkaItemButton_Clicked(object sender, EventArgs e)
		{
			var detailOverview = new ObjednavkaOverview();
			detailOverview.OrderId = OrderId; 
			detailOverview.BoxStatus = "Nová objednávka"; 
			detailOverview.ObjednavkaItem += ObjednavkaOverview_ObjednavkaItemCreated; 
			detailOverview.OverviewCancelled += ObjednavkaOverview_OverviewCancelled; 
			mainWindow.frameFormLoader.Content = detailOverview; 
		}

		private void AddWorkItemButton_Clicked(object sender, System.EventArgs e)
		{
				var detailOverview = new WorkOverview();
				detailOverview.OrderId = OrderId;
				detailOverview.BoxStatus = "Nové zadání";
				detailOverview.WorkItem += WorkOverview_WorkItemCreated;
				detailOverview.OverviewCanceled += WorkOverview_OverviewCancelled;
				mainWindow.frameFormLoader.Content = detailOverview;
			
		}

		/// <summary>
		/// The button is disabled only after the awaited delete completes; if DeleteWorkItem
		/// throws, this line is not reached and the button stays enabled.
		/// </summary>
		private async void RemoveWorkItemButton_Clicked(object sender, System.EventArgs e)
		{
			await DeleteWorkItem();
			buttonWorkItemDelete.IsEnabled = false;
		}

		private void AddGrafikaItemButton_Clicked(object sender, System.EventArgs e)
		{
				var detailOverview = new GrafikaOverview();
				detailOverview.OrderId = OrderId;
				detailOverview.BoxStatus = "Nové zadání";
				detailOverview.GrafikaItem += GrafikaOverview_GrafikaItemCreated;
				detailOverview.OverviewCanceled += GrafikaOverview_OverviewCancelled;
				mainWindow.frameFormLoader.Content = detailOverview;
			
		}

		/// <summary>
		/// Same pattern as the work item remove: delete first, then disable the button.
		/// </summary>
		private async void RemoveGrafikaItemButton_Clicked(object sender, System.EventArgs e)
		{
			await DeleteGrafikaItem();
			buttonGrafikaItemDelete.IsEnabled = false;
		}
		private void AddPrintItemButton_Clicked(object sender, System.EventArgs e)
		{
				var detailOverview = new PrintOverview();
				detailOverview.OrderId = OrderId;
				detailOverview.BoxStatus = "Nové zadání";
				detailOverview.PrintItem += PrintOverview_PrintItemCreated;
				detailOverview.OverviewCanceled += PrintOverview_OverviewCancelled;
				mainWindow.frameFormLoader.Content = detailOverview;
			
		}

		/// <summary>
		/// Same delete-then-disable order for print items.
		/// </summary>
		private async void RemovePrintItemButton_Clicked(object sender, System.EventArgs e)
		{
			await DeletePrintItem();
			buttonPrintItemDelete.IsEnabled = false;
		}

		private void AddDilnaItemButton_Clicked(object sender, System.EventArgs e)
		{
				var detailOverview = new DilnaOverview();
				detailOverview.OrderId = OrderId;
				detailOverview.BoxStatus = "Nové zadání";
				detailOverview.DilnaItem += DilnaOverview_DilnaItemCreated;
				detailOverview.OverviewCanceled += DilnaOverview_OverviewCancelled;
				mainWindow.frameFormLoader.Content = detailOverview;
			
		}

		/// <summary>
		/// Same delete-then-disable order for workshop items.
		/// </summary>
		private async void RemoveDilnaItemButton_Clicked(object sender, System.EventArgs e)
		{
			await DeleteDilnaItem();
			buttonDilnaItemDelete.IsEnabled = false;
		}
		private void AddInstalaceItemButton_Clicked(object sender, System.EventArgs e)
		{
				var detailOverview = new InstalaceOverview();
				detailOverview.OrderId = OrderId;
				detailOverview.BoxStatus = "Nové zadání";
				detailOverview.InstalaceItem += InstalaceOverview_InstalaceItemCreated;
				detailOverview.OverviewCanceled += InstalaceOverview_OverviewCancelled;
				mainWindow.frameFormLoader.Content = detailOverview;
			
		}

		/// <summary>
		/// Same delete-then-disable order for installation items.
		/// </summary>
		private async void RemoveInstalaceItemButton_Clicked(object sender, System.EventArgs e)
		{
			await DeleteInstalaceItem();
			buttonInstalaceItemDelete.IsEnabled = false;
		}
		private async void SaveButton_Clicked(object sender, System.EventArgs e)
		{
			// Save is disabled before either path starts, so a second click while it runs does
			// not repeat the same save or cancel.
			btnSave.IsEnabled = false;

			// The cancelled status (Tag "99", the id LoadOrderData maps to the last status) takes
			// the cancel path instead of saving.
			if ((comboboxStatus.SelectedItem as ComboBoxItem).Tag.ToString() == "99")
			{
				// SelectedItem must be a ComboBoxItem with a Tag; with no selection the cast gives
				// null before Tag is read.
				await CancelOrder();
			}
			else
			{
				await SaveOrder();
			}
		}

		private void CancelButton_Clicked(object sender, System.EventArgs e)
		{
			// Cancel only disables the Save button; it changes no data and does not replace the
			// form in the frame.
			btnSave.IsEnabled = false;
		}
	}

}
