/*
 * Keeps the instalace rows of one order in step with the vyroba_instalace_items column of its
 * active orders row. DataLoadInstalace reads that column, and CreateInstalaceItem turns each
 * stored entry into an InstalaceItemCollection in InstalaceItems. After each cell edit every row
 * is rebuilt into the shared JsonArray, and SaveDataGridInstalaceStateAndUpdateDisplay writes the
 * full list back, numbered from "1", then refreshes the analysis box.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Infrastructure;
using Centurion_v1._0.Centurion.Models;
using Centurion_v1._0.Centurion.Models.OrderModels.Instalace;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class OrderOverview : UserControl
    {
        /// <summary>
        /// Clears and refills InstalaceItems from the stored column. An entry that lacks a key
        /// stops the load, leaving only the rows added before it.
        /// </summary>
        private async Task DataLoadInstalace()
        {
            // Disabled at the start of every reload, before the rows it could act on are cleared.
            buttonInstalaceItemDelete.IsEnabled = false;

            InstalaceItems.Clear();

            // If the returned row has no vyroba_instalace_items key, the indexer below throws
            // before any row is added.
            Dictionary<string, string> orderRow = await MySQLConnector.ReadRowFromTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);

            // Each value of the parsed object is one row's JSON string, which CreateInstalaceItem
            // parses a second time.
            Dictionary<string, dynamic> instalaceItems = JsonModule.DeserializeIntoDynamicDictionary(orderRow["vyroba_instalace_items"]);

            // Null or empty means no rows, and the cleared grid stays empty.
            if (instalaceItems == null || instalaceItems.Count() < 1)
                return;

            foreach (KeyValuePair<string, dynamic> item in instalaceItems)
                await CreateInstalaceItem(this, item.Value);
        }

        /// <summary>
        /// Static; it reaches the grid's list only through the instance it is given.
        /// </summary>
        private static async Task CreateInstalaceItem(OrderOverview instance, dynamic item)
        {
            // An unparsable entry is dropped silently. Two keys that differ only in case make the
            // case-insensitive copy below throw ArgumentException.
            if (!JsonModule.TrySerializeJsonStringIntoDynamicDictionary(item, out Dictionary<string, dynamic> deserializedArray))
                return;
            // Keys are looked up regardless of case, as the grid saves them under its property
            // names, for example "Moduly_Value" for "moduly_value".
            deserializedArray = new Dictionary<string, dynamic>(deserializedArray, StringComparer.OrdinalIgnoreCase);

            // All thirteen keys are read with the indexer, so each must be present. The dynamic
            // values bind to the constructor at run time, so a type mismatch throws only then.
            InstalaceItemCollection ii = new InstalaceItemCollection
            (
                // Changeable
                detal: deserializedArray["detal"],
                a_sirka_ramu_system: deserializedArray["a_sirka_ramu_system"],
                b_vyska_ramu_system: deserializedArray["b_vyska_ramu_system"],
                a_sirka_ramu_pocet: deserializedArray["a_sirka_ramu_pocet"],
                b_vyska_ramu_pocet: deserializedArray["b_vyska_ramu_pocet"],
                dilec_c: deserializedArray["dilec_c"],
                d_sirka_krycich_listu: deserializedArray["d_sirka_krycich_listu"],
                markylLeva: deserializedArray["markylLeva"],
                markylPrava: deserializedArray["markylPrava"],

                // With values from database
                ts41_markyz_pocet_A5: deserializedArray["ts41_markyz_pocet_A5"],
                ts41_ramy_pocet_B : deserializedArray["ts41_ramy_pocet_B"],
                ts41_listy_pocet_C: deserializedArray["ts41_listy_pocet_C"],
                moduly_value: deserializedArray["moduly_value"]
            );

            // Appending is what shows the row; no database write happens here.
            instance.InstalaceItems.Add(ii);
        }

        private void ButtonInstalaceItemDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Changes the in-memory list only; the stored column keeps the removed row until a
            // later cell edit saves the list.
            InstalaceItems.Remove((InstalaceItemCollection)((System.Windows.Controls.Button)sender).DataContext);
        }

        /// <summary>
        /// Saves the whole list on every ended edit, not just the edited row.
        /// </summary>
        private async void DataGridInstalace_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // Shared with the other grids' save methods, so it is emptied before this grid's rows
            // are added.
            JsonArray.Clear();

            foreach (InstalaceItemCollection item in InstalaceItems)
            {
                // Workaround to get current value from cell bindings: the edited row's values are
                // written into its item before it is serialized
                if (e.Row.Item == item && e.EditAction == DataGridEditAction.Commit)
                    e.Row.BindingGroup.UpdateSources();

                // The saved key "Moduly_Value" comes from the property name, while the loader
                // reads "moduly_value"; the other keys likewise differ only in case, and
                // CreateInstalaceItem looks them up regardless of case.
                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    { nameof(item.Detal), item.Detal },
                    { nameof(item.A_sirka_ramu_system), item.A_sirka_ramu_system },
                    { nameof(item.B_vyska_ramu_system), item.B_vyska_ramu_system },
                    { nameof(item.A_sirka_ramu_pocet), item.A_sirka_ramu_pocet },
                    { nameof(item.B_vyska_ramu_pocet), item.B_vyska_ramu_pocet },
                    { nameof(item.Dilec_c), item.Dilec_c },
                    { nameof(item.D_sirka_krycich_listu), item.D_sirka_krycich_listu },
                    { nameof(item.Ts41_markyz_pocet_A5), item.Ts41_markyz_pocet_A5 },
                    { nameof(item.Ts41_ramy_pocet_B), item.Ts41_ramy_pocet_B },
                    { nameof(item.Ts41_listy_pocet_C), item.Ts41_listy_pocet_C },
                    { nameof(item.MarkylLeva), item.MarkylLeva },
                    { nameof(item.MarkylPrava), item.MarkylPrava },
                    { nameof(item.Moduly_Value), item.Moduly_Value }
                };

                // Rows keep InstalaceItems order, which sets their numbers in the saved column.
                JsonArray.Add(dict);
            }

            await SaveDataGridInstalaceStateAndUpdateDisplay();
        }

        /// <summary>
        /// Example: two rows are saved as {"1": row JSON string, "2": row JSON string}, and that
        /// outer dictionary is serialized once more before the write.
        /// </summary>
        private async Task SaveDataGridInstalaceStateAndUpdateDisplay()
        {
            // The column is a keyed dictionary of entry strings ("1", "2", ...), the form
            // DataLoadInstalace reads.
            string serializedJsonArray = JsonModule.SerializeIntoJsonString(JsonArray
                .Select((entry, index) => KeyValuePair.Create((index + 1).ToString(), JsonModule.SerializeIntoJsonString(entry)))
                .ToDictionary());

            // Overwrites the whole vyroba_instalace_items value of the row whose id is OrderId.
            await MySQLConnector.WriteRowOnTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId,
                "vyroba_instalace_items", serializedJsonArray);

            // Skipped if the awaited write throws.
            WriteCurrentStateIntoOrderAnalysisBox();
        }
    }
}
