using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace OBMEVAN.Access
{
    /// <summary>
    /// Check-box columns and export for the form's grids. A check value is true when it is the
    /// bool true or text that reads as true ("True", "1"); the form's tables keep it as text.
    /// </summary>
    public static class DevExpressHelper
    {
        /// <summary>Makes the view's column named columnName a check box column.</summary>
        public static void InitImageList(GridView view, string columnName)
        {
            GridColumn column = FindColumnByName(view, columnName);
            if (column == null)
                return;
            if (column.ColumnEdit == null)
                column.ColumnEdit = new RepositoryItemCheckEdit();
            column.Visible = true;
        }

        /// <summary>
        /// Toggles the check of the row under the mouse when the mouse is on the column bound to
        /// fieldName. sender is the GridView whose Click event was raised.
        /// </summary>
        public static void ClickGridCheckBox(object sender, string fieldName)
        {
            GridView view = sender as GridView;
            if (view == null || view.GridControl == null)
                return;
            GridHitInfo hit = view.CalcHitInfo(view.GridControl.PointToClient(Control.MousePosition));
            if (hit.RowHandle < 0 || hit.Column == null || hit.Column.FieldName != fieldName)
                return;
            bool check = IsChecked(view.GetRowCellValue(hit.RowHandle, fieldName));
            view.SetRowCellValue(hit.RowHandle, fieldName, !check);
            // The header shows whether all rows are checked, so it is drawn again too.
            view.GridControl.Refresh();
        }

        /// <summary>Draws the cell of the check column named columnName as a check box.</summary>
        public static void CustomDrawCell(object sender, RowCellCustomDrawEventArgs e, string columnName)
        {
            if (e.Column == null || e.Column.Name != columnName)
                return;
            DrawCheckBox(e.Graphics, e.Bounds, IsChecked(e.CellValue));
            e.Handled = true;
        }

        /// <summary>
        /// Draws the header of the check column named columnName as a check box that is checked
        /// when every row is checked.
        /// </summary>
        public static void CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e, string columnName)
        {
            GridView view = sender as GridView;
            if (view == null || e.Column == null || e.Column.Name != columnName)
                return;
            bool all = view.RowCount > 0;
            for (int i = 0; all && i < view.RowCount; i++)
                all = IsChecked(view.GetRowCellValue(i, e.Column.FieldName));
            DrawCheckBox(e.Graphics, e.Bounds, all);
            e.Handled = true;
        }

        /// <summary>
        /// The indexes, in the bound DataTable's Rows, of the rows whose fieldName value is
        /// checked, in the order the grid shows them. Empty when none is checked.
        /// </summary>
        public static int[] GetCheckedRows(GridView view, string fieldName)
        {
            List<int> rows = new List<int>();
            for (int i = 0; i < view.RowCount; i++)
            {
                if (IsChecked(view.GetRowCellValue(i, fieldName)))
                    rows.Add(view.GetDataSourceRowIndex(i));
            }
            return rows.ToArray();
        }

        public static void OutData(GridControl grid, string fileName)
        {
            OutData(grid.MainView, fileName);
        }

        /// <summary>
        /// Saves the view's visible columns, except check box columns, and its rows as text to a
        /// file the user picks, proposing fileName: comma-separated for .csv, tab-separated for
        /// .txt and .xls (which a spreadsheet opens as text).
        /// </summary>
        public static void OutData(GridView view, string fileName)
        {
            if (view == null)
                return;
            string path;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = fileName;
                dialog.Filter = "Excel (*.xls)|*.xls|CSV (*.csv)|*.csv|Text (*.txt)|*.txt";
                dialog.AddExtension = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                path = dialog.FileName;
            }
            bool csv = string.Equals(Path.GetExtension(path), ".csv", StringComparison.OrdinalIgnoreCase);
            // Check box columns only mark rows for the form's actions; they are not data.
            List<GridColumn> columns = view.VisibleColumns.Where(c => !(c.ColumnEdit is RepositoryItemCheckEdit)).ToList();
            StringBuilder text = new StringBuilder();
            text.AppendLine(JoinFields(columns.Select(c => string.IsNullOrEmpty(c.Caption) ? c.FieldName : c.Caption), csv));
            for (int i = 0; i < view.RowCount; i++)
            {
                int row = i;
                text.AppendLine(JoinFields(columns.Select(c => Convert.ToString(view.GetRowCellValue(row, c.FieldName))), csv));
            }
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
        }

        private static string JoinFields(IEnumerable<string> fields, bool csv)
        {
            if (!csv)
                return string.Join("\t", fields.Select(f => (f ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ')));
            return string.Join(",", fields.Select(f =>
            {
                f = f ?? "";
                return f.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + f.Replace("\"", "\"\"") + "\"" : f;
            }));
        }

        private static GridColumn FindColumnByName(GridView view, string columnName)
        {
            return view.Columns.FirstOrDefault(c => c.Name == columnName);
        }

        private static bool IsChecked(object value)
        {
            if (value is bool)
                return (bool)value;
            bool b;
            string s = Convert.ToString(value).Trim();
            return s == "1" || (bool.TryParse(s, out b) && b);
        }

        private static void DrawCheckBox(Graphics g, Rectangle bounds, bool check)
        {
            const int size = 13;
            Rectangle box = new Rectangle(bounds.X + (bounds.Width - size) / 2, bounds.Y + (bounds.Height - size) / 2, size, size);
            ControlPaint.DrawCheckBox(g, box, check ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
        }
    }
}
