/*
 * Imports access-control data from a removable drive into the database. scanUDisk reports the
 * drive's sizes on label6, and ListFolderFiles finds the folders whose names end in "_udata".
 * GetUData decodes one data file per key into a DataTable, using the key's entry in the shared
 * hashlist. The update methods then turn the rows of those tables into model objects and add or
 * update them through the shared business-layer objects. Most of them report success as 1 and
 * failure as 0. Users should be imported before templates, because updateTemplate skips any PIN
 * that has no stored user.
 */
using System;
using System.IO;
using DevComponents.DotNetBar;
using System.Windows.Forms;
using System.Text;
using OBMEVAN.Utils;
using OBMEVAN.Data.Model;
using System.Collections;
using OBMEVAN.Utils.LanguageManager;
using OBMEVAN.ConfigManager;
using System.Collections.Generic;
using OBMEVAN.Data.BLL;
using System.Data;
using System.Text.RegularExpressions;

namespace OBMEVAN.Access
{
    public partial class ACCESSManagement : Office2007Form
    {
        /// <summary>
        /// 实现U盘的监控
        /// </summary>
        private void scanUDisk()
        {
            // Only the first removable drive whose sizes can be read is reported. The loop stops
            // at that drive, and each drive that does not match writes the "not detected" text to
            // label6. The label therefore ends on that text when the last drive examined is not
            // removable, and it is left unchanged when there are no drives at all.
            System.IO.DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo item in drives)
            {
                // A removable drive whose name starts with "A" is excluded, so a floppy drive
                // mounted as A: is not treated as the USB disk.
                if (item.DriveType == DriveType.Removable && !item.Name.Substring(0, 1).Equals("A"))//U盘
                {
                    try
                    {
                        // DriveInfo.TotalSize and TotalFreeSpace throw when the drive is not
                        // ready. The catch below turns that into an error dialog and moves on to
                        // the next drive.
                        string capacity = convertBit(item.TotalSize);
                        string free = convertBit(item.TotalFreeSpace);
                        string used = convertBit(item.TotalSize - item.TotalFreeSpace);

                        // Capacity, free and used space are added to each other with no separator
                        // between them. Each part is the localised label followed by the value
                        // from convertBit.
                        label6.Text = ShowMsgInfos.GetInfo("DiskCapacity", "磁盘容量:") + capacity; label6.Text += ShowMsgInfos.GetInfo("Surplus", "剩余:") + free; label6.Text += ShowMsgInfos.GetInfo("UsedSpace", "已用空间:") + used;
                    }
                    catch (System.Exception)
                    {
                        SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("SDiskCanNotBeRecognized", "当前盘不能正确识别，请重新尝试！"));
                        // A drive that fails is skipped with continue, so a later removable drive
                        // can still be reported. The break below runs only after a drive's sizes
                        // have been shown.
                        continue;
                    }
                    break;
                }
                else
                {
                    // This runs for each drive that is not removable or that is A:, overwriting
                    // whatever an earlier pass wrote.
                    label6.Text = ShowMsgInfos.GetInfo("UDiskNotDetected", "没有检测到U盘");
                }
            }

        }


        /// <summary>
        /// 获取该目录的文件
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        List<FileSystemInfo> ListFolderFiles(FileSystemInfo info)
        {
            // Returns null, not an empty list, when the path does not exist or is a file, so
            // callers must check for null.
            if (!info.Exists) return null;
            DirectoryInfo dir = info as DirectoryInfo;
            if (dir == null) return null; //不是目录 
            List<FileSystemInfo> files = new List<FileSystemInfo>();
            FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
            for (int i = 0; i < fileinfo.Length; i++)
            {
                FileInfo file = fileinfo[i] as FileInfo;
                if (file == null)
                {
                    // Only subdirectories are kept, and only when the name splits on '_' into
                    // exactly two parts whose second part is "udata" in any case. For example,
                    // "12_UDATA" is kept, while "a_b_udata" (three parts) and "udata" (one part)
                    // are not.
                    string[] parts = fileinfo[i].Name.Split('_');
                    if (parts.Length == 2 && parts[1].ToLower() == "udata")
                    {
                        files.Add(fileinfo[i]);
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// 获取该目录的所有文件
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        List<FileInfo> ListFiles(FileSystemInfo info)
        {
            // Returns null when the path does not exist or is not a directory. Otherwise the list
            // holds the FileInfo entries that GetFileSystemInfos returns for this directory.
            if (!info.Exists) return null;
            DirectoryInfo dir = info as DirectoryInfo;
            if (dir == null) return null; //不是目录 
            List<FileInfo> files = new List<FileInfo>();
            FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
            for (int i = 0; i < fileinfo.Length; i++)
            {
                FileInfo file = fileinfo[i] as FileInfo;
                if (file != null)
                {
                    files.Add(file);
                }
                else//对于子目录，进行递归调用 
                {
                    ListFiles(fileinfo[i]);
                }
            }
            return files;
        }
        // 将字节形式的容量，以B/KB/MB/GB形式展现
        public string convertBit(long num)
        {
            // All arithmetic is integer division, so values are truncated. For example, 1536 gives
            // "1KB", 1023 gives "1023Bytes", and any negative value falls into this first branch.
            if (num < 1024) return num.ToString() + "Bytes";
            if (num >= 1024 && num < (1024 * 1024)) return (num / 1024).ToString() + "KB";
            else if (num >= (1024 * 1024))
            {
                // Two divisions by 1024 turn bytes into whole mebibytes. For example, 5242880
                // becomes 5120 and then 5, giving "5MB". Larger sizes also stay in MB, so 2 GiB
                // gives "2048MB".
                long res = num;
                for (int i = 0; i < 2; ++i)
                {
                    res /= 1024;
                }
                return res.ToString() + "MB";
            }
            return "";
        }
        private string setZero(string str)
        {
            // Maps both null and "" to "0", so an empty field can be stored as a numeric zero.
            // Every other string is returned unchanged.
            if (str == "" || str == null) return "0";
            else return str;
        }
        private string setTime(DateTime DT)
        {
            string result = "";
            if (DT.ToString() != "")
            {
                string year = "";
                string month = "";
                string day = "";
                // Builds a compact yyyyMMdd string. Month and day are padded to two digits, so
                // month 3 and day 5 become "03" and "05". reTime reads this same layout back.
                int mY = DT.Year;
                year = mY.ToString();
                int iM = DT.Month;
                month = iM.ToString();
                if (month.Length == 1)
                {
                    month = "0" + month;
                }
                day = DT.Day.ToString();
                if (day.Length == 1)
                {
                    day = "0" + day;
                }
                result = (year + month + day);
            }
            else result = "0";
            return result;
        }

        public string getTime(long time)
        {
            string T = "";
            // Unpacks a count of seconds by repeated modulo and division: seconds, then minutes,
            // hours, days (31 per month), months (12 per year) and years counted from 2000. For
            // example, 3725 gives 5 seconds, then 62 left gives 2 minutes, then 1 left gives 1
            // hour, and the day and month parts come out as 1 each, with a year offset of 0.
            long tc = time % 60;
            time /= 60;
            long tm = time % 60;
            time /= 60;
            long th = time % 24;
            time /= 24;
            // Day and month are stored from zero, so 1 is added to each. A month is always counted
            // as 31 days here, whatever the calendar month.
            long td = (time % 31) + 1;
            time /= 31;
            long tmon = (time % 12) + 1;
            time /= 12;
            long ty = time + 2000;
            T = ty + "/";
            // Each part below 10 is given a leading zero, producing "yyyy/MM/dd HH:mm:ss".
            if (tmon < 10) { T = T + "0" + tmon + "/"; } else { T = T + tmon + "/"; }
            if (td < 10) { T = T + "0" + td + " "; } else { T = T + td + " "; }
            if (th < 10) { T = T + "0" + th + ":"; } else { T = T + th + ":"; }
            if (tm < 10) { T = T + "0" + tm + ":"; } else { T = T + tm + ":"; }
            if (tc < 10) { T = T + "0" + tc; } else { T = T + tc; }

            return T;
        }
        private DateTime reTime(string DT)
        {
            // An empty string gives today's date at midnight. Any other input must hold at least
            // eight characters laid out as yyyyMMdd, or Substring throws.
            DateTime result = DateTime.Now.Date;
            if (DT.ToString() != "")
            {
                string year = "";
                string month = "";
                string day = "";
                year = DT.Substring(0, 4);
                month = DT.Substring(4, 2);
                day = DT.Substring(6, 2);
                // The parts are joined as "yyyy/MM/dd" and parsed with Convert.ToDateTime under
                // the current culture.
                result = Convert.ToDateTime(year + "/" + month + "/" + day);
            }
            return result;
        }

        /// <summary>
        /// 解析文件，获取数据
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="table">指定的数据表</param>
        /// <param name="key">数据类型</param>
        /// <returns>结果集</returns>
        public int GetUData(string path, System.Data.DataTable table, string key)
        {
            // The whole file is read into pFileProtocol by SysFile.Read before any decoding takes
            // place.
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);
            byte[] pFileProtocol = SysFile.Read(fs);
            byte[] buffer = new byte[0];
            int res = 0;
            // hashlist maps each data key to a string passed to BufferToProtocolData. When
            // hashlist is empty, res stays 0 and buffer stays empty, so no rows are added. A key
            // that is missing from a non-empty hashlist returns -1 and leaves the table untouched.
            if (hashlist.Count > 0)
            {
                if (hashlist.Contains(key))
                {
                    // Each hashlist entry visited before the matching key clears the table, so
                    // rows already in the table can be lost depending on the enumeration order.
                    foreach (DictionaryEntry dic in hashlist)
                    {
                        if (dic.Key.ToString() == key)
                        {
                            // The buffer is given twice the file length plus the length of the
                            // key's string as room. The raw file bytes are copied into its start,
                            // and BufferToProtocolData then works on it in place.
                            buffer = new byte[pFileProtocol.Length * 2 + dic.Value.ToString().Length];
                            Array.Copy(pFileProtocol, buffer, pFileProtocol.Length);
                            // Passing buffer[0] by ref hands BufferToProtocolData the start of the
                            // array, and the decoded text is written back into buffer. A negative
                            // result skips parsing below.
                            res = BufferToProtocolData(dic.Value.ToString(), ref buffer[0], pFileProtocol.Length);
                            break;
                        }
                        else table.Clear();
                    }
                }
                else res = -1;
            }
            if (res >= 0)
            {
                // The decoded bytes are read as text in the system default code page. An all-empty
                // result adds nothing.
                string str = Encoding.Default.GetString(buffer);
                if (str != "")
                {
                    string[] strLine = str.Split('\n');
                    string[] columnNames = strLine[0].Split(',');
                    // A line with more fields than the header makes columnNames[j] go out of range
                    // and throws, because nothing in this loop catches it.
                    for (int i = 1; i < strLine.Length - 1; i++)
                    {
                        DataRow dr = table.NewRow();
                        string[] fields = strLine[i].Split(',');
                        for (int j = 0; j < fields.Length; j++)
                        {
                            string columnName = columnNames[j];
                            // A trailing '\r' is cut from the header name only when it is not the
                            // first character. Without this, the last column name would not match
                            // a table column.
                            if (columnNames[j].IndexOf('\r') > 0) { columnName = columnNames[j].Substring(0, columnNames[j].IndexOf('\r')); }
                            string value = fields[j];
                            // For the "user" key, a Password shorter than six characters is passed
                            // through pwdDecode. Longer values are stored as read.
                            if (key == "user" && columnName == "Password" && value.Length < 6)
                            {
                                value = pwdDecode(value);
                            }
                            // The table must already have a column for every header name, or the
                            // indexer throws. Trim also removes the '\r' left on the last field of
                            // each line.
                            dr[columnName] = value.Trim();
                        }
                        if (key == "templatev10" || key == "template")
                        {
                            // Template rows are tagged by version: "template" gives "9.0" and
                            // "templatev10" gives "10.0". The table therefore needs a TemplateType
                            // column for those keys.
                            dr["TemplateType"] = key == "template" ? "9.0" : key == "templatev10" ? "10.0" : "";
                        }
                        if (key == "user")
                        {
                            // A PIN2 of "0" is stored as empty, and updateUserData then falls back
                            // to PIN when matching.
                            dr["PIN2"] = dr["PIN2"].ToString().Trim() == "0" ? "" : dr["PIN2"];
                        }
                        table.Rows.Add(dr);
                    }
                }
            }
            // Returns the decoder's result, -1 for an unknown key, or 0 when hashlist is empty.
            return res;
        }
        public int updateUserData(string devnum, DataTable m_user, ArrayList list)
        {
            try
            {
                // An empty table returns 1 without touching the database. The work is list entries
                // times rows, with each entry tested against every row.
                if (m_user.Rows.Count > 0)
                {
                    m_user.BeginLoadData();
                    for (int i = 0; i < list.Count; i++)
                    {
                        for (int j = 0; j < m_user.Rows.Count; j++)
                        {
                            // Each list entry must contain at least one '+'. Without one, parts[1]
                            // throws, the catch turns that into a return of 0, and the rest of the
                            // import is skipped.
                            string[] parts = list[i].ToString().Split('+');
                            // The row's PIN2 is used as its identifier when present, otherwise
                            // PIN. A list entry selects the row when it reads "pin+devnum" with
                            // this pin and this device number.
                            string pin = (m_user.Rows[j]["PIN2"].ToString() == "" ? m_user.Rows[j]["PIN"].ToString() : m_user.Rows[j]["PIN2"].ToString());
                            if (parts[0] == pin && parts[1] == devnum)
                            {
                                UserInfo m_UserInfo = new UserInfo();
                                // A card number of "0" leaves CardNo unset instead of storing "0".
                                if (m_user.Rows[j]["cardno"].ToString() != "0")
                                    m_UserInfo.CardNo = m_user.Rows[j]["cardno"].ToString();
                                m_UserInfo.Name = m_user.Rows[j]["Name"].ToString().Trim();
                                m_UserInfo.BadgeNumber = m_user.Rows[j]["PIN"].ToString();
                                m_UserInfo.AccGroup = Convert.ToInt32(m_user.Rows[j]["Group"]);

                                // StartTime and EndTime are yyyyMMdd strings, decoded by reTime.
                                // An empty value or "0" leaves the date unset.
                                if (m_user.Rows[j]["StartTime"].ToString() != "" && m_user.Rows[j]["StartTime"].ToString() != "0")
                                    m_UserInfo.AccStartDate = reTime(m_user.Rows[j]["StartTime"].ToString());
                                if (m_user.Rows[j]["EndTime"].ToString() != "" && m_user.Rows[j]["EndTime"].ToString() != "0")
                                    m_UserInfo.AccEndDate = reTime(m_user.Rows[j]["EndTime"].ToString());
                                m_UserInfo.Privilege = Convert.ToInt32(m_user.Rows[j]["Privilege"]);
                                m_UserInfo.PassWord = m_user.Rows[j]["Password"].ToString();
                                m_UserInfo.TimeZones = m_user.Rows[j]["TimeZones"].ToString();
                                // The stored user is looked up by PIN, the BadgeNumber, even when
                                // the match above used PIN2. When a user is found, the imported
                                // fields are copied onto the stored model and updated. Otherwise a
                                // new user is added with DefaultDeptId 1 and Gender "M".
                                int UID = userBll.GetUserID(m_UserInfo.BadgeNumber);
                                if (UID > 0)
                                {
                                    UserInfo models = userBll.GetModel(UID);
                                    models.CardNo = m_UserInfo.CardNo;
                                    models.Name = m_UserInfo.Name;
                                    models.BadgeNumber = m_UserInfo.BadgeNumber;
                                    models.AccGroup = m_UserInfo.AccGroup;
                                    models.AccStartDate = m_UserInfo.AccStartDate;
                                    models.AccEndDate = m_UserInfo.AccEndDate;
                                    models.Privilege = m_UserInfo.Privilege;
                                    models.PassWord = m_UserInfo.PassWord;
                                    models.TimeZones = m_UserInfo.TimeZones;
                                    userBll.Update(models);
                                }
                                else { m_UserInfo.DefaultDeptId = 1; m_UserInfo.Gender = "M"; userBll.Add(m_UserInfo); }
                            }
                        }
                    }
                    m_user.EndLoadData();
                }

            }
            catch
            {
                // Any exception ends the import with 0. Users already added or updated before the
                // failure stay in the database.
                return 0;
            }
            return 1;
        }
        public int updateTemplate(string devnum, DataTable m_template, bool isFp10, ArrayList list)
        {
            try
            {
                // A null table or an empty table still returns 1, with nothing saved.
                if (m_template != null)
                {
                    m_template.BeginLoadData();
                    if (m_template.Rows.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            for (int j = 0; j < m_template.Rows.Count; j++)
                            {
                                // List entries have the form "pin+devnum". Only rows whose Pin
                                // matches an entry for this device are imported.
                                string[] parts = list[i].ToString().Split('+');
                                if (parts[0] == m_template.Rows[j]["Pin"].ToString() && devnum == parts[1])
                                {
                                    Template template = new Template();
                                    template.Pin = m_template.Rows[j]["Pin"].ToString();
                                    // The Base64 Template field is decoded into TEMPLATE4 when
                                    // isFp10 is true and into TEMPLATE3 otherwise. An empty field
                                    // leaves that blob unset, and invalid Base64 throws, which
                                    // returns 0.
                                    if (isFp10)
                                    {
                                        if (m_template.Rows[j]["Template"].ToString() != "")
                                        {
                                            byte[] param = Convert.FromBase64String(m_template.Rows[j]["Template"].ToString());
                                            template.TEMPLATE4 = param;
                                        }
                                    }
                                    else if (m_template.Rows.Count > j)
                                    {
                                        if (m_template.Rows[j]["Template"].ToString() != "")
                                        {
                                            byte[] param = Convert.FromBase64String(m_template.Rows[j]["Template"].ToString());
                                            template.TEMPLATE3 = param;
                                        }
                                    }
                                    template.Valid = Convert.ToInt32(m_template.Rows[j]["Valid"]);
                                    template.FINGERID = Convert.ToInt32(m_template.Rows[j]["FingerID"]);
                                    // Templates are saved only for PINs that already have a user.
                                    // Rows without one are skipped silently.
                                    int UID = userBll.GetUserID(template.Pin);
                                    if (UID > 0)
                                    {
                                        template.USERID = UID;
                                        List<Template> tlist = templateBll.GetModelList(UID.ToString());
                                        int choice = 0;
                                        if (tlist.Count > 0)
                                        {
                                            for (int m = 0; m < tlist.Count; m++)
                                            {
                                                Template stored = tlist[m];
                                                // A stored template with the same user and finger is
                                                // updated in place. Its TEMPLATEID is reused, and
                                                // its blob for the other version is carried over so
                                                // that it is kept.
                                                if (stored.USERID == template.USERID && stored.FINGERID == template.FINGERID)
                                                {
                                                    template.TEMPLATEID = stored.TEMPLATEID;
                                                    if (isFp10)
                                                        template.TEMPLATE3 = stored.TEMPLATE3;
                                                    else
                                                        template.TEMPLATE4 = stored.TEMPLATE4;
                                                    templateBll.Update(template);
                                                    choice = 1;
                                                    break;
                                                }
                                            }
                                        }
                                        // When no stored template matches on finger, the template
                                        // is added as a new record.
                                        if (choice == 0)
                                        {
                                            template.USERID = UID;
                                            templateBll.Add(template);
                                        }
                                    }
                                }
                            }
                        }
                        m_template.EndLoadData();
                    }
                }
                return 1;
            }
            catch
            {
                // Any failure, such as a bad Base64 string or a missing column, returns 0.
                // Templates saved before the failure remain.
                return 0;
            }
        }
        public int updateTimezone(DataTable m_Timezone)
        {
            try
            {
                if (m_Timezone != null)
                {

                    // Stored time zones are read first. When none exist, the loop does not run but
                    // the method still returns 1.
                    DataSet dsa = UDisk.GetTimezoneListALL();

                    if (dsa != null && dsa.Tables[0].Rows.Count > 0)
                    {
                        if (m_Timezone.Rows.Count > 0)
                        {
                            for (int i = 0; i < m_Timezone.Rows.Count; i++)
                            {
                                AccTimeseg modl = new AccTimeseg();
                                #region 设置 AccTimeseg 数据
                                // Each day or holiday slot is one int: the start HHMM is in the
                                // high 16 bits and the end HHMM is in the low 16 bits. reStartTime
                                // and reEndTime each decode one half of it.
                                modl.id = Convert.ToInt32(m_Timezone.Rows[i]["TimezoneId"]);
                                modl.monday_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["MonTime1"]));
                                modl.monday_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["MonTime2"]));
                                modl.monday_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["MonTime3"]));
                                modl.monday_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["MonTime1"]));
                                modl.monday_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["MonTime2"]));
                                modl.monday_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["MonTime3"]));

                                modl.sunday_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["SunTime1"]));
                                modl.sunday_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["SunTime2"]));
                                modl.sunday_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["SunTime3"]));
                                modl.sunday_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["SunTime1"]));
                                modl.sunday_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["SunTime2"]));
                                modl.sunday_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["SunTime3"]));

                                modl.tuesday_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["TueTime1"]));
                                modl.tuesday_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["TueTime2"]));
                                modl.tuesday_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["TueTime3"]));
                                modl.tuesday_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["TueTime1"]));
                                modl.tuesday_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["TueTime2"]));
                                modl.tuesday_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["TueTime3"]));

                                modl.wednesday_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["WedTime1"]));
                                modl.wednesday_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["WedTime2"]));
                                modl.wednesday_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["WedTime3"]));
                                modl.wednesday_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["WedTime1"]));
                                modl.wednesday_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["WedTime2"]));
                                modl.wednesday_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["WedTime3"]));

                                modl.thursday_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["ThuTime1"]));
                                modl.thursday_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["ThuTime2"]));
                                modl.thursday_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["ThuTime3"]));
                                modl.thursday_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["ThuTime1"]));
                                modl.thursday_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["ThuTime2"]));
                                modl.thursday_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["ThuTime3"]));

                                modl.friday_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["FriTime1"]));
                                modl.friday_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["FriTime2"]));
                                modl.friday_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["FriTime3"]));
                                modl.friday_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["FriTime1"]));
                                modl.friday_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["FriTime2"]));
                                modl.friday_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["FriTime3"]));

                                modl.saturday_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["SatTime1"]));
                                modl.saturday_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["SatTime2"]));
                                modl.saturday_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["SatTime3"]));
                                modl.saturday_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["SatTime1"]));
                                modl.saturday_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["SatTime2"]));
                                modl.saturday_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["SatTime3"]));

                                modl.holidaytype1_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol1Time1"]));
                                modl.holidaytype1_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol1Time2"]));
                                modl.holidaytype1_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol1Time3"]));
                                modl.holidaytype1_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol1Time1"]));
                                modl.holidaytype1_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol1Time2"]));
                                modl.holidaytype1_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol1Time3"]));


                                modl.holidaytype2_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol2Time1"]));
                                modl.holidaytype2_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol2Time2"]));
                                modl.holidaytype2_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol2Time3"]));
                                modl.holidaytype2_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol2Time1"]));
                                modl.holidaytype2_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol2Time2"]));
                                modl.holidaytype2_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol2Time3"]));

                                modl.holidaytype3_start1 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol3Time1"]));
                                modl.holidaytype3_start2 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol3Time2"]));
                                modl.holidaytype3_start3 = reStartTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol3Time3"]));
                                modl.holidaytype3_end1 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol3Time1"]));
                                modl.holidaytype3_end2 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol3Time2"]));
                                modl.holidaytype3_end3 = reEndTime(Convert.ToInt32(m_Timezone.Rows[i]["Hol3Time3"]));
                                #endregion

                                // Every imported time zone is named after its own id. An imported
                                // zone whose id equals the first stored id is skipped and never
                                // updated.
                                modl.timeseg_name = modl.id.ToString();
                                // Exists decides whether a stored segment with this id is updated
                                // or a new one is added.
                                bool choice = timesegBll.Exists(modl.id);
                                if (dsa.Tables[0].Rows[0]["id"].ToString() != modl.id.ToString())
                                {
                                    if (choice) { timesegBll.Update(modl); }
                                    else { timesegBll.Add(modl); }
                                }
                            }
                        }
                    }
                    return 1;
                }
            }
            catch
            {
                return 0;
            }
            // Reached only when m_Timezone is null, which returns 0.
            return 0;
        }
        /// <summary>
        /// Groups holiday rows by HolidayType and builds one holiday record per type, running from
        /// the first to the last Holiday date seen for that type. It returns 1 once the record of
        /// every type is saved.
        /// </summary>
        public int updateHoliday(DataTable m_holiday)
        {
            if (m_holiday != null && m_holiday.Rows.Count > 0)
            {
                // Collects each distinct HolidayType in order of first appearance.
                // ArrayList.Contains compares by Equals, so repeated values are kept once.
                ArrayList list = new ArrayList();
                for (int i = 0; i < m_holiday.Rows.Count; i++)
                {
                    if (!list.Contains(m_holiday.Rows[i]["HolidayType"]))
                        list.Add(m_holiday.Rows[i]["HolidayType"]);
                }
                if (list.Count > 0)
                {
                    int saved = 0;
                    for (int c = 0; c < list.Count; c++)
                    {

                        AccHolidays model = new AccHolidays();
                        string starttime = "", endtime = "";
                        int matched = 0;
                        // Start and end come from the first and last matching rows in table order,
                        // not from the earliest and latest dates. A type with a single row gets
                        // the same start and end.
                        for (int m = 0; m < m_holiday.Rows.Count; m++)
                        {
                            if (list[c].ToString() == m_holiday.Rows[m]["HolidayType"].ToString())
                            {
                                if (matched == 0)
                                {
                                    starttime = m_holiday.Rows[m]["Holiday"].ToString();
                                    endtime = m_holiday.Rows[m]["Holiday"].ToString();
                                    matched++;
                                }
                                else
                                {
                                    endtime = m_holiday.Rows[m]["Holiday"].ToString();
                                }
                                // loop_by_year is the Loop value of the type's last row.
                                model.loop_by_year = Convert.ToInt32(m_holiday.Rows[m]["Loop"]);
                            }
                        }
                        // The name defaults to the formatted start date. It is replaced below when
                        // a stored record of this type exists.
                        model.holiday_name = getHolidaysTime(starttime);
                        model.holiday_type = Convert.ToInt32(list[c]);
                        model.start_date = Convert.ToDateTime(getHolidaysTime(starttime));
                        model.end_date = Convert.ToDateTime(getHolidaysTime(endtime));
                        // When records of the holiday's type already exist, the id, name and
                        // creator of the last one are copied onto the model, and that record is
                        // overwritten.
                        DataSet ds = holidaysBll.GetList(model.holiday_type.ToString());
                        // A null dataset saves nothing for this type. The count then falls short,
                        // and the method returns 0.
                        if (ds != null)
                        {
                            DataTable dt = ds.Tables[0];
                            if (dt.Rows.Count > 0)
                            {
                                for (int a = 0; a < dt.Rows.Count; a++)
                                {
                                    model.id = dt.Rows[a]["id"].ToString();
                                    model.holiday_name = dt.Rows[a]["holiday_name"].ToString();
                                    model.create_operator = dt.Rows[a]["create_operator"].ToString();
                                }
                                if (holidaysBll.Update(model))
                                {
                                    saved++;
                                }
                            }
                            else if (holidaysBll.Add(model) > 0)
                            {
                                saved++;
                            }
                        }
                    }
                    // Returns 1 only when a record was saved for every type. A null or empty table
                    // also gives 0. Conversion errors are not caught here and reach the caller.
                    return saved == list.Count ? 1 : 0;
                }

            }
            return 0;
        }
        private string getHolidaysTime(string data)
        {
            // A date of "0" is replaced by a fixed default date, so an unset holiday still parses.
            if (data == "0")
            {
                data = "20120101";
            }
            // Expects a yyyyMMdd string of at least eight characters and returns it as
            // "yyyy/MM/dd", the form Convert.ToDateTime parses above.
            string year = data.Substring(0, 4);
            string month = data.Substring(4, 2);
            string day = data.Substring(6, 2);
            return year + "/" + month + "/" + day;
        }
        public DateTime reStartTime(int num)
        {
            // With no packed start, the result is today at midnight. The default string holds only
            // a date, and values of 10000 or less take this path.
            string TimeRange = DateTime.Now.ToString("yyyy/MM/dd");
            if (num > 10000)
            {
                // For example, with a start of 9:00 and an end of 18:00, num is 900 << 16 plus
                // 1800, which is 58984200. Shifting right by 16 gives 900, which becomes 9 hours
                // and 0 minutes, so "9:0" parses as today at 09:00.
                int startTime = (num >> 16);
                int hours = startTime / 100;
                int minutes = startTime % 100;
                TimeRange = hours + ":" + minutes;
            }
            return Convert.ToDateTime(TimeRange);
        }

        public DateTime reEndTime(int num)
        {
            string TimeRange = DateTime.Now.ToString("yyyy/MM/dd");
            // A value between 1 and 9999 holds only an end time, with no start in the high bits.
            // For example, 1800 gives "18:0". Zero gives midnight.
            if (num > 0 && num < 10000)
            {
                int hours = num / 100;
                int minutes = num % 100;
                TimeRange = hours + ":" + minutes;
            }
            if (num > 10000)
            {
                // Removing the high half leaves the end. For 58984200, subtracting 900 << 16
                // leaves 1800, which gives 18:00 today.
                int startTime = (num >> 16);
                int endTime = num - (startTime << 16);
                int hours = endTime / 100;
                int minutes = endTime % 100;
                TimeRange = hours + ":" + minutes;
            }
            return Convert.ToDateTime(TimeRange);
        }
        public int updateUserauthorize(DataTable m_userauthorize)
        {
            try
            {
                if (m_userauthorize != null)
                {
                    if (m_userauthorize.Rows.Count > 0)
                    {
                        for (int i = 0; i < m_userauthorize.Rows.Count; i++)
                        {
                            AccLevelset levelsetmodel = new AccLevelset();
                            AccLevelsetEmp empmodel = new AccLevelsetEmp();
                            AccLevelsetDoorGroup doormodel = new AccLevelsetDoorGroup();
                            UserInfo userInfo = new UserInfo();
                            // The user is found by the row's Pin. A negative id means no user, so
                            // a bare user with only the badge number is added and its new id is
                            // read back.
                            userInfo.BadgeNumber = m_userauthorize.Rows[i]["Pin"].ToString();
                            userInfo.UserId = userBll.GetUserID(userInfo.BadgeNumber);
                            if (userInfo.UserId < 0)
                            {
                                userBll.Add(userInfo);
                                userInfo.UserId = userBll.GetUserID(userInfo.BadgeNumber);
                            }
                            empmodel.employee_id = userInfo.UserId;
                            // The same AuthorizeTimezoneId is used as the level-set id for both
                            // the employee link and the door-group link, which ties the user and
                            // the door to the same level.
                            empmodel.acclevelset_id = Convert.ToInt32(m_userauthorize.Rows[i]["AuthorizeTimezoneId"]);
                            accLevelsetEmpBll.Add(empmodel);

                            doormodel.accdoor_no_exp = Convert.ToInt32(m_userauthorize.Rows[i]["AuthorizeDoorId"]);
                            doormodel.acclevelset_id = Convert.ToInt32(m_userauthorize.Rows[i]["AuthorizeTimezoneId"]);
                            // An empty Device_id is stored as device 1.
                            if (m_userauthorize.Rows[i]["Device_id"].ToString() == "")
                                doormodel.accdoor_device_id = 1;
                            else
                                doormodel.accdoor_device_id = Convert.ToInt32(m_userauthorize.Rows[i]["Device_id"]);
                            #region 设置 AccLevelsetDoorGroup 数据
                            accLevelsetDoorBll.Add(doormodel);
                            #endregion
                        }
                    }
                }
            }
            catch
            {
                // Any failure returns 0. Links and users added for earlier rows are kept.
                return 0;
            }
            return 1;
        }
    }
}
