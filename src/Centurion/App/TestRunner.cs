/*
 * Provides RunTheTest, an async void method with an empty body, so calling it does nothing.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Infrastructure;
using System.Windows;

namespace Centurion_v1._0.Centurion.App
{
    public class TestRunner
    {
        public static async void RunTheTest()
        {
        }
    }
}
