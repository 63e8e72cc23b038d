/*
 * Exports timezone schedules and user authorizations as files for an access device. Each method
 * builds tab-separated "Key=value" records, one per CRLF-ended line. It then passes the text, a
 * table structure string and a table name to ProtocolDataToBuffer, which encodes it into a byte
 * buffer that is written to the given path. The structure is looked up in hashlist by the name in
 * tabledesc_fd: index 3 for timezones and index 1 for authorizations. The rows of m_Userauthorize
 * are shared: they choose which timezones timezoneToU exports and are the records userauthorizeToU
 * writes. Both methods delete any existing file at the path and return 1 on success and 0 on
 * failure.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace OBMEVAN.Access
{
    public partial class ACCESSManagement : Office2007Form
    {
        #region 编写表规范
        /// <summary>
        /// 生成门禁SQL文件
        /// </summary>
        /// <param name="upath">SQL文件目录</param>
        /// <returns></returns>
        public int timezoneToU(string upath)
        {
            // Builds one timezone record per exported row and writes the encoded result to upath.
            // This list holds the timezone ids already written, as strings, so several
            // authorizations sharing one timezone yield a single record. For example,
            // authorizations naming timezones 1, 1 and 2, against timezones 1, 2 and 3, export
            // timezones 1 and 2 once each and leave 3 out.
            System.Collections.ArrayList writtenIds = new System.Collections.ArrayList();
            // Removing the old file first means that when no timezones are found, nothing is left
            // at the path even though 1 is returned.
            if (File.Exists(upath))
            {
                File.Delete(upath);
            }
            FileStream fs = null;
            try
            {
                // If no hashlist key equals tabledesc_fd[3], this stays empty. Unlike
                // userauthorizeToU, this method does not stop on an empty structure but passes it
                // on to the conversion.
                string tablestruct_fd = "";
                foreach (DictionaryEntry de in hashlist)
                {
                    if (de.Key.ToString() == tabledesc_fd[3])
                    {
                        tablestruct_fd = de.Value.ToString();
                    }
                }


                // Only the first table of the returned set is read. A null set or a table with no
                // rows skips all file work, and the method still returns 1.
                DataSet ds_timezone = UDisk.GetTimezoneListALL();
                if (ds_timezone != null && ds_timezone.Tables[0].Rows.Count > 0)
                {
                    string records = "";
                    // The file is opened only once there is timezone data, and this one stream is
                    // used by every exit below.
                    fs = new FileStream(upath, FileMode.Create, FileAccess.Write);
                    DataTable dt = ds_timezone.Tables[0];
                    // Rows are visited in table order, so records come out in the order the
                    // timezone list returns them. In the filtered branch, a timezone is written at
                    // the first authorization row that names it.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // When authorization rows are present, only the timezones they reference
                        // are exported; when there are none, every timezone row is exported. A
                        // null m_Userauthorize throws here and ends in the catch, which returns 0.
                        if (m_Userauthorize.Rows.Count > 0)
                        {
                            for (int j = 0; j < m_Userauthorize.Rows.Count; j++)
                            {
                                // Both ids are compared as strings, so an integer 5 in one table
                                // matches "5" in the other. When authorizations exist but none
                                // names a timezone in this table, records stays empty and the
                                // empty text goes to the conversion.
                                if (m_Userauthorize.Rows[j]["AuthorizeTimezoneId"].ToString() == dt.Rows[i]["id"].ToString() && !writtenIds.Contains(m_Userauthorize.Rows[j]["AuthorizeTimezoneId"].ToString()))
                                {
                                    writtenIds.Add(m_Userauthorize.Rows[j]["AuthorizeTimezoneId"].ToString());
                                    // Each record has 31 fields in a fixed order: TimezoneId, then
                                    // three intervals for each day from Sunday to Saturday, then
                                    // three intervals for each of the three holiday types. Every
                                    // field, the last included, is followed by a tab.
                                    records += "TimezoneId="
                                        + dt.Rows[i]["id"]
                                        + "\t";
                                    // Each interval is a start and end column pair folded into one
                                    // value by DeviceHelper.ZKDateTimeConvert. Convert.ToDateTime
                                    // throws on DBNull or on text it cannot parse, so a single
                                    // empty time cell makes the whole export return 0.
                                    records += "SunTime1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["sunday_start1"]), Convert.ToDateTime(dt.Rows[i]["sunday_end1"]))
                                        + "\t";
                                    records += "SunTime2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["sunday_start2"]), Convert.ToDateTime(dt.Rows[i]["sunday_end2"]))
                                        + "\t";
                                    records += "SunTime3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["sunday_start3"]), Convert.ToDateTime(dt.Rows[i]["sunday_end3"]))
                                        + "\t";
                                    records += "MonTime1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["monday_start1"]), Convert.ToDateTime(dt.Rows[i]["monday_end1"]))
                                        + "\t";
                                    records += "MonTime2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["monday_start2"]), Convert.ToDateTime(dt.Rows[i]["monday_end2"]))
                                        + "\t";
                                    records += "MonTime3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["monday_start3"]), Convert.ToDateTime(dt.Rows[i]["monday_end3"]))
                                        + "\t";
                                    records += "TueTime1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["tuesday_start1"]), Convert.ToDateTime(dt.Rows[i]["tuesday_end1"]))
                                        + "\t";
                                    records += "TueTime2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["tuesday_start2"]), Convert.ToDateTime(dt.Rows[i]["tuesday_end2"]))
                                        + "\t";
                                    records += "TueTime3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["tuesday_start3"]), Convert.ToDateTime(dt.Rows[i]["tuesday_end3"]))
                                        + "\t";
                                    records += "WedTime1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["wednesday_start1"]), Convert.ToDateTime(dt.Rows[i]["wednesday_end1"]))
                                        + "\t";
                                    records += "WedTime2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["wednesday_start2"]), Convert.ToDateTime(dt.Rows[i]["wednesday_end2"]))
                                        + "\t";
                                    records += "WedTime3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["wednesday_start3"]), Convert.ToDateTime(dt.Rows[i]["wednesday_end3"]))
                                        + "\t";
                                    records += "ThuTime1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["thursday_start1"]), Convert.ToDateTime(dt.Rows[i]["thursday_end1"]))
                                        + "\t";
                                    records += "ThuTime2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["thursday_start2"]), Convert.ToDateTime(dt.Rows[i]["thursday_end2"]))
                                        + "\t";
                                    records += "ThuTime3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["thursday_start3"]), Convert.ToDateTime(dt.Rows[i]["thursday_end3"]))
                                        + "\t";
                                    records += "FriTime1=" 
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["friday_start1"]), Convert.ToDateTime(dt.Rows[i]["friday_end1"]))
                                        + "\t"; 
                                    records +="FriTime2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["friday_start2"]), Convert.ToDateTime(dt.Rows[i]["friday_end2"]))
                                        + "\t";
                                    records +="FriTime3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["friday_start3"]), Convert.ToDateTime(dt.Rows[i]["friday_end3"]))
                                        + "\t";
                                    records +="SatTime1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["saturday_start1"]), Convert.ToDateTime(dt.Rows[i]["saturday_end1"]))
                                        + "\t";
                                    records +="SatTime2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["saturday_start2"]), Convert.ToDateTime(dt.Rows[i]["saturday_end2"]))
                                        + "\t";
                                    records +="SatTime3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["saturday_start3"]), Convert.ToDateTime(dt.Rows[i]["saturday_end3"]))
                                        + "\t";
                                    records +="Hol1Time1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype1_start1"]), Convert.ToDateTime(dt.Rows[i]["holidaytype1_end1"]))
                                        + "\t";
                                    records +="Hol1Time2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype1_start2"]), Convert.ToDateTime(dt.Rows[i]["holidaytype1_end2"]))
                                        + "\t";
                                    records +="Hol1Time3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype1_start3"]), Convert.ToDateTime(dt.Rows[i]["holidaytype1_end3"]))
                                        + "\t";
                                    records +="Hol2Time1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype2_start1"]), Convert.ToDateTime(dt.Rows[i]["holidaytype2_end1"]))
                                        + "\t";
                                    records +="Hol2Time2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype2_start2"]), Convert.ToDateTime(dt.Rows[i]["holidaytype2_end2"]))
                                        + "\t";
                                    records +="Hol2Time3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype2_start3"]), Convert.ToDateTime(dt.Rows[i]["holidaytype2_end3"]))
                                        + "\t";
                                    records +="Hol3Time1="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype3_start1"]), Convert.ToDateTime(dt.Rows[i]["holidaytype3_end1"]))
                                        + "\t";
                                    records +="Hol3Time2="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype3_start2"]), Convert.ToDateTime(dt.Rows[i]["holidaytype3_end2"]))
                                        + "\t";
                                    records +="Hol3Time3="
                                        + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype3_start3"]), Convert.ToDateTime(dt.Rows[i]["holidaytype3_end3"]))
                                        + "\t";
                                    // CRLF closes the record, after the trailing tab of the last
                                    // field.
                                    records += "\r\n";
                                }
                            }
                        }
                        else
                        {
                            // This branch writes the same 31 fields in the same order as the
                            // filtered branch, so any change to the record layout has to be made
                            // in both.
                            records += "TimezoneId="
                                + dt.Rows[i]["id"]
                                + "\t";
                            records += "SunTime1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["sunday_start1"]), Convert.ToDateTime(dt.Rows[i]["sunday_end1"]))
                                + "\t";
                            records += "SunTime2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["sunday_start2"]), Convert.ToDateTime(dt.Rows[i]["sunday_end2"]))
                                + "\t";
                            records += "SunTime3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["sunday_start3"]), Convert.ToDateTime(dt.Rows[i]["sunday_end3"]))
                                + "\t";
                            records += "MonTime1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["monday_start1"]), Convert.ToDateTime(dt.Rows[i]["monday_end1"]))
                                + "\t";
                            records += "MonTime2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["monday_start2"]), Convert.ToDateTime(dt.Rows[i]["monday_end2"]))
                                + "\t";
                            records += "MonTime3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["monday_start3"]), Convert.ToDateTime(dt.Rows[i]["monday_end3"]))
                                + "\t";
                            records += "TueTime1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["tuesday_start1"]), Convert.ToDateTime(dt.Rows[i]["tuesday_end1"]))
                                + "\t";
                            records += "TueTime2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["tuesday_start2"]), Convert.ToDateTime(dt.Rows[i]["tuesday_end2"]))
                                + "\t";
                            records += "TueTime3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["tuesday_start3"]), Convert.ToDateTime(dt.Rows[i]["tuesday_end3"]))
                                + "\t";
                            records += "WedTime1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["wednesday_start1"]), Convert.ToDateTime(dt.Rows[i]["wednesday_end1"]))
                                + "\t";
                            records += "WedTime2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["wednesday_start2"]), Convert.ToDateTime(dt.Rows[i]["wednesday_end2"]))
                                + "\t";
                            records += "WedTime3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["wednesday_start3"]), Convert.ToDateTime(dt.Rows[i]["wednesday_end3"]))
                                + "\t";
                            records += "ThuTime1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["thursday_start1"]), Convert.ToDateTime(dt.Rows[i]["thursday_end1"]))
                                + "\t";
                            records += "ThuTime2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["thursday_start2"]), Convert.ToDateTime(dt.Rows[i]["thursday_end2"]))
                                + "\t";
                            records += "ThuTime3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["thursday_start3"]), Convert.ToDateTime(dt.Rows[i]["thursday_end3"]))
                                + "\t";
                            records += "FriTime1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["friday_start1"]), Convert.ToDateTime(dt.Rows[i]["friday_end1"]))
                                + "\t";
                            records += "FriTime2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["friday_start2"]), Convert.ToDateTime(dt.Rows[i]["friday_end2"]))
                                + "\t";
                            records += "FriTime3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["friday_start3"]), Convert.ToDateTime(dt.Rows[i]["friday_end3"]))
                                + "\t";
                            records += "SatTime1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["saturday_start1"]), Convert.ToDateTime(dt.Rows[i]["saturday_end1"]))
                                + "\t";
                            records += "SatTime2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["saturday_start2"]), Convert.ToDateTime(dt.Rows[i]["saturday_end2"]))
                                + "\t";
                            records += "SatTime3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["saturday_start3"]), Convert.ToDateTime(dt.Rows[i]["saturday_end3"]))
                                + "\t";
                            records += "Hol1Time1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype1_start1"]), Convert.ToDateTime(dt.Rows[i]["holidaytype1_end1"]))
                                + "\t";
                            records += "Hol1Time2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype1_start2"]), Convert.ToDateTime(dt.Rows[i]["holidaytype1_end2"]))
                                + "\t";
                            records += "Hol1Time3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype1_start3"]), Convert.ToDateTime(dt.Rows[i]["holidaytype1_end3"]))
                                + "\t";
                            records += "Hol2Time1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype2_start1"]), Convert.ToDateTime(dt.Rows[i]["holidaytype2_end1"]))
                                + "\t";
                            records += "Hol2Time2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype2_start2"]), Convert.ToDateTime(dt.Rows[i]["holidaytype2_end2"]))
                                + "\t";
                            records += "Hol2Time3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype2_start3"]), Convert.ToDateTime(dt.Rows[i]["holidaytype2_end3"]))
                                + "\t";
                            records += "Hol3Time1="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype3_start1"]), Convert.ToDateTime(dt.Rows[i]["holidaytype3_end1"]))
                                + "\t";
                            records += "Hol3Time2="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype3_start2"]), Convert.ToDateTime(dt.Rows[i]["holidaytype3_end2"]))
                                + "\t";
                            records += "Hol3Time3="
                                + DeviceHelper.ZKDateTimeConvert(Convert.ToDateTime(dt.Rows[i]["holidaytype3_start3"]), Convert.ToDateTime(dt.Rows[i]["holidaytype3_end3"]))
                                + "\t";
                            records += "\r\n";
                        }
                    }

                    // A fixed 1 MiB (1,048,576 byte) buffer receives the encoded data. Passing its
                    // first element by reference hands the callee the start of the array.
                    byte[] buffer1 = new byte[1024 * 1024];
                    int listlength = 0;
                    // The return value is the count of leading buffer bytes that hold output. A
                    // value of 0 or less is treated as a failed conversion.
                    listlength = ProtocolDataToBuffer(ref buffer1[0], records, tablestruct_fd, tabledesc_fd[3]);
                    if (listlength > 0)
                    {
                        // Only the used bytes are written, so a result of 300 gives a 300-byte
                        // file rather than the whole buffer.
                        byte[] tbuf = new byte[listlength];
                        Array.Copy(buffer1, 0, tbuf, 0, listlength);
                        fs.Write(tbuf, 0, tbuf.Length);
                    }
                    else
                    {
                        // On a failed conversion the output file is closed and removed, and 0 is
                        // reported.
                        fs.Close();
                        File.Delete(upath);
                        return 0;
                    }
                    // Closing here flushes the encoded bytes to disk before 1 is returned.
                    fs.Close();
                }
            }
            catch
            {
                // Any exception, such as a bad date value or an I/O error, is reported as 0
                // without a message, after the output file is closed.
                if (fs != null)
                    fs.Close();
                return 0;
            }
            // A return of 1 covers both a written file and the case with no timezone rows, in
            // which no file exists at the path.
            return 1;
        }

        /// <summary>
        /// 生成门禁SQL文件
        /// </summary>
        /// <param name="upath">SQL文件目录</param>
        /// <returns></returns>
        public int userauthorizeToU(string upath)
        {
            // Writes the user authorization records as an encoded file at upath. Any old file is
            // removed first, and the check right after lets the export go on only when the path is
            // free.
            if (System.IO.File.Exists(upath))
            {
                System.IO.File.Delete(upath);
            }
            if (!System.IO.File.Exists(upath))
            {
                try
                {
                    // The lookup uses tabledesc_fd[1]. When no key matches, the method returns 0
                    // before any file is created.
                    string tablestruct_fd = "";
                    foreach (DictionaryEntry de in hashlist)
                    {
                        if (de.Key.ToString() == tabledesc_fd[1])
                        {
                            tablestruct_fd = de.Value.ToString();
                        }
                    }
                    if (tablestruct_fd == "")
                    {
                        return 0;
                    }

                    // A null authorization table skips straight to the final return 0, also
                    // without creating a file.
                    if (m_Userauthorize != null)
                    {
                        string records = "";
                        // The file is created before encoding. If the conversion fails below, the
                        // file is closed and 0 is returned, but unlike in timezoneToU the file
                        // stays on disk.
                        FileStream fs = new FileStream(upath, FileMode.Create, FileAccess.Write);
                        if (m_Userauthorize.Rows.Count > 0)
                        {

                            //获取需要提取的用户  更具提取的用户量 增加数据表条数
                            System.Collections.ArrayList pins = new System.Collections.ArrayList();
                            // Collects each distinct Pin in the order it first appears. The
                            // ArrayList Contains check makes this a linear search for every row.
                            for (int i = 0; i < m_Userauthorize.Rows.Count; i++)
                            {
                                if (!pins.Contains(m_Userauthorize.Rows[i]["Pin"].ToString()))
                                {
                                    pins.Add(m_Userauthorize.Rows[i]["Pin"].ToString());
                                }
                            }
                            // Records are grouped by Pin: "Pin=" is written once per user,
                            // followed by one line per authorization row of that user, in table
                            // order. For example, Pin 7 with rows (timezone 1, door 1) and
                            // (timezone 2, door 3) gives
                            // "Pin=7\tAuthorizeTimezoneId=1\tAuthorizeDoorId=1\t\r\nAuthorizeTimezoneId=2\tAuthorizeDoorId=3\t\r\n",
                            // so only the first line of each group carries the Pin.
                            for (int i = 0; i < pins.Count; i++)
                            {
                                records += "Pin=" + pins[i] + "\t";
                                for (int j = 0; j < m_Userauthorize.Rows.Count; j++)
                                {
                                    if (pins[i].ToString() == m_Userauthorize.Rows[j]["Pin"].ToString())
                                    {
                                        records += "AuthorizeTimezoneId=" + m_Userauthorize.Rows[j]["AuthorizeTimezoneId"].ToString() + "\t";
                                        // Each authorization line ends with a tab before CRLF, the
                                        // same record ending that timezoneToU uses.
                                        records += "AuthorizeDoorId=" + m_Userauthorize.Rows[j]["AuthorizeDoorId"] + "\t\r\n";
                                    }
                                }
                            }

                            // Uses the same fixed 1 MiB buffer and encoding call as timezoneToU,
                            // with the authorization table name and structure.
                            byte[] buffer1 = new byte[1024 * 1024];
                            int listlength = 0;
                            listlength = ProtocolDataToBuffer(ref buffer1[0], records, tablestruct_fd, tabledesc_fd[1]);
                            if (listlength <= 0)
                            {
                                fs.Close();
                                return 0;
                            }
                            byte[] tbuf = new byte[listlength];
                            // Copies the used bytes one at a time, which has the same effect as
                            // Array.Copy of listlength bytes from the start.
                            for (int i = 0; i < listlength; i++)
                            {
                                tbuf[i] = buffer1[i];
                            }
                            fs.Write(tbuf, 0, tbuf.Length);
                            fs.Close();
                        }
                        else
                        {

                            // With an empty authorization table, a single fixed record for Pin 1,
                            // timezone 1 and door 1 is written instead of an empty file.
                            records = "Pin=1\tAuthorizeTimezoneId=1\tAuthorizeDoorId=1\t\r\n";
                            byte[] buffer1 = new byte[1024 * 1024];
                            int listlength = 0;
                            listlength = ProtocolDataToBuffer(ref buffer1[0], records, tablestruct_fd, tabledesc_fd[1]);
                            if (listlength <= 0)
                            {
                                fs.Close();
                                return 0;
                            }
                            byte[] tbuf = new byte[listlength];
                            for (int i = 0; i < listlength; i++)
                            {
                                tbuf[i] = buffer1[i];
                            }
                            fs.Write(tbuf, 0, tbuf.Length);
                            fs.Close();
                        }
                        // Reached after either branch has written and closed the file.
                        return 1;
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including one from opening the file or from encoding, is
                    // shown to the user with its full text. The method then falls through to
                    // return 0.
                    MessageBox.Show(e.ToString());
                }
            }
            // 0 is returned here for a null authorization table and after an exception.
            return 0;
        }
        #endregion
    }
}
