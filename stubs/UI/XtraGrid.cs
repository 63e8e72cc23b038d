// Stand-in for the vendor library DevExpress XtraGrid, which no package registry serves;
// built on Windows Forms with only the members this project calls. A GridControl shows its
// DataSource in a DataGridView, one DataGridView column per visible GridColumn of its MainView.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl
    {
        private readonly DataGridView grid;
        private object dataSource;
        private GridView mainView;

        public GridControl()
        {
            ViewCollection = new ViewCollection(this);
            // Unlike DevExpress, whose GridView lets the user edit cells by default, this grid is
            // read-only; values change only through GridView.SetRowCellValue or the bound
            // DataTable.
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = true,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = SystemColors.Window,
            };
            grid.Click += (s, e) => mainView?.RaiseClick(e);
            grid.DoubleClick += (s, e) => mainView?.RaiseDoubleClick(e);
            grid.CellFormatting += OnCellFormatting;
            grid.CellPainting += OnCellPainting;
            grid.DataError += (s, e) => e.ThrowException = false;
            Controls.Add(grid);
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RefreshColumns();
            }
        }

        public GridView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null && !ViewCollection.Contains(value))
                    ViewCollection.Add(value);
                RefreshColumns();
            }
        }

        public ViewCollection ViewCollection { get; }

        internal DataGridView Grid => grid;

        internal void OnViewChanged(GridView view)
        {
            if (view == mainView)
                RefreshColumns();
        }

        // Rebuilds the DataGridView columns from the main view and binds the data source again.
        private void RefreshColumns()
        {
            grid.DataSource = null;
            grid.Columns.Clear();
            if (mainView != null)
            {
                foreach (GridColumn column in mainView.VisibleColumns)
                {
                    DataGridViewColumn c = IsCheckColumn(column)
                        ? new DataGridViewCheckBoxColumn { SortMode = DataGridViewColumnSortMode.NotSortable }
                        : (DataGridViewColumn)new DataGridViewTextBoxColumn { SortMode = DataGridViewColumnSortMode.Automatic };
                    c.Name = column.Name;
                    c.DataPropertyName = column.FieldName;
                    c.HeaderText = string.IsNullOrEmpty(column.Caption) ? column.FieldName : column.Caption;
                    c.FillWeight = Math.Max(1, column.Width);
                    c.Tag = column;
                    grid.Columns.Add(c);
                }
            }
            grid.DataSource = dataSource;
        }

        private bool IsCheckColumn(GridColumn column)
        {
            // A column whose FieldName is "Check" shows check boxes here whatever its data type;
            // DevExpress picks a check editor from ColumnEdit or a bool data type, never from the
            // field name.
            if (column.ColumnEdit is RepositoryItemCheckEdit || column.FieldName == "Check")
                return true;
            DataTable table = dataSource as DataTable;
            return table != null && table.Columns.Contains(column.FieldName)
                && table.Columns[column.FieldName].DataType == typeof(bool);
        }

        // A check column may be bound to text ("True"/"False") or bool values.
        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex >= 0 && grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
            {
                e.Value = GridView.IsTrue(e.Value);
                e.FormattingApplied = true;
            }
        }

        private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (mainView == null || e.ColumnIndex < 0 || !mainView.DrawsCustom(e.RowIndex < 0))
                return;
            GridColumn column = grid.Columns[e.ColumnIndex].Tag as GridColumn;
            bool handled;
            DataGridViewPaintParts content = DataGridViewPaintParts.ContentBackground | DataGridViewPaintParts.ContentForeground;
            // DevExpress skips all default drawing, background included, once a custom-draw
            // handler sets Handled; here the background and borders are painted before the event
            // is raised.
            e.Paint(e.CellBounds, DataGridViewPaintParts.All & ~content);
            if (e.RowIndex < 0)
                handled = mainView.RaiseCustomDrawColumnHeader(new ColumnHeaderCustomDrawEventArgs(column, e.Graphics, e.CellBounds));
            else
                handled = mainView.RaiseCustomDrawCell(new RowCellCustomDrawEventArgs(column, e.RowIndex, e.Value, e.Graphics, e.CellBounds));
            if (!handled)
                e.Paint(e.CellBounds, content);
            e.Handled = true;
        }
    }

    public class ViewCollection : Collection<GridView>
    {
        private readonly GridControl owner;

        internal ViewCollection(GridControl owner)
        {
            this.owner = owner;
        }

        public void AddRange(GridView[] views)
        {
            foreach (GridView view in views)
                if (!Contains(view))
                    Add(view);
        }

        protected override void InsertItem(int index, GridView item)
        {
            item.GridControl = owner;
            base.InsertItem(index, item);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : Component
    {
        private string fieldName = "";
        private string caption = "";
        private string name = "";
        private bool visible = true;
        /// <summary>
        /// In DevExpress a VisibleIndex of -1 hides the column; here only Visible hides it, and
        /// VisibleIndex merely orders the visible columns, with ties kept in collection order.
        /// </summary>
        private int visibleIndex;
        private int width = 75;
        private RepositoryItemCheckEdit columnEdit;

        public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; Changed(); } }
        public string Caption { get { return caption; } set { caption = value ?? ""; Changed(); } }
        public string Name { get { return name; } set { name = value ?? ""; Changed(); } }
        public bool Visible { get { return visible; } set { visible = value; Changed(); } }
        public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; Changed(); } }
        /// <summary>The column's share of the grid's width (columns fill the grid).</summary>
        public int Width { get { return width; } set { width = value; Changed(); } }
        /// <summary>A check edit makes the column a check box column.</summary>
        public RepositoryItemCheckEdit ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }

        internal GridView View { get; set; }

        private void Changed()
        {
            View?.GridControl?.OnViewChanged(View);
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView view;

        internal GridColumnCollection(GridView view)
        {
            this.view = view;
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (GridColumn column in columns)
                Add(column);
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = view;
            base.InsertItem(index, item);
            view.GridControl?.OnViewChanged(view);
        }

        protected override void RemoveItem(int index)
        {
            this[index].View = null;
            base.RemoveItem(index);
            view.GridControl?.OnViewChanged(view);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        internal RowCellCustomDrawEventArgs(GridColumn column, int rowHandle, object cellValue, Graphics graphics, Rectangle bounds)
        {
            Column = column;
            RowHandle = rowHandle;
            CellValue = cellValue;
            Graphics = graphics;
            Bounds = bounds;
        }

        public GridColumn Column { get; }
        public int RowHandle { get; }
        public object CellValue { get; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        /// <summary>Set when the handler drew the cell's content; the background is already drawn.</summary>
        public bool Handled { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);

    public class ColumnHeaderCustomDrawEventArgs : EventArgs
    {
        internal ColumnHeaderCustomDrawEventArgs(GridColumn column, Graphics graphics, Rectangle bounds)
        {
            Column = column;
            Graphics = graphics;
            Bounds = bounds;
        }

        public GridColumn Column { get; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        /// <summary>Set when the handler drew the header's content; the background is already drawn.</summary>
        public bool Handled { get; set; }
    }

    /// <summary>Where a point lies in a grid: the visible row (-1 for none) and the column (null for none).</summary>
    public class GridHitInfo
    {
        internal GridHitInfo(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
    }

    /// <summary>
    /// A view of a GridControl. Row handles are the indexes of the rows as shown (after sorting);
    /// GetDataSourceRowIndex turns one into the index of the row in the bound DataTable.
    /// </summary>
    public class GridView : Component
    {
        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridControl GridControl { get; internal set; }

        public GridColumnCollection Columns { get; }

        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;

        public IList<GridColumn> VisibleColumns =>
            Columns.Where(c => c.Visible).Select((c, i) => new { c, i })
                .OrderBy(x => x.c.VisibleIndex).ThenBy(x => x.i).Select(x => x.c).ToList();

        public int RowCount => Grid?.Rows.Count ?? 0;

        private DataGridView Grid => GridControl != null && GridControl.MainView == this ? GridControl.Grid : null;

        /// <summary>The row and column at a point given in the GridControl's client coordinates.</summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            DataGridView grid = Grid;
            if (grid == null)
                return new GridHitInfo(-1, null);
            DataGridView.HitTestInfo hit = grid.HitTest(point.X - grid.Left, point.Y - grid.Top);
            GridColumn column = hit.ColumnIndex >= 0 ? grid.Columns[hit.ColumnIndex].Tag as GridColumn : null;
            // A point on no data row gives -1 here, whereas DevExpress reports
            // GridControl.InvalidRowHandle, and a negative handle there can be a group row.
            int row = hit.Type == DataGridViewHitTestType.Cell ? hit.RowIndex : -1;
            return new GridHitInfo(row, column);
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            DataRow row = GetDataRow(rowHandle);
            return row != null ? row.Table.Rows.IndexOf(row) : rowHandle;
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            DataRow row = GetDataRow(rowHandle);
            return row != null && row.Table.Columns.Contains(fieldName) ? row[fieldName] : null;
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row != null && row.Table.Columns.Contains(fieldName))
                row[fieldName] = value ?? DBNull.Value;
        }

        public void SelectRow(int rowHandle)
        {
            DataGridView grid = Grid;
            if (grid != null && rowHandle >= 0 && rowHandle < grid.Rows.Count)
                grid.Rows[rowHandle].Selected = true;
        }

        /// <summary>Removes the selected rows' DataRows from the bound DataTable.</summary>
        public void DeleteSelectedRows()
        {
            DataGridView grid = Grid;
            if (grid == null)
                return;
            List<DataRow> rows = grid.SelectedRows.Cast<DataGridViewRow>()
                .Select(r => (r.DataBoundItem as DataRowView)?.Row).Where(r => r != null).ToList();
            foreach (DataRow row in rows)
                row.Table.Rows.Remove(row);
        }

        private DataRow GetDataRow(int rowHandle)
        {
            DataGridView grid = Grid;
            if (grid == null || rowHandle < 0 || rowHandle >= grid.Rows.Count)
                return null;
            return (grid.Rows[rowHandle].DataBoundItem as DataRowView)?.Row;
        }

        internal static bool IsTrue(object value)
        {
            if (value is bool)
                return (bool)value;
            bool b;
            string s = value?.ToString().Trim();
            return s == "1" || (bool.TryParse(s, out b) && b);
        }

        internal void RaiseClick(EventArgs e) => Click?.Invoke(this, e);

        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);

        internal bool DrawsCustom(bool header) => header ? CustomDrawColumnHeader != null : CustomDrawCell != null;

        internal bool RaiseCustomDrawCell(RowCellCustomDrawEventArgs e)
        {
            CustomDrawCell?.Invoke(this, e);
            return e.Handled;
        }

        internal bool RaiseCustomDrawColumnHeader(ColumnHeaderCustomDrawEventArgs e)
        {
            CustomDrawColumnHeader?.Invoke(this, e);
            return e.Handled;
        }
    }
}
