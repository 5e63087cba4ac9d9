using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Controls;
using System.Dynamic;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro Nabidka.xaml
    /// </summary>
    public partial class NabidkaOverview : UserControl
    {

    }
}
