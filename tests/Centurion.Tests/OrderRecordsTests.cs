/*
 * Each database test makes its own order with NewOrder, writes through OrderItemHandler or
 * MySQLConnector and reads the row back with GetOrderDataById, so no two tests touch the same
 * order. The last test reads only rows that the loaded database already holds.
 */
using System.Threading.Tasks;
using Centurion_v1._0;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Infrastructure;
using Xunit;

namespace Centurion.Tests
{
    /// <summary>
    /// An order's history, chat and status as OrderOverview writes them and reads them back, against
    /// the MariaDB that .ci/run loads with db/schema.sql.
    /// </summary>
    public class OrderRecordsTests : DatabaseTests
    {
        [Fact]
        public async Task HistoryAndChatRecordsComeBackWithTheUsersId()
        {
            string orderId = await NewOrder();
            // Records are given the username but store the user's id, so the expected text is
            // built from admin's id.
            string adminId = (await UserItemHandler.GetUserDataByUsername("admin"))["id"];

            await OrderItemHandler.CreateHistoryRecord(orderId, "admin", "Změna statusu");
            await OrderItemHandler.CreateChatRecord(orderId, "admin", "Hotovo | dnes");

            var order = await OrderItemHandler.GetOrderDataById(orderId);
            Assert.Equal(new[] { adminId + " | Změna statusu" }, JsonModule.DeserializeIntoDictionary(order["history"]).Values);
            // The pipe inside the message is dropped and both spaces around it stay, so the only "
            // | " left is the one after the id.
            Assert.Equal(new[] { adminId + " | Hotovo  dnes" }, JsonModule.DeserializeIntoDictionary(order["chat"]).Values);
        }

        [Fact]
        public async Task HistoryAndChatKeepEveryRecordFromANullColumnAndWithinOneSecond()
        {
            string orderId = await NewOrder();
            // The JSON text null reads back as no dictionary, so the records below must start a
            // new one.
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, "UPDATE `active` SET `history` = 'null', `chat` = 'null' WHERE `id` = @value;", orderId);

            await OrderItemHandler.CreateHistoryRecord(orderId, "admin", "Změna statusu");
            await OrderItemHandler.CreateHistoryRecord(orderId, "admin", "Změna priority");
            await OrderItemHandler.CreateChatRecord(orderId, "admin", "Hotovo");
            await OrderItemHandler.CreateChatRecord(orderId, "admin", "Předáno");

            var order = await OrderItemHandler.GetOrderDataById(orderId);
            // Two entries each show that neither the null column nor two records written within
            // the same second lost an entry.
            Assert.Equal(2, JsonModule.DeserializeIntoDictionary(order["history"]).Count);
            Assert.Equal(2, JsonModule.DeserializeIntoDictionary(order["chat"]).Count);
        }

        [Fact]
        public async Task StatusAndPriorityChangesAreStored()
        {
            string orderId = await NewOrder();
            await OrderItemHandler.UpdateOrderStatus(orderId, "3");
            await OrderItemHandler.UpdateOrderPriority(orderId, "1");

            var order = await OrderItemHandler.GetOrderDataById(orderId);
            // Values come back as text, because ReadRows turns every field into a string.
            Assert.Equal("3", order["status"]);
            Assert.Equal("1", order["priority"]);
        }

        [Fact]
        public async Task ReadsGiveTextRowsInIdOrderAndNullForNoRow()
        {
            var priorities = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName);
            // ReadFullTable keys rows by id in id order; the loaded priorities are ids 1 to 5.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, priorities.Keys);

            var admin = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", "admin");
            Assert.Equal("true", admin["status"]);
            // A boolean field reads as "true" and a NULL reads as ""; a username with no row gives
            // null, not an empty row.
            Assert.Equal("", admin["permission_access"]);
            Assert.Null(await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", "nikdo"));
        }
    }
}
