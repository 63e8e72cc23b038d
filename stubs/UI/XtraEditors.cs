// Stand-in for the vendor library DevExpress XtraEditors, which no package registry serves;
// built on Windows Forms with only the members this project calls.
using System.ComponentModel;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Marks a grid column as a check box column (see GridColumn.ColumnEdit).</summary>
    public class RepositoryItemCheckEdit : Component
    {
    }
}
