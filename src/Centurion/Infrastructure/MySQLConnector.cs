using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Centurion_v1._0.Centurion.Infrastructure
{
    /// <summary>
    /// Static helpers that each open their own MySQL connection to the given database, run one
    /// statement and close it. Every value is read back as text (NULL as "", booleans as
    /// "true"/"false"); failures are reported to the main window and never thrown.
    /// </summary>
    public class MySQLConnector
    {
        /// <summary>
        /// Left null by the program, which then connects with the MainWindow statics; set only where
        /// no MainWindow exists (tests).
        /// </summary>
        public static string connectionString;

        private static MySqlConnection ConnectionDetails(string database)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString ?? MainWindowDetails()) { Database = database };
            return new MySqlConnection(builder.ConnectionString);
        }

        private static string MainWindowDetails()
        {
            return new MySqlConnectionStringBuilder { Server = MainWindow.mysqlServer, Port = uint.Parse(MainWindow.mysqlPort), UserID = MainWindow.mysqlUsername, Password = MainWindow.mysqlPassword }.ConnectionString;
        }

        public static async Task<bool> CheckItemExists(string database, string table, string column, string value)
        {
            return (await ReadRows(database, $"SELECT * FROM `{table}` WHERE `{column}` = @value LIMIT 1", value)).Any();
        }

        /// <summary>
        /// Column name to value of the first matching row; null when no row matches or the read fails.
        /// </summary>
        public static async Task<Dictionary<string, string>> ReadRowFromTable(string database, string table, string column, string value)
        {
            return (await ReadRows(database, $"SELECT * FROM `{table}` WHERE `{column}` = @value LIMIT 1", value)).Values.FirstOrDefault();
        }

        /// <summary>
        /// Rows keyed by their id, in id order; empty (never null) when there are none or the read fails.
        /// </summary>
        public static async Task<Dictionary<string, Dictionary<string, string>>> ReadFullTable(string database, string table)
        {
            return await ReadRows(database, $"SELECT * FROM `{table}` ORDER BY `id`", null);
        }

        public static async Task<Dictionary<string, Dictionary<string, string>>> ReadRowsFromTable(string database, string table, string column, string value, string selectColumns)
        {
            return await ReadRows(database, $"SELECT {selectColumns} FROM `{table}` WHERE `{column}` = @value ORDER BY `id`", value);
        }

        /// <summary>
        /// Runs the statement as given; a value, where given, fills its @value parameter.
        /// </summary>
        public static async Task CustomQuery(string database, string query, string value = null)
        {
            await Execute(database, query, value, null);
        }

        /// <summary>
        /// Runs an INSERT and returns the id it generated; 0 when it fails.
        /// </summary>
        public static async Task<int> CustomIncrementalQuery(string database, string query)
        {
            return (int)await Execute(database, query, null, null);
        }

        public static async Task UpdateTableValue(string database, string table, string keyColumn, string keyValue, string column, string newValue)
        {
            await Execute(database, $"UPDATE `{table}` SET `{column}` = @newValue WHERE `{keyColumn}` = @value", keyValue, newValue);
        }

        public static async Task DeleteTableRecord(string database, string table, string keyColumn, string keyValue)
        {
            await Execute(database, $"DELETE FROM `{table}` WHERE `{keyColumn}` = @value", keyValue, null);
        }

        private static async Task<Dictionary<string, Dictionary<string, string>>> ReadRows(string database, string query, string value)
        {
            Dictionary<string, Dictionary<string, string>> rows = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                using (var connection = ConnectionDetails(database))
                {
                    await connection.OpenAsync();
                    using (var command = new MySqlCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@value", value);
                        using (var reader = await command.ExecuteReaderAsync())
                        {
                            while (await reader.ReadAsync())
                            {
                                Dictionary<string, string> row = new Dictionary<string, string>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    object field = reader.GetValue(i);
                                    row[reader.GetName(i)] = field is DBNull ? "" : field is bool flag ? (flag ? "true" : "false") : field.ToString();
                                }
                                rows[row["id"]] = row;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
                NotifyMainWindow("Error", $"Chyba MySQL konektoru: {ex.Message}");
            }
            return rows;
        }

        /// <summary>
        /// Returns the id the statement generated (0 when none or on failure).
        /// </summary>
        private static async Task<long> Execute(string database, string query, string value, string newValue)
        {
            try
            {
                using (var connection = ConnectionDetails(database))
                {
                    await connection.OpenAsync();
                    using (var command = new MySqlCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@value", value);
                        command.Parameters.AddWithValue("@newValue", newValue);
                        await command.ExecuteNonQueryAsync();
                        return command.LastInsertedId;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
                NotifyMainWindow("Error", $"Chyba MySQL konektoru: {ex.Message}");
                return 0;
            }
        }

        /// <summary>
        /// Without WPF (tests) the message stays on the console only.
        /// </summary>
        private static void NotifyMainWindow(string type, string message)
        {
            if (Type.GetType("System.Windows.Application, PresentationFramework") != null)
            {
                NotifyWindow(type, message);
            }
        }

        private static void NotifyWindow(string type, string message)
        {
            if (System.Windows.Application.Current?.MainWindow is MainWindow mainWindow)
            {
                mainWindow.Dispatcher.Invoke(() => mainWindow.HandleNotification(type, message));
            }
        }
    }
}
