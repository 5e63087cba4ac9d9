using System.Threading.Tasks;
using Centurion_v1._0;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion.Tests
{
    /// <summary>
    /// Tests against the MariaDB that .ci/run loads with db/schema.sql and db/user.sql; the program
    /// itself connects with the server details it reads at sign-in.
    /// </summary>
    public abstract class DatabaseTests
    {
        protected DatabaseTests()
        {
            MySQLConnector.connectionString = "Server=127.0.0.1;User ID=centurion;Password=centurion";
        }

        /// <summary>
        /// A new order "Cedule" of a new customer, so that the orders list finds its customer; returns the order's id.
        /// </summary>
        protected static async Task<string> NewOrder()
        {
            return (await MySQLConnector.CustomIncrementalQuery(MySQLDefaults.ordersDatabaseName,
                "INSERT INTO `" + MySQLDefaults.appIdentitiesDatabaseName + "`.`" + MySQLDefaults.mysqlCustomersTableName + "` (`name`, `status`) VALUES ('Reklama s.r.o.', TRUE);" +
                "INSERT INTO `active` (`customer`, `status`, `priority`, `subject`) VALUES (LAST_INSERT_ID(), 1, 2, 'Cedule');")).ToString();
        }
    }
}
