/*
 * Holds application-wide static values: a storage root path, brushes for red and gray borders and
 * buttons, and the AWS region and identifier strings for sign-in and for a DynamoDB server-details
 * table. All are static readonly and are read directly by other classes, such as WPFConstructors.
 */
using Amazon;
using System.Windows.Media;

namespace Centurion_v1._0
{
    public class AppDefaults
    {
        public static readonly string nasServerPath = "E:\\CenturionTestDirectory";

        public static readonly Brush redBorder = new SolidColorBrush(Color.FromRgb(215, 85, 85));
        /// <summary>
        /// Has the same RGB as redBorder but is a separate brush instance; SetRemoveButton paints
        /// remove buttons with it.
        /// </summary>
        public static readonly Brush RedButton = new SolidColorBrush(Color.FromRgb(215, 85, 85));
        public static readonly Brush grayBorder = new SolidColorBrush(Color.FromRgb(171, 173, 179));
                                                                                                     
        public static readonly RegionEndpoint amazonRegion = RegionEndpoint.EUCentral1;
        public static readonly string amazonPoolId = "YOUR_USER_POOL_ID";
        public static readonly string amazonClientId = "YOUR_APP_CLIENT_ID";
        public static readonly string amazonIdentityPoolId = "YOUR_IDENTITY_POOL_ID";
        public static readonly string amazonServerDetailsTableName = "ServerDetails";
        public static readonly string mysqlAmazonId = "MySQL-MariaDB";
        public static readonly string sftpAmazonId = "SFTP-NAS";   
    }
}
