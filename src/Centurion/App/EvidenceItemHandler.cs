/*
 * Writes evidence for one order into the active orders table. UploadEvidenceZarizeni turns a list
 * of checkbox panels into a tag-to-flag dictionary, serializes it with JsonModule and stores it in
 * evidence_vyroba_machines. UploadEvidenceNotes stores free text in evidence_notes. Both build an
 * UPDATE statement by string concatenation, pass each value and the order id through
 * EscapeSqlValue, and send it to MySQLConnector.CustomQuery against the orders database.
 */
using Centurion_v1._0.Centurion.Infrastructure;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.App
{
    public class EvidenceItemHandler
    {
        public static async Task UploadEvidenceZarizeni(string OrderId, List<UIElement> list)
        {
            var dict = new Dictionary<string, string>();

            foreach (UIElement element in list)
            {
                // Each element must be a StackPanel with a Tag. Any other element makes stackpanel
                // null, and the child loop then throws; a repeated Tag makes dict.Add throw.
                var stackpanel = element as StackPanel;
                string value = "false";

                // A panel becomes "true" if any CheckBox child is checked, and an indeterminate
                // (null) box counts as unchecked. Example: panels tagged A (checked) and B
                // (unchecked) give A→"true" and B→"false".
                foreach (UIElement child in stackpanel.Children)
                {
                    if (child is CheckBox)
                    {
                        if (((CheckBox)child).IsChecked == true)
                        {
                            value = "true";
                        }
                    }
                }

                dict.Add(stackpanel.Tag.ToString(), value.ToLower());
            }

            var jsonString = JsonModule.SerializeDictionary(dict);
            var sqlQuery = "UPDATE `" + MySQLDefaults.mysqlActiveOrdersTableName + "` SET `evidence_vyroba_machines` = '" + EscapeSqlValue(jsonString) + "' WHERE `" + MySQLDefaults.mysqlActiveOrdersTableName + "`.`id` = '" + EscapeSqlValue(OrderId) + "';";

            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, sqlQuery);
        }

        public static async Task UploadEvidenceNotes(string OrderId, string notes)
        {
            var sqlQuery = "UPDATE `" + MySQLDefaults.mysqlActiveOrdersTableName + "` SET `evidence_notes` = '" + EscapeSqlValue(notes) + "' WHERE `" + MySQLDefaults.mysqlActiveOrdersTableName + "`.`id` = '" + EscapeSqlValue(OrderId) + "';";

            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, sqlQuery);
        }

        /// <summary>
        /// Doubles each backslash, then each single quote, and turns null into an empty string.
        /// Example: O'Brien\x becomes O''Brien\\x.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
