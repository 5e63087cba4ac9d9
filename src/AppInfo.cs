/*
 * Builds a one-line version banner from the static version, build and company fields.
 */
namespace Centurion_v1._0
{
    public class AppInfo
    {
        public static string AppVersion()
        {
            // The private build field is exposed only through this string.
            return $"Centurion v{version} | For Windows 10/11 | {build} Build | {company} solution";
        }


        public static readonly string version = $"1.4.1.250331";

        private static readonly string build = "Development";
        public static readonly string company = "Obnevan";
    }

}
