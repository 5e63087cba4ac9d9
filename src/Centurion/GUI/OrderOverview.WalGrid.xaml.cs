/*
 * Loads, edits and saves the wal rows of one order, stored as JSON in the vyroba_wal_items column
 * of the active orders row whose id is OrderId. DataLoadWal reads that column and passes each
 * stored entry to CreateWalItem. CreateWalItem maps the entry's keys onto a WalItemCollection and
 * appends it to WalItems, the list the grid shows. Each ended cell edit rebuilds every row into a
 * string dictionary in the shared JsonArray, and SaveDataGridWalStateAndUpdateDisplay numbers
 * those entries from "1", writes them over the column and refreshes the analysis box. The save
 * writes the same 80 keys the loader reads, so both sides must change together.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Models;
using Centurion_v1._0.Centurion.Models.OrderModels.Wal;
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
        /// Replaces the grid's rows with those stored for OrderId, parsing and adding one entry at
        /// a time. An unparsable entry is skipped, while an entry lacking a key throws and leaves
        /// only the rows added before it.
        /// </summary>
        private async Task DataLoadWal()
        {
            // Disabled at the start of every reload, before the rows it could act on are cleared
            // and rebuilt.
            buttonWalItemDelete.IsEnabled = false;

            // Cleared before the read, so a reload replaces the rows instead of appending; if
            // anything below throws, the grid stays empty or partly filled.
            WalItems.Clear();

            // The row comes back as column name to string value; without a vyroba_wal_items key,
            // the indexer on the next line throws KeyNotFoundException.
            Dictionary<string, string> orderRow = await MySQLConnector.ReadRowFromTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);

            // The column holds an object whose values are themselves JSON strings, such as {"1":
            // "row JSON", "2": "row JSON"} as the save method writes it. Each value is therefore
            // parsed again in CreateWalItem.
            Dictionary<string, dynamic> walItems = JsonModule.DeserializeIntoDynamicDictionary(orderRow["vyroba_wal_items"]);

            // A null result or an empty object means no wal rows, and the cleared grid stays
            // empty.
            if (walItems == null || walItems.Count() < 1)
                return;

            // The numbered keys are ignored; each value is parsed and added in the order the loop
            // visits it, and awaiting each call keeps the additions in that order.
            foreach (KeyValuePair<string, dynamic> item in walItems)
                await CreateWalItem(this, item.Value);
        }

        /// <summary>
        /// Static, so it reaches the grid's list only through the instance passed in. The stored
        /// keys come from DataGridWal_CellEditEnding, mostly property names, and are matched here
        /// regardless of case. Adding a constructor argument read with the indexer therefore needs
        /// a matching entry in that dictionary, and stored rows that lack the new key stop the
        /// load. The values are dynamic, so the constructor call is bound at run time, and a value
        /// whose type fits no parameter throws then rather than at compile time.
        /// </summary>
        private static async Task CreateWalItem(OrderOverview instance, dynamic item)
        {
            // An entry that cannot be parsed into a dictionary is dropped without error, so one
            // bad entry loses only its own row. After parsing, the copy into a case-insensitive
            // dictionary throws ArgumentException if two keys differ only in case, for example
            // "nazev_pozice" and "Nazev_pozice" in one entry, and that exception also ends the
            // whole load.
            if (!JsonModule.TrySerializeJsonStringIntoDynamicDictionary(item, out Dictionary<string, dynamic> deserializedArray))
                return;
            // Keys are looked up regardless of case, as the grid saves most of them under its
            // property names, for example "Detail_stitek" for "detail_stitek".
            deserializedArray = new Dictionary<string, dynamic>(deserializedArray, StringComparer.OrdinalIgnoreCase);

            // Every key is read with the indexer, so one missing key throws and stops the whole
            // load. Stored key spellings differ from the constructor names, for example
            // "TrueFalseSystema", "fixny_kridlo" and "vlastniPoznamka", and apart from case they
            // must match the stored JSON exactly.
            WalItemCollection wi = new WalItemCollection
            (
                detail_stitek: deserializedArray["detail_stitek"],
                id_pozice: deserializedArray["id_pozice"],
                nazev_pozice: deserializedArray["nazev_pozice"],
                nazev_barvy_AL: deserializedArray["nazev_barvy_AL"],
                typ_vyplne: deserializedArray["typ_vyplne"],
                druh_pozice: deserializedArray["druh_pozice"],
                rozmer_x: deserializedArray["rozmer_x"],
                rozmer_y: deserializedArray["rozmer_y"],
                pocet: deserializedArray["pocet"],
                bezpecnostni_fole: deserializedArray["bezpecnostni_fole"],
                nalepka: deserializedArray["nalepka"],
                typ_skla: deserializedArray["typ_skla"],
                faze: deserializedArray["faze"],
                kridlo: deserializedArray["kridlo"],
                true_false_systema: deserializedArray["TrueFalseSystema"],
                true_false_accoya: deserializedArray["trueFalseAccoya"],
                true_false_decor: deserializedArray["TrueFalseDecor"],
                true_false_ST62: deserializedArray["TrueFalseST62"],
                true_false_pasky: deserializedArray["TrueFalsePasky"],
                true_false_fixni_kridlo: deserializedArray["fixny_kridlo"],
                vlastni_poznamka: deserializedArray["vlastniPoznamka"],
                nazev_pouziteho_skla: deserializedArray["nazev_pouziteho_skla"],
                true_false_zamek: deserializedArray["TrueFalseZamek"],
                true_false_flipper: deserializedArray["TrueFalseFlipper"],
                pasek_standard_value: deserializedArray["pasek_standard_value"],
                pasek_standard_true_false: deserializedArray["pasek_standard_true_false"],
                pasek_standard_input_visibility: deserializedArray["pasek_standard_input_visibility"],
                pasek_standard_custom_value_input_value: deserializedArray["pasek_standard_custom_value_input_value"],
                pasek_vnejsi_value: deserializedArray["pasek_vnejsi_value"],
                pasek_vnejsi_true_false: deserializedArray["pasek_vnejsi_true_false"],
                pasek_vnejsi_input_visibility: deserializedArray["pasek_vnejsi_input_visibility"],
                pasek_vnejsi_custom_value_input_value: deserializedArray["pasek_vnejsi_custom_value_input_value"],
                pasek_vnitrni_value: deserializedArray["pasek_vnitrni_value"],
                pasek_vnitrni_true_false: deserializedArray["pasek_vnitrni_true_false"],
                pasek_vnitrni_input_visibility: deserializedArray["pasek_vnitrni_input_visibility"],
                pasek_vnitrni_custom_value_input_value: deserializedArray["pasek_vnitrni_custom_value_input_value"],
                sipka_horni_value: deserializedArray["sipka_horni_value"],
                sipka_horni_true_false: deserializedArray["sipka_horni_true_false"],
                sipka_horni_input_visibility: deserializedArray["sipka_horni_input_visibility"],
                sipka_horni_custom_value_input_value: deserializedArray["sipka_horni_custom_value_input_value"],
                sipka_dolni_value: deserializedArray["sipka_dolni_value"],
                sipka_dolni_true_false: deserializedArray["sipka_dolni_true_false"],
                sipka_dolni_input_visibility: deserializedArray["sipka_dolni_input_visibility"],
                sipka_dolni_custom_value_input_value: deserializedArray["sipka_dolni_custom_value_input_value"],
                sprosna_kridla_value: deserializedArray["sprosna_kridla_value"],
                sprosna_kridla_true_false: deserializedArray["sprosna_kridla_true_false"],
                sprosna_kridla_input_visibility: deserializedArray["sprosna_kridla_input_visibility"],
                sprosna_kridla_custom_value_input_value: deserializedArray["sprosna_kridla_custom_value_input_value"],
                posledni_kridlo_value: deserializedArray["posledni_kridlo_value"],
                posledni_kridlo_true_false: deserializedArray["posledni_kridlo_true_false"],
                posledni_kridlo_input_visibility: deserializedArray["posledni_kridlo_input_visibility"],
                posledni_kridlo_custom_value_input_value: deserializedArray["posledni_kridlo_custom_value_input_value"],
                kridla_vyplne_value: deserializedArray["kridla_vyplne_value"],
                kridla_vyplne_true_false: deserializedArray["kridla_vyplne_true_false"],
                kridla_vyplne_input_visibility: deserializedArray["kridla_vyplne_input_visibility"],
                kridla_vyplne_custom_value_input_value: deserializedArray["kridla_vyplne_custom_value_input_value"],
                ramecek_value: deserializedArray["ramecek_value"],
                ramecek_true_false: deserializedArray["ramecek_true_false"],
                ramecek_input_visibility: deserializedArray["ramecek_input_visibility"],
                ramecek_custom_value_input_value: deserializedArray["ramecek_custom_value_input_value"],
                tesneni_vnitrni_value: deserializedArray["tesneni_vnitrni_value"],
                tesneni_vnitrni_true_false: deserializedArray["tesneni_vnitrni_true_false"],
                tesneni_vnitrni_input_visibility: deserializedArray["tesneni_vnitrni_input_visibility"],
                tesneni_vnitrni_custom_value_input_value: deserializedArray["tesneni_vnitrni_custom_value_input_value"],
                tesneni_vnejsi_value: deserializedArray["tesneni_vnejsi_value"],
                tesneni_vnejsi_true_false: deserializedArray["tesneni_vnejsi_true_false"],
                tesneni_vnejsi_input_visibility: deserializedArray["tesneni_vnejsi_input_visibility"],
                tesneni_vnejsi_custom_value_input_value: deserializedArray["tesneni_vnejsi_custom_value_input_value"],
                vypln_value: deserializedArray["vypln_value"],
                vypln_true_false: deserializedArray["vypln_true_false"],
                vypln_input_visibility: deserializedArray["vypln_input_visibility"],
                vypln_custom_value_input_value: deserializedArray["vypln_custom_value_input_value"],
                vypln_custom_value_input_visibility: deserializedArray["vypln_custom_value_input_visibility"],
                imported_true: deserializedArray["imported_true"],
                imported_false: deserializedArray["imported_false"],
                recalculated_true_false: deserializedArray["recalculated_true_false"],
                barva_hlavni: deserializedArray["barva_hlavni"],
                barva_vnitrek: deserializedArray["barva_vnitrek"],
                barva_spodni: deserializedArray["barva_spodni"],
                barva_vnejsi: deserializedArray["barva_vnejsi"]
            );

            // Appending to WalItems is what puts the row on screen; nothing is written to the
            // database here.
            instance.WalItems.Add(wi);
        }

        /// <summary>
        /// Removes one row from the in-memory list. The stored column still holds that row until a
        /// later cell edit saves the list.
        /// </summary>
        private void ButtonWalItemDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The button's DataContext is the row's item; a DataContext of any other type makes
            // the cast throw InvalidCastException.
            WalItemCollection wi = (WalItemCollection)((System.Windows.Controls.Button)sender).DataContext;
            // If no equal item is in the list, Remove returns false and nothing changes.
            WalItems.Remove(wi);
        }

        /// <summary>
        /// Rebuilds all rows from WalItems and saves the full list, not just the edited row, so one
        /// edit rewrites the whole column. Being async void, it returns no task, so an exception
        /// from the save reaches no caller. On a cancelled edit the binding sources are not
        /// updated, and the edited row is saved with the values its item already holds.
        /// </summary>
        private async void DataGridWal_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // JsonArray is a field shared with the other grids' save methods in this class;
            // clearing it first keeps their rows out of this save.
            JsonArray.Clear();

            // The edit has not yet been committed to the binding when this event fires. Without
            // writing the edited row's bindings into its item, the saved JSON would hold the old
            // value of the edited cell.
            foreach (WalItemCollection item in WalItems)
            {
                // Workaround to get current value from cell bindings
                if (e.Row.Item == item && e.EditAction == DataGridEditAction.Commit)
                    e.Row.BindingGroup.UpdateSources();

                // Keys come from nameof of the properties, for example "Detail_stitek" and
                // "TrueFalseSystema". They differ in case from the keys CreateWalItem reads, such
                // as "detail_stitek", which it looks up regardless of case; the keys it spells
                // differently ("fixny_kridlo", "vlastniPoznamka", "barva_*") are written as it
                // reads them. Renaming a property silently changes the saved key.
                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    { nameof(item.Detail_stitek), item.Detail_stitek },
                    { nameof(item.Id_pozice), item.Id_pozice },
                    { nameof(item.Nazev_pozice), item.Nazev_pozice },
                    { nameof(item.Nazev_barvy_AL), item.Nazev_barvy_AL },
                    { nameof(item.Typ_vyplne), item.Typ_vyplne },
                    { nameof(item.Druh_pozice), item.Druh_pozice },
                    { nameof(item.Rozmer_x), item.Rozmer_x },
                    { nameof(item.Rozmer_y), item.Rozmer_y },
                    { nameof(item.Pocet), item.Pocet },
                    { nameof(item.Bezpecnostni_fole), item.Bezpecnostni_fole },
                    { nameof(item.Nalepka), item.Nalepka },
                    { nameof(item.Typ_skla), item.Typ_skla },
                    { nameof(item.Faze), item.Faze },
                    { nameof(item.Kridlo), item.Kridlo },
                    { nameof(item.TrueFalseSystema), item.TrueFalseSystema },
                    { nameof(item.TrueFalseAccoya), item.TrueFalseAccoya },
                    { nameof(item.TrueFalseDecor), item.TrueFalseDecor },
                    { nameof(item.TrueFalseST62), item.TrueFalseST62 },
                    { nameof(item.TrueFalsePasky), item.TrueFalsePasky },
                    { "fixny_kridlo", item.TrueFalseFixniKridlo },
                    { nameof(item.TrueFalseZamek), item.TrueFalseZamek },
                    { nameof(item.TrueFalseFlipper), item.TrueFalseFlipper },
                    { "vlastniPoznamka", item.Vlastni_poznamka },
                    { nameof(item.Nazev_pouziteho_skla), item.Nazev_pouziteho_skla },
                    { nameof(item.Pasek_standard_value), item.Pasek_standard_value },
                    { nameof(item.Pasek_standard_true_false), item.Pasek_standard_true_false },
                    { nameof(item.Pasek_standard_input_visibility), item.Pasek_standard_input_visibility },
                    { nameof(item.Pasek_standard_custom_value_input_value), item.Pasek_standard_custom_value_input_value },
                    { nameof(item.Pasek_vnejsi_value), item.Pasek_vnejsi_value },
                    { nameof(item.Pasek_vnejsi_true_false), item.Pasek_vnejsi_true_false },
                    { nameof(item.Pasek_vnejsi_input_visibility), item.Pasek_vnejsi_input_visibility },
                    { nameof(item.Pasek_vnejsi_custom_value_input_value), item.Pasek_vnejsi_custom_value_input_value },
                    { nameof(item.Pasek_vnitrni_value), item.Pasek_vnitrni_value },
                    { nameof(item.Pasek_vnitrni_true_false), item.Pasek_vnitrni_true_false },
                    { nameof(item.Pasek_vnitrni_input_visibility), item.Pasek_vnitrni_input_visibility },
                    { nameof(item.Pasek_vnitrni_custom_value_input_value), item.Pasek_vnitrni_custom_value_input_value },
                    { nameof(item.Sipka_horni_value), item.Sipka_horni_value },
                    { nameof(item.Sipka_horni_true_false), item.Sipka_horni_true_false },
                    { nameof(item.Sipka_horni_input_visibility), item.Sipka_horni_input_visibility },
                    { nameof(item.Sipka_horni_custom_value_input_value), item.Sipka_horni_custom_value_input_value },
                    { nameof(item.Sipka_dolni_value), item.Sipka_dolni_value },
                    { nameof(item.Sipka_dolni_true_false), item.Sipka_dolni_true_false },
                    { nameof(item.Sipka_dolni_input_visibility), item.Sipka_dolni_input_visibility },
                    { nameof(item.Sipka_dolni_custom_value_input_value), item.Sipka_dolni_custom_value_input_value },
                    { nameof(item.Sprosna_kridla_value), item.Sprosna_kridla_value },
                    { nameof(item.Sprosna_kridla_true_false), item.Sprosna_kridla_true_false },
                    { nameof(item.Sprosna_kridla_input_visibility), item.Sprosna_kridla_input_visibility },
                    { nameof(item.Sprosna_kridla_custom_value_input_value), item.Sprosna_kridla_custom_value_input_value },
                    { nameof(item.Posledni_kridlo_value), item.Posledni_kridlo_value },
                    { nameof(item.Posledni_kridlo_true_false), item.Posledni_kridlo_true_false },
                    { nameof(item.Posledni_kridlo_input_visibility), item.Posledni_kridlo_input_visibility },
                    { nameof(item.Posledni_kridlo_custom_value_input_value), item.Posledni_kridlo_custom_value_input_value },
                    { nameof(item.Kridla_vyplne_value), item.Kridla_vyplne_value },
                    { nameof(item.Kridla_vyplne_true_false), item.Kridla_vyplne_true_false },
                    { nameof(item.Kridla_vyplne_input_visibility), item.Kridla_vyplne_input_visibility },
                    { nameof(item.Kridla_vyplne_custom_value_input_value), item.Kridla_vyplne_custom_value_input_value },
                    { nameof(item.Ramecek_value), item.Ramecek_value },
                    { nameof(item.Ramecek_true_false), item.Ramecek_true_false },
                    { nameof(item.Ramecek_input_visibility), item.Ramecek_input_visibility },
                    { nameof(item.Ramecek_custom_value_input_value), item.Ramecek_custom_value_input_value },
                    { nameof(item.Tesneni_vnitrni_value), item.Tesneni_vnitrni_value },
                    { nameof(item.Tesneni_vnitrni_input_visibility), item.Tesneni_vnitrni_input_visibility },
                    { nameof(item.Tesneni_vnitrni_true_false), item.Tesneni_vnitrni_true_false },
                    { nameof(item.Tesneni_vnitrni_custom_value_input_value), item.Tesneni_vnitrni_custom_value_input_value },
                    { nameof(item.Tesneni_vnejsi_value), item.Tesneni_vnejsi_value },
                    { nameof(item.Tesneni_vnejsi_true_false), item.Tesneni_vnejsi_true_false },
                    { nameof(item.Tesneni_vnejsi_input_visibility), item.Tesneni_vnejsi_input_visibility },
                    { nameof(item.Tesneni_vnejsi_custom_value_input_value), item.Tesneni_vnejsi_custom_value_input_value },
                    { nameof(item.Vypln_value), item.Vypln_value },
                    { nameof(item.Vypln_true_false), item.Vypln_true_false },
                    { nameof(item.Vypln_input_visibility), item.Vypln_input_visibility },
                    { nameof(item.Vypln_custom_value_input_value), item.Vypln_custom_value_input_value },
                    { nameof(item.Vypln_custom_value_input_visibility), item.Vypln_custom_value_input_visibility },
                    { nameof(item.Imported_true), item.Imported_true },
                    { nameof(item.Imported_false), item.Imported_false },
                    { nameof(item.Recalculated_true_false), item.Recalculated_true_false },
                    { "barva_hlavni", item.BarvaDilnaHlavni },
                    { "barva_vnitrek", item.BarvaDilnaVnitrek },
                    { "barva_spodni", item.BarvaDilnaSpodni },
                    { "barva_vnejsi", item.BarvaDilnaVnejsi }
                };

                // The list is saved as a keyed dictionary of entries, the form the loader reads.
                JsonArray.Add(dict);
            }

            // Awaited, so the write and the analysis box refresh start only after every row has
            // been added to JsonArray.
            await SaveDataGridWalStateAndUpdateDisplay();
        }

        /// <summary>
        /// Writes JsonArray to the order row, then refreshes the analysis box. Example: with three
        /// rows, the entries get keys "1", "2" and "3", each value is that row's dictionary
        /// serialized to a JSON string, and the outer dictionary is serialized once more. Numbers
        /// follow list order on each save, so a list that has lost its first row is saved as "1"
        /// and "2".
        /// </summary>
        private async Task SaveDataGridWalStateAndUpdateDisplay()
        {
            // The column is a keyed dictionary of entry strings ("1", "2", ...), the form
            // DataLoadWal reads.
            string serializedJsonArray = JsonModule.SerializeIntoJsonString(JsonArray
                .Select((entry, index) => KeyValuePair.Create((index + 1).ToString(), JsonModule.SerializeIntoJsonString(entry)))
                .ToDictionary());

            // Overwrites the whole vyroba_wal_items value of the row whose id is OrderId.
            await MySQLConnector.WriteRowOnTable(
                MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId,
                "vyroba_wal_items", serializedJsonArray);

            // Reached only after the awaited write completes; if the write throws, the box is not
            // refreshed.
            WriteCurrentStateIntoOrderAnalysisBox();
        }
    }
}
