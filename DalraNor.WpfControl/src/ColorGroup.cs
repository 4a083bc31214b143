using System.Windows.Controls;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// Owner type of the SelectColor routed event that ConfirmGroup registers.
    /// </summary>
    public class ColorGroup : UserControl
    {
    }
}
