/*
 * Lets an operator pick users and write them, with device access data, to a removable drive so
 * devices can import them. A query fills m_datatable with one row per user. Four move handlers
 * shift rows between m_datatable and m_browdatatable, and each move flips the user's id in
 * m_userTempList. The export handler finds the drive and then either writes one folder of .u files
 * per access device through the ...ToU helpers or calls userToDat and templateToDat with the drive
 * root. The query must run before the move buttons have anything to move, and the .u path writes
 * users only when m_browdatatable has rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.Model;
using OBMEVAN.ConfigManager;
using OBMEVAN.Utils;

namespace OBMEVAN.Access
{
    /// <summary>
    /// udisk数据导出界面
    /// </summary>
    public partial class ACCESSManagement : Office2007Form
    {
        /// <summary>
        /// 查询用户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_query_Click(object sender, EventArgs e)
        {
            // The trimmed box text goes to GetUserListByWhere unchanged, as the filter for the
            // user query.
            string str_where = txtQuery.Text.Trim();

            // Clearing first makes each query replace the list rather than add to it; only rows
            // go, the columns stay. If the query returns null, the cleared table is not rebound,
            // so the grid keeps whatever binding it had.
            m_datatable.Clear();

            DataSet ds = this.UDisk.GetUserListByWhere(str_where);
            if (ds != null)
            {
                // Only the first table of the set is read; with zero rows the emptied table is
                // still bound below.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = this.m_datatable.NewRow();
                        // Column 0 gets USERID and column 1 Badgenumber; the move handlers later
                        // parse column 0 with int.Parse for m_userTempList, so the value stored
                        // here must be numeric for a move to succeed.
                        dr[1] = dt.Rows[i]["Badgenumber"].ToString();
                        dr[0] = dt.Rows[i]["USERID"].ToString();
                        dr[2] = dt.Rows[i]["name"].ToString();
                        dr[3] = dt.Rows[i]["cardno"].ToString();
                        // A start date that converts to an empty string (as DBNull does) or to "0"
                        // is stored as the string "0"; any other value is cast straight to
                        // DateTime before setTime formats it, so it must actually hold a DateTime.
                        if (dt.Rows[i]["acc_startdate"].ToString() != "" && dt.Rows[i]["acc_startdate"].ToString() != "0")
                        {
                            dr[4] = setTime(((DateTime)dt.Rows[i]["acc_startdate"]));
                        }
                        else
                        {
                            dr[4] = "0";
                        }
                        // Same rule for the end date, stored in column 5.
                        if (dt.Rows[i]["acc_enddate"].ToString() != "" && dt.Rows[i]["acc_enddate"].ToString() != "0")
                        {
                            dr[5] = setTime(((DateTime)dt.Rows[i]["acc_enddate"]));
                        }
                        else
                        {
                            dr[5] = "0";
                        }
                        // Columns 6 and 10 are fixed at 0 for every queried user.
                        dr[6] = 0;
                        // An empty or "0" group becomes "1", so every listed row carries a nonzero
                        // group; for example a DBNull AccGroup converts to an empty string and is
                        // then replaced by "1".
                        dr[7] = dt.Rows[i]["AccGroup"].ToString();
                        if (dr[7].ToString() == "" || dr[7].ToString() == "0")
                        {
                            dr[7] = "1";
                        }
                        // password, privilege and TimeZones each pass through setZero before they
                        // are stored in columns 8, 9 and 11.
                        dr[8] = setZero(dt.Rows[i]["password"].ToString());
                        dr[9] = setZero(dt.Rows[i]["privilege"].ToString());
                        dr[10] = 0;
                        // Column 11 is filled only here: every move handler copies columns 0 to
                        // 10, so rows they create, in either table, leave column 11 unset.
                        dr[11] = setZero(dt.Rows[i]["TimeZones"].ToString());

                        m_datatable.Rows.Add(dr);
                    }
                }

                // Binding happens even when no rows came back, so the grid shows the emptied list.
                gridControl2.DataSource = m_datatable;
            }
        }
        /// <summary>
        /// 鼠标双击进行选取人员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridUser_DoubleClick(object sender, EventArgs e)
        {
            // isDouble only silences the "select a user" and "no data" warnings in
            // btn_right_Click. It is reset right after, so a button click still warns.
            // btn_right_Click catches exceptions itself, so the reset line is reached.
            this.isDouble = true;
            this.btn_right_Click(sender, e);
            this.isDouble = false;
        }
        /// <summary>
        /// 全部选取人员
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_rightAll_Click(object sender, EventArgs e)
        {
           
            // Every listed row is moved, whether or not it is checked.
            try
            {
                if (m_datatable.Rows.Count > 0)
                {
                    for (int i = 0; i < m_datatable.Rows.Count; i++)
                    {
                        // Columns 0 to 10 are copied as strings; column 11 is not carried into
                        // m_browdatatable.
                        DataRow dr = m_browdatatable.NewRow();
                        dr[0] = this.m_datatable.Rows[i][0].ToString();
                        dr[1] = m_datatable.Rows[i][1].ToString();
                        dr[2] = m_datatable.Rows[i][2].ToString();
                        dr[3] = m_datatable.Rows[i][3].ToString();
                        dr[4] = this.m_datatable.Rows[i][4].ToString();
                        dr[5] = this.m_datatable.Rows[i][5].ToString();
                        dr[6] = this.m_datatable.Rows[i][6].ToString();

                        dr[7] = this.m_datatable.Rows[i][7].ToString();
                        dr[8] = this.m_datatable.Rows[i][8].ToString();
                        dr[9] = this.m_datatable.Rows[i][9].ToString();
                        dr[10] = this.m_datatable.Rows[i][10].ToString();
                        // The row is added before its id is parsed. A non-numeric id therefore
                        // leaves this row in m_browdatatable, the catch shows the message, and
                        // m_datatable is not cleared.
                        m_browdatatable.Rows.Add(dr);
                        // m_userTempList is toggled: an id not yet listed is added and a listed
                        // one is removed. For example, id 5 moved right is added, and moving it
                        // back left in btn_left_Click removes it again.
                        if (!m_userTempList.Contains(int.Parse(dr[0].ToString())))
                        {
                            m_userTempList.Add(int.Parse(dr[0].ToString()));
                        }
                        else
                        {
                            int index= m_userTempList.IndexOf(int.Parse(dr[0].ToString()));
                            m_userTempList.RemoveAt(index);
                        }
                    }
                    // All rows now sit in m_browdatatable, so m_datatable is emptied in one step
                    // instead of by marking rows.
                    m_datatable.Rows.Clear();
                    grd_brow.DataSource = this.m_browdatatable;
                }
                else
                {
                    // Reached when there is nothing to move; no rows change.
                    SysDialogs.ShowWarningMessage(ShowMsgInfos.GetInfo("SNoUser", "没有人员数据"));
                }
            }
            catch (Exception ex)
            {
                SysDialogs.ShowWarningMessage(ex.Message);
            }
        }
        /// <summary>
        /// 选取人员（单个）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_right_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_datatable.Rows.Count > 0)
                {
                    // The returned ints are used as row indexes into gridUser's DataSource table
                    // and are bounds-checked against m_datatable's row count.
                    int[] row = DevExpressHelper.GetCheckedRows(gridUser, "Check");

                    // Only the first index is checked here, and each later one is checked inside
                    // the loop. When nothing usable is checked and the call came from a double
                    // click, nothing happens and no warning appears.
                    if (row != null && row.Length > 0 && row[0] >= 0 && row[0] < m_datatable.Rows.Count)
                    {
                        for (int i = 0; i < row.Length; i++)
                        {
                            // The checked row is matched to m_datatable by its PIN value, not by
                            // its index, and every m_datatable row with that PIN is moved.
                            DataRow dgrow = ((DataTable)gridUser.GridControl.DataSource).Rows[row[i]];
                            if (row[i] >= 0 && row[i] < m_datatable.Rows.Count)
                            {
                                for (int j = 0; j < m_datatable.Rows.Count; j++)
                                {
                                    if (dgrow["PIN"].ToString() == m_datatable.Rows[j]["PIN"].ToString())
                                    {
                                        // Columns 0 to 10 are copied as strings. Column 0 of the
                                        // source row is then set to -1 instead of removing the
                                        // row, so the indexes from GetCheckedRows still point at
                                        // the same rows for the rest of the loop.
                                        DataRow dr = m_browdatatable.NewRow();
                                        dr[0] = this.m_datatable.Rows[j][0].ToString();
                                        dr[1] = m_datatable.Rows[j][1].ToString();
                                        dr[2] = m_datatable.Rows[j][2].ToString();
                                        dr[3] = m_datatable.Rows[j][3].ToString();
                                        dr[4] = this.m_datatable.Rows[j][4].ToString();
                                        dr[5] = this.m_datatable.Rows[j][5].ToString();
                                        dr[6] = this.m_datatable.Rows[j][6].ToString();

                                        dr[7] = this.m_datatable.Rows[j][7].ToString();
                                        dr[8] = this.m_datatable.Rows[j][8].ToString();
                                        dr[9] = this.m_datatable.Rows[j][9].ToString();
                                        dr[10] = this.m_datatable.Rows[j][10].ToString();
                                        m_browdatatable.Rows.Add(dr);
                                        //删除已选人员
                                        m_datatable.Rows[j][0] = -1;
                                        // Same toggle as in btn_rightAll_Click. dr[0] still holds
                                        // the real id because it was copied before column 0 became
                                        // -1.
                                        if (!m_userTempList.Contains(int.Parse(dr[0].ToString())))
                                        {
                                            m_userTempList.Add(int.Parse(dr[0].ToString()));
                                        }
                                        else
                                        {
                                            int index = m_userTempList.IndexOf(int.Parse(dr[0].ToString()));
                                            m_userTempList.RemoveAt(index);
                                        }

                                    }

                                }

                            }
                        }
                        // Marked rows are removed only after all checked indexes are handled,
                        // because removing during the loop would shift indexes still waiting to be
                        // used. The i-- re-reads the slot a removal shifted into: with -1 in rows
                        // 1 and 2, removing row 1 moves old row 2 into slot 1, which the next pass
                        // re-checks.
                        for (int i = 0; i < m_datatable.Rows.Count; i++)
                        {
                            if (m_datatable.Rows[i][0].ToString() == "-1")
                            {
                                m_datatable.Rows.RemoveAt(i);
                                i--;
                            }
                        }


                        // The chosen-users grid is rebound so the newly added rows show.
                        grd_brow.DataSource = this.m_browdatatable;
                    }
                    else if (this.isDouble != true)
                    {
                        // isDouble != true keeps the double-click path quiet when nothing valid is
                        // checked.
                        SysDialogs.ShowWarningMessage(ShowMsgInfos.GetInfo("SSelectOneData", "请选择人"));
                    }
                }
                else if (this.isDouble != true)
                {
                    SysDialogs.ShowWarningMessage(ShowMsgInfos.GetInfo("SNoData", "没有数据"));
                }
            }
            catch (Exception ex)
            {
                SysDialogs.ShowWarningMessage(ex.Message);
            }
        }
        /// <summary>
        /// 取消人员（单个）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_left_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_browdatatable.Rows.Count > 0)
                {
                    // Same checked-row lookup as in btn_right_Click, but on grd_browview and
                    // checked against m_browdatatable's row count.
                    int[] row = DevExpressHelper.GetCheckedRows(this.grd_browview, "Check");
                    if (row != null && row.Length > 0 && row[0] >= 0 && row[0] < m_browdatatable.Rows.Count)
                    {
                        for (int i = 0; i < row.Length; i++)
                        {
                            if (row[i] >= 0 && row[i] < m_browdatatable.Rows.Count)
                            {
                                // Values are copied as objects rather than as strings, so the row
                                // returns to m_datatable with whatever types m_browdatatable
                                // holds; column 11 is left unset.
                                DataRow dgrow = ((DataTable)grd_browview.GridControl.DataSource).Rows[row[i]];
                                DataRow dr = m_datatable.NewRow();
                                dr[0] = dgrow[0];
                                dr[1] = dgrow[1];
                                dr[2] = dgrow[2];
                                dr[3] = dgrow[3];
                                dr[4] = dgrow[4];
                                dr[5] = dgrow[5];
                                dr[6] = dgrow[6];

                                dr[7] = dgrow[7];
                                dr[8] = dgrow[8];
                                dr[9] = dgrow[9];
                                dr[10] = dgrow[10];
                                m_datatable.Rows.Add(dr);

                                // Every chosen row with the same PIN is set to -1 in column 0, and
                                // the sweep after the loop removes them. One checked row therefore
                                // removes all chosen rows sharing its PIN but adds only one row
                                // back.
                                for (int j = 0; j < m_browdatatable.Rows.Count; j++)
                                {
                                    if (m_browdatatable.Rows[j]["PIN"].ToString() == dgrow["PIN"].ToString())
                                    {
                                        m_browdatatable.Rows[j][0] = -1;
                                    }
                                }


                                // The toggle reads the other way round here, remove if present and
                                // otherwise add, but it has the same effect: each move flips
                                // whether the id is in m_userTempList.
                                if (m_userTempList.Contains(int.Parse(dr[0].ToString())))
                                {
                                    int index = m_userTempList.IndexOf(int.Parse(dr[0].ToString()));
                                    m_userTempList.RemoveAt(index);
                                }
                                else
                                {
                                    m_userTempList.Add(int.Parse(dr[0].ToString()));
                                }
                            }
                        }

                        // The same deferred sweep as in btn_right_Click, with the same i-- step
                        // after each removal.
                        for (int i = 0; i < m_browdatatable.Rows.Count; i++)
                        {
                            if (m_browdatatable.Rows[i][0].ToString() == "-1")
                            {
                                m_browdatatable.Rows.RemoveAt(i);
                                i--;
                            }
                        }


                        // The first remaining chosen row is selected; when none remain, SelectRow
                        // is skipped.
                        if (m_browdatatable.Rows.Count > 0)
                        {
                            this.grd_browview.SelectRow(0);
                        }
                    }
                    else
                    {
                        SysDialogs.ShowWarningMessage(ShowMsgInfos.GetInfo("SSelectOneUserData", "请选择人员"));
                    }
                }
                else
                {
                    SysDialogs.ShowWarningMessage(ShowMsgInfos.GetInfo("SNoUser", "没有人员信息"));
                }
            }
            catch (Exception ex)
            {
                SysDialogs.ShowWarningMessage(ex.Message);
            }
        }
        /// <summary>
        /// 全部取消（人员）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_leftAll_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_browdatatable.Rows.Count > 0)
                {
                    // Every chosen row goes back to m_datatable as strings from columns 0 to 10,
                    // and each id is flipped in m_userTempList along the way.
                    for (int i = 0; i < m_browdatatable.Rows.Count; i++)
                    {
                        DataRow dr = m_datatable.NewRow();
                        dr[0] = this.m_browdatatable.Rows[i][0].ToString();
                        dr[1] = this.m_browdatatable.Rows[i][1].ToString();
                        dr[2] = this.m_browdatatable.Rows[i][2].ToString();
                        dr[3] = this.m_browdatatable.Rows[i][3].ToString();
                        dr[4] = this.m_browdatatable.Rows[i][4].ToString();
                        dr[5] = this.m_browdatatable.Rows[i][5].ToString();
                        dr[6] = this.m_browdatatable.Rows[i][6].ToString();

                        dr[7] = this.m_browdatatable.Rows[i][7].ToString();
                        dr[8] = this.m_browdatatable.Rows[i][8].ToString();
                        dr[9] = this.m_browdatatable.Rows[i][9].ToString();
                        dr[10] = this.m_browdatatable.Rows[i][10].ToString();
                        m_datatable.Rows.Add(dr);
                        if (m_userTempList.Contains(int.Parse(dr[0].ToString())))
                        {
                            int index = m_userTempList.IndexOf(int.Parse(dr[0].ToString()));
                            m_userTempList.RemoveAt(index);
                        }
                        else
                        {
                            m_userTempList.Add(int.Parse(dr[0].ToString()));
                        }
                    }
                    // Clearing waits until the whole copy loop has finished. If an id fails to
                    // parse partway through, the catch runs instead, m_browdatatable keeps all its
                    // rows, and m_datatable keeps the copies made so far.
                    m_browdatatable.Rows.Clear();
                }
                else
                {
                    SysDialogs.ShowWarningMessage(ShowMsgInfos.GetInfo("SNoUser", "没有人员信息"));
                }
            }
            catch (Exception ex)
            {
                SysDialogs.ShowWarningMessage(ex.Message);
            }
        }
        /// <summary>
        /// 下一步导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonX2_Click(object sender, EventArgs e)
        {
            // The first removable drive whose name does not start with "A" is used, for example
            // "E:\". The loop stops at that first match, so with two removable drives only the one
            // listed first is written.
            string drive = "";

            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {
                if (d.DriveType == DriveType.Removable)
                {
                    //排除软驱
                    if (!d.Name.Substring(0, 1).Equals("A"))
                    {
                        drive = d.Name;
                        break;
                    }
                }
            }
            // With no removable drive, the wait window is never shown and no files are touched.
            if (drive == "")
            {
                SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("UDiskNotDetected", "找不到U盘设备"));
                return;
            }

            // Every exit after this point calls m_wait.HideEx: the early return for no devices,
            // the normal end and the catch.
            m_wait.ShowEx();
            try
            {

                int result;
                string Str_TDesc;

                //返回打开的文件的流
                FileStream fs;
                // The ".U" choice writes one folder per access device. Any other text exports only
                // users and templates through the Dat helpers, given the drive root.
                if (this.comBoxFileType.Text == ".U")
                {
                    string Str_tabledescfile = "tabledesc.u";
                    string Str_optionfile = "options.u";
                    string Str_userfile = "user.u";
                    // Str_templatefile is declared outside the device loop and changes only when a
                    // table description names one of the two template keys. A device naming
                    // neither gets the previous device's file name, or templatev10.u if it is the
                    // first device.
                    string Str_templatefile = "templatev10.u";
                    string Str_timezonefile = "timezone.u";
                    string Str_userauthorizefile = "userauthorize.u";
                    string Str_holidayfile = "holiday.u";

                    //2014-12-24新加功能
                    string Str_firstcardfile = "firstcard.u";
                    string Str_inoutfuncfile = "inoutfun.u";
                    string Str_multicardfile = "multimcard.u";
                    // The devices taken are those listed in acc_levelset_door_group whose type is
                    // ACCESS, ACCESS_2D or ParkingArea. An empty result stops the export before
                    // any folder or file is created.
                    MachinesBll bll = new MachinesBll(MainForm.ConnectionString);
                    //从设备管理中获取设备数据。and 是权限控制的的设备列表。包括了这些数据。
                    List<Machines> list = bll.GetModelList("id in(select distinct  accdoor_device_id from acc_levelset_door_group order by accdoor_device_id) and (device_type = " 
                        + (int)DeviceTypeName.ACCESS 
                        + " or device_type ="
                        +(int)DeviceTypeName.ACCESS_2D
                        +" or device_type ="
                        +(int)DeviceTypeName.ParkingArea + ")");//门禁设备本身就是权限可以管理的设备
                    if (list == null || list.Count == 0)
                    {
                        m_wait.HideEx();
                        SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("SNoneAuthorityUdisk", "所选的用户，未进行权限分配，请先给用户分配权限"));
                        return;
                    }
                    else
                    {
                        for (int index = 0; index < list.Count; index++)
                        {
                            #region 设备基本数据

                            int machinetype = list[index].device_type;

                            int deviceid = list[index].MachineNumber;

                            string deviceName = list[index].device_name;

                            string serialnum = list[index].sn;

                            string Str_firmver = list[index].FirmwareVersion;

                            #endregion //设备基本数据
                            // The folder name is the drive root plus the device number, so drive
                            // "E:\" and MachineNumber 3 give "E:\3_udata". Two devices with the
                            // same MachineNumber share one folder, and tabledesc.u from the later
                            // device replaces the earlier one's.
                            string Str_filename = drive + deviceid.ToString() + "_udata";

                            //在U盘上创建导出的目录
                            Directory.CreateDirectory(Str_filename);

                            // Both Directory.CreateDirectory and DirectoryInfo.Create succeed when
                            // the folder already exists, so repeat exports reuse it.
                            DirectoryInfo info = new DirectoryInfo(Str_filename);
                            info.Create();

                            // The trailing separator lets each file name below be appended
                            // directly.
                            Str_filename += "\\";

                            // hashlist and isFp10 are fields, so they are reset for each device;
                            // otherwise the previous device's keys and template flag would carry
                            // over.
                            hashlist.Clear();
                            isFp10 = false;
                            #region 开始导出
                             // utabledesc holds the device's table description as bytes. It is
                             // decoded with the system default code page and split on '\n', and
                             // each non-empty line is stored under the text before its first '='.
                             // A line without '=' makes IndexOf return -1 and Substring throw,
                             // which ends the whole export in the catch.
                             string[] tabledesc = System.Text.Encoding.Default.GetString(list[index].utabledesc).Split('\n');
                            foreach (string desc in tabledesc)
                            {
                                if (desc != "" && desc != null)
                                {
                                    int i = desc.IndexOf('=');
                                    string key = desc.Substring(0, i);
                                    this.hashlist.Add(key, desc);
                                    // A key matching tabledesc_fd[5] or tabledesc_fd[6] chooses
                                    // the template format and file; if both appear, the later line
                                    // wins.
                                    if (key == tabledesc_fd[5])
                                    {
                                        isFp10 = true;
                                        Str_templatefile = "templatev10.u";
                                    }
                                    else if (key == tabledesc_fd[6])
                                    {
                                        isFp10 = false;
                                        Str_templatefile = "template.u";
                                    }
                                }
                            }

                            // A device whose template format differs from the rdbFP10 choice is
                            // skipped without any message.
                            if (isFp10 == rdbFP10.Checked)
                            {
                                /*把表描述写入文件*/

                                if (this.hashlist.Count == 0)
                                {
                                    // With an empty description the device is reported by number,
                                    // and the loop moves on to the next device.
                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SPleaseDownloadTableDescribes", "请先到设备下载表描述") + "(" + deviceid + ")");
                                    continue;
                                }

                                // The raw description bytes are written unchanged, and
                                // FileMode.Create replaces any older tabledesc.u.
                                using (fs = new FileStream(Str_filename + Str_tabledescfile, FileMode.Create))
                                {
                                    fs.Write(list[index].utabledesc, 0, list[index].utabledesc.Length);
                                    fs.Flush();
                                }
                                // Once the using block has disposed the stream, fs is cleared. The
                                // options text built next puts type, number, name, serial and
                                // firmware on CRLF-separated lines, and every line after the first
                                // begins with a space.
                                fs = null;

                                //options
                                Str_TDesc = "MachineType=" + machinetype + "\r\n DeviceID=" + deviceid
                                            + "\r\n DeviceName=" + deviceName + "\r\n SN=" + serialnum
                                            + "\r\n FirmVer=" + Str_firmver;
                                //把数据写入option文件
                                optionToU(Str_filename + Str_optionfile, Str_TDesc);

                                if (this.hashlist.Count > 0)
                                {

                                    //user 
                                    if (this.m_browdatatable.Rows.Count > 0)
                                    {

                                        // Progress shows the share of devices already handled, so
                                        // index 2 of 4 devices shows 50; it reaches 100 only after
                                        // the loop.
                                        m_wait.ShowProgress(index * 100 / list.Count);
                                        // userToU gets the device and the template flag. A result
                                        // above 0 other than 1000 counts as success, while 1000, 0
                                        // or less count as failure.
                                        result = userToU(Str_filename + Str_userfile, list[index], this.isFp10);

                                        if (result > 0)
                                        {
                                            if (result == 1000)
                                            {
                                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserFailed", "用户导出失败") + "(" + deviceid + ")");
                                            }
                                            else
                                            {
                                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserFinish", "用户导出完成"));

                                                // The exports below run only after users succeed, in
                                                // this order, and each reports its own outcome; one
                                                // failing does not stop the next. The last three
                                                // calls report nothing, and their results are not
                                                // checked.
                                                result = userauthorizeToU(Str_filename + Str_userauthorizefile);
                                                if (result > 0)
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserAuthorFinish", "用户权限导出完成"));
                                                }
                                                else
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserAuthorFailed", "用户权限导出失败"));
                                                }

                                                // The template file name and isFp10 both come from
                                                // this device's table description.
                                                result = templateToU(Str_filename + Str_templatefile, this.isFp10);
                                                if (result > 0)
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserTemplateFinish", "用户指纹数据导出完成"));
                                                }
                                                else
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserTemplateFailed", "用户指纹数据导出失败"));
                                                }

                                                result = timezoneToU(Str_filename + Str_timezonefile);
                                                if (result > 0)
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportTimezoneFinish", "时间段导出完成"));
                                                }
                                                else
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportTimezoneFailed", "时间段导出失败"));
                                                }

                                                result = holidayToU(Str_filename + Str_holidayfile);
                                                if (result > 0)
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportHolidaysFinish", "节假日导完成"));
                                                }
                                                else
                                                {
                                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportHolidaysFailed", "节假日导出失败"));
                                                }

                                                //2014-12-24新加功能 首卡常开
                                                firstcardToU(Str_filename + Str_firstcardfile);
                                                //2014-12-24新加功能 多重卡
                                                multimcardToU(Str_filename + Str_multicardfile);
                                                //2014-12-24新加功能 火警开、关门时设置
                                                inoutfunToU(Str_filename + Str_inoutfuncfile);
                                            
                                            
                                            }
                                        }
                                        else
                                        {
                                            m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserFailed", "用户导出失败"));
                                        }
                                    }
                                    else
                                    {
                                        // With no chosen users, only tabledesc.u and options.u are
                                        // written for this device.
                                        m_wait.ShowInfos(ShowMsgInfos.GetInfo("NoData", "没有数据导出") + "(" + deviceid + ")");
                                    }

                                }
                                else
                                {
                                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("SPleaseDownloadTableDescribes", "请先到设备下载表描述") + "(" + deviceid + ")");
                                }
                            }
                            #endregion

                        }
                    }
                }
                else
                {
                    //没有选择U格式

                    //user
                    result = userToDat(drive);

                    // Templates are written only if userToDat returns above 0; progress jumps to
                    // 50 between the two steps.
                    if (result > 0)
                    {

                        m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserFinish", "用户导出完成"));

                        m_wait.ShowProgress((50));

                        //template
                        result = templateToDat(drive);
                        if (result > 0)
                        {
                            m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserTemplateFinish", "用户指纹数据导出完成"));
                        }
                        else
                        {
                            m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserTemplateFailed", "用户指纹数据导出失败"));
                        }

                    }
                    else
                    {
                        m_wait.ShowInfos(ShowMsgInfos.GetInfo("SUdataExportUserFailed", "用户导出失败"));
                    }
                }

                // Reached after all devices or both Dat steps, so the bar ends full whatever each
                // step reported.
                m_wait.ShowProgress(100);
                m_wait.HideEx();
            }
            catch (Exception ex)
            {
                // A failure such as a read-only or full drive closes the wait window and is shown.
                m_wait.HideEx();
                SysDialogs.ShowWarningMessage(ex.Message);
            }
        }

        private void btnX2_Click(object sender, EventArgs e)
        {
            // The name is the current year, two-digit month, day, hour and minute, then the
            // seconds without padding, so 7 seconds adds "7" and 17 seconds adds "17".
            string strFileName = DateTime.Now.Year + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00") + DateTime.Now.Second;
            // grd_brow, the chosen-users grid, is handed to OutData together with that time-based
            // name.
            DevExpressHelper.OutData(this.grd_brow, strFileName);
        }

    }
}
