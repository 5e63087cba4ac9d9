using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro Objednavka.xaml
    /// </summary>
    public partial class ObjednavkaOverview : UserControl
    {
    }
}
