using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0
{
    /// <summary>
    /// Declares the class with no members, so it holds no values.
    /// </summary>
    public class SFTPDefaults
    {

       

    }
}
