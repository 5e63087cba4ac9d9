using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for BasicForm.xaml
    /// </summary>
    public partial class BasicForm : UserControl
    {
        /// <summary>
        /// Has no logic of its own; the content comes entirely from the XAML.
        /// </summary>
        public BasicForm()
        {
            InitializeComponent();
        }

    }
}
