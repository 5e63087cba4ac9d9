/*
 * Loads, edits and saves the dilna rows of one order, kept as JSON in the vyroba_dilna_items
 * column of the active orders row whose id is OrderId. DataLoadDilna reads that column and hands
 * each stored entry to CreateDilnaItem, which parses it into a DilnaItemCollection and appends it
 * to DilnaItems, the list the grid shows. When a cell edit ends, every row is turned back into a
 * string dictionary in the shared JsonArray field. SaveDataGridDilnaStateAndUpdateDisplay then
 * writes the whole list over the column and refreshes the analysis box. Each save rewrites the
 * column from the in-memory list, so the list must be loaded before the first edit.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Models;
using Centurion_v1._0.Centurion.Models.OrderModels.Dilna;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class OrderOverview : UserControl
    {
        /// <summary>
        /// Replaces the grid's rows with those stored for OrderId. Rows are added one at a time as
        /// each entry is parsed. An entry that fails to parse is skipped, while an entry lacking an
        /// expected key throws out of the loop and leaves only the rows added so far.
        /// </summary>
        private async Task DataLoadDilna()
        {
            // Each reload starts with the delete button disabled, before the rows it could act on
            // are cleared and rebuilt.
            buttonDilnaItemDelete.IsEnabled = false;

            // Cleared before the read, so a reload replaces the rows rather than appending to
            // them; if the read or parse throws, the grid is left empty.
            DilnaItems.Clear();

            // The row comes back as column name to string value; if it has no vyroba_dilna_items
            // key, the indexer below throws KeyNotFoundException.
            Dictionary<string, string> orderRow = await MySQLConnector.ReadRowFromTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);

            // The column holds an object whose values are themselves JSON strings, such as {"1":
            // "row JSON", "2": "row JSON"} as the save method writes it, so CreateDilnaItem parses
            // each value a second time.
            Dictionary<string, dynamic> dilnaItems = JsonModule.DeserializeIntoDynamicDictionary(orderRow["vyroba_dilna_items"]);

            // A null result or an empty object means the order has no dilna rows, and the cleared
            // grid stays empty.
            if (dilnaItems == null || dilnaItems.Count() < 1)
                return;

            // The keys ("1", "2", ...) are not used; only the values are, and rows appear in the
            // order the loop visits them.
            foreach (KeyValuePair<string, dynamic> item in dilnaItems)
                await CreateDilnaItem(this, item.Value);
        }

        /// <summary>
        /// Static, so it reaches the grid's list only through the instance passed in; it builds one
        /// row from one stored entry.
        /// </summary>
        private static async Task CreateDilnaItem(OrderOverview instance, dynamic item)
        {
            // An entry that cannot be parsed into a dictionary is dropped silently, so one bad
            // entry loses just that row. The case-insensitive copy that follows throws
            // ArgumentException if two keys differ only in case, as "nazev" and "Nazev" would.
            if (!JsonModule.TrySerializeJsonStringIntoDynamicDictionary(item, out Dictionary<string, dynamic> deserializedArray))
                return;
            // Keys are looked up regardless of case, as the grid saves them under its property
            // names, for example "Detail_stitek" for "detail_stitek".
            deserializedArray = new Dictionary<string, dynamic>(deserializedArray, StringComparer.OrdinalIgnoreCase);

            // Every key is read with the indexer, so an entry lacking any one of them throws
            // KeyNotFoundException and ends the load. The values are dynamic, so this constructor
            // call is bound at run time, and a value whose type fits no parameter throws then
            // rather than at compile time.
            DilnaItemCollection di = new DilnaItemCollection
            (
                // Changeable
                detail_stitek: deserializedArray["detail_stitek"],
                id_pozice: deserializedArray["id_pozice"],
                nazev: deserializedArray["nazev"],
                nazev_barvy_AL: deserializedArray["nazev_barvy_AL"],
                typ_vyplne: deserializedArray["typ_vyplne"],
                druh_pozice: deserializedArray["druh_pozice"],
                pocet: deserializedArray["pocet"],
                hloubka: deserializedArray["hloubka"],
                rozmer_x: deserializedArray["rozmer_x"],
                rozmer_y: deserializedArray["rozmer_y"],
                imported_true: deserializedArray["imported_true"],
                imported_false: deserializedArray["imported_false"],
                recalculated_true_false: deserializedArray["recalculated_true_false"],
                faze: deserializedArray["faze"],
                zaves: deserializedArray["zaves"],
                predel_8cm: deserializedArray["predel_8cm"],
                predel_12cm: deserializedArray["predel_12cm"],
                predel_14cm: deserializedArray["predel_14cm"],
                predel_18cm: deserializedArray["predel_18cm"],

                // With values from database
                detail_full: deserializedArray["detail_full"],
                nazev_ks: deserializedArray["nazev_ks"],
                kod_koncovky: deserializedArray["kod_koncovky"],
                a_delka_strany_pultu_pro_koncovku_vcetne_rezu: deserializedArray["a_delka_strany_pultu_pro_koncovku_vcetne_rezu"],
                b_delka_strany_pultu_pro_koncovku_bez_rezu: deserializedArray["b_delka_strany_pultu_pro_koncovku_bez_rezu"],
                vyroba_autoklav_true_false: deserializedArray["vyroba_autoklav_true_false"],
                matice: deserializedArray["matice"],
                krokev: deserializedArray["krokev"],
                kontra_matice: deserializedArray["kontra_matice"],
                kapaci_otvor: deserializedArray["kapaci_otvor"],
                odtokovy_otvor: deserializedArray["odtokovy_otvor"],
                zaslepka: deserializedArray["zaslepka"],
                knipp: deserializedArray["knipp"],
                vyplnovy_profil: deserializedArray["vyplnovy_profil"],
                vyplnovy_profil_OK: deserializedArray["vyplnovy_profil_OK"],
                tesneni: deserializedArray["tesneni"],
                length_type: deserializedArray["length_type"],
                length: deserializedArray["length"],
                pasek_standard: deserializedArray["pasek_standard"],
                pasek_vnejsi: deserializedArray["pasek_vnejsi"],
                pasek_vnitrni: deserializedArray["pasek_vnitrni"],
                sipka_horni: deserializedArray["sipka_horni"],
                sipka_dolni: deserializedArray["sipka_dolni"]
            );

            // Adding to DilnaItems is what puts the row on screen; nothing is written to the
            // database here.
            instance.DilnaItems.Add(di);
        }

        private void ButtonDilnaItemDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the in-memory list changes; this handler writes nothing to the database. The
            // button's DataContext is the row's item, and a DataContext of any other type makes
            // the cast throw.
            DilnaItems.Remove((DilnaItemCollection)((System.Windows.Controls.Button)sender).DataContext);
        }

        /// <summary>
        /// Rebuilds the full list from DilnaItems and saves all of it, not just the edited row.
        /// Being async void, it returns no task, so an exception from the save reaches no caller.
        /// </summary>
        private async void DataGridDilna_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // JsonArray is a field shared with the other grids' save methods in this class;
            // clearing it first keeps their rows out of this save.
            JsonArray.Clear();

            // On a cancelled edit the sources are not updated, so the edited row is saved with the
            // values its item already holds.
            foreach (DilnaItemCollection item in DilnaItems)
            {
                // Workaround to get current value from cell bindings: the edited row's values are
                // written into its item before it is serialized
                if (e.Row.Item == item && e.EditAction == DataGridEditAction.Commit)
                    e.Row.BindingGroup.UpdateSources();

                // Keys are nameof of the properties, so they change with any property rename; they
                // differ in case from the loader's keys, for example "Detail_stitek" against
                // "detail_stitek", which CreateDilnaItem looks up regardless of case.
                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    { nameof(item.Detail_stitek), item.Detail_stitek },
                    { nameof(item.Id_pozice), item.Id_pozice },
                    { nameof(item.Nazev), item.Nazev },
                    { nameof(item.Nazev_barvy_AL), item.Nazev_barvy_AL },
                    { nameof(item.Typ_vyplne), item.Typ_vyplne },
                    { nameof(item.Druh_pozice), item.Druh_pozice },
                    { nameof(item.Pocet), item.Pocet },
                    { nameof(item.Hloubka), item.Hloubka },
                    { nameof(item.Rozmer_x), item.Rozmer_x },
                    { nameof(item.Rozmer_y), item.Rozmer_y },
                    { nameof(item.Detail_full), item.Detail_full },
                    { nameof(item.Nazev_ks), item.Nazev_ks },
                    { nameof(item.Kod_koncovky), item.Kod_koncovky },
                    { nameof(item.A_delka_strany_pultu_pro_koncovku_vcetne_rezu), item.A_delka_strany_pultu_pro_koncovku_vcetne_rezu },
                    { nameof(item.B_delka_strany_pultu_pro_koncovku_bez_rezu), item.B_delka_strany_pultu_pro_koncovku_bez_rezu },
                    { nameof(item.Vyroba_autoklav_true_false), item.Vyroba_autoklav_true_false },
                    { nameof(item.Matice), item.Matice },
                    { nameof(item.Krokev), item.Krokev },
                    { nameof(item.Kontra_matice), item.Kontra_matice },
                    { nameof(item.Kapaci_otvor), item.Kapaci_otvor },
                    { nameof(item.Odtokovy_otvor), item.Odtokovy_otvor },
                    { nameof(item.Zaslepka), item.Zaslepka },
                    { nameof(item.Knipp), item.Knipp },
                    { nameof(item.Vyplnovy_profil), item.Vyplnovy_profil },
                    { nameof(item.Vyplnovy_profil_OK), item.Vyplnovy_profil_OK },
                    { nameof(item.Tesneni), item.Tesneni },
                    { nameof(item.Length_type), item.Length_type },
                    { nameof(item.Length), item.Length },
                    { nameof(item.Pasek_standard), item.Pasek_standard },
                    { nameof(item.Pasek_vnejsi), item.Pasek_vnejsi },
                    { nameof(item.Pasek_vnitrni), item.Pasek_vnitrni },
                    { nameof(item.Sipka_horni), item.Sipka_horni },
                    { nameof(item.Sipka_dolni), item.Sipka_dolni },
                    { nameof(item.Faze), item.Faze },
                    { nameof(item.Zaves), item.Zaves },
                    { nameof(item.Predel_8cm), item.Predel_8cm },
                    { nameof(item.Predel_12cm), item.Predel_12cm },
                    { nameof(item.Predel_14cm), item.Predel_14cm },
                    { nameof(item.Predel_18cm), item.Predel_18cm },
                    { nameof(item.Imported_true), item.Imported_true },
                    { nameof(item.Imported_false), item.Imported_false },
                    { nameof(item.Recalculated_true_false), item.Recalculated_true_false }
                };

                // One entry per row, in DilnaItems order; that order decides each row's number in
                // the saved column.
                JsonArray.Add(dict);
            }

            // Awaited, so the write and the analysis box refresh happen only after every row has
            // been added to JsonArray.
            await SaveDataGridDilnaStateAndUpdateDisplay();
        }

        /// <summary>
        /// Writes JsonArray to the order row and then refreshes the analysis box. Example: with two
        /// rows, the entries get keys "1" and "2", each value is that row's dictionary serialized
        /// to a JSON string, and the outer dictionary is serialized once more. A list that has lost
        /// the first of three rows is saved as "1" and "2".
        /// </summary>
        private async Task SaveDataGridDilnaStateAndUpdateDisplay()
        {
            // The column is a keyed dictionary of entry strings ("1", "2", ...), the form
            // DataLoadDilna reads.
            string serializedJsonArray = JsonModule.SerializeIntoJsonString(JsonArray
                .Select((entry, index) => KeyValuePair.Create((index + 1).ToString(), JsonModule.SerializeIntoJsonString(entry)))
                .ToDictionary());

            // Overwrites the whole vyroba_dilna_items value of the row whose id is OrderId.
            await MySQLConnector.WriteRowOnTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId,
                "vyroba_dilna_items", serializedJsonArray);

            // Reached only after the awaited write completes; if the write throws, the box is not
            // refreshed.
            WriteCurrentStateIntoOrderAnalysisBox();
        }
    }
}
