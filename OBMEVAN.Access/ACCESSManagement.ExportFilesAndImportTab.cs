/*
 * Writes device data files to a removable drive and reads them back into the application. The
 * export methods build tab-separated "name=value" text from a table description held in hashlist.
 * They pass that text to ProtocolDataToBuffer and write the bytes it fills, or they create empty
 * or plain-text files. btnX1_Click scans each device folder on the first removable drive and
 * reloads hashlist from that folder's tabledesc.u. It parses the folder's .u files into per-device
 * tables, stores them in hashUpdate under "serial_kind" keys and lists the merged user rows.
 * btnX3_Click then hands those stored tables and the checked users to the save methods, so it
 * depends on an earlier btnX1_Click run.
 */
using System;
using System.Windows.Forms;
using System.IO;
using DevComponents.DotNetBar;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.Model;
using OBMEVAN.Utils;
using OBMEVAN.ConfigManager;
using System.Data;
using OBMEVAN.Framework;
using System.Collections.Generic;

namespace OBMEVAN.Access
{
    /// <summary>
    /// U盘管理功能窗体
    /// </summary>
    public partial class ACCESSManagement : Office2007Form
    {
        //生成U盘用户数据文件
        public int templateToU(string upath, bool isFp10)
        {
            // Any exception is swallowed and the method returns 0. This includes a missing column,
            // or a description part without '=', where IndexOf returns -1 and Substring throws.
            try
            {
                string tbdesc = "";
                // The description is chosen by key: tabledesc_fd[5] when isFp10 is true,
                // tabledesc_fd[6] otherwise. If no key matches, tbdesc stays empty, Split yields a
                // single element, and the field loops below add nothing.
                foreach (System.Collections.DictionaryEntry de in hashlist)
                {
                    if (isFp10)
                    {
                        if (de.Key.ToString() == tabledesc_fd[5])
                        {
                            tbdesc = de.Value.ToString();
                        }
                    }
                    else
                    {
                        if (de.Key.ToString() == tabledesc_fd[6])
                        {
                            tbdesc = de.Value.ToString();
                        }
                    }
                }
                // As btnX1_Click fills hashlist, each value is the whole description line, so
                // desc[0] holds the table key and the loops start at index 1. Every later part
                // must contain '=', and its text before '=' is used as a column name.
                string[] desc = tbdesc.Split(',');
                // t collects every row as one text, with fields separated by tabs and the last
                // field of a row ending in "\t\r\n". For example, parts Pin, Size and Template
                // give "Pin=1\tSize=512\tTemplate=abc\t\r\n".
                string t = "";

                // A null table skips both branches and reaches the final return of 0.
                if (m_Templatetable != null)
                {
                    if (m_Templatetable.Rows.Count > 0)
                    {
                        using (FileStream fs = new FileStream(upath, FileMode.Create, FileAccess.Write))
                        {
                            for (int i = 0; i < m_Templatetable.Rows.Count; i++)
                            {
                                // skipRow is cleared when the row's last part is reached, so a
                                // skipped row does not affect the next one.
                                bool skipRow = false;
                                for (int j = 1; j < desc.Length; j++)
                                {
                                    string fieldName = desc[j].Substring(0, desc[j].IndexOf('='));
                                    if (j != (desc.Length - 1))
                                    {
                                        if (!skipRow)
                                        {
                                            if (fieldName.ToLower() == "template")
                                            {
                                                // An empty Template value is written as 0 rather
                                                // than as an empty value.
                                                if (m_Templatetable.Rows[i]["Template"].ToString() == "")
                                                {
                                                    t += fieldName + "=" + 0 + "\t";
                                                }
                                                else
                                                {
                                                    t += fieldName + "=" + m_Templatetable.Rows[i]["template"] + "\t";
                                                }
                                            }
                                            else if (fieldName.ToLower() == "size")
                                            {
                                                // A Size of zero or less sets skipRow, so the row's
                                                // remaining parts, including the line-ending last
                                                // one, are not appended. Convert.ToInt32 throws on
                                                // an empty, DBNull or non-numeric Size, which ends
                                                // the whole export with 0.
                                                if (Convert.ToInt32(m_Templatetable.Rows[i]["Size"]) <= 0)
                                                {
                                                    skipRow = true;
                                                    continue;
                                                }
                                                else
                                                {
                                                    t += "Size" + "=" + m_Templatetable.Rows[i]["Size"].ToString() + "\t";
                                                }
                                            }
                                            else if (fieldName.ToLower() == "pin")
                                            {
                                                t += fieldName + "=" + m_Templatetable.Rows[i]["Pin"] + "\t";
                                            }
                                            else
                                            {
                                                // Any other part reads the column with the same
                                                // name, so a part with no matching column throws and
                                                // the method returns 0.
                                                t += fieldName + "=" + m_Templatetable.Rows[i][fieldName] + "\t";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The last part is the one that writes the line ending.
                                        // When the row was skipped, it only clears skipRow.
                                        if (skipRow)
                                        {
                                            skipRow = false;
                                            continue;
                                        }

                                        if (fieldName.ToLower() == "template")
                                        {
                                            if (m_Templatetable.Rows[i]["Template"].ToString() == "")
                                            {
                                                t += fieldName + "=" + 0 + "\t\r\n";
                                            }
                                            else
                                            {
                                                t += fieldName + "=" + m_Templatetable.Rows[i]["Template"] + "\t\r\n";
                                            }
                                        }
                                        else
                                        {
                                            t += fieldName + "=" + m_Templatetable.Rows[i][fieldName] + "\t\r\n";
                                        }
                                    }
                                }
                            }
                            // This is a 1 MiB working buffer. ProtocolDataToBuffer receives a
                            // reference to its first byte, and the returned count is how many
                            // leading bytes are copied out and written.
                            Byte[] data = new Byte[1024 * 1024];
                            int len = 0;
                            // The table key passed here is chosen by the same isFp10 test that
                            // picked tbdesc, so the description and the key refer to the same
                            // entry.
                            string str1 = tabledesc_fd[6];
                            if (isFp10)
                            {
                                str1 = tabledesc_fd[5];
                            }
                            // A length of zero or less means nothing was encoded, so the file just
                            // created is closed and deleted instead of being left empty.
                            len = ProtocolDataToBuffer(ref data[0], t, tbdesc, str1);
                            if (len > 0)
                            {
                                Byte[] buf1 = new Byte[len];
                                System.Array.Copy(data, buf1, len);
                                fs.Write(buf1, 0, buf1.Length);
                            }
                            else
                            {
                                fs.Close();
                                File.Delete(upath);
                            }

                            // This branch returns 1 whether the bytes were written or the file was
                            // deleted.
                            fs.Close();
                            return 1;
                        }
                    }
                    else
                    {
                        // When the table has no rows, one header-only line is built: every field
                        // name followed by '=' with no value, for example
                        // "Pin=\tSize=\tTemplate=\t\r\n".
                        FileStream fs2 = new FileStream(upath, FileMode.Create, FileAccess.Write);
                        Byte[] dataa = new Byte[1024 * 1024];
                        int lenn = 0;
                        for (int j = 1; j < desc.Length; j++)
                        {
                            string fieldName = desc[j].Substring(0, desc[j].IndexOf('='));
                            if (j != (desc.Length - 1))
                            {
                                t += fieldName + "=" + "\t";
                            }
                            else
                            {
                                t += fieldName + "=" + "\t\r\n";
                            }
                        }
                        string strr = tabledesc_fd[6];
                        if (isFp10)
                        {
                            strr = tabledesc_fd[5];
                        }
                        // The returned length is reduced by desc.Length, the number of
                        // comma-separated parts, before use. With 4 parts, a returned 100 leaves
                        // 96 bytes to write. Unlike the branch above, this one returns 1 only when
                        // bytes were written and 0 when the file was deleted.
                        lenn = ProtocolDataToBuffer(ref dataa[0], t, tbdesc, strr) - desc.Length;
                        if (lenn > 0)
                        {
                            Byte[] buf1 = new Byte[lenn];
                            System.Array.Copy(dataa, buf1, lenn);
                            fs2.Write(buf1, 0, buf1.Length);
                            fs2.Close();
                            return 1;
                        }
                        else
                        {
                            fs2.Close();
                            File.Delete(upath);
                        }
                        fs2.Close();
                        return 0;
                    }
                }
            }
            catch
            { }

            // This is reached when m_Templatetable is null or when an exception was caught.
            return 0;
        }

        //生成节假日数据文件
        public int holidayToU(string upath)
        {
            // Any previous file is removed first, so the check below normally passes and the file
            // is rebuilt from UDisk.getHolidayAll.
            if (File.Exists(upath))
            {
                File.Delete(upath);
            }
            if (!File.Exists(upath))
            {
                DataSet ds = UDisk.getHolidayAll();
                // A null DataSet falls through to the final return of 0 without creating a file.
                if (ds != null)
                {//有数据时
                    string tbdesc = "";
                    foreach (System.Collections.DictionaryEntry de in hashlist)
                    {
                        // tbdesc is the stored line whose key equals tabledesc_fd[2], and it is
                        // passed to ProtocolDataToBuffer. The holiday lines themselves use the
                        // fixed field names Holiday, HolidayType and Loop.
                        if (de.Key.ToString() == tabledesc_fd[2])
                        {
                            tbdesc = de.Value.ToString();
                        }
                    }
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        FileStream fs = null;
                        try
                        {
                            string[] desc = tbdesc.Split(',');
                            string t = "";
                            fs = new FileStream(upath, FileMode.Create, FileAccess.Write);
                            DataTable dt = ds.Tables[0];
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // A range whose end date is later than its start becomes one line
                                // per day, both ends included. A range from day D to D+2 gives
                                // three lines with the same HolidayType and Loop. A range ending
                                // on or before its start gives one line for the start date.
                                if (Convert.ToDateTime(dt.Rows[i]["start_date"]).Date < Convert.ToDateTime(dt.Rows[i]["end_date"]).Date)
                                {
                                    for (DateTime dtime = Convert.ToDateTime(dt.Rows[i]["start_date"]).Date; dtime <= Convert.ToDateTime(dt.Rows[i]["end_date"]).Date; dtime = dtime.AddDays(1))
                                    {
                                        t += "Holiday" + "=" + setTime(dtime) + "\t";
                                        t += "HolidayType" + "=" + dt.Rows[i]["holiday_type"] + "\t";
                                        t += "Loop" + "=" + dt.Rows[i]["loop_by_year"] + "\t\r\n";
                                    }
                                }
                                else
                                {
                                    // This branch casts start_date directly, so a value that is
                                    // not a DateTime throws and is caught below with a return of
                                    // 0.
                                    t += "Holiday" + "=" + setTime((DateTime)dt.Rows[i]["start_date"]) + "\t";
                                    t += "HolidayType" + "=" + dt.Rows[i]["holiday_type"] + "\t";
                                    t += "Loop" + "=" + dt.Rows[i]["loop_by_year"] + "\t\r\n";
                                }
                            }
                            Byte[] data = new Byte[1024 * 1024];
                            int len = 0;
                            len = ProtocolDataToBuffer(ref data[0], t, tbdesc, tabledesc_fd[2]);
                            if (len > 0)
                            {
                                Byte[] buf1 = new Byte[len];
                                // Only the first len bytes are copied, so the file receives just
                                // the filled part of the buffer.
                                for (int j = 0; j < len; j++)
                                {
                                    buf1[j] = data[j];
                                }
                                fs.Write(buf1, 0, buf1.Length);
                                fs.Close();
                                return 1;
                            }
                            else
                            {
                                fs.Close();
                                File.Delete(upath);
                                return 0;
                            }
                        }
                        catch
                        {
                            // On any failure the stream is closed if it was opened, and the method
                            // returns 0.
                            if (fs != null)
                                fs.Close();
                            return 0;
                        }
                    }
                    else
                    {
                        // With no holiday rows, a header line with empty values is still written,
                        // and the file is kept whatever the length. The method returns 1 only when
                        // the length is positive.
                        FileStream fs1 = new FileStream(upath, FileMode.Create, FileAccess.Write);
                        Byte[] data = new Byte[1024 * 1024];
                        int len = 0;
                        string t = "Holiday=" + "\t" + "HolidayType=" + "\t" + "Loop=" + "\t\r\n";
                        len = ProtocolDataToBuffer(ref data[0], t, tbdesc, tabledesc_fd[2]);
                        Byte[] buf1 = new Byte[len];
                        for (int j = 0; j < len; j++)
                        {
                            buf1[j] = data[j];
                        }
                        try
                        {
                            fs1.Write(buf1, 0, buf1.Length);
                        }
                        finally
                        {
                            fs1.Close();

                        }
                        if (len > 0)
                        {
                            return 1;
                        }
                    }
                }
            }
            return 0;
        }

        //生成首卡开门文件
        public int firstcardToU(string upath)
        {
            // An existing file is left untouched and reported as success; otherwise an empty file
            // is created. This method and the two below produce only empty files.
            if (File.Exists(upath))
            {
                return 1;
            }
            if (!File.Exists(upath))
            {
                FileStream fs = new FileStream(upath, FileMode.Create, FileAccess.Write);
                fs.Close();
                return 1;
            }
            return 0;
        }
        //生成多卡开门文件
        public int multimcardToU(string upath)
        {
            // Same behaviour as firstcardToU: it keeps an existing file or creates an empty one,
            // returning 1 in either case.
            if (File.Exists(upath))
            {
                return 1;
            }
            if (!File.Exists(upath))
            {
                FileStream fs = new FileStream(upath, FileMode.Create, FileAccess.Write);
                fs.Close();
                return 1;
            }
            return 0;
        }
        //生成反潜设置文件
        public int inoutfunToU(string upath)
        {
            // Same behaviour as firstcardToU: it keeps an existing file or creates an empty one,
            // returning 1 in either case.
            if (File.Exists(upath))
            {
                return 1;
            }
            if (!File.Exists(upath))
            {
                FileStream fs = new FileStream(upath, FileMode.Create, FileAccess.Write);
                fs.Close();
                return 1;
            }
            return 0;
        }
        //普通设置
        public int optionToU(string upath, string optionData)
        {
            // FileMode.Create replaces any existing file. The text is written in Encoding.Default,
            // the system's default encoding. Exceptions from opening or writing are not caught,
            // and the method returns 1 whenever it finishes.
            FileStream fs = new FileStream(upath, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
            sw.Write(optionData);
            sw.Close();
            fs.Close();
            return 1;
        }
        private void ACCESSManagement_Load(object sender, EventArgs e)
        {
            // Selects the first file type when the list has entries, then fills the user grid
            // through BindUserData.
            if (comBoxFileType.Items.Count > 0)
                comBoxFileType.SelectedIndex = 0;

            BindUserData();
        }

        private void gridView4_Click(object sender, EventArgs e)
        {
            // Clicks are handed to DevExpressHelper.ClickGridCheckBox together with the Check
            // column name.
            DevExpressHelper.ClickGridCheckBox(sender, "Check");
        }

        private void gridView4_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Only the Check column's cells get custom drawing through the helper.
            if (e.Column != null && e.Column.FieldName == "Check")
            {
                DevExpressHelper.CustomDrawCell(sender, e, e.Column.Name);
            }
        }

        private void gridView4_CustomDrawColumnHeader(object sender, DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventArgs e)
        {
            // Only the Check column's header is custom-drawn through the helper.
            if (e.Column != null && e.Column.FieldName == "Check")
            {
                DevExpressHelper.CustomDrawColumnHeader(sender, e, e.Column.Name);
            }
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the first returned index is range-checked before the confirmation question
                // is shown.
                int[] intRows = DevExpressHelper.GetCheckedRows(gridView4, "check");
                if (intRows != null && intRows.Length > 0 && intRows[0] >= 0 && intRows[0] < m_datatable.Rows.Count)
                {
                    if (OBMEVAN.Utils.SysDialogs.ShowQuestionMessage(ShowMsgInfos.GetInfo("SIsDeleteData", "确定要删除选定的记录?"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        for (int i = 0; i < intRows.Length; i++)
                        {
                            // Each index is checked again, and the first out-of-range index stops
                            // the loop, so checked rows after it are not deleted.
                            if (intRows[i] < 0 || intRows[i] >= m_datatable.Rows.Count)
                                break;
                            // The row's first column is parsed as an integer and passed to
                            // bll.Delete. A non-integer value throws and is shown in the warning
                            // below.
                            bll.Delete(int.Parse(m_datatable.Rows[intRows[i]][0].ToString()));
                        }
                    }
                }
                else
                {
                    OBMEVAN.Utils.SysDialogs.ShowWarningMessage(ShowMsgInfos.GetInfo("SSelectDeleteData", "请选择要删除的记录"));
                }
            }
            catch (Exception ex)
            {
                OBMEVAN.Utils.SysDialogs.ShowWarningMessage(ex.Message);
            }
        }

        //选择U盘数据
        private void btnX1_Click(object sender, EventArgs e)
        {
            try
            {
                string upath = "";
                DriveInfo[] drives = DriveInfo.GetDrives();
                // All tables are cleared first, so each import starts from empty data. dataSource
                // takes m_userData's column layout without its rows.
                m_userData.Clear();
                m_Templatetable.Clear();
                holidayTable.Clear();
                m_TimezoneTable.Clear();
                m_Userauthorize.Clear();
                dataSource = m_userData.Copy();
                foreach (DriveInfo drive in drives)
                {
                    // The first removable drive whose name does not start with "A" is used, and
                    // later removable drives are ignored.
                    if (drive.DriveType == DriveType.Removable && (!drive.Name.Substring(0, 1).Equals("A")))
                    {
                        upath = drive.Name; break;
                    }
                }
                if (upath == "")
                {
                    OBMEVAN.Utils.SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("UDiskNotDetected", "找不到U盘设备"));
                    return;
                }
                // Each entry at the drive root is treated as one device folder. The text of its
                // name before the first '_' is taken as the device serial; a name without '_'
                // gives the whole name.
                List<FileSystemInfo> filelist = ListFolderFiles(new DirectoryInfo(upath));
                m_wait.ShowEx();

                hashUpdate.Clear();
                dev_list.Clear();
                for (int i = 0; i < filelist.Count; i++)
                {
                    // Progress is the integer percentage of folders started. With 3 folders it
                    // shows 0, 33 and 66, then 100 after StartImport.
                    m_wait.ShowProgress(i * 100 / filelist.Count);
                    string path1 = string.Empty;
                    string path = filelist[i].FullName;
                    //将下分的文件名中的SN加到集合中

                    string[] split = filelist[i].Name.Split('_');
                    string sn = split[0];
                    if (!dev_list.Contains(sn))
                    {
                        dev_list.Add(sn);
                    }
                    //加载每个设备下的表描述信息
                    hashlist.Clear();
                    // hashlist is cleared per folder, so descriptions come only from this device's
                    // tabledesc.u, and templateToU and holidayToU later read the last folder's
                    // entries. Each non-empty line is stored whole under the text before its first
                    // '='. A line without '=' makes Substring throw, which ends the whole scan in
                    // the catch below.
                    path1 = path + @"\tabledesc.u";
                    if (File.Exists(path1))
                    {
                        string line = "";
                        using (StreamReader sr = new StreamReader(path1))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (!string.IsNullOrEmpty(line))
                                {
                                    int index = line.IndexOf('=');
                                    string key = line.Substring(0, index);
                                    hashlist.Add(key, line);
                                }
                            }
                        }
                    }

                    // Without a description file, or with one holding only empty lines, the
                    // folder's data files are not read.
                    if (hashlist.Count == 0)
                    {
                        m_wait.ShowInfos(ShowMsgInfos.GetInfo("SPleaseDownloadTableDescribes", "请先到设备下载表描述") + "(" + sn + ")");//如果该设备下没有表描述那么就下一个设备
                        continue;
                    }
                    // Each device gets its own copies of the empty tables, so the tables stored in
                    // hashUpdate do not share rows across devices.
                    DataTable userTable = m_userData.Copy();

                    DataTable templateTable = m_Templatetable.Copy();

                    DataTable deviceHolidayTable = holidayTable.Copy();

                    DataTable FaceTable = m_FaceTable.Copy();

                    //枚举文件
                    List<FileInfo> list = ListFiles(new DirectoryInfo(path));//加载每个设备下的U盘文件
                    // Files are matched by exact name, and other names are ignored. A GetUData
                    // result above zero counts as success.
                    for (int j = 0; j < list.Count; j++)
                    {
                        int isUserdata = 0, isTemplatedata = 0, isholidaydata = 0;
                        path = list[j].FullName;
                        if (list[j].Name == "user.u")
                        {
                            isUserdata = GetUData(path, userTable, "user");
                            // The no-data notice depends only on the row count, so it can appear
                            // alongside either the success or the failure message.
                            if (userTable.Rows.Count <= 0)
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("NoDate", "没有数据导入"));
                            }
                            if (isUserdata > 0)
                            {
                                // Entries are keyed "serial_kind". btnX3_Click later splits on '_'
                                // to recover both parts. A second folder of the same serial
                                // replaces the first one's table.
                                hashUpdate[sn + "_user"] = userTable;
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportUserFinish", "用户导入完成") + "(" + sn + ")");
                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportUserFaided", "用户导入失败") + "(" + sn + ")");
                            }
                        }
                        else if (list[j].Name == "template.u")
                        {
                            isTemplatedata = GetUData(path, templateTable, "template");
                            if (isTemplatedata > 0)
                            {
                                hashUpdate[sn + "_template"] = templateTable;//只加载有效数据
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportTemplateFinish", "指纹导入完成") + "(" + sn + ")");
                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportTemplateFaided", "指纹导入失败") + "(" + sn + ")");
                            }
                        }
                        else if (list[j].Name == "templatev10.u")
                        {
                            // template.u and templatev10.u are both read into the same
                            // templateTable. When both exist, the two hashUpdate entries refer to
                            // one table holding rows from both files.
                            isTemplatedata = GetUData(path, templateTable, "templatev10");
                            if (isTemplatedata > 0)
                            {
                                hashUpdate[sn + "_templatev10"] = templateTable;//只加载有效数据
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportTemplateFinish", "指纹导入完成") + "(" + sn + ")");
                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportTemplateFaided", "指纹导入失败") + "(" + sn + ")");
                            }
                        }
                        else if (list[j].Name == "holiday.u")
                        {
                            isholidaydata = GetUData(path, deviceHolidayTable, "holiday");
                            if (isholidaydata > 0)
                            {
                                hashUpdate[sn + "_holiday"] = deviceHolidayTable;
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportHolidayFinish", "节假日导入完成") + "(" + sn + ")");
                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uImportHolidayFaided", "节假日导入失败") + "(" + sn + ")");
                            }
                        }
                        else if (list[j].Name == "face.u")
                        {
                            // Face data shows no message. It is stored only when GetUData
                            // succeeds, and it is used below for FaceCount.
                            int _isFaceData = GetUData(path, FaceTable, "face");
                            if (_isFaceData > 0)
                            {
                                hashUpdate[sn + "_face"] = FaceTable;
                            }
                        }
                    }

                    #region 合并数据
                    // For each user, template rows with the same PIN are counted into
                    // superAuthorize, and gCDeviceType records which template versions were found.
                    // A user with one 9.0 and two 10.0 templates gets 3 and "9.010.0"; a user with
                    // none gets 0 and an empty string. Both columns are set only when template
                    // rows exist.
                    if (userTable.Rows.Count > 0)
                    {
                        for (int i1 = 0; i1 < userTable.Rows.Count; i1++)
                        {
                            if (templateTable.Rows.Count > 0)
                            {
                                int templateCount = 0; 
                                bool hasFp9 = false;
                                bool hasFp10 = false;
                                for (int k = 0; k < templateTable.Rows.Count; k++)
                                {

                                    if (userTable.Rows[i1]["PIN"].ToString() == templateTable.Rows[k]["Pin"].ToString())
                                    {
                                        templateCount++;
                                        if (templateTable.Rows[k]["TemplateType"].ToString() == "10.0")
                                        {
                                            hasFp10 = true;
                                        }
                                        else if (templateTable.Rows[k]["TemplateType"].ToString() == "9.0")
                                        {
                                            hasFp9 = true;
                                        }
                                    }
                                }
                                userTable.Rows[i1]["superAuthorize"] = templateCount;
                                userTable.Rows[i1]["gCDeviceType"] = (hasFp9 ? "9.0" : "") + (hasFp10 ? "10.0" : "");
                            }
                            if (FaceTable.Rows.Count > 0)
                            {
                                // FaceCount is the number of face rows with the user's PIN, set
                                // only when the face table has rows.
                                int faceCount = 0;
                                for (int k = 0; k < FaceTable.Rows.Count; k++)
                                {

                                    if (userTable.Rows[i1]["PIN"].ToString() == FaceTable.Rows[k]["Pin"].ToString())
                                    {
                                        faceCount++;
                                    }

                                }
                                userTable.Rows[i1]["FaceCount"] = faceCount;
                            }
                        }
                    }
                    // Every user row is copied into dataSource. An empty PIN2 falls back to PIN, a
                    // CardNo of "0" is shown as empty, and Password is set to empty. The serial
                    // goes into DivceNume, which btnX3_Click reads back.
                    if (userTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in userTable.Rows)
                        {
                            DataRow drr = dataSource.NewRow();
                            drr["UID"] = dr["UID"];
                            drr["PIN"] = dr["PIN"];
                            drr["PIN2"] = dr["PIN2"].ToString() == "" ? dr["PIN"] : dr["PIN2"];
                            drr["Name"] = dr["Name"];
                            drr["CardNo"] = dr["CardNo"].ToString() == "0" ? "" : dr["CardNo"];
                            drr["StartTime"] = dr["StartTime"];
                            drr["EndTime"] = dr["EndTime"];
                            // When template rows exist, this carries the template count computed
                            // above; otherwise it keeps the value read from the file.
                            drr["SuperAuthorize"] = dr["SuperAuthorize"];
                            drr["Group"] = dr["Group"];
                            drr["Password"] = "";
                            drr["Privilege"] = dr["Privilege"];
                            drr["Reserved"] = dr["Reserved"];
                            drr["TimeZones"] = dr["TimeZones"];
                            drr["DivceNume"] = sn;
                            // An empty FaceCount, as left when there were no face rows, is shown
                            // as 0.
                            drr["FaceCount"] = dr["FaceCount"].ToString() == "" ? 0 : dr["FaceCount"];
                            drr["gCDeviceType"] = dr["gCDeviceType"];
                            drr["FileType"] = ".U";
                            dataSource.Rows.Add(drr);
                        }
                    }
                    #endregion

                }
                // StartImport receives the rows of all devices together. btnX3 is enabled only
                // when this point is reached without an exception.
                StartImport(dataSource);
                m_wait.ShowProgress(100);
                m_wait.HideEx();
                btnX3.Enabled = true;
            }
            catch (Exception ex)
            {
                m_wait.HideEx();
                MessageBox.Show(ex.ToString());
            }
            // The grid is bound after the try block, so after a failure it shows the rows added
            // before the exception.
            grd_view.DataSource = dataSource;
        }

        //导入到软件
        private void btnX3_Click(object sender, EventArgs e)
        {
            // The drive is located again only to confirm one is present. The data saved comes from
            // hashUpdate as built by btnX1_Click.
            string upath = "";
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.DriveType == DriveType.Removable && (!drive.Name.Substring(0, 1).Equals("A")))
                {
                    upath = drive.Name; break;
                }
            }
            if (upath == "")
            {
                OBMEVAN.Utils.SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("UDiskNotDetected", "找不到U盘设备"));
                return;
            }
            m_wait.ShowEx();

            // Each checked row becomes a "PIN2+serial" key, and duplicates are dropped. Row
            // indices are read against the table bound to grd_view, and only the first index is
            // checked for being non-negative.
            int[] intRows = DevExpressHelper.GetCheckedRows(gridView4, "Check");//首先取得所有要拷贝人员的pin
            //去重复
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
            if (intRows != null && intRows.Length > 0 && intRows[0] >= 0)
            {
                for (int i = 0; i < intRows.Length; i++)
                {
                    DataRow dataRow = ((DataTable)grd_view.DataSource).Rows[intRows[i]];
                    if (!arrayList.Contains(dataRow["PIN2"].ToString() + "+" + dataRow["DivceNume"].ToString()))
                    {
                        arrayList.Add(dataRow["PIN2"].ToString() + "+" + dataRow["DivceNume"].ToString());
                    }
                }
            }
            
            if (arrayList.Count < 1)
            {
                OBMEVAN.Utils.SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("PleaseSelectUserData", "请选择用户数据！"));
            }
            else
            {
                // hashUpdate is empty when btnX1_Click has not run or found no data, and then
                // nothing is saved.
                if (hashUpdate.Count > 0)
                {
                    //首先保存用户数据 userTable
                    #region 用户
                    foreach (System.Collections.DictionaryEntry de in hashUpdate)
                    {
                        // This first pass saves every user table before the pass below handles the
                        // other kinds. The text before '_' is the serial and the text after it is
                        // the kind.
                        string key = de.Key.ToString();
                        string area = key.Split('_')[1];
                        if (area == "user")//导入用户数据 保存数据库
                        {
                            // updateUserData receives the serial, the device's user table and the
                            // selected keys, and a result above zero counts as saved.
                            int isUserInsert = updateUserData(key.Split('_')[0], (DataTable)de.Value, arrayList);
                            if (isUserInsert > 0)
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataUserSaveFinish", "用户保存完成"));
                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataUserSaveFaild", "用户保存失败"));
                            }
                            // Progress jumps to fixed points per kind (20, 40, 60, 80) rather than
                            // following the number of entries.
                            m_wait.ShowProgress(20);
                        }
                    }
                    #endregion

                    #region 指纹
                    foreach (System.Collections.DictionaryEntry de in hashUpdate)
                    {
                        string key = de.Key.ToString();
                        string area = key.Split('_')[1];
                        if (area == "template"||area=="templatev10")//导入template数据 保存数据库
                        {
                            // The flag passed is true only for the templatev10 kind with a
                            // non-blank serial. Both template kinds may refer to the same table,
                            // as set up in btnX1_Click.
                            int _ist = updateTemplate(key.Split('_')[0], (DataTable)de.Value, key.Split('_')[0].Trim().Length == 0 ? false : (area == "template" ? false : true),arrayList);
                            if (_ist > 0)
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataTemplateSaveFinish", "指纹保存完成"));
                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataTemplateSaveFaild", "指纹保存失败"));
                            }
                            m_wait.ShowProgress(40);
                        }
                        else if (area == "timezone")//导入timezone数据
                        {
                            int _isT = updateTimezone((DataTable)de.Value);
                            if (_isT > 0)
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataTimeZoneSaveFinish", "时间段保存完成"));
                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataTimeZoneSaveFaid", "时间段保存失败"));
                            }
                            m_wait.ShowProgress(60);
                        }
                        else if (area == "holiday")//导入节假日数据
                        {
                            // updateHoliday receives no selection, so holiday tables are saved
                            // whichever users were checked.
                            int _isT = updateHoliday((DataTable)de.Value);
                            if (_isT > 0)
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataHolidaySaveFinish", "节假日保存完成"));


                            }
                            else
                            {
                                m_wait.ShowInfos(ShowMsgInfos.GetInfo("uDataHolidaySaveFaild", "节假日保存失败"));
                            }
                            m_wait.ShowProgress(80);

                        }
                    }
                    #endregion
                }
                m_wait.ShowProgress(100);
            }
            // The wait form is hidden in every outcome, including when no user was selected.
            m_wait.HideEx();
        }

    }
}
