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
    }
}
