/*
 * Drives the personnel-selection window through its own event handlers, called by name. Three
 * users are stored through UserInfoBll before the form opens, so its first load lists them. Each
 * test reads the form's left personnel table and right chosen table through the fixture, or sets
 * the Check column or the query box. It then runs a handler and asserts the rows, database records
 * or messages that result. The REMOVABLE_DRIVES variable decides what the drive scan finds.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using OBMEVAN.Access;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.Model;
using Xunit;

namespace OBMEVAN.Tests
{
    /// <summary>
    /// The window's personnel jobs, through its own handlers.
    /// </summary>
    public class FormTests : IDisposable
    {
        /// <summary>
        /// Built for each test, since xUnit creates a new FormTests per test, and released again in
        /// Dispose.
        /// </summary>
        readonly FormFixture f = new FormFixture();

        public FormTests()
        {
            // The users are added before Open so that the form's first load already holds PINs
            // 1001 to 1003. The second user has no card number.
            UserInfoBll users = new UserInfoBll(MainForm._ia);
            users.Add(new UserInfo { BadgeNumber = "1001", Name = "张三", CardNo = "123456", AccGroup = 1 });
            users.Add(new UserInfo { BadgeNumber = "1002", Name = "Li Si", AccGroup = 1 });
            users.Add(new UserInfo { BadgeNumber = "1003", Name = "王五", CardNo = "7788", AccGroup = 1 });
            f.Open();
        }

        public void Dispose()
        {
            f.Dispose();
        }

        /// <summary>
        /// Both tables are fetched again on every access, so a test sees whatever table the form
        /// holds after a handler refills or replaces it.
        /// </summary>
        DataTable Left => f.Get<DataTable>("m_datatable");
        DataTable Right => f.Get<DataTable>("m_browdatatable");

        static string[] Pins(DataTable table)
        {
            // The PINs are sorted as text, so the assertions do not depend on the order in which
            // handlers append or remove rows.
            return table.Rows.Cast<DataRow>().Select(r => r["PIN"].ToString()).OrderBy(p => p).ToArray();
        }

        void Check(DataTable table, string pin)
        {
            // Check is a text column here and takes the string "True". First throws when no row
            // has the PIN, which fails the test rather than checking nothing.
            table.Rows.Cast<DataRow>().First(r => r["PIN"].ToString() == pin)["Check"] = "True";
        }

        [Fact]
        public void Open_ShowsTheUDiskAndThePersonnel()
        {
            Assert.StartsWith("磁盘容量:", f.Get<Label>("label6").Text);
            Assert.Equal(new[] { "1001", "1002", "1003" }, Pins(Left));
            // This is the same instance, so the grid shows exactly the table the handlers edit.
            Assert.Same(Left, f.Get<GridControl>("gridControl2").DataSource);

            // Clearing the variable makes the rescan find no drive, and the label switches to its
            // no-drive message.
            Environment.SetEnvironmentVariable("REMOVABLE_DRIVES", null);
            f.Run("scanUDisk");
            Assert.Equal("没有检测到U盘", f.Get<Label>("label6").Text);
        }

        [Fact]
        public void Query_FindsByNameAndListsAllForAnEmptySearch()
        {
            // A name fragment that matches only the third stored user leaves just 1003. The empty
            // query that follows lists all three again.
            f.Get<TextBox>("txtQuery").Text = "王";
            f.Run("btn_query_Click");
            Assert.Equal(new[] { "1003" }, Pins(Left));

            f.Get<TextBox>("txtQuery").Text = "";
            f.Run("btn_query_Click");
            Assert.Equal(3, Left.Rows.Count);
        }

        [Fact]
        public void Moves_TakeCheckedRowsAndAllRowsAcrossAndBack()
        {
            Check(Left, "1001");
            Check(Left, "1003");
            f.Run("btn_right_Click");
            Assert.Equal(new[] { "1002" }, Pins(Left));
            Assert.Equal(new[] { "1001", "1003" }, Pins(Right));

            Check(Right, "1003");
            f.Run("btn_left_Click");
            Assert.Equal(new[] { "1002", "1003" }, Pins(Left));

            f.Run("btn_rightAll_Click");
            Assert.Empty(Left.Rows);
            Assert.Equal(3, Right.Rows.Count);
            f.Run("btn_leftAll_Click");
            Assert.Equal(3, Left.Rows.Count);
            Assert.Empty(Right.Rows);
            // No message has appeared yet, because every move so far had rows to take.
            Assert.Empty(f.Messages);

            // At this point no left row is checked and the right table is empty. Each button
            // therefore only adds a message, one per button, in this order.
            f.Run("btn_right_Click");
            f.Run("btn_left_Click");
            Assert.Equal(2, f.Messages.Count);
            Assert.Contains("请选择人", f.Messages[0]);
            Assert.Contains("没有人员信息", f.Messages[1]);
        }

        [Fact]
        public void ClickOnTheCheckCellTogglesItAndDoubleClickMovesTheRow()
        {
            GridView view = f.Get<GridView>("gridUser");
            DataGridView grid = view.GridControl.Controls.OfType<DataGridView>().Single();
            int column = grid.Columns.Cast<DataGridViewColumn>().First(c => c.DataPropertyName == "Check").Index;
            Rectangle cell = grid.GetCellDisplayRectangle(column, 1, false);
            // The handler gets only EventArgs.Empty, so the cursor is placed over the centre of
            // the Check cell of display row 1. That position is the only one the handler can use.
            Cursor.Position = grid.PointToScreen(new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));

            f.Run("gridView4_Click", view, EventArgs.Empty);
            int[] rows = DevExpressHelper.GetCheckedRows(view, "Check");
            // GetCheckedRows returns data-source indexes, so display row 1 is mapped through
            // GetDataSourceRowIndex before the comparison.
            Assert.Equal(new[] { view.GetDataSourceRowIndex(1) }, rows);
            f.Run("gridView4_Click", view, EventArgs.Empty);
            Assert.Empty(DevExpressHelper.GetCheckedRows(view, "Check"));

            // The row is checked a third time, and the double click then moves it to the right,
            // leaving two rows on the left.
            string pin = Left.Rows[rows[0]]["PIN"].ToString();
            f.Run("gridView4_Click", view, EventArgs.Empty);
            f.Run("gridUser_DoubleClick");
            Assert.Equal(new[] { pin }, Pins(Right));
            Assert.Equal(2, Left.Rows.Count);
        }

        [Fact]
        public void DeleteButton_DeletesTheIssuedCardsOfTheCheckedRowsAfterAsking()
        {
            // Each user gets an issued-card record whose id equals its UID, so the ids that remain
            // show whose cards were removed.
            foreach (DataRow user in Left.Rows)
                FormFixture.Exec("insert into personnel_issuecard(id, UserID) values(@p0, @p1)", int.Parse(user["UID"].ToString()), int.Parse(user["UID"].ToString()));
            // Only the second review row is checked. After the Yes answer, the card that
            // disappears is the one of Left row 1.
            DataTable review = new DataTable();
            review.Columns.Add("Check");
            review.Rows.Add("False");
            review.Rows.Add("True");
            f.Get<GridControl>("grd_view").DataSource = review;

            // Answering No at the confirmation leaves all three records in place.
            f.Answer = DialogResult.No;
            f.Click("buttonX1");
            Assert.Equal(3, DbHelperOleDb.Query("select id from personnel_issuecard").Tables[0].Rows.Count);
            f.Answer = DialogResult.Yes;
            f.Click("buttonX1");
            Assert.Equal(new[] { Left.Rows[0]["UID"].ToString(), Left.Rows[2]["UID"].ToString() },
                DbHelperOleDb.Query("select id from personnel_issuecard order by id").Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()));

            // Once no review row is checked, the click ends in the message asking which records to
            // delete.
            review.Rows[1]["Check"] = "False";
            f.Click("buttonX1");
            Assert.Contains("请选择要删除的记录", f.Messages.Last());
        }

        [Fact]
        public void FileType_DatLocksTheNineChoiceAndUUnlocksTen()
        {
            ComboBox type = f.Get<ComboBox>("comBoxFileType");
            // .DAT selects the version 9 choice and disables version 10; .U enables version 10
            // again.
            type.Text = ".DAT";
            f.Run("comBoxFileType_TextChanged");
            Assert.True(f.Get<RadioButton>("rdbFP9").Checked);
            Assert.False(f.Get<RadioButton>("rdbFP10").Enabled);

            type.Text = ".U";
            f.Run("comBoxFileType_TextChanged");
            Assert.True(f.Get<RadioButton>("rdbFP10").Enabled);
        }
    }
}
