/*
 * Exports access-control users and their fingerprint templates from the form's browse table
 * (m_browdatatable) to a target path. userToDat finds the distinct non-empty PINs and stores their
 * template rows in the lstAllTemplate field. It turns their user rows into UserInfo objects and
 * writes them through a UDiskBll kept in udiskBll. templateToDat reuses both fields to write the
 * fingerprints, so it only does work after userToDat has set them. userToU builds per-device
 * authorization rows, fills m_Templatetable, formats each user as tab-separated name=value text
 * from a field description in hashlist, and has ProtocolDataToBuffer pack that text into one file;
 * each method reports its outcome through an integer status code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections;

using OBMEVAN.Data.BLL.UDisk;
using OBMEVAN.Data.Model;
using System.IO;
using OBMEVAN.Utils;
using OBMEVAN.Data.DAL;

namespace OBMEVAN.Access
{
    /// <summary>
    /// 门禁管理
    /// </summary>
    public partial class ACCESSManagement : DevComponents.DotNetBar.Office2007Form
    { 
        /// <summary>
        /// 导出人员到U盘
        /// </summary>
        public int userToDat(string upath)
        {
            // Returns 1 when the export step was reached, -2 when no row of m_browdatatable has a
            // non-empty Pin, and -1 when an exception escapes, such as a non-numeric PIN in
            // Convert.ToInt32. 1 is also returned when InitializeFiles gives false and
            // ExportUserInfo is skipped.
            List<UserInfo> myLstUserInfo = new List<UserInfo>();
           
            // lstAllTemplate is replaced on every call, so templateToDat only sees templates from
            // the latest userToDat. It is assigned before the try, so it is an empty list even
            // when this method fails early.
            lstAllTemplate = new List<Template>();
            try
            {
                // Clears rows left by an earlier userToU; this method collects templates into
                // lstAllTemplate, not into this table.
                m_Templatetable.Clear();
                DataSet ds = UDisk.GetTemplateListALL();

                // Distinct non-empty PINs in first-seen order. For example, Pins '5', '', '5', '7'
                // give ['5', '7']. A row whose Pin cannot be read is skipped by the inner catch
                // instead of stopping the scan.
                List<string> lstAuthorize = new List<string>();//授权用户
                for (int i = 0; i < m_browdatatable.Rows.Count; i++)
                {
                    try
                    {
                        if (!lstAuthorize.Contains(m_browdatatable.Rows[i]["Pin"].ToString()) && m_browdatatable.Rows[i]["Pin"].ToString() != "")
                        {
                            lstAuthorize.Add(m_browdatatable.Rows[i]["Pin"].ToString());
                        }
                    }
                    catch { }
                }

                // Nothing has been written yet when -2 is returned.
                if (lstAuthorize.Count <= 0)
                   return -2;

                // Errors while reading template rows are swallowed. A failure part-way, such as a
                // non-numeric FingerID, leaves lstAllTemplate with only the templates added before
                // it, and the user export still runs.
                try
                {
                    if (ds != null)
                    {
                        DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            // Each PIN is compared with every template row, so a user with several
                            // enrolled fingers yields one Template per row.
                            for (int i = 0; i < lstAuthorize.Count; i++)
                            {
                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    if (lstAuthorize[i] == dt.Rows[j]["Badgenumber"].ToString())//获取授权用户的指纹
                                    {
                                        Template sp = new Template();
                                        sp.Pin = dt.Rows[j]["Badgenumber"].ToString();
                                        try
                                        {
                                            // If Template3 is not a byte array, for example
                                            // DBNull, the as-cast gives null, ToBase64String
                                            // throws, and the catch stores an empty array. The
                                            // null check below therefore only ever sees real byte
                                            // arrays.
                                            Convert.ToBase64String(dt.Rows[j]["Template3"] as byte[]);
                                            if (dt.Rows[j]["Template3"] != null)//指纹不为空
                                            { 
                                                sp.TEMPLATE3 = (byte[])dt.Rows[j]["Template3"];
                                            }
                                            else
                                            {
                                                sp.TEMPLATE3 = new byte[0];
                                            }
                                        }
                                        catch
                                        {
                                            sp.TEMPLATE3 = new byte[0];
                                        }
                                        sp.FINGERID = Convert.ToInt32(dt.Rows[j]["FingerID"]);
                                        sp.Valid = Convert.ToInt32(dt.Rows[j]["Valid"]);
                                        // USERID is parsed from Badgenumber, so a non-numeric
                                        // badge throws here and ends template collection through
                                        // the surrounding catch.
                                        sp.USERID = Convert.ToInt32(dt.Rows[j]["Badgenumber"]);
                                        lstAllTemplate.Add(sp);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                { 
                }

                //列表
                for (int i = 0; i < lstAuthorize.Count; i++)
                {
                    //添加用户信息
                    if (m_browdatatable != null && m_browdatatable.Rows.Count > 0)
                    {
                        // Every row carrying the PIN becomes a UserInfo, so a PIN repeated in the
                        // table produces one UserInfo per row even though lstAuthorize holds it
                        // once.
                        for (int row = 0; row < m_browdatatable.Rows.Count; row++)
                        {
                            if (lstAuthorize[i] == m_browdatatable.Rows[row]["PIN"].ToString())
                            {
                                UserInfo item = new UserInfo();
                                try
                                {
                                    // StartTime goes through Convert.ToDateTime, which also parses
                                    // strings, while EndTime below is a direct cast that accepts
                                    // only a boxed DateTime. Either value becomes null when its
                                    // conversion throws, for example on DBNull.
                                    item.AccStartDate = Convert.ToDateTime(m_browdatatable.Rows[row]["StartTime"]);
                                }
                                catch
                                {
                                    item.AccStartDate = null;
                                }

                                try
                                {
                                    item.AccEndDate = (DateTime)m_browdatatable.Rows[row]["EndTime"];
                                }
                                catch
                                {
                                    item.AccEndDate = null;
                                }
                                item.PassWord = m_browdatatable.Rows[row]["Password"].ToString();
                                item.BadgeNumber = m_browdatatable.Rows[row]["PIN"].ToString();
                                // Group, Privilege and PIN are converted outside any inner try, so
                                // DBNull or non-numeric text there reaches the outer catch, and
                                // the method returns -1 without writing anything.
                                item.AccGroup = Convert.ToInt32(m_browdatatable.Rows[row]["Group"]);
                                item.CardNo = m_browdatatable.Rows[row]["CardNo"].ToString();
                                item.Name = m_browdatatable.Rows[row]["Name"].ToString();
                                item.Privilege = Convert.ToInt32(m_browdatatable.Rows[row]["Privilege"]);
                                item.TimeZones = m_browdatatable.Rows[row]["TimeZones"].ToString();
                                item.UserId = Convert.ToInt32(m_browdatatable.Rows[row]["PIN"]);

                                myLstUserInfo.Add(item);
                            }
                        }
                    }
                }

                //导出U盘
                Machines dev = new Machines();
                // The same device settings are built again in templateToDat, so users and
                // fingerprints are exported for one device description.
                dev.IsTFTMachine = false;
                dev.FpVersion = 9;

                // The instance is kept in a field because templateToDat depends on it; each call
                // replaces it.
                udiskBll = new UDiskBll(SDKType.StandAlone);
                DirectoryInfo upath2 = new DirectoryInfo(upath);

                // InitializeFiles prepares the directory for this device before ExportUserInfo
                // writes the users into it.
                if (udiskBll.InitializeFiles(upath2, dev))
                {
                    udiskBll.ExportUserInfo(myLstUserInfo, upath2, dev);
                }

                return 1;
            }
            catch
            {
                return -1;
            }
         }

        /// <summary>
        /// 导出人员指纹模板到U盘
        /// </summary>
        public int templateToDat(string upath)
        {
            // Returns -1 when no udiskBll exists yet or no templates were collected, -2 when the
            // export throws, and 1 otherwise. upath is used only as the target directory here,
            // while InitializeFiles ran on the path given to userToDat.
            try
            {
                if (udiskBll == null)
                {
                    return -1;
                }
                // Empty when no authorized user had a template row or when template reading
                // stopped early in userToDat.
                if (lstAllTemplate.Count <= 0)
                {
                    return -1;
                }
                Machines dev = new Machines();
                dev.IsTFTMachine = false;
                dev.FpVersion = 9;
                DirectoryInfo upath2 = new DirectoryInfo(upath);

                
                udiskBll.ExportFingerPrint(lstAllTemplate, upath2, dev);
            }
            catch { return -2; }
            return 1;
        }

        /// <summary>
        /// 导出门禁到U盘
        /// </summary>
        public int userToU(string upath, Machines dev, bool isFP10)
        {
            // file is declared outside the try so the catch can close the stream and remove the
            // partial output. Returns 1 on success, 1000 when no PIN reached lstAuthorize (no file
            // is created), and 0 when packing yields no bytes or an exception occurs.
            FileStream file = null;
            try
            {
                string structs = "";
                // Looks up the field description stored under tabledesc_fd[0]. If no key matches,
                // structs stays empty, structarray holds one empty element, and the field loop
                // below writes nothing.
                foreach (DictionaryEntry entry in hashlist)
                {
                    if (entry.Key.ToString() == tabledesc_fd[0])
                    {
                        structs = entry.Value.ToString();
                        break;
                    }
                }
                // The first element is skipped by the field loop. Each later element must contain
                // '=', and the text before it names the m_browdatatable column to write; for
                // example, 'CardNo=x' gives 'CardNo'.
                string[] structarray = structs.Split(new Char[] { ',' });
                string records = "";
                m_Templatetable.Clear();
                m_Userauthorize.Clear();
                // The condition text limits the authorization query to rows whose
                // dg.accdoor_device_id equals this device's ID.
                string Condition = "and dg.accdoor_device_id = " + dev.ID;
                DataSet dsa = UDisk.GetCardauthorize(Condition);
                DataSet dsb = UDisk.GetTemplateListALL();

                List<string> lstAuthorize = new List<string>();
                // One pass per browsed user. An exception inside a pass is shown in a message box
                // and the loop moves on to the next user.
                for (int i = 0; i < m_browdatatable.Rows.Count; i++)
                {
                    try
                    {
                        if (dsa != null)
                        {
                            DataTable dta = dsa.Tables[0];
                            if (dta.Rows.Count > 0)
                            {
                                // If no row matches this user, authorizeRow stays a fresh row whose Pin
                                // is DBNull and reads as "", so the user is not added.
                                DataRow authorizeRow = m_Userauthorize.NewRow();
                                int doorid = 0;
                                // doorid sums accdoor_no_exp over all matching rows so far, and
                                // each match adds a new row carrying that running total. Matches
                                // with 1 and 2 add rows with AuthorizeDoorId 1 and then 3. A match
                                // whose total is still 0 is not added to m_Userauthorize, yet its
                                // PIN still reaches lstAuthorize below.
                                for (int j = 0; j < dta.Rows.Count; j++)
                                {
                                    if (dta.Rows[j]["Badgenumber"].ToString() == m_browdatatable.Rows[i]["PIN"].ToString())
                                    {
                                        authorizeRow = m_Userauthorize.NewRow();
                                        authorizeRow["Pin"] = dta.Rows[j]["Badgenumber"];
                                        authorizeRow["AuthorizeTimezoneId"] = dta.Rows[j]["level_timeseg_id"];
                                        doorid = doorid + Convert.ToInt32(dta.Rows[j]["accdoor_no_exp"]);
                                        authorizeRow["Device_id"] = dta.Rows[j]["accdoor_device_id"];
                                        if (doorid > 0)
                                        {
                                            authorizeRow["AuthorizeDoorId"] = doorid;
                                            m_Userauthorize.Rows.Add(authorizeRow);
                                        }
                                    }
                                }
                                // Only the last row built for this user decides whether the PIN is
                                // collected.
                                if (!lstAuthorize.Contains(authorizeRow["Pin"].ToString()) && authorizeRow["Pin"].ToString() != "")
                                {
                                    lstAuthorize.Add(authorizeRow["Pin"].ToString());
                                }
                            }
                            else
                            {
                                // When the query returns no rows, each user gets a default row
                                // with timezone 1, door 1 and this device. No PIN is added to
                                // lstAuthorize on this path, so the method then returns 1000.
                                DataRow authorizeRow = m_Userauthorize.NewRow();
                                authorizeRow["Pin"] = m_browdatatable.Rows[i]["PIN"];
                                authorizeRow["AuthorizeTimezoneId"] = 1;
                                authorizeRow["AuthorizeDoorId"] = 1;
                                authorizeRow["Device_id"] = dev.ID;
                                m_Userauthorize.Rows.Add(authorizeRow);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.ToString());
                    }
                }
                if (lstAuthorize.Count <= 0)
                    return 1000;
                // FileMode.Create truncates any existing file. The file is opened only after at
                // least one authorized PIN is known.
                file = new FileStream(upath, FileMode.Create, FileAccess.Write);

                // Template rows go into m_Templatetable; any exception, such as a template column
                // that is not a byte array, stops filling silently.
                try
                {
                    if (dsb != null)
                    {
                        DataTable dtb = dsb.Tables[0];
                        if (dtb.Rows.Count > 0)
                        {
                            for (int i = 0; i < lstAuthorize.Count; i++)
                            {
                                for (int j = 0; j < dtb.Rows.Count; j++)
                                {
                                    if (lstAuthorize[i] == dtb.Rows[j]["Badgenumber"].ToString())
                                    {
                                        DataRow sp = m_Templatetable.NewRow();
                                        sp["Pin"] = dtb.Rows[j]["Badgenumber"];
                                        // isFP10 selects the Template4 column, otherwise Template3
                                        // is used.
                                        if (isFP10)
                                        {
                                            // DBNull.ToString() is '', so a DBNull template counts
                                            // as empty and gets Size 0 with a DBNull Template. A
                                            // 3-byte template gets Size 3 and a 4-character Base64
                                            // string.
                                            if (dtb.Rows[j]["Template4"] != null && dtb.Rows[j]["Template4"].ToString() != "")
                                            {
                                                Byte[] tpd = (Byte[])dtb.Rows[j]["Template4"];
                                                int Tpsize = tpd.Length;
                                                sp["Size"] = Tpsize;
                                                sp["Template"] = Convert.ToBase64String(tpd);
                                            }
                                            else
                                            {
                                                sp["Size"] = 0;
                                                sp["Template"] = DBNull.Value;
                                            }
                                        }
                                        else
                                        {
                                            if (dtb.Rows[j]["Template3"] != null && dtb.Rows[j]["Template3"].ToString() != "")
                                            {
                                                Byte[] tpd = (Byte[])dtb.Rows[j]["Template3"];
                                                int Tpsize = tpd.Length;
                                                sp["Size"] = Tpsize;
                                                sp["Template"] = Convert.ToBase64String(tpd);
                                            }
                                            else
                                            {
                                                sp["Size"] = 0;
                                                sp["Template"] = DBNull.Value;
                                            }
                                        }
                                        sp["FingerID"] = dtb.Rows[j]["FingerID"];
                                        sp["Valid"] = dtb.Rows[j]["Valid"];
                                        sp["UID"] = dtb.Rows[j]["Badgenumber"];
                                        // Resverd and EndTag are always written with these fixed
                                        // values.
                                        sp["Resverd"] = "";
                                        sp["EndTag"] = 0;
                                        m_Templatetable.Rows.Add(sp);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                { 
                }
                for (int i = 0; i < lstAuthorize.Count; i++)
                {
                    if (m_browdatatable != null && m_browdatatable.Rows.Count > 0)
                    {
                        for (int row = 0; row < m_browdatatable.Rows.Count; row++)
                        {
                            if (lstAuthorize[i] == m_browdatatable.Rows[row]["PIN"].ToString())
                            {
                                // j starts at 1 to skip the first element. Every field but the
                                // last ends with a tab and the last with tab CR LF, so each user
                                // becomes one line. An element without '=' makes IndexOf return
                                // -1, so Substring throws, and the outer catch deletes the file
                                // and returns 0.
                                for (int j = 1; j < structarray.Length; j++)
                                {
                                    string fieldName = structarray[j].Substring(0, structarray[j].IndexOf('='));
                                    // The starttime, endtime, password, pin2 and name cases apply
                                    // only to fields before the last one. The last field always
                                    // takes the generic path below.
                                    if (j != structarray.Length - 1)
                                    {
                                        if (fieldName.ToLower() == "starttime")
                                        {
                                            // A DBNull time reads as '' and is written as an empty
                                            // value, not 0; the EndTime branch behaves the same
                                            // way.
                                            if (m_browdatatable.Rows[row]["StartTime"].ToString() != "0")
                                                records += "StartTime=" + m_browdatatable.Rows[row]["StartTime"] + "\t";
                                            else
                                                records += "StartTime=" + 0 + "\t";
                                        }
                                        else if (fieldName.ToLower() == "endtime")
                                        {
                                            if (m_browdatatable.Rows[row]["EndTime"].ToString() != "0")
                                                records += "EndTime=" + m_browdatatable.Rows[row]["EndTime"] + "\t";
                                            else
                                                records += "EndTime=" + 0 + "\t";
                                        }
                                        else if (fieldName.ToLower() == "password")
                                        {
                                            // Embedded NUL characters are removed first. A blank
                                            // password or '0' is written empty, FP10 output keeps
                                            // the trimmed text, and otherwise the value goes
                                            // through pwdEncode.
                                            string tempPass = Convert.ToString(m_browdatatable.Rows[row]["Password"]);
                                            tempPass = tempPass.Replace("\0", "");
                                            if (tempPass.Trim() == "" || tempPass == "0")
                                            {
                                                records += "Password=" + "\t";
                                            }
                                            else if (isFP10)
                                            {
                                                records += "Password=" + tempPass.Trim() + "\t";
                                            }
                                            else
                                            {
                                                records += "Password=" + pwdEncode(tempPass.Trim()) + "\t";
                                            }
                                        }
                                        else if (fieldName.ToLower() == "pin2")
                                        {
                                            // The pin2 field takes its value from the pin column
                                            // rather than from a pin2 column.
                                            records += fieldName + "=" + m_browdatatable.Rows[row]["pin"] + "\t";
                                        }
                                        else if (fieldName.ToLower() == "name")
                                        {
                                            if (m_browdatatable.Rows[row][fieldName] == null)
                                            {
                                                m_browdatatable.Rows[row][fieldName] = "";
                                            }
                                            records += fieldName + "=" + m_browdatatable.Rows[row][fieldName] + "\t";
                                        }
                                        else
                                        {
                                            // An empty or DBNull value is written as 0. The cell
                                            // holds 0 only while the text is appended and is then
                                            // set to an empty string, so the browse table is left
                                            // with '' there.
                                            if (m_browdatatable.Rows[row][fieldName] == null || m_browdatatable.Rows[row][fieldName].ToString() == "")
                                            {
                                                m_browdatatable.Rows[row][fieldName] = 0;
                                                records += fieldName + "=" + m_browdatatable.Rows[row][fieldName] + "\t";
                                                m_browdatatable.Rows[row][fieldName] = "";
                                            }
                                            else
                                            {
                                                records += fieldName + "=" + m_browdatatable.Rows[row][fieldName] + "\t";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The last field gets the same substitution of 0 for an
                                        // empty value before the line ends.
                                        if (m_browdatatable.Rows[row][fieldName].ToString() == "")
                                        {
                                            m_browdatatable.Rows[row][fieldName] = 0;
                                            records += fieldName + "=" + m_browdatatable.Rows[row][fieldName] + "\t\r\n";
                                            m_browdatatable.Rows[row][fieldName] = "";
                                        }
                                        else
                                        {
                                            records += fieldName + "=" + m_browdatatable.Rows[row][fieldName] + "\t\r\n";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // A 1 MiB (1024 × 1024 byte) buffer; ProtocolDataToBuffer receives a reference to
                // its first element, writes the packed bytes from index 0, and returns how many it
                // used.
                Byte[] Data = new Byte[1048576];
                int length = 0;
                length = ProtocolDataToBuffer(ref Data[0], records, structs, tabledesc_fd[0]);
                if (length > 0)
                {
                    // Only the used prefix of the buffer is copied and written to the file.
                    byte[] Datat = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        Datat[i] = Data[i];
                    }
                    file.Write(Datat, 0, Datat.Length);
                }
                else
                {
                    // A non-positive length means nothing was packed, so the empty file is closed
                    // and deleted before returning 0.
                    file.Close();
                    File.Delete(upath);
                    return 0;
                }
                file.Close();
            }
            catch (Exception e)
            {
                // Any exception, including a failure to open the file, is reported here as a
                // warning, a file already opened is closed and removed, and the method returns 0.
                if (file != null)
                {
                    file.Close();
                    File.Delete(upath);
                }
                SysDialogs.ShowWarningMessage(e.Message);
                return 0;
            }
            return 1;
        }
    }
}
