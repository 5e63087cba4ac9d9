/*
 * Builds one installation row from a dynamic record: it picks a row colour from the transport
 * field, turns each stored employee login into a full name through awaited MySQL lookups run one
 * after another, and appends the finished model to InstalaceItems only after every lookup has
 * returned.
 */
using Amazon.CognitoIdentityProvider.Model;
using Amazon.DynamoDBv2.DocumentModel;
using Centurion_v1._0.Centurion.Infrastructure;
using Centurion_v1._0.Centurion.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.App;
using MySqlConnector;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for OrderOverview.xaml
    /// </summary>
    public partial class OrderOverview : UserControl
    {
        async void CreateInstalaceItemWithEmployeeNames(dynamic item)
        {
            Brush color = Brushes.Black;
            // A non-empty Doprava marks the row with the green line brush; otherwise it stays
            // black.
            if (item.Doprava != "")
            {
                color = await FetchGreenLineBrush();
            }
            string employees = "";
            object[] employeeLogins = JsonModule.DeserializeIntoDynamicArray(item.Employees.ToString());
            foreach (dynamic login in employeeLogins)
            {
                Dictionary<string, string> row = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName,
                                    MySQLDefaults.mysqlUsersTableName,
                                    "username",
                                    login.ToString().Trim());
                // Each name gets a leading separator, so logins "a","b" give ", A, B" before
                // trimming.
                employees = employees + ", " + row["fullname"];
            }
            // Guarded because Substring(2) on the empty string left by zero logins would throw.
            if (employeeLogins.Any())
            {
                employees = employees.Substring(2);
            }
            InstalaceItems.Add(new InstalaceItemModel {
                Produkt = item.Produkt.ToString(),
                Address = item.Address.ToString(),
                PlannedDateTime = item.PlannedDateTime.ToString(),
                ExpectedTime = item.ExpectedTime.ToString(),
                RealTime = item.RealTime.ToString(),
                EmployeesRaw = employeeLogins,
                Employees = employees,
                MaterialRaw = new object[] { },
                Material = "",
                Doprava = item.Doprava.ToString(),
                RowForegroundColor = color
            });
        }
    }
}
