/*
 * Moves data between the application's model objects and the per-table ".u" files on a removable
 * disk. InitializeFiles prepares a directory with a table description file, an options file and
 * one empty file per described table. Each import method declares a DataTable whose column names
 * match its export counterpart. It lets RemovableDiskDataManager.GetData fill that table (no
 * directory is passed in), then parses every string cell into model objects. Each export method
 * fills the same column set from a list and hands the table and target directory to
 * RemovableDiskDataManager.ExportData. The class keeps no fields, so calls share no state beyond
 * the files themselves.
 */
namespace OBMEVAN.MachinesManager.UDisk
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Text;
    using OBMEVAN.Data.IDAL.UDisk;
    using OBMEVAN.Data.Model;
    using OBMEVAN.Data.Model.PullSDK;

    /// <summary>
    /// Every method builds its own DataTable locally, so one instance can serve any number of
    /// calls.
    /// </summary>
    public class PullUDiskDal : IUDataManager
    {
        /// <summary>
        /// Returns false only when the directory or tabledesc.u is missing and
        /// Machine.UDataTableDescription is null or empty. Otherwise it returns true after
        /// truncating every table file named in the description. Existing tabledesc.u and options.u
        /// files are kept as they are.
        /// </summary>
        public bool InitializeFiles(DirectoryInfo dir, Machines Machine)
        {
            // A missing directory is created only when there is a description to write into it;
            // otherwise nothing is touched on disk.
            if (!dir.Exists)
            {
                if (string.IsNullOrEmpty(Machine.UDataTableDescription))
                {
                    return false;
                }
                Directory.CreateDirectory(dir.FullName);
                // FileSystemInfo caches its state, so the old object would still report the
                // directory as absent; a fresh instance reflects the directory just created.
                dir = new DirectoryInfo(dir.FullName);
            }
            // A null result means the description file was not found in the directory, which is
            // the only case that writes a new one.
            FileInfo tableDescFile = RemovableDiskDataManager.GetFileInDir("tabledesc.u", dir);
            if (tableDescFile == null)
            {
                if (string.IsNullOrEmpty(Machine.UDataTableDescription))
                {
                    return false;
                }
                // The path is joined with a backslash rather than Path.Combine, so it assumes
                // Windows-style separators.
                tableDescFile = new FileInfo(dir.FullName + @"\tabledesc.u");
                using (StreamWriter writer = new StreamWriter(new FileStream(tableDescFile.FullName, FileMode.Create, FileAccess.Write)))
                {
                    writer.Write(Machine.UDataTableDescription);
                }
            }
            FileInfo optionsFile = RemovableDiskDataManager.GetFileInDir("options.u", dir);
            // The options file is written only when absent, so a device identity already on the
            // disk is not overwritten.
            if (optionsFile == null)
            {
                optionsFile = new FileInfo(dir.FullName + @"\options.u");
                using (StreamWriter writer = new StreamWriter(new FileStream(optionsFile.FullName, FileMode.Create, FileAccess.Write)))
                {
                    // Seven key=value lines joined by CRLF. UserCnt and FingerCnt are always
                    // written as 0 here, whatever the export later writes.
                    writer.Write(string.Format("MachineType={0}\r\nDeviceID={1}\r\nDeviceName={2}\r\nSN={3}\r\nFirmVer={4}\r\nUserCnt={5}\r\nFingerCnt={6}", new object[] { Machine.device_type, Machine.MachineNumber, Machine.MachineAlias, Machine.sn, Machine.FirmwareVersion, 0, 0 }));
                }
            }
            // The description is read back from the directory, so it covers both a file just
            // written and one that already existed. Dictionary keys are unique, so each table file
            // is created once.
            Dictionary<string, string> tableDescDictionary = RemovableDiskDataManager.GetTableDescDictionary(dir);
            foreach (string tableName in tableDescDictionary.Keys)
            {
                FileInfo tableFile = new FileInfo(dir.FullName + @"\" + tableName + ".u");
                // FileMode.Create truncates an existing file to zero bytes. Closing at once leaves
                // every described table empty, including files that already held data.
                FileStream stream = new FileStream(tableFile.FullName, FileMode.Create, FileAccess.Write);
                stream.Close();
            }
            return true;
        }

        /// <summary>
        /// Returns the number of users read; each row yields one UserInfo, so the count equals the
        /// number of rows GetData produced. Cells that fail to parse leave the matching UserInfo
        /// member at its default.
        /// </summary>
        public int ImportUserInfo(out List<UserInfo> lstUserInfo, int PinWidth = 9, bool IsTFT = false)
        {
            int number;
            // These names and their order match the table ExportUserInfo writes, so a disk
            // exported by this class can be read back here.
            DataTable table = new DataTable();
            table.Columns.Add("UID", typeof(string));
            table.Columns.Add("CardNo", typeof(string));
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("Password", typeof(string));
            table.Columns.Add("Group", typeof(string));
            table.Columns.Add("StartTime", typeof(string));
            table.Columns.Add("EndTime", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Privilege", typeof(string));
            table.Columns.Add("SuperAuthorize", typeof(string));
            // The table is filled in place; text is decoded with Encoding.Default.
            RemovableDiskDataManager.GetData(RemovableDiskDataManager.DiskDataType.User, Encoding.Default, table);
            lstUserInfo = new List<UserInfo>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                UserInfo item = new UserInfo();
                DataRow row = table.Rows[i];
                // The shared number variable is only copied when TryParse succeeds, so a bad UID
                // never carries over a value from another column.
                if (int.TryParse(row["UID"].ToString(), out number))
                {
                    item.UserId = number;
                }
                // A card number of "0" is treated as no card and stored as an empty string.
                item.CardNo = (row["CardNo"].ToString() == "0") ? "" : row["CardNo"].ToString();
                item.BadgeNumber = row["Pin"].ToString();
                item.PassWord = row["Password"].ToString();
                if (int.TryParse(row["Group"].ToString(), out number))
                {
                    item.AccGroup = number;
                }
                // Empty and "0" both mean no start date, leaving AccStartDate unset. Anything else
                // must be at least eight characters in yyyyMMdd form for reTime.
                if ((row["StartTime"].ToString() != "") && (row["StartTime"].ToString() != "0"))
                {
                    item.AccStartDate = this.reTime(row["StartTime"].ToString());
                }
                // The end date follows the same rule: empty or "0" leaves AccEndDate unset.
                if ((row["EndTime"].ToString() != "") && (row["EndTime"].ToString() != "0"))
                {
                    item.AccEndDate = this.reTime(row["EndTime"].ToString());
                }
                item.Name = row["Name"].ToString();
                if (int.TryParse(row["Privilege"].ToString(), out number))
                {
                    item.Privilege = number;
                }
                lstUserInfo.Add(item);
            }
            return lstUserInfo.Count;
        }

        /// <summary>
        /// Only fingerprint version 10 is read. Any other FpVersion returns 0 with an empty list
        /// and does not touch the disk data at all.
        /// </summary>
        public int ImportFingerPrint(int FpVersion, out List<Template> lstTemplate)
        {
            if (FpVersion != 10)
            {
                lstTemplate = new List<Template>();
                return 0;
            }
            DataTable table = new DataTable();
            table.Columns.Add("UID", typeof(string));
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("FingerID", typeof(string));
            table.Columns.Add("Valid", typeof(string));
            table.Columns.Add("Template", typeof(string));
            table.Columns.Add("Size", typeof(string));
            table.Columns.Add("Resverd", typeof(string));
            table.Columns.Add("EndTag", typeof(string));
            // The "Resverd" spelling is the column name used on both import and export, so it must
            // stay identical in both places.
            RemovableDiskDataManager.GetData(RemovableDiskDataManager.DiskDataType.Template, Encoding.Default, table);
            lstTemplate = new List<Template>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                int fingerId;
                int valid;
                int userId;
                Template item = new Template();
                DataRow row = table.Rows[i];
                // A row is kept only when UID, FingerID and Valid all parse as integers and
                // Template is non-empty. The returned count can therefore be lower than the number
                // of rows read.
                if (((int.TryParse(row["UID"].ToString(), out userId) && int.TryParse(row["FingerID"].ToString(), out fingerId)) && int.TryParse(row["Valid"].ToString(), out valid)) && !string.IsNullOrEmpty(row["Template"].ToString()))
                {
                    item.USERID = userId;
                    item.Pin = row["Pin"].ToString();
                    // The export sets bit 0x10 in FingerID when Flag is 3; masking with 15 strips
                    // it back off. For example, finger 5 exported with Flag 3 is stored as 21, and
                    // 21 & 15 gives 5 again.
                    item.FINGERID = fingerId & 15;
                    item.Valid = valid;
                    // Valid is also copied into Flag, the member the export writes to the Valid
                    // column, so the value survives a round trip.
                    item.Flag = (short)valid;
                    // A malformed Base64 string makes FromBase64String throw a FormatException,
                    // which ends the whole import with no partial list returned.
                    item.TEMPLATE4 = Convert.FromBase64String(row["Template"].ToString());
                    lstTemplate.Add(item);
                }
            }
            return lstTemplate.Count;
        }

        /// <summary>
        /// Unlike the fingerprint import, no row is skipped. A field that fails to parse becomes 0,
        /// because TryParse sets its out value to 0 on failure, so each disk row yields one
        /// FingerVein.
        /// </summary>
        public int ImportFingerVein(out List<FingerVein> lstFingerVein)
        {
            int duress;
            int size;
            int fingerId;
            DataTable table = new DataTable();
            table.Columns.Add("Size", typeof(string));
            table.Columns.Add("PIN2", typeof(string));
            table.Columns.Add("FingerID", typeof(string));
            table.Columns.Add("Duress", typeof(string));
            table.Columns.Add("UserCode", typeof(string));
            table.Columns.Add("Fv", typeof(string));
            RemovableDiskDataManager.GetData(RemovableDiskDataManager.DiskDataType.FingerVein, Encoding.Default, table);
            lstFingerVein = new List<FingerVein>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                // TryParse resets each variable to 0 on failure, so values never leak from the
                // previous row.
                int.TryParse(table.Rows[i]["Duress"].ToString(), out duress);
                int.TryParse(table.Rows[i]["Size"].ToString(), out size);
                int.TryParse(table.Rows[i]["FingerID"].ToString(), out fingerId);
                FingerVein item = new FingerVein();
                item.Pin = table.Rows[i]["PIN2"].ToString();
                item.Size = size;
                item.FingerID = fingerId;
                item.DuressFlag = duress;
                item.UserCode = table.Rows[i]["UserCode"].ToString();
                // An empty Fv cell decodes to an empty byte array. A malformed one throws and ends
                // the import.
                item.Template = Convert.FromBase64String(table.Rows[i]["Fv"].ToString());
                lstFingerVein.Add(item);
            }
            return lstFingerVein.Count;
        }

        /// <summary>
        /// Every row produces one FaceTemp. Numeric fields that fail to parse become 0, and an
        /// invalid Base64 face cell throws.
        /// </summary>
        public int ImportFaceTemplate(out List<FaceTemp> lstFaceTemp)
        {
            int userId;
            int valid;
            int size;
            int faceId;
            int activeTime;
            int reserved;
            int vfCount;
            long pin;
            DataTable table = new DataTable();
            table.Columns.Add("Size", typeof(string));
            table.Columns.Add("UID", typeof(string));
            table.Columns.Add("FaceID", typeof(string));
            table.Columns.Add("Valid", typeof(string));
            table.Columns.Add("Reserved", typeof(string));
            table.Columns.Add("ActiveTime", typeof(string));
            table.Columns.Add("VfCount", typeof(string));
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("Face", typeof(string));
            RemovableDiskDataManager.GetData(RemovableDiskDataManager.DiskDataType.FaceTemplate, Encoding.Default, table);
            lstFaceTemp = new List<FaceTemp>();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                int.TryParse(table.Rows[i]["UID"].ToString(), out userId);
                int.TryParse(table.Rows[i]["Valid"].ToString(), out valid);
                int.TryParse(table.Rows[i]["Size"].ToString(), out size);
                int.TryParse(table.Rows[i]["FaceID"].ToString(), out faceId);
                int.TryParse(table.Rows[i]["ActiveTime"].ToString(), out activeTime);
                int.TryParse(table.Rows[i]["Reserved"].ToString(), out reserved);
                int.TryParse(table.Rows[i]["VfCount"].ToString(), out vfCount);
                // The PIN goes through long and back to a string. Leading zeros are therefore
                // dropped ("007" becomes "7"), and a non-numeric PIN becomes "0".
                long.TryParse(table.Rows[i]["Pin"].ToString(), out pin);
                FaceTemp item = new FaceTemp();
                item.UserId = userId;
                item.FaceId = faceId;
                item.Valid = valid;
                item.Size = size;
                item.ActiveTime = activeTime;
                item.Pin = pin.ToString();
                item.Reserve = reserved;
                item.VFCOUNT = vfCount;
                item.Template = Convert.FromBase64String(table.Rows[i]["Face"].ToString());
                lstFaceTemp.Add(item);
            }
            return lstFaceTemp.Count;
        }

        /// <summary>
        /// Returns the number of rows handed to ExportData when it reports a non-negative result;
        /// otherwise its negative result is passed through unchanged.
        /// </summary>
        public int ExportUserInfo(List<UserInfo> lstUserInfo, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("UID", typeof(string));
            table.Columns.Add("CardNo", typeof(string));
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("Password", typeof(string));
            table.Columns.Add("Group", typeof(string));
            table.Columns.Add("StartTime", typeof(string));
            table.Columns.Add("EndTime", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Privilege", typeof(string));
            table.Columns.Add("SuperAuthorize", typeof(string));
            for (int i = 0; i < lstUserInfo.Count; i++)
            {
                UserInfo info = lstUserInfo[i];
                DataRow row = table.NewRow();
                row["UID"] = info.UserId;
                row["CardNo"] = info.CardNo;
                row["Pin"] = info.BadgeNumber;
                row["Password"] = info.PassWord;
                // The Group column is filled from MorecardGroupId, while ImportUserInfo reads the
                // same column into AccGroup.
                row["Group"] = info.MorecardGroupId;
                // Dates are written as yyyyMMdd, the layout reTime parses, and a missing date is
                // written as an empty string, which the import treats as no date.
                row["StartTime"] = !info.AccStartDate.HasValue ? "" : info.AccStartDate.Value.ToString("yyyyMMdd");
                row["EndTime"] = !info.AccEndDate.HasValue ? "" : info.AccEndDate.Value.ToString("yyyyMMdd");
                row["Name"] = info.Name;
                row["Privilege"] = info.Privilege;
                // SuperAuthorize is always written as 0.
                row["SuperAuthorize"] = 0;
                table.Rows.Add(row);
            }
            int result = RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.User, table, dir);
            if (result >= 0)
            {
                return table.Rows.Count;
            }
            return result;
        }

        /// <summary>
        /// Returns the number of rows actually written rather than the list length, because
        /// templates with no data for the selected version are skipped.
        /// </summary>
        public int ExportFingerPrint(List<Template> lstFPTemplate, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("UID", typeof(string));
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("FingerID", typeof(string));
            table.Columns.Add("Valid", typeof(string));
            table.Columns.Add("Template", typeof(string));
            table.Columns.Add("Size", typeof(string));
            table.Columns.Add("Resverd", typeof(string));
            table.Columns.Add("EndTag", typeof(string));
            for (int i = 0; i < lstFPTemplate.Count; i++)
            {
                Template template = lstFPTemplate[i];
                DataRow row = table.NewRow();
                row["UID"] = template.USERID;
                row["Pin"] = template.Pin;
                // Flag 3 is recorded by setting bit 0x10 in FingerID; for example, finger 2 with
                // Flag 3 becomes 18. ImportFingerPrint masks it off again with & 15.
                row["FingerID"] = template.FINGERID | ((template.Flag == 3) ? 0x10 : 0);
                row["Valid"] = template.Flag;
                // Machine.FpVersion selects the template field: version 10 uses TEMPLATE4, and
                // every other version uses TEMPLATE3.
                if (Machine.FpVersion == 10)
                {
                    if (template.TEMPLATE4 == null)
                    {
                        continue;
                    }
                    row["Template"] = Convert.ToBase64String(template.TEMPLATE4);
                    // Size is the raw byte length of the template, not the length of its Base64
                    // text.
                    row["Size"] = template.TEMPLATE4.Length;
                }
                else
                {
                    if (template.TEMPLATE3 == null)
                    {
                        continue;
                    }
                    row["Template"] = Convert.ToBase64String(template.TEMPLATE3);
                    row["Size"] = template.TEMPLATE3.Length;
                }
                table.Rows.Add(row);
            }
            int result = RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.Template, table, dir);
            if (result >= 0)
            {
                return table.Rows.Count;
            }
            return result;
        }

        /// <summary>
        /// Veins whose Template is null are skipped, so the returned count is the number of rows
        /// written, not the list length.
        /// </summary>
        public int ExportFingerVein(List<FingerVein> lstFVTemplate, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("PIN2", typeof(string));
            table.Columns.Add("FingerID", typeof(string));
            table.Columns.Add("Duress", typeof(string));
            table.Columns.Add("UserCode", typeof(string));
            table.Columns.Add("Fv", typeof(string));
            table.Columns.Add("Size", typeof(string));
            for (int i = 0; i < lstFVTemplate.Count; i++)
            {
                FingerVein vein = lstFVTemplate[i];
                if (vein.Template != null)
                {
                    DataRow row = table.NewRow();
                    row["PIN2"] = vein.Pin;
                    row["FingerID"] = vein.FingerID;
                    row["Duress"] = vein.DuressFlag;
                    row["UserCode"] = vein.UserCode;
                    row["Fv"] = Convert.ToBase64String(vein.Template);
                    // Size is taken from the byte array itself rather than from the
                    // FingerVein.Size member.
                    row["Size"] = vein.Template.Length;
                    table.Rows.Add(row);
                }
            }
            int result = RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.FingerVein, table, dir);
            if (result >= 0)
            {
                return table.Rows.Count;
            }
            return result;
        }

        /// <summary>
        /// Only entries whose FaceType is 0 are written; all others are left out of the file and
        /// the returned count.
        /// </summary>
        public int ExportFaceTemplate(List<FaceTemp> lstFaceTemplate, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Size", typeof(string));
            table.Columns.Add("UID", typeof(string));
            table.Columns.Add("FaceID", typeof(string));
            table.Columns.Add("Valid", typeof(string));
            table.Columns.Add("Reserved", typeof(string));
            table.Columns.Add("ActiveTime", typeof(string));
            table.Columns.Add("VfCount", typeof(string));
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("Face", typeof(string));
            for (int i = 0; i < lstFaceTemplate.Count; i++)
            {
                FaceTemp temp = lstFaceTemplate[i];
                if (temp.FaceType == 0)
                {
                    DataRow row = table.NewRow();
                    // Size is copied from the model, not recomputed from the template bytes.
                    row["Size"] = temp.Size;
                    row["UID"] = temp.UserId;
                    row["FaceID"] = temp.FaceId;
                    row["Valid"] = temp.Valid;
                    row["Reserved"] = temp.Reserve;
                    row["ActiveTime"] = temp.ActiveTime;
                    row["VfCount"] = temp.VFCOUNT;
                    row["Pin"] = temp.Pin;
                    // A null Template makes ToBase64String throw ArgumentNullException, which
                    // aborts the export before ExportData is called.
                    row["Face"] = Convert.ToBase64String(temp.Template);
                    table.Rows.Add(row);
                }
            }
            int result = RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.FaceTemplate, table, dir);
            if (result >= 0)
            {
                return table.Rows.Count;
            }
            return result;
        }

        /// <summary>
        /// Unlike the user and template exports, this returns ExportData's result directly instead
        /// of the row count.
        /// </summary>
        public int ExportAuthorize(List<ObjUserAuthorize> lstUserAuthorize, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("AuthorizeTimezoneId", typeof(string));
            table.Columns.Add("AuthorizeDoorId", typeof(string));
            for (int i = 0; i < lstUserAuthorize.Count; i++)
            {
                ObjUserAuthorize authorize = lstUserAuthorize[i];
                DataRow row = table.NewRow();
                row["Pin"] = authorize.Pin;
                row["AuthorizeTimezoneId"] = authorize.AuthorizeTimezoneId;
                row["AuthorizeDoorId"] = authorize.AuthorizeDoorId;
                table.Rows.Add(row);
            }
            return RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.UserAuthorize, table, dir);
        }

        /// <summary>
        /// Writes one row per time zone with 31 columns: the id plus three packed time slots for
        /// each of the seven weekdays and three holiday types. The ExportData result is returned as
        /// is.
        /// </summary>
        public int ExportTimeZone(List<AccTimeseg> lstTimeZone, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("TimezoneId", typeof(string));
            table.Columns.Add("SunTime1", typeof(string));
            table.Columns.Add("SunTime2", typeof(string));
            table.Columns.Add("SunTime3", typeof(string));
            table.Columns.Add("MonTime1", typeof(string));
            table.Columns.Add("MonTime2", typeof(string));
            table.Columns.Add("MonTime3", typeof(string));
            table.Columns.Add("TueTime1", typeof(string));
            table.Columns.Add("TueTime2", typeof(string));
            table.Columns.Add("TueTime3", typeof(string));
            table.Columns.Add("WedTime1", typeof(string));
            table.Columns.Add("WedTime2", typeof(string));
            table.Columns.Add("WedTime3", typeof(string));
            table.Columns.Add("ThuTime1", typeof(string));
            table.Columns.Add("ThuTime2", typeof(string));
            table.Columns.Add("ThuTime3", typeof(string));
            table.Columns.Add("FriTime1", typeof(string));
            table.Columns.Add("FriTime2", typeof(string));
            table.Columns.Add("FriTime3", typeof(string));
            table.Columns.Add("SatTime1", typeof(string));
            table.Columns.Add("SatTime2", typeof(string));
            table.Columns.Add("SatTime3", typeof(string));
            table.Columns.Add("Hol1Time1", typeof(string));
            table.Columns.Add("Hol1Time2", typeof(string));
            table.Columns.Add("Hol1Time3", typeof(string));
            table.Columns.Add("Hol2Time1", typeof(string));
            table.Columns.Add("Hol2Time2", typeof(string));
            table.Columns.Add("Hol2Time3", typeof(string));
            table.Columns.Add("Hol3Time1", typeof(string));
            table.Columns.Add("Hol3Time2", typeof(string));
            table.Columns.Add("Hol3Time3", typeof(string));
            for (int i = 0; i < lstTimeZone.Count; i++)
            {
                AccTimeseg seg = lstTimeZone[i];
                DataRow row = table.NewRow();
                row["TimezoneId"] = seg.id;
                // Each slot packs its start and end into one integer via EncodeTimeZone; a slot
                // missing either bound is written as 0.
                row["SunTime1"] = this.EncodeTimeZone(seg.sunday_start1, seg.sunday_end1);
                row["SunTime2"] = this.EncodeTimeZone(seg.sunday_start2, seg.sunday_end2);
                row["SunTime3"] = this.EncodeTimeZone(seg.sunday_start3, seg.sunday_end3);
                row["MonTime1"] = this.EncodeTimeZone(seg.monday_start1, seg.monday_end1);
                row["MonTime2"] = this.EncodeTimeZone(seg.monday_start2, seg.monday_end2);
                row["MonTime3"] = this.EncodeTimeZone(seg.monday_start3, seg.monday_end3);
                row["TueTime1"] = this.EncodeTimeZone(seg.tuesday_start1, seg.tuesday_end1);
                row["TueTime2"] = this.EncodeTimeZone(seg.tuesday_start2, seg.tuesday_end2);
                row["TueTime3"] = this.EncodeTimeZone(seg.tuesday_start3, seg.tuesday_end3);
                row["WedTime1"] = this.EncodeTimeZone(seg.wednesday_start1, seg.wednesday_end1);
                row["WedTime2"] = this.EncodeTimeZone(seg.wednesday_start2, seg.wednesday_end2);
                row["WedTime3"] = this.EncodeTimeZone(seg.wednesday_start3, seg.wednesday_end3);
                row["ThuTime1"] = this.EncodeTimeZone(seg.thursday_start1, seg.thursday_end1);
                row["ThuTime2"] = this.EncodeTimeZone(seg.thursday_start2, seg.thursday_end2);
                row["ThuTime3"] = this.EncodeTimeZone(seg.thursday_start3, seg.thursday_end3);
                row["FriTime1"] = this.EncodeTimeZone(seg.friday_start1, seg.friday_end1);
                row["FriTime2"] = this.EncodeTimeZone(seg.friday_start2, seg.friday_end2);
                row["FriTime3"] = this.EncodeTimeZone(seg.friday_start3, seg.friday_end3);
                row["SatTime1"] = this.EncodeTimeZone(seg.saturday_start1, seg.saturday_end1);
                row["SatTime2"] = this.EncodeTimeZone(seg.saturday_start2, seg.saturday_end2);
                row["SatTime3"] = this.EncodeTimeZone(seg.saturday_start3, seg.saturday_end3);
                row["Hol1Time1"] = this.EncodeTimeZone(seg.holidaytype1_start1, seg.holidaytype1_end1);
                row["Hol1Time2"] = this.EncodeTimeZone(seg.holidaytype1_start2, seg.holidaytype1_end2);
                row["Hol1Time3"] = this.EncodeTimeZone(seg.holidaytype1_start3, seg.holidaytype1_end3);
                row["Hol2Time1"] = this.EncodeTimeZone(seg.holidaytype2_start1, seg.holidaytype2_end1);
                row["Hol2Time2"] = this.EncodeTimeZone(seg.holidaytype2_start2, seg.holidaytype2_end2);
                row["Hol2Time3"] = this.EncodeTimeZone(seg.holidaytype2_start3, seg.holidaytype2_end3);
                row["Hol3Time1"] = this.EncodeTimeZone(seg.holidaytype3_start1, seg.holidaytype3_end1);
                row["Hol3Time2"] = this.EncodeTimeZone(seg.holidaytype3_start2, seg.holidaytype3_end2);
                row["Hol3Time3"] = this.EncodeTimeZone(seg.holidaytype3_start3, seg.holidaytype3_end3);
                table.Rows.Add(row);
            }
            return RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.TimeZone, table, dir);
        }

        /// <summary>
        /// Expands every holiday range into one row per calendar day, so the row count can far
        /// exceed the list length.
        /// </summary>
        public int ExportHoliday(List<AccHolidays> lstHoliday, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Holiday", typeof(string));
            table.Columns.Add("HolidayType", typeof(string));
            table.Columns.Add("Loop", typeof(string));
            for (int i = 0; i < lstHoliday.Count; i++)
            {
                AccHolidays holidays = lstHoliday[i];
                // Value throws InvalidOperationException when either date is null, which stops the
                // export for all holidays.
                DateTime startDate = holidays.start_date.Value;
                DateTime endDate = holidays.end_date.Value;
                // TimeSpan.Days truncates partial days, so times of day matter. A start at 12:00
                // and an end at 08:00 the next day give a span of 20 hours, Days is 0, and only
                // one row is written. An end before the start gives a negative Days and no rows.
                TimeSpan span = endDate - startDate;
                for (int day = 0; day <= span.Days; day++)
                {
                    DataRow row = table.NewRow();
                    // Each day is written as yyyyMMdd, together with the range's holiday type and
                    // yearly loop flag.
                    row["Holiday"] = startDate.AddDays(day).ToString("yyyyMMdd");
                    row["HolidayType"] = holidays.holiday_type;
                    row["Loop"] = holidays.loop_by_year;
                    table.Rows.Add(row);
                }
            }
            return RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.Holiday, table, dir);
        }

        /// <summary>
        /// Writes one row per first-card entry (PIN, door, time zone) and returns the ExportData
        /// result directly.
        /// </summary>
        public int ExportFirstCard(List<ObjFirstCard> lstFirstCard, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Pin", typeof(string));
            table.Columns.Add("DoorID", typeof(string));
            table.Columns.Add("TimezoneID", typeof(string));
            for (int i = 0; i < lstFirstCard.Count; i++)
            {
                DataRow row = table.NewRow();
                row["Pin"] = lstFirstCard[i].Pin;
                row["DoorID"] = lstFirstCard[i].DoorID;
                row["TimezoneID"] = lstFirstCard[i].TimezoneID;
                table.Rows.Add(row);
            }
            return RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.FirstCard, table, dir);
        }

        /// <summary>
        /// Writes one row per multi-card rule with its index, door and five group columns, and
        /// returns the ExportData result directly.
        /// </summary>
        public int ExportMultiCard(List<ObjMultimCard> lstMultimCard, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Index", typeof(string));
            table.Columns.Add("DoorId", typeof(string));
            table.Columns.Add("Group1", typeof(string));
            table.Columns.Add("Group2", typeof(string));
            table.Columns.Add("Group3", typeof(string));
            table.Columns.Add("Group4", typeof(string));
            table.Columns.Add("Group5", typeof(string));
            for (int i = 0; i < lstMultimCard.Count; i++)
            {
                ObjMultimCard card = lstMultimCard[i];
                DataRow row = table.NewRow();
                row["Index"] = card.Index;
                row["DoorId"] = card.DoorId;
                row["Group1"] = card.Group1;
                row["Group2"] = card.Group2;
                row["Group3"] = card.Group3;
                row["Group4"] = card.Group4;
                row["Group5"] = card.Group5;
                table.Rows.Add(row);
            }
            return RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.MultimCard, table, dir);
        }

        /// <summary>
        /// Writes one row per input/output linkage entry and returns the ExportData result
        /// directly.
        /// </summary>
        public int ExportInOutFun(List<ObjInOutFun> lstInOutFun, DirectoryInfo dir, Machines Machine)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Index", typeof(string));
            table.Columns.Add("EventType", typeof(string));
            table.Columns.Add("InAddr", typeof(string));
            table.Columns.Add("OutType", typeof(string));
            table.Columns.Add("OutAddr", typeof(string));
            table.Columns.Add("OutTime", typeof(string));
            table.Columns.Add("Reserved", typeof(string));
            for (int i = 0; i < lstInOutFun.Count; i++)
            {
                ObjInOutFun fun = lstInOutFun[i];
                DataRow row = table.NewRow();
                row["Index"] = fun.Index;
                row["EventType"] = fun.EventType;
                row["InAddr"] = fun.InAddr;
                row["OutType"] = fun.OutType;
                row["OutAddr"] = fun.OutAddr;
                row["OutTime"] = fun.OutTime;
                table.Rows.Add(row);
            }
            return RemovableDiskDataManager.ExportData(RemovableDiskDataManager.DiskDataType.InOutFun, table, dir);
        }

        /// <summary>
        /// Packs a time range into one integer: start as hour*100+minute in the high 16 bits, end
        /// the same way in the low 16 bits. Dates and seconds are ignored. For example, 08:30 to
        /// 17:45 gives (830 &lt;&lt; 16) | 1745 = 54,394,880 + 1745 = 54,396,625. The largest
        /// value, 2359, fits in 16 bits, so the halves never overlap.
        /// </summary>
        private int EncodeTimeZone(DateTime? StartTime, DateTime? EndTime)
        {
            if (!StartTime.HasValue || !EndTime.HasValue)
            {
                // A missing start or end makes the whole slot 0 rather than encoding half a range.
                return 0;
            }
            DateTime start = StartTime.Value;
            DateTime end = EndTime.Value;
            int startHhmm = (start.Hour * 100) + start.Minute;
            int endHhmm = (end.Hour * 100) + end.Minute;
            return ((startHhmm << 0x10) | endHhmm);
        }

        /// <summary>
        /// Parses a yyyyMMdd string by slicing out year, month and day and joining them with
        /// slashes for Convert.ToDateTime. An empty string yields today's date.
        /// </summary>
        private DateTime reTime(string DT)
        {
            DateTime time = DateTime.Now.Date;
            if (DT.ToString() != "")
            {
                // A non-empty string shorter than eight characters makes Substring throw
                // ArgumentOutOfRangeException. An impossible month or day makes Convert.ToDateTime
                // throw a FormatException.
                string year = DT.Substring(0, 4);
                string month = DT.Substring(4, 2);
                string day = DT.Substring(6, 2);
                // The slash-joined text is parsed with the current culture's rules; a four-digit
                // year first is accepted as year/month/day.
                time = Convert.ToDateTime(year + "/" + month + "/" + day);
            }
            return time;
        }
    }
}
