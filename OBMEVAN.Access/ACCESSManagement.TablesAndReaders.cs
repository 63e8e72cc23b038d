/*
 * Builds the empty DataTable schemas behind the access-management form's grids, reads user,
 * fingerprint, face and finger-vein records from U-disk files through UDiskBll, and merges them
 * into dictionaries keyed by user PIN. StartImport drives the import: it resets the shared
 * UID-to-PIN map and runs ImportUser first, so that ImportTemplate and ImportFaceTemp can turn
 * numeric user IDs into PINs. It then stores the user and template tables in hashUpdate and fills
 * the given grid table with one row per imported user, including fingerprint and face counts.
 * Other helpers load struct descriptions from a text file, pack and unpack the nibble-coded
 * password, empty a folder and map verify-type codes to labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Access
{
    public partial class ACCESSManagement : Office2007Form
    {
        #region 

        /// <summary>
        /// U-disk helper built once per form from the same MainForm._ia handle that every
        /// business-logic object below receives.
        /// </summary>
        UDiskManagement UDisk = new UDiskManagement(MainForm._ia);

        /// <summary>
        /// Each of these business-logic objects is created when the form is constructed, so
        /// MainForm._ia must already be set before an ACCESSManagement is created.
        /// </summary>
        OBMEVAN.Data.BLL.UserInfoBll userBll = new OBMEVAN.Data.BLL.UserInfoBll(MainForm._ia);
        OBMEVAN.Data.BLL.TemplateBll templateBll = new OBMEVAN.Data.BLL.TemplateBll(MainForm._ia);
        OBMEVAN.Data.BLL.AccTimesegBll timesegBll = new OBMEVAN.Data.BLL.AccTimesegBll(MainForm._ia);
        OBMEVAN.Data.BLL.AccHolidaysBll holidaysBll = new OBMEVAN.Data.BLL.AccHolidaysBll(MainForm._ia);
        OBMEVAN.Data.BLL.StructDescriptionBll descriptionBll = new OBMEVAN.Data.BLL.StructDescriptionBll(MainForm._ia);

        OBMEVAN.Data.BLL.AccLevelsetDoorGroupBll accLevelsetDoorBll = new OBMEVAN.Data.BLL.AccLevelsetDoorGroupBll(MainForm._ia);
        OBMEVAN.Data.BLL.AccLevelsetEmpBll accLevelsetEmpBll = new OBMEVAN.Data.BLL.AccLevelsetEmpBll(MainForm._ia);

        /// <summary>
        /// Issue-card data access kept under the short name bll; the other data-access objects are
        /// named after their tables.
        /// </summary>
        OBMEVAN.Data.BLL.PersonnelIssuecardBll bll = new OBMEVAN.Data.BLL.PersonnelIssuecardBll(MainForm._ia);
        OBMEVAN.Data.BLL.AccLevelsetBll accLevelBll = new OBMEVAN.Data.BLL.AccLevelsetBll(MainForm._ia);

        /// <summary>
        /// Table names paired with the field-name arrays that follow: user, userauthorize, holiday
        /// and timezone each have a matching *_fd array here.
        /// </summary>
        String[] tabledesc_fd = { "user", "userauthorize", "holiday", "timezone", "transaction", "templatev10", "template" };
        String[] user_fd = { "UID", "CardNo", "Pin", "Password", "Group", "StartTime", "EndTime", "Name", "Privilege", "SuperAuthorize" };
        String[] userauthorize_fd = { "Pin", "AuthorizeTimezoneId", "AuthorizeDoorId" };
        String[] holiday_fd = { "Holiday", "HolidayType", "Loop" };
        /// <summary>
        /// 31 names: TimezoneId, then three time slots for each of the seven weekdays (21) and
        /// three for each of three holiday types (9).
        /// </summary>
        String[] timezone_fd = { "TimezoneId", "SunTime1", "SunTime2", "SunTime3", "MonTime1", "MonTime2", "MonTime3", "TueTime1", "TueTime2", "TueTime3", "WedTime1", "WedTime2", "WedTime3", "ThuTime1", "ThuTime2", "ThuTime3", "FriTime1", "FriTime2", "FriTime3", "SatTime1", "SatTime2", "SatTime3", "Hol1Time1", "Hol1Time2", "Hol1Time3", "Hol2Time1", "Hol2Time2", "Hol2Time3", "Hol3Time1", "Hol3Time2", "Hol3Time3" };

        /// <summary>
        /// Local database users shown in gridControl2; filled by BindUserData.
        /// </summary>
        DataTable m_datatable = new DataTable();
        /// <summary>
        /// Same schema as m_datatable, bound to the right-hand browse grid whose check column is
        /// grdClmCheckRight.
        /// </summary>
        DataTable m_browdatatable = new DataTable();
        /// <summary>
        /// Schema for the imported-user grid; StartImport copies its columns rather than filling it
        /// directly.
        /// </summary>
        DataTable m_userData = new DataTable();

        /// <summary>
        /// Schema source for the fingerprint table that StartImport copies and fills.
        /// </summary>
        DataTable m_Templatetable = new DataTable();
        DataTable m_TimezoneTable = new DataTable();
        DataTable m_Userauthorize = new DataTable();
        DataTable m_AttLogtable = new DataTable();
        DataTable holidayTable = new DataTable();
        DataTable m_FaceTable = new DataTable();

        DataTable dataSource = new DataTable();

        Hashtable hashlist = new Hashtable();
        /// <summary>
        /// Holds the imported tables under the keys "_user" and "_template"; a key can be added
        /// only once until the table is cleared.
        /// </summary>
        Hashtable hashUpdate = new Hashtable();

        List<string> dev_list = new List<string>();

        /// <summary>
        /// Shared wait dialog taken from WaitForm.Instance, so every form that uses it sees the
        /// same window.
        /// </summary>
        private WaitForm m_wait = WaitForm.Instance;

        List<int> m_userTempList = new List<int>();

        /// <summary>
        ///  面部指纹数据的管理界面的构造函数
        /// </summary>
        public ACCESSManagement()
        {
            // The designer must create the grid columns first, because the Init methods below
            // assign their FieldName values.
            InitializeComponent();

            // Sets up the check-column images for the three grids that carry a "Check" field.
            DevExpressHelper.InitImageList(gridView4, "gccheck");
            DevExpressHelper.InitImageList(gridUser, "grdClmCheck");
            DevExpressHelper.InitImageList(grd_browview, "grdClmCheckRight");

            // Localizes the form's captions once the controls exist and before any data is loaded.
            OBMEVAN.ConfigManager.initLang.LocaleForm(this, this.Name);

            //Face,FP,Card
            verifyTypes = new string[] { "FP/PW_RF_Fa", "FP", "Pin", "PW", "RF", "FP/PW", "FP/RF", "PW/RF", "Pin-FP", "FP-PW", "FP-RF", "PW-RF", "FP-PW-RF", "Pin-FP-PW", "FP-RF-Pin", "Face", "Fa-PW", "Fa-RF", "Fa-FP", "Num" };
            // Labels for binary-format codes 0 to 3; codes 2 and 3 both show "Card".
            verifyTypes0 = new string[] { "Password", "FingerPrint", "Card", "Card" };

            // All table schemas and grid bindings are set up before scanUDisk runs, so any data it
            // loads finds its columns in place.
            InitLocalUserTable();
            InitBrowDataTable();
            InitUserSet();
            InitAttLogtable();
            InitHolidayTable();
            InitTemplatetable();
            InitTimezoneTable();
            InitUserauthorize();
            InitFaceTable();
            scanUDisk();

        }

        private void CheckPermission()
        {
            // Runs the permission check for the personnel module.
            OBMEVAN.ConfigManager.SysInfos.IsOwerControlPermission(OBMEVAN.ConfigManager.SysInfos.Personnel);
        }

        /// <summary>
        /// Columns are added by name only, so every column is a string column; BindUserData fills
        /// them by position, so their order here must match the indexes it uses (0 UID, 1 PIN, 2
        /// Name, 3 CardNo and so on).
        /// </summary>
        private void InitLocalUserTable()
        {
            m_datatable.Columns.Add("UID");
            m_datatable.Columns.Add("PIN");
            m_datatable.Columns.Add("Name");
            m_datatable.Columns.Add("CardNo");
            m_datatable.Columns.Add("StartTime");
            m_datatable.Columns.Add("EndTime");
            m_datatable.Columns.Add("SuperAuthorize");
            m_datatable.Columns.Add("Group");
            m_datatable.Columns.Add("Password");
            m_datatable.Columns.Add("Privilege");
            m_datatable.Columns.Add("Reserved");
            m_datatable.Columns.Add("TimeZones");
            m_datatable.Columns.Add("Check");

            // Only PIN, Name, CardNo and Check are shown in the grid; the other columns carry data
            // without a visible column.
            gridColumn17.FieldName = "PIN";
            gridColumn19.FieldName = "Name";
            gridColumn20.FieldName = "CardNo";
            grdClmCheck.FieldName = "Check";
        }

        /// <summary>
        /// Same columns in the same order as InitLocalUserTable, so rows from either table line up
        /// by index.
        /// </summary>
        private void InitBrowDataTable()
        {
            m_browdatatable.Columns.Add("UID");
            m_browdatatable.Columns.Add("PIN");
            m_browdatatable.Columns.Add("Name");
            m_browdatatable.Columns.Add("CardNo");
            m_browdatatable.Columns.Add("StartTime");
            m_browdatatable.Columns.Add("EndTime");
            m_browdatatable.Columns.Add("SuperAuthorize");
            m_browdatatable.Columns.Add("Group");
            m_browdatatable.Columns.Add("Password");
            m_browdatatable.Columns.Add("Privilege");
            m_browdatatable.Columns.Add("Reserved");
            m_browdatatable.Columns.Add("TimeZones");
            m_browdatatable.Columns.Add("Check");

            column_noex.FieldName = "PIN";
            column_nameex.FieldName = "Name";
            column_cardnoex.FieldName = "CardNo";
            grdClmCheckRight.FieldName = "Check";
        }

        
        /// <summary>
        /// Adds PIN2 and the device, face-count, device-type and file-type columns on top of the
        /// local user schema; StartImport fills PIN with the numeric user ID and PIN2 with the
        /// badge number.
        /// </summary>
        private void InitUserSet()
        {
            m_userData.Columns.Add("UID");
            m_userData.Columns.Add("PIN");
            m_userData.Columns.Add("PIN2");
            m_userData.Columns.Add("Name");
            m_userData.Columns.Add("CardNo");
            m_userData.Columns.Add("StartTime");
            m_userData.Columns.Add("EndTime");
            m_userData.Columns.Add("SuperAuthorize");
            m_userData.Columns.Add("Group");
            m_userData.Columns.Add("Password");
            m_userData.Columns.Add("Privilege");
            m_userData.Columns.Add("Reserved");
            m_userData.Columns.Add("TimeZones");
            m_userData.Columns.Add("Check");
            m_userData.Columns.Add("DivceNume");
            m_userData.Columns.Add("FaceCount");//面部数据模板的总数
            m_userData.Columns.Add("gCDeviceType");
            m_userData.Columns.Add("FileType");

            gccheck.FieldName = "Check";
            gcPIN.FieldName = "PIN";
            gcPIN2.FieldName = "PIN2";
            gcName.FieldName = "Name";
            gcCard.FieldName = "CardNo";
            // The SuperAuthorize column is reused for the fingerprint count that StartImport
            // writes, and gcTemplate displays it.
            gcTemplate.FieldName = "SuperAuthorize";
            gcDivceNumber.FieldName = "DivceNume";
            gcFace.FieldName = "FaceCount";//面部数据
            gCDeType.FieldName = "gCDeviceType";
            gCFileType.FieldName = "FileType";
        }

        /// <summary>
        /// Columns for log records; cardno and status are stored but have no grid column bound to
        /// them.
        /// </summary>
        private void InitAttLogtable()
        {
            m_AttLogtable.Columns.Add("cardno");
            m_AttLogtable.Columns.Add("pin");
            m_AttLogtable.Columns.Add("time_second");
            m_AttLogtable.Columns.Add("verified");
            m_AttLogtable.Columns.Add("name");
            m_AttLogtable.Columns.Add("machine");
            m_AttLogtable.Columns.Add("status");
            m_AttLogtable.Columns.Add("macType");
            m_AttLogtable.Columns.Add("FileType");

            gridColumn12.FieldName = "pin";
            gridColumn15.FieldName = "time_second";
            gridColumn18.FieldName = "verified";
            gridColumn11.FieldName = "machine";
            gdName.FieldName = "name";
            gCDeviceType.FieldName = "macType";
            gdFileType.FieldName = "FileType";
        }

        /// <summary>
        /// Column names match holiday_fd.
        /// </summary>
        private void InitHolidayTable()
        {
            holidayTable.Columns.Add("Holiday");
            holidayTable.Columns.Add("HolidayType");
            holidayTable.Columns.Add("Loop");
        }

        /// <summary>
        /// TemplateType, Size and Resverd are never written by ImportTemplate, so they stay empty
        /// in imported rows.
        /// </summary>
        private void InitTemplatetable()
        {
            m_Templatetable.Columns.Add("UID");
            m_Templatetable.Columns.Add("Pin");
            m_Templatetable.Columns.Add("Size");
            m_Templatetable.Columns.Add("FingerID");
            m_Templatetable.Columns.Add("Valid");
            m_Templatetable.Columns.Add("Resverd");
            m_Templatetable.Columns.Add("EndTag");
            m_Templatetable.Columns.Add("Template");
            m_Templatetable.Columns.Add("TemplateType");
        }
        
        /// <summary>
        /// Face template rows keyed by PIN and FaceID; ImportFaceTemp fills dictionaries rather
        /// than this table.
        /// </summary>
        private void InitFaceTable()
        {
            m_FaceTable.Columns.Add("Size");
            m_FaceTable.Columns.Add("PIN");
            m_FaceTable.Columns.Add("FaceID");
            m_FaceTable.Columns.Add("Valid");
            m_FaceTable.Columns.Add("Reserved");
            m_FaceTable.Columns.Add("start_time");
            m_FaceTable.Columns.Add("end_time");
            m_FaceTable.Columns.Add("Face");
        }

        /// <summary>
        /// Holds the 31 names from timezone_fd; rows are read and written by column name, so the
        /// order of the holiday columns here does not change lookups.
        /// </summary>
        private void InitTimezoneTable()
        {
            m_TimezoneTable.Columns.Add("TimezoneId");
            m_TimezoneTable.Columns.Add("SunTime1");
            m_TimezoneTable.Columns.Add("SunTime2");
            m_TimezoneTable.Columns.Add("SunTime3");
            m_TimezoneTable.Columns.Add("MonTime1");
            m_TimezoneTable.Columns.Add("MonTime2");
            m_TimezoneTable.Columns.Add("MonTime3");
            m_TimezoneTable.Columns.Add("TueTime1");
            m_TimezoneTable.Columns.Add("TueTime2");
            m_TimezoneTable.Columns.Add("TueTime3");
            m_TimezoneTable.Columns.Add("WedTime1");
            m_TimezoneTable.Columns.Add("WedTime2");
            m_TimezoneTable.Columns.Add("WedTime3");
            m_TimezoneTable.Columns.Add("ThuTime1");
            m_TimezoneTable.Columns.Add("ThuTime2");
            m_TimezoneTable.Columns.Add("ThuTime3");
            m_TimezoneTable.Columns.Add("FriTime1");
            m_TimezoneTable.Columns.Add("FriTime2");
            m_TimezoneTable.Columns.Add("FriTime3");
            m_TimezoneTable.Columns.Add("SatTime1");
            m_TimezoneTable.Columns.Add("SatTime2");
            m_TimezoneTable.Columns.Add("SatTime3");
            m_TimezoneTable.Columns.Add("Hol1Time2");
            m_TimezoneTable.Columns.Add("Hol1Time3");
            m_TimezoneTable.Columns.Add("Hol1Time1");
            m_TimezoneTable.Columns.Add("Hol2Time1");
            m_TimezoneTable.Columns.Add("Hol2Time2");
            m_TimezoneTable.Columns.Add("Hol2Time3");
            m_TimezoneTable.Columns.Add("Hol3Time1");
            m_TimezoneTable.Columns.Add("Hol3Time2");
            m_TimezoneTable.Columns.Add("Hol3Time3");
        }

        /// <summary>
        /// The three userauthorize_fd columns plus Device_id, which records the device each
        /// authorization row belongs to.
        /// </summary>
        private void InitUserauthorize()
        {
            m_Userauthorize.Columns.Add("Pin");
            m_Userauthorize.Columns.Add("AuthorizeTimezoneId");
            m_Userauthorize.Columns.Add("AuthorizeDoorId");
            m_Userauthorize.Columns.Add("Device_id");
        }

        /// <summary>
        /// Loads every user from the database into m_datatable by column position and binds it to
        /// gridControl2; when GetAllList returns null nothing is bound.
        /// </summary>
        private void BindUserData()
        {
            DataSet DataSource = userBll.GetAllList();
            if (DataSource != null)
            {
                // The grid is bound even when the query returns no rows, so it shows an empty
                // table rather than stale data.
                if (DataSource.Tables[0].Rows.Count > 0)
                {
                    DataTable table = DataSource.Tables[0];
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow dr = m_datatable.NewRow();
                        // Index 1 is the PIN column, filled from Badgenumber; index 0 (UID) takes
                        // the database USERID.
                        dr[1] = table.Rows[i]["Badgenumber"].ToString();
                        dr[0] = table.Rows[i]["USERID"].ToString();
                        dr[2] = table.Rows[i]["name"].ToString();
                        dr[3] = table.Rows[i]["cardno"].ToString();
                        // Empty or "0" dates are written as the string "0"; any other value must
                        // be a DateTime, or the cast throws.
                        if (table.Rows[i]["acc_startdate"].ToString() != "" && table.Rows[i]["acc_startdate"].ToString() != "0")
                        {
                            dr[4] = setTime((DateTime)table.Rows[i]["acc_startdate"]);
                        }
                        else
                        {
                            dr[4] = "0";
                        }
                        if (table.Rows[i]["acc_enddate"].ToString() != "" && table.Rows[i]["acc_enddate"].ToString() != "0")
                        {
                            dr[5] = setTime((DateTime)table.Rows[i]["acc_enddate"]);
                        }
                        else
                        {
                            dr[5] = "0";
                        }
                        // SuperAuthorize and Reserved (index 10) are always set to 0 for local
                        // users.
                        dr[6] = 0;
                        dr[7] = table.Rows[i]["AccGroup"].ToString();
                        // A blank or zero access group becomes group "1", so every row ends up
                        // with a non-zero group.
                        if (dr[7].ToString() == "" || dr[7].ToString() == "0")
                        {
                            dr[7] = "1";
                        }
                        dr[8] = table.Rows[i]["password"].ToString();
                        dr[9] = setZero(table.Rows[i]["privilege"].ToString());
                        dr[10] = 0;
                        dr[11] = setZero(table.Rows[i]["TimeZones"].ToString());
                        m_datatable.Rows.Add(dr);
                    }
                }
                m_datatable.Select();
                gridControl2.DataSource = m_datatable;
            }
        }
        #endregion

        #region UDiskFileImport

        /// <summary>
        /// Reads users from the U-disk with the ZEMSDK_1_In_3 reader, fills the shared
        /// dicUID_Pin_Std map and returns the users keyed by badge number, writing one row per
        /// distinct badge into table. The table is cleared first, so calling this again replaces
        /// earlier rows. Name, CardNo, TimeZones and BadgeNumber are trimmed, so each must be
        /// non-null or the call throws.
        /// </summary>
        private void ImportUser(int PinWidth, bool IsTFT, out Dictionary<string, UserInfo> dicUser, DataTable table)
        {
            dicUser = new Dictionary<string, UserInfo>();
            table.Clear();
            UserInfo ui;
            List<UserInfo> users, lstUser_ToImp = new List<UserInfo>();

            OBMEVAN.Data.BLL.UDisk.UDiskBll reader = new OBMEVAN.Data.BLL.UDisk.UDiskBll(SDKType.ZEMSDK_1_In_3);
            reader.ImportUserInfo(out users, PinWidth, IsTFT);
            lstUser_ToImp.AddRange(users);

            // dicUID_Pin_Std is shared with ImportTemplate and ImportFaceTemp, which use it to
            // turn numeric user IDs into PINs, so this method must run before them.
            dicUID_Pin_Std.Clear();
            for (int i = 0; i < users.Count; i++)
            {
                ui = users[i];
                // When two users share a UserId, the first one's badge number is kept.
                if (!dicUID_Pin_Std.ContainsKey(ui.UserId))
                    dicUID_Pin_Std.Add(ui.UserId, ui.BadgeNumber);
            }
            
            for (int i = 0; i < lstUser_ToImp.Count; i++)
            {
                ui = lstUser_ToImp[i];
                // When two users share a badge number, the later one replaces the earlier, so each
                // badge appears once; for example, two entries for badge "1001" leave only the
                // second.
                if (dicUser.ContainsKey(ui.BadgeNumber))
                {                    
                    dicUser[ui.BadgeNumber] = ui;
                }
                else
                    dicUser.Add(ui.BadgeNumber, ui);
            }            

            DataRow dr;
            foreach (KeyValuePair<string, UserInfo> kv in dicUser)
            {
                dr = table.NewRow();
                dr["UID"] = kv.Value.UserId;
                // PIN takes the numeric UserId, while the badge number goes to PIN2.
                dr["PIN"] = kv.Value.UserId;
                dr["PIN2"] = kv.Value.BadgeNumber.Trim();
                dr["Name"] = kv.Value.Name.Trim();
                dr["CardNo"] = kv.Value.CardNo.Trim();
                dr["StartTime"] = kv.Value.AccStartDate;
                dr["EndTime"] = kv.Value.AccEndDate;
                dr["Group"] = kv.Value.AccGroup;
                dr["Password"] = kv.Value.PassWord;
                dr["Privilege"] = kv.Value.Privilege;
                dr["TimeZones"] = kv.Value.TimeZones.Trim();
                dr["FaceCount"] = 0;
                table.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Merges fingerprint templates from two U-disk readers into one map: PIN to finger ID to
        /// template. Reading the ZEMSDK_1_In_3 data first and the StandaloneSDK data second means
        /// that, for the same PIN and finger, the standalone template wins. Each template then
        /// becomes one row in table, which is cleared first.
        /// </summary>
        private void ImportTemplate(int FpVersion, 
            out Dictionary<string, Dictionary<int, Template>> dicPin_Template, 
            DataTable table)
        {
            table.Clear();
            dicPin_Template = new Dictionary<string, Dictionary<int, Template>>();
            string pin;
            Template fp;
            List<Template> fps;
            OBMEVAN.Data.BLL.UDisk.UDiskBll reader = new OBMEVAN.Data.BLL.UDisk.UDiskBll(SDKType.ZEMSDK_1_In_3);           
            reader.ImportFingerPrint(FpVersion, out fps);

            Dictionary<int, Template> dic;
            for (int j = 0; j < fps.Count; j++)
            {
                fp = fps[j];
                // This reader gives templates by numeric USERID; templates whose user was not in
                // the user file are grouped under PIN "0".
                if (dicUID_Pin_Std.ContainsKey(fp.USERID))
                    pin = dicUID_Pin_Std[fp.USERID];
                else
                    pin = "0";

                if (dicPin_Template.ContainsKey(pin))
                {
                    dic = dicPin_Template[pin];
                    // A later template for the same finger replaces the earlier one, so each PIN
                    // holds at most one template per finger ID.
                    if (dic.ContainsKey(fp.FINGERID))
                        dic[fp.FINGERID] = fp;
                    else
                        dic.Add(fp.FINGERID, fp);
                }
                else
                {
                    dic = new Dictionary<int, Template>();
                    dic.Add(fp.FINGERID, fp);
                    dicPin_Template.Add(pin, dic);
                }
            }

            // Second source: these templates already carry a PIN, and those without one are
            // skipped.
            reader = new OBMEVAN.Data.BLL.UDisk.UDiskBll(SDKType.StandaloneSDK);
            reader.ImportFingerPrint(FpVersion, out fps);
            for (int j = 0; j < fps.Count; j++)
            {
                fp = fps[j];
                if (fp.Pin == null)
                    continue;

                // Example: if the first pass stored finger 3 for PIN "1001" and this reader also
                // has PIN "1001" finger 3, this entry overwrites it; a new finger 5 is added
                // beside it.
                if (dicPin_Template.ContainsKey(fp.Pin))
                {
                    dic = dicPin_Template[fp.Pin];
                    if (dic.ContainsKey(fp.FINGERID))
                        dic[fp.FINGERID] = fp;
                    else
                        dic.Add(fp.FINGERID, fp);
                }
                else
                {
                    dic = new Dictionary<int, Template>();
                    dic.Add(fp.FINGERID, fp);
                    dicPin_Template.Add(fp.Pin, dic);
                }
            }
            
            DataRow dr;
            foreach (KeyValuePair<string, Dictionary<int, Template>> kv in dicPin_Template)
            {
                foreach (KeyValuePair<int, Template> kv_fp in kv.Value)
                {
                    dr = table.NewRow();
                    // The UID column receives the dictionary key, which is the PIN, while Pin is
                    // whatever the template itself carries.
                    dr["UID"] = kv.Key;
                    dr["Pin"] = kv_fp.Value.Pin;
                    dr["FingerID"] = kv_fp.Value.FINGERID;
                    dr["Valid"] = kv_fp.Value.Valid;
                    dr["EndTag"] = kv_fp.Value.Flag;
                    // Convert.ToBase64String throws on a null array, so every kept template must
                    // have TEMPLATE3 data.
                    dr["Template"] = Convert.ToBase64String(kv_fp.Value.TEMPLATE3);
                    table.Rows.Add(dr);
                }
            }
        }

        #region 导入面部指纹模板数据

        /// <summary>
        /// 导入面部识别面部识别数据
        /// </summary>
        /// <param name="dicUID_FaceTemp">返回的数据记录的格式</param>
        private void ImportFaceTemp( out Dictionary<string, Dictionary<int, FaceTemp>> dicUID_FaceTemp)
        {
            // Files face templates into STDdicPin_dicFaceId_Face when FaceType is 1 and into
            // PullDicPin_dicFaceId_Face otherwise, each keyed by PIN and then FaceId, with a later
            // face replacing an earlier one that has the same FaceId.
            int UserId;
            string pin;
            FaceTemp face;
            List<FaceTemp> faceTempList;
            List<FaceTemp> facesToImport = new List<FaceTemp>();

            // StartImport passes the STDdicPin_dicFaceId_Face field as the out argument, so this
            // assignment replaces that field with a new empty dictionary before the loop; the
            // FaceType 1 faces filed below land in this new dictionary. The Pull dictionary is not
            // reset here, so the caller must create it first.
            dicUID_FaceTemp = new Dictionary<string, Dictionary<int, FaceTemp>>();
            OBMEVAN.Data.BLL.UDisk.UDiskBll reader = new OBMEVAN.Data.BLL.UDisk.UDiskBll(SDKType.ZEMSDK_1_In_3);
            reader.ImportFaceTemplate(out faceTempList);
            for (int k = 0; k < faceTempList.Count; k++)
            {
                face = faceTempList[k];
                UserId = face.UserId;
                // Faces whose UserId was not among the imported users are grouped under PIN "0".
                if (dicUID_Pin_Std.ContainsKey(UserId))
                    pin = dicUID_Pin_Std[UserId];
                else
                    pin = "0";

                Dictionary<string, Dictionary<int, FaceTemp>> facesByPin;
                Dictionary<int, FaceTemp> facesById;

                if (face.FaceType == 1)
                {
                    facesByPin = STDdicPin_dicFaceId_Face;
                }
                else {
                    facesByPin = PullDicPin_dicFaceId_Face;
                }

                if (!facesByPin.ContainsKey(pin))
                {
                    Dictionary<int, FaceTemp> dic1 = new Dictionary<int, FaceTemp>();
                    dic1.Add(face.FaceId, face);
                    facesByPin.Add(pin, dic1);
                }
                else
                {
                    facesById = facesByPin[pin];
                    if (!facesById.ContainsKey(face.FaceId))
                    {
                        facesById.Add(face.FaceId, face);
                    }
                    else
                    {
                        facesById[face.FaceId] = face;
                    }
                }
            }

            // The second pass goes over the same faces again, this time keyed by each face's own
            // Pin value instead of the PIN looked up from its UserId.
            facesToImport.AddRange(faceTempList);
            for (int k = 0; k < facesToImport.Count; k++)
            {
                face = facesToImport[k];
                UserId = face.UserId;
                // face.Pin.ToString() throws when Pin is null, which ends the whole import in
                // StartImport's catch.
                pin = face.Pin.ToString();

                Dictionary<string, Dictionary<int, FaceTemp>> facesByPin;
                Dictionary<int, FaceTemp> facesById;

                if (face.FaceType == 1)
                {
                    facesByPin = STDdicPin_dicFaceId_Face;
                }
                else {
                    facesByPin = PullDicPin_dicFaceId_Face;
                }
          

                if (!facesByPin.ContainsKey(pin))
                {
                    Dictionary<int, FaceTemp> dic1 = new Dictionary<int, FaceTemp>();
                    dic1.Add(face.FaceId , face);
                    facesByPin.Add(pin, dic1);
                }
                else
                {
                    facesById = facesByPin[pin];
                    if (!facesById.ContainsKey(face.FaceId))
                    {
                        facesById.Add(face.FaceId, face);
                    }
                    else
                    {
                        facesById[face.FaceId] = face;
                    }
                }
            }

        }
        #endregion
        #region 导入指静脉
        /// <summary>
        /// Builds a map from PIN to finger ID to finger-vein record from the ZEMSDK_1_In_3 U-disk
        /// data. Records with a null or blank PIN are dropped, and for a repeated PIN and finger
        /// the later record replaces the earlier.
        /// </summary>
        private void ImportFingerVein(out Dictionary<string, Dictionary<int, FingerVein>> dicPinFingerId_FV)
        {
            //PIN_FingerId dicPinFingerId_FV
            FingerVein fv;
            List<FingerVein> fvs;
            List<FingerVein> veinsToImport = new List<FingerVein>();

            dicPinFingerId_FV = new Dictionary<string, Dictionary<int, FingerVein>>();
            OBMEVAN.Data.BLL.UDisk.UDiskBll reader = new OBMEVAN.Data.BLL.UDisk.UDiskBll(SDKType.ZEMSDK_1_In_3);
            reader.ImportFingerVein(out fvs);
            veinsToImport.AddRange(fvs);
            for (int k = 0; k < veinsToImport.Count; k++)
            {
                fv = veinsToImport[k];
                if (fv.Pin == null || fv.Pin.Trim() == "")
                    continue;
                if (!dicPinFingerId_FV.ContainsKey(fv.Pin))
                {
                    Dictionary<int, FingerVein> dic = new Dictionary<int, FingerVein>();
                    dic.Add(fv.FingerID, fv);
                    dicPinFingerId_FV.Add(fv.Pin, dic);
                }
                else
                {
                    Dictionary<int, FingerVein> dic = dicPinFingerId_FV[fv.Pin];
                    if (!dic.ContainsKey(fv.FingerID))
                    {
                        dic.Add(fv.FingerID, fv);
                    }
                    else
                    {
                        dic[fv.FingerID] = fv;
                    }
                }


            }
        }
        #endregion

        /// <summary>
        /// Runs the full U-disk import and appends one row per imported user to ds, which must
        /// carry the m_userData columns. Users are read first, because ImportTemplate and
        /// ImportFaceTemp need the UID-to-PIN map that ImportUser fills.
        /// </summary>
        private void StartImport(DataTable ds)
        {
            try
            {
                // Both versions are fixed at 9; FpVersion is passed to ImportUser as its PinWidth
                // argument, and FpVersionOut selects the fingerprint format.
                bool isTFT = false;
                int FpVersion = 9, FpVersionOut = 9;
                // A fresh map each run, so IDs from an earlier import cannot map users in this
                // one.
                dicUID_Pin_Std = new Dictionary<int, string>();

                DataTable table = m_userData.Copy();
                ImportUser(FpVersion, isTFT, out dicPin_User_Imported,table);
                // Hashtable.Add throws when the key already exists. A second run before
                // hashUpdate is cleared therefore ends in the catch, which shows the error, and no
                // rows are added.
                hashUpdate.Add("_user", table);

                table = m_Templatetable.Copy();
                ImportTemplate(FpVersionOut, out dicPin_dicFingerId_FP,table);
                hashUpdate.Add("_template", table);

                // Both face maps must exist before ImportFaceTemp, which adds to the Pull map and
                // replaces the STD map through its out argument.
                STDdicPin_dicFaceId_Face = new Dictionary<string, Dictionary<int, FaceTemp>>();
                PullDicPin_dicFaceId_Face = new Dictionary<string, Dictionary<int, FaceTemp>>();

                ImportFaceTemp(out STDdicPin_dicFaceId_Face);

                DataRow dr;

                foreach (KeyValuePair<string, UserInfo> kv in dicPin_User_Imported)
                {
                    // ds rows are looked up by name, and DataRow column lookup ignores case when
                    // there is no exact match, so "Pin" and "Pin2" reach the PIN and PIN2 columns.
                    dr = ds.NewRow();
                    dr["DivceNume"] = "";
                    dr["Check"] = false;
                    dr["UID"] = kv.Value.UserId;
                    dr["Pin"] = kv.Value.UserId;
                    dr["Pin2"] = kv.Value.BadgeNumber;
                    dr["Name"] = kv.Value.Name;
                    dr["CardNo"] = kv.Value.CardNo;
                    // SuperAuthorize holds the number of distinct fingers stored for the user's
                    // badge number, or 0 when there are none.
                    dr["SuperAuthorize"] = dicPin_dicFingerId_FP.ContainsKey(kv.Value.BadgeNumber) ? dicPin_dicFingerId_FP[kv.Value.BadgeNumber].Count : 0;
                    // Integer division by 12: for example, 24 stored entries give 2 and 11 give 0.
                    dr["FaceCount"] = PullDicPin_dicFaceId_Face.ContainsKey(kv.Value.BadgeNumber) ? PullDicPin_dicFaceId_Face[kv.Value.BadgeNumber].Count / 12 : 0;//面部数据下发到设备的时候需要下发12条数据
                    dr["Password"] = kv.Value.PassWord;
                    dr["Privilege"] = kv.Value.Privilege;
                    dr["Group"] = kv.Value.AccGroup;
                    // AccStartDate and AccEndDate are nullable; a missing date is shown as an
                    // empty string and any other as "yyyy-MM-dd HH:mm:ss".
                    dr["StartTime"] = kv.Value.AccStartDate == null ? "" : kv.Value.AccStartDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    dr["EndTime"] = kv.Value.AccEndDate == null ? "" : kv.Value.AccEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                    dr["gCDeviceType"] = "9.0";
                    dr["FileType"] = ".DAT";
                    ds.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the import at that point and is shown in a message box; rows
                // already added to ds stay.
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion

        #region  StructDescription
        /// <summary>
        /// Loads struct descriptions from a text file and stores each line in the database. The key
        /// is the text before the first comma, and the whole line becomes the description. A line
        /// with no comma, such as a blank one, is skipped. A key that appears twice makes
        /// Hashtable.Add throw, and the file is closed either way.
        /// </summary>
        public void setStruct(String fileName, string structName)
        {
            // Hashtable iteration order is not file order, so descriptions are written to the
            // database in no fixed sequence.
            Hashtable structlist = new Hashtable();
            string temp = "";
            using (StreamReader sr = new StreamReader(fileName))
            {
                while ((temp = sr.ReadLine()) != null)
                {
                    int index = temp.IndexOf(',');
                    if (index < 0)
                        continue;
                    string key = temp.Substring(0, index);
                    structlist.Add(key, temp);
                }
            }
            if (structlist.Count > 0)
            {
                foreach (DictionaryEntry de in structlist)
                {
                    // Looks up an existing description by struct name; it is updated only when the
                    // text differs, so unchanged lines cause no database write.
                    StructDescription desc = descriptionBll.GetModel(de.Key.ToString());
                    if (desc != null)
                    {
                        if (desc.Description != de.Value.ToString())
                        {
                            desc.Description = de.Value.ToString();
                            descriptionBll.Update(desc);
                        }
                    }
                    else
                    {
                        desc = new StructDescription();
                        desc.StructName = de.Key.ToString();
                        desc.Description = de.Value.ToString();

                        descriptionBll.Add(desc);
                    }
                }
            }
        }

        #endregion


        #region pwdDecode


        /// <summary>
        /// Expands each non-zero character into two digit characters, one per 4-bit half: the low
        /// half goes first and the high half second, each offset by 48 ('0'). Example: a character
        /// with code 33 (0x21) gives low 1 and high 2, so "12". Zero characters are dropped, and
        /// the unused trailing slots stay '\0' and are trimmed away. A half above 9 gives a
        /// character past '9'. A null or empty input returns an empty string.
        /// </summary>
        private string pwdDecode(string pass)
        {
            string decoded = "";
            if (pass != "" && pass != null)
            {

                int i = 0;
                char[] chars = pass.ToCharArray();
                ArrayList kept = new ArrayList();
                for (int k = 0; k < chars.Length; k++)
                {
                    if (Convert.ToChar(chars[k]) != 0)
                    {
                        kept.Add(chars[k]);
                    }
                }
                // Sized for every input character, zero characters included, so the array is
                // always large enough for the kept ones.
                i = chars.Length * 2;
                char[] digits = new char[i];
                for (int j = 0; j < kept.Count; j++)
                {
                    char c = Convert.ToChar(kept[j]);
                    int ic = (int)c;
                    int bit = 48;

                    int high = ic >> 4;
                    high += bit;
                    digits[j * 2 + 1] = Convert.ToChar(high);
                    int n = high - bit;
                    n = n << 4;
                    int low = ic - n + bit;
                    digits[j * 2] = Convert.ToChar(low);
                }
                for (int l = 0; l < digits.Length; l++)
                {
                    decoded += digits[l];
                }
            }
            return decoded.Trim('\0');
        }

        /// <summary>
        /// Encodes string to password.
        /// </summary>
        /// <param name="value">Value that we want to encode.</param>
        /// <returns>Password string.</returns>
        private string pwdEncode(string value)
        {
            int i, rem;

            // Input is normalized to exactly 10 characters: blank input becomes ten '0'
            // characters, longer input is cut to its first 10 and shorter input is padded on the
            // right with '0'.
            if (value == null || value.Trim().Length <= 0)
            {
                value = "0000000000";
            }
            else if (value.Length > 10)
            {
                value = value.Substring(0, 10);
            }
            else if (value.Length < 10)
            {
                rem = 10 - value.Length;
                for (i = 0; i < rem; i++)
                    value += "0";
            }

            char[] valueChar = value.ToCharArray();
            byte[] bresult = new byte[5];
            // Packs each pair of digits into one byte, with the second digit as the high half and
            // the first as the low half. Example: "12" is padded to "1200000000", so the first
            // byte is (2 << 4) + 1 = 33 and the rest are 0. pwdDecode turns this back into "12".
            for (i = 1; i < 10; i += 2)
            {
                bresult[i / 2] = (byte)((((int)valueChar[i] - 48) << 4) + ((int)valueChar[i - 1] - 48));
            }
            // Encoding.Default is the platform's default code page, so the resulting characters
            // can differ between machines for byte values above 127; trailing zero bytes are
            // removed.
            string result = System.Text.Encoding.Default.GetString(bresult);
            return (result.Trim('\0'));
        }

        #endregion

        #region deleteFilesInFolder
        private bool isExistFolder(FileSystemInfo info)
        {
            return info.Exists;
        }

        /// <summary>
        /// Deletes only the files directly inside strDir; subfolders and their files are left
        /// alone, and a missing folder is ignored.
        /// </summary>
        public static void deleteFilesInFolder(string strDir)
        {
            if (Directory.Exists(strDir))
            {
                string[] files = Directory.GetFiles(strDir);
                foreach (string fi in files)
                {
                    File.Delete(fi);
                }
            }
        }
        #endregion

        #region getVerifyType
        //0:the binary
        //1:the data shows
        private String getVerifyType(String t, byte type)
        {
            // The first verifyTypes label is the result whenever t does not parse as an integer or
            // its value is out of range, because both failures throw inside the try and are
            // swallowed.
            String vfType = verifyTypes[0];
            try
            {
                int verifyType = Convert.ToInt32(t);
                if (type == 0) //0:the binary
                {
                    // Example: t = "1" with type 0 gives "FingerPrint"; with any other type it
                    // gives verifyTypes[1], "FP". A code of 4 or more with type 0 falls back to
                    // the default.
                    vfType = verifyTypes0[verifyType];
                }
                else//1:the data shows
                {
                    vfType = verifyTypes[verifyType];
                }
            }
            catch
            {
            }
            return vfType;
        }
        #endregion

    }
}
