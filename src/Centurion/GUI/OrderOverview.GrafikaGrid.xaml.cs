/*
 * Keeps the grafika rows of one order in step with the vyroba_grafika_items column of its active
 * orders row. DataLoadGrafika reads that column, and CreateGrafikaItem turns each stored entry
 * into a GrafikaItemCollection in GrafikaItems. After each cell edit the whole list is rebuilt
 * into the shared JsonArray, and SaveDataGridGrafikaStateAndUpdateDisplay writes it back, numbered
 * from "1", then refreshes the analysis box.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Infrastructure;
using Centurion_v1._0.Centurion.Models;
using Centurion_v1._0.Centurion.Models.OrderModels.Grafika;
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
        /// Clears and refills GrafikaItems from the stored column. If the row has no
        /// vyroba_grafika_items key, the indexer throws before any row is added.
        /// </summary>
        private async Task DataLoadGrafika()
        {
            // Disabled at the start of every reload, before the rows it could act on are cleared.
            buttonGrafikaItemDelete.IsEnabled = false;

            GrafikaItems.Clear();

            Dictionary<string, string> orderRow = await MySQLConnector.ReadRowFromTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);

            // Each value of the parsed object is itself one row's JSON string, as written by the
            // save method.
            Dictionary<string, dynamic> grafikaItems = JsonModule.DeserializeIntoDynamicDictionary(orderRow["vyroba_grafika_items"]);

            // Null or empty means no rows, and the cleared grid stays empty.
            if (grafikaItems == null || grafikaItems.Count() < 1)
                return;

            // Only the values are used, not the numbered keys.
            foreach (KeyValuePair<string, dynamic> item in grafikaItems)
                await CreateGrafikaItem(this, item.Value);
        }

        private static async Task CreateGrafikaItem(OrderOverview instance, dynamic item)
        {
            // An entry that cannot be parsed is skipped without error. Keys that differ only in
            // case make the case-insensitive copy below throw ArgumentException.
            if (!JsonModule.TrySerializeJsonStringIntoDynamicDictionary(item, out Dictionary<string, dynamic> deserializedArray))
                return;
            // Keys are looked up regardless of case, as the grid saves them under its property
            // names, for example "Detal" for "detal".
            deserializedArray = new Dictionary<string, dynamic>(deserializedArray, StringComparer.OrdinalIgnoreCase);

            // All fifteen keys must be present, or the indexer throws and the entries not yet read
            // are never loaded. The values are dynamic, so a type mismatch with a parameter shows
            // up as a run-time binder error.
            GrafikaItemCollection gi = new GrafikaItemCollection
            (
                // Changeable
                detal: deserializedArray["detal"],
                pozice: deserializedArray["pozice"],
                druh: deserializedArray["druh"],
                DxD: deserializedArray["DxD"],
                pocet: deserializedArray["pocet"],
                createdItem: deserializedArray["createdItem"],

                // With values from database
                nazev: deserializedArray["nazev"],
                nazev_ks: deserializedArray["nazev_ks"],
                a_sirka_lista: deserializedArray["a_sirka_lista"],
                b_delka_lista: deserializedArray["b_delka_lista"],
                vyroba_lisovani: deserializedArray["vyroba_lisovani"],
                zhotovit: deserializedArray["zhotovit"],
                vetsi_nez_30cm: deserializedArray["vetsi_nez_30cm"],
                kapacita_jednotky_lis_okno: deserializedArray["kapacita_jednotky_lis_okno"],
                kapacita_jednotky_lis_zaslepka: deserializedArray["kapacita_jednotky_lis_zaslepka"]
            );

            // Appending to GrafikaItems puts the row on screen; no database write happens here.
            instance.GrafikaItems.Add(gi);
        }

        private void ButtonGrafikaItemDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes the row bound to the clicked button from the list only; the column is
            // rewritten when a later cell edit is saved.
            GrafikaItems.Remove((GrafikaItemCollection)((System.Windows.Controls.Button)sender).DataContext);
        }

        /// <summary>
        /// Rebuilds every row, not just the edited one, and saves the full list.
        /// </summary>
        private async void DataGridGrafika_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // Shared with the other grids' save methods, so it is emptied before this grid's rows
            // go in.
            JsonArray.Clear();

            foreach (GrafikaItemCollection item in GrafikaItems)
            {
                // Workaround to get current value from cell bindings: the edited row's values are
                // written into its item before it is serialized
                if (e.Row.Item == item && e.EditAction == DataGridEditAction.Commit)
                    e.Row.BindingGroup.UpdateSources();

                // Keys are nameof the properties, for example "Detal" and "CreatedItem", which
                // differ in case from the keys the loader reads, such as "detal" and
                // "createdItem"; CreateGrafikaItem looks them up regardless of case.
                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    { nameof(item.Detal), item.Detal },
                    { nameof(item.Pozice), item.Pozice },
                    { nameof(item.Druh), item.Druh },
                    { nameof(item.DxD), item.DxD },
                    { nameof(item.Pocet), item.Pocet },
                    { nameof(item.Nazev), item.Nazev },
                    { nameof(item.Nazev_ks), item.Nazev_ks },
                    { nameof(item.A_sirka_lista), item.A_sirka_lista },
                    { nameof(item.B_delka_lista), item.B_delka_lista },
                    { nameof(item.Vyroba_lisovani), item.Vyroba_lisovani },
                    { nameof(item.Zhotovit), item.Zhotovit },
                    { nameof(item.Vetsi_nez_30cm), item.Vetsi_nez_30cm },
                    { nameof(item.Kapacita_jednotky_lis_okno), item.Kapacita_jednotky_lis_okno },
                    { nameof(item.Kapacita_jednotky_lis_zaslepka), item.Kapacita_jednotky_lis_zaslepka },
                    { nameof(item.CreatedItem), item.CreatedItem }
                };

                // Rows keep GrafikaItems order, which sets their numbers in the saved column.
                JsonArray.Add(dict);
            }

            await SaveDataGridGrafikaStateAndUpdateDisplay();
        }

        /// <summary>
        /// Example: three rows become {"1": row JSON string, "2": ..., "3": ...}, which is
        /// serialized once more before the write.
        /// </summary>
        private async Task SaveDataGridGrafikaStateAndUpdateDisplay()
        {
            // The column is a keyed dictionary of entry strings ("1", "2", ...), the form
            // DataLoadGrafika reads.
            string serializedJsonArray = JsonModule.SerializeIntoJsonString(JsonArray
                .Select((entry, index) => KeyValuePair.Create((index + 1).ToString(), JsonModule.SerializeIntoJsonString(entry)))
                .ToDictionary());

            // Replaces the stored list wholesale for the row whose id is OrderId.
            await MySQLConnector.WriteRowOnTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId,
                "vyroba_grafika_items", serializedJsonArray);

            // Skipped if the awaited write throws.
            WriteCurrentStateIntoOrderAnalysisBox();
        }
    }
}
