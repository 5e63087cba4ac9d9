/*
 * Runs two xUnit checks. The first inserts a user whose orders column is a JSON object from a
 * fresh order's id to a date, then follows that id through UserItemHandler and OrderItemHandler.
 * The second round-trips one contact through JsonModule and needs no database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Centurion_v1._0;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Xunit;

namespace Centurion.Tests
{
    /// <summary>
    /// The parts of the employees and customers screens that run without WPF: a user and his orders
    /// as UserOverview reads them, and a customer's contacts as AddCustomerForm and CustomerOverview
    /// write and read them.
    /// </summary>
    public class CustomersAndEmployeesTests : DatabaseTests
    {
        [Fact]
        public async Task UserOverviewFindsTheUserByUsernameAndHisOrders()
        {
            // A fresh name each run keeps the username lookup from matching a row left by an
            // earlier run.
            string username = "pracovnik" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string orderId = await NewOrder();
            await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName,
                "INSERT INTO `users` (`username`, `fullname`, `status`, `orders`) VALUES (@value, 'Jan Dvořák', 1, '{\"" + orderId + "\":\"14.12.2026\"}');", username);

            var user = await UserItemHandler.GetUserDataByUsername(username);
            // The orders JSON holds exactly one key, the id from NewOrder, so Keys.Single() below
            // finds it.
            var orders = await UserItemHandler.ParseUsersOrders(user["orders"]);

            Assert.Equal("Jan Dvořák", user["fullname"]);
            Assert.Equal("Cedule", (await OrderItemHandler.GetOrderDataById(orders.Keys.Single()))["subject"]);
        }

        [Fact]
        public void CustomerContactsComeBackAsWritten()
        {
            var written = new ContactItemModel("Jan Dvořák", "-", "+420 777 123 456", "jan@firma.cz");
            var contacts = new Dictionary<string, dynamic> { ["1"] = written.ToObjectDictionary(written) };

            // entry.Value is dynamic, so the constructor call is bound at run time and Select
            // yields dynamic items; Cast turns them back into ContactItemModel for Single and the
            // property reads.
            var read = JsonModule.DeserializeIntoDynamicDictionary(JsonModule.SerializeDynamic(contacts))
                .Select(entry => new ContactItemModel(entry.Value)).Cast<ContactItemModel>().Single();

            Assert.Equal(new[] { "Jan Dvořák", "-", "+420 777 123 456", "jan@firma.cz" }, new[] { read.Name, read.JobTitle, read.Phone, read.Email });
        }
    }
}
