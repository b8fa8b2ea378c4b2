using System.Windows.Controls;

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// The UserControl base of the editor's views (the console remote views derive from it).
    /// </summary>
    public class RsUserControl : UserControl
    {
    } // LORVIVIO.Editor.Controls.RsUserControl {Class}
} // LORVIVIO.Editor.Controls {Namespace}
