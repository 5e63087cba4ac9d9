/*
 * Names of MySQL databases and tables, held as static readonly strings for other classes to
 * reference. Database names come first, four with the app_ prefix and then documents and orders,
 * followed by table names grouped loosely by subject. Nothing here links a table to the database
 * that holds it, so any code using these fields must pair them itself.
 */
namespace Centurion_v1._0
{
    public class MySQLDefaults
    {
        public static readonly string appDefaultsDatabaseName = "app_defaults";
        public static readonly string appIdentitiesDatabaseName = "app_identities";
        public static readonly string appUtilitiesDatabaseName = "app_utilities";
        public static readonly string appWorkflowDatabaseName = "app_workflow";

        public static readonly string documentsDatabaseName = "documents";
        public static readonly string ordersDatabaseName = "orders";

        /// <summary>
        /// Table-name fields hold only the bare table name, with no database prefix, so they must
        /// be qualified with one of the database names above wherever the connection does not
        /// already select that database.
        /// </summary>
        public static readonly string mysqlVyrobaGeneralTableName = "vyroba_general";
        public static readonly string mysqlUsersTableName = "users";
        public static readonly string mysqlCustomersTableName = "customers";
        public static readonly string mysqlActiveOrdersTableName = "active";

        public static readonly string mysqlPrioritiesTableName = "priorities";
        public static readonly string mysqlStatusesTableName = "statuses";
        public static readonly string mysqlNabidkaItemsTableName = "nabidky";
        public static readonly string mysqlObjednavkyItemsTableName = "objednavky";
        public static readonly string mysqlEvidenceContactTypesTableName = "evidence_contact_types";

        public static readonly string mysqlWorkItemTypesTableName = "work_item_types";
        public static readonly string mysqlWorkMachinesTypesTableName = "work_machine_types";
        public static readonly string mysqlMaterialItemTypesTableName = "material_item_types";

        public static readonly string mysqlNewsTableName = "news";
        public static readonly string mysqlNewsArchiveTableName = "news_archive";
    }
}
