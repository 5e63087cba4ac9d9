using System;
using System.Threading.Tasks;
using Centurion_v1._0;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Infrastructure;
using Xunit;

namespace Centurion.Tests
{
    /// <summary>
    /// What the offers, the news and the application settings rest on outside WPF: the taxed price,
    /// the news' visible flag and the completed-item colour, against the MariaDB that .ci/run loads
    /// with db/schema.sql. (The documents list reaches only SFTP through MainWindow's settings.)
    /// </summary>
    public class DocumentsOffersNewsTests : DatabaseTests
    {
        [Fact]
        public void OfferTaxedPriceAddsTheTaxPercentage()
        {
            double taxed = TaxesCalculationsHandler.CalculateTaxedPrice(1000, 21);
            Assert.Equal(1210, taxed);
            Assert.Equal(210, taxed - 1000);
        }

        [Fact]
        public async Task NewsVisibleFlagWrittenAsDigitsReadsBackAsBoolean()
        {
            string db = MySQLDefaults.appUtilitiesDatabaseName, news = MySQLDefaults.mysqlNewsTableName;
            string id = (await MySQLConnector.CustomIncrementalQuery(db,
                "INSERT INTO `news` (`id`, `date`, `text`, `author`, `visible`) VALUES (NULL, '14.12.2026 12:00:00', 'Dílna zavřena', 'admin', '1');")).ToString();
            Assert.True(Convert.ToBoolean((await MySQLConnector.ReadRowFromTable(db, news, "id", id))["visible"]));

            await MySQLConnector.UpdateTableValue(db, news, "id", id, "visible", "0");
            Assert.False(Convert.ToBoolean((await MySQLConnector.ReadRowFromTable(db, news, "id", id))["visible"]));

            await MySQLConnector.DeleteTableRecord(db, news, "id", id);
            Assert.Null(await MySQLConnector.ReadRowFromTable(db, news, "id", id));
        }

        [Fact]
        public async Task CompletedItemColourIsStoredAsRgb()
        {
            var row = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appDefaultsDatabaseName, MySQLDefaults.mysqlVyrobaGeneralTableName, "id", "VyrobaCompletedItem");
            string[] rgb = row["value"].Split(',');
            Assert.Equal(3, rgb.Length);
            Assert.All(rgb, part => Assert.InRange(int.Parse(part), 0, 255));
        }
    }
}
