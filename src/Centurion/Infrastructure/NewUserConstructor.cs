/*
 * Builds the settings dictionary for a new user, holding the single key TestSettings with the
 * string value "false".
 */
using System.Collections.Generic;

namespace Centurion_v1._0.Centurion.Infrastructure
{
    class NewUserConstructor
    {
        public static Dictionary<string, string> BuildDefaultSettings()
        {
            var settings = new Dictionary<string, string>
            {
                {"TestSettings", "false" },

            };

            return settings;

        }
    }   
}
