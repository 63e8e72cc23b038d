// Stand-in for the vendor library DevExpress XtraTab, which no package registry serves;
// built on Windows Forms with only the members this project calls.
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabControl : TabControl
    {
    }

    public class XtraTabPage : TabPage
    {
    }
}
