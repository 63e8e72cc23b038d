// Stand-in for the vendor library DevComponents DotNetBar, which no package registry serves;
// built on Windows Forms with only the members this project calls.
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class Office2007Form : Form
    {
    }

    public class ButtonX : Button
    {
    }

    public class PanelEx : Panel
    {
    }

    public class LabelX : Label
    {
    }
}

namespace DevComponents.DotNetBar.Controls
{
    // The form imports this namespace without using anything from it.
    internal static class NamespacePlaceholder
    {
    }
}
