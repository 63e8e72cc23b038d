/*
 * Imports attendance records from the first removable drive into the shared m_AttLogtable and
 * shows them in gridControl1; the tab's delete, export and file-type controls are handled here
 * too. Each device folder goes through the same steps: tabledesc.u fills hashlist, transaction.u
 * is decoded by BufferToProtocolData, options.u gives the machine type, and the decoded
 * comma-separated text becomes table rows. After all folders, files in the drive root whose name
 * has "attlog" as its second underscore part are read through DatLog and added to the same table.
 * Both paths fill the name column from a badge-to-name map built from UserInfoBll. Any exception
 * hides the m_wait dialog and shows the exception text, so a fault in one file ends the whole
 * import.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using UDiskDecodeData;
using OBMEVAN.ConfigManager;
using OBMEVAN.Data.BLL;
using OBMEVAN.Data.Model;
using OBMEVAN.Data.Model.StdUDiskModel;
using OBMEVAN.Utils;
using DevExpress.XtraGrid.Views.Base;

#endregion

namespace OBMEVAN.Access
{
    public partial class ACCESSManagement : Office2007Form
    {
        #region 导入U盘数据Btn

        #region UDISK2.55导入

        private void buttonX4_Click(object sender, EventArgs e)
        {
            // attlogTable is the same object as m_AttLogtable, so clearing the field later also
            // empties this table.
            var attlogTable = m_AttLogtable;

            Dictionary<string, string> pinAndName;
            string filePath = "";
            try
            {
                //寻找U盘
                string udiskDir = "";
                DriveInfo[] di = DriveInfo.GetDrives();
                foreach (DriveInfo d in di)
                {
                    // The first removable drive in GetDrives order whose letter is not A is used;
                    // any later removable drives are ignored.
                    if (d.DriveType == DriveType.Removable && !(d.Name.Substring(0, 1).Equals("A")))
                    {
                        udiskDir = d.Name;
                        break;
                    }
                }

                if (udiskDir == "")
                {
                    SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("UDiskNotDetected", "找不到U盘设备"));
                    return;
                }


                #region No device folders: look for attlog files in the root

                // Each returned entry is treated as one device folder, and its name up to the
                // first underscore is used as the machine serial.
                List<FileSystemInfo> listAllMachineSn = ListFolderFiles(new DirectoryInfo(udiskDir));
                if (listAllMachineSn == null || listAllMachineSn.Count == 0)
                {
                    var files = new DirectoryInfo(udiskDir).GetFiles();
                    int iCount = 0;
                    foreach (var fi in files)
                    {
                        try
                        {
                            // A name without a dot makes LastIndexOf return -1, so Substring
                            // throws and the empty catch skips that file; "1_attlog.dat" gives
                            // "1_attlog" and is counted.
                            string name = fi.Name.Substring(0, fi.Name.LastIndexOf('.'));
                            if (name.Contains("_") && name.Split('_')[1] == "attlog")
                                iCount ++;
                        }
                        catch{}

                    }

                    // When there are no device folders and no root attlog files, the import stops
                    // before the wait dialog opens and the table is cleared.
                    if (iCount <= 0)
                    {
                        SysDialogs.ShowErrorMessage(ShowMsgInfos.GetInfo("SNoneUdiskData", "U-Disk data can not be found"));
                        return;
                    }


                }
                #endregion No device folders: look for attlog files in the root

                //U盘导出后是工号
                pinAndName = new Dictionary<string, string>();
                UserInfoBll userInfoBLL = new UserInfoBll(MainForm.dataBaseType);
                List<UserInfo> userInfoModelList = userInfoBLL.GetModelList("");
                if (userInfoModelList!=null)
                {
                    for (int i = 0; i < userInfoModelList.Count; i++)
                    {
                        UserInfo userInfoModel = userInfoModelList[i];
                        // Only the first user found for each badge number is kept, so duplicate
                        // badges never make Add throw.
                        if (!pinAndName.ContainsKey(userInfoModel.BadgeNumber))
                        {
                            pinAndName.Add(userInfoModel.BadgeNumber, userInfoModel.Name);
                        }
                    }
                }
                // The table is emptied only after the drive and data checks pass, so a failed
                // search leaves the earlier import visible in the grid.
                m_wait.ShowEx();
                
                //清空数据
                m_AttLogtable.Clear();
                
                #region 依次处理所有文件夹下的文件
                for (int i = 0; i < listAllMachineSn.Count; i++)
                {
                    // Progress runs from 0 toward 100 in steps of one folder; with 3 folders it
                    // shows 0, 33 and 66, and the final 100 is set after the .dat files.
                    m_wait.ShowProgress(i * 100 / listAllMachineSn.Count);
                    //解析出机器号--文件夹名字
                    filePath = listAllMachineSn[i].FullName + "\\tabledesc.u";
                    // A folder named "ABC_2" gives "ABC"; a name without an underscore is used
                    // whole.
                    string  currentMachineSn = listAllMachineSn[i].Name.Split('_')[0];
                    //遍历哈希表
                    hashlist.Clear();

                    #region 读取表描述信息

                    if (File.Exists(filePath))
                    {

                        string tstr = "";
                        using (var sr = new StreamReader(filePath))
                        {
                            while ((tstr=sr.ReadLine())!= null)
                            {
                                if (!string.IsNullOrEmpty(tstr))
                                {
                                    int n = tstr.IndexOf('=');
                                    // The key is the text before the first '=', and the whole line
                                    // is kept as the value; only the "transaction" entry is used
                                    // below. A non-empty line with no '=' makes Substring throw
                                    // and ends the whole import through the outer catch.
                                    string key = tstr.Substring(0,n);
                                    hashlist.Add(key,tstr);
                                }
                            }
                        }

                    }

                    #endregion 读取表描述信息

                    // A missing or empty tabledesc.u skips just this folder, and the message names
                    // its serial.
                    if (hashlist.Count <= 0)
                    {
                        m_wait.ShowInfos(ShowMsgInfos.GetInfo("SPleaseDownloadTableDescribes", "请先到设备下载表描述") +
                                         "(" + currentMachineSn + ")");
                        continue;
                    }
                    //考勤记录文件
                    filePath = listAllMachineSn[i].FullName + "\\transaction.u";
                    if (!File.Exists(filePath))
                    {
                        m_wait.ShowInfos(ShowMsgInfos.GetInfo("SNoneUdiskData", "U-Disk data can not be found")+ "(" + currentMachineSn + ")");
                        continue;
                    }
                    //取考勤记录数据
                    FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite);
                    byte[] datas = OBMEVAN.Utils.SysFile.Read(file);
                    file.Close();
                    // Sized to three times the raw length, plus one byte so that an empty file
                    // still has a first element; the raw bytes come first and the rest starts
                    // zeroed. The buffer is handed to the decoder by reference to its first
                    // element, together with the raw length.
                    byte[] realData = new byte[datas.Length*3 + 1];

                    Array.Copy(datas, realData, datas.Length);
                    //解析考勤记录数据
                    int getNumber = 0;
                    // getNumber stays 0 when there is no "transaction" description, so no rows are
                    // added for this folder.
                    if (hashlist.Count > 0)
                    {
                        if (hashlist.ContainsKey("transaction"))
                        {
                            getNumber = BufferToProtocolData(hashlist["transaction"].ToString(), ref realData[0],
                                                             datas.Length);

                        }

                    }
                    //如果导入了部分记录
                    if (getNumber > 0)
                    { 
                        filePath = listAllMachineSn[i].FullName + "\\options.u";
                        // machineType stays 0 when options.u is missing, has no MachineType line,
                        // or holds a value that fails to convert; 0 falls to the default verify
                        // mapping below.
                        int machineType = 0;
                        //获取机器型号
                        if (File.Exists(filePath))
                        {
                            file = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite);
                            datas = OBMEVAN.Utils.SysFile.Read(file);
                            file.Close();
                            string senddata = Encoding.UTF8.GetString(datas);
                            string[] optionArray = senddata.Split('\n');
                            try
                            {
                                foreach(string s in optionArray )
                                {
                                    // A line such as "MachineType=301" gives 301; the empty catch
                                    // covers a bad number or a "MachineType" line with no '='.
                                    string[] pair = s.Split('=');
                                    if (pair[0] == "MachineType")
                                    {
                                        machineType = Convert.ToInt32(pair[1]);
                                        break;
                                    }  
                                }
                            }
                            catch
                            {
                            }

                        }

                        // 将读取的数据转化为string
                        string stringRealData = Encoding.Default.GetString(realData);
                        // 数据非空才进行处理
                        if (stringRealData != "")
                        {
                            // 先进行分行处理，得到一行为一条考勤记录
                            string[] lines =
                                stringRealData.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            // 第一行为表定义，储存了这个表有哪些数据项
                            string[] fieldNames = lines[0].Split(',');
                            // 依次处理每一条考勤记录
                            for (var j = 1; j < lines.Length - 1; j++)
                            {
                                // Each row starts with name empty and machine set to the folder
                                // serial; a pin field later overwrites the name when the badge is
                                // known.
                                DataRow dr = attlogTable.NewRow();// attlogTable.NewRow();加载表结构
                                var fields = lines[j].Split(',');
                                // 将考勤记录储存到数据表中
                                dr["name"] = "";
                                dr["machine"] = currentMachineSn;
                                // The header line fixes the meaning of each position; a record
                                // with more fields than the header has names makes fieldNames[k]
                                // throw.
                                for (var k = 0; k < fields.Length; k++)
                                {
                                    // 不同的表可能有不同的数据定义格式，
                                    // 以下主想是：对可能存在的数据项目依次匹配，找到就转移到数据表中相应项目。
                                    var fieldName = fieldNames[k].ToLower();

                                    switch (fieldName)
                                    {
                                        case "time_second": 
                                            dr["time_second"] = getTime(Convert.ToInt64(fields[k]));
                                            break;
                                        case "pin":

                                            dr["pin"] = fields[k];
                                            dr["name"] = pinAndName.ContainsKey(fields[k])? pinAndName[fields[k]] : "";
                                            break;
                                        case "verified":
                                            // Machine types 301 and 302 use verify mapping 0; 310,
                                            // 0 and any other value use mapping 1.
                                            switch (machineType)
                                            {
                                                case 301:
                                                case 302:
                                                    dr["verified"] = getVerifyType(fields[k], 0);break;
                                                case 310:
                                                default:
                                                    dr["verified"] = getVerifyType(fields[k], 1);break;

                                            }

                                           
                                            break;
                                        default:
                                            // Header fields with no column of the same name in the
                                            // table are dropped without error.
                                            if (attlogTable.Columns.Contains(fieldName))
                                            {
                                                dr[fieldName] = fields[k];
                                            }
                                            break;
                                    }
                                }
                                dr["macType"] = "UnKnown";
                                // ".U" and ".DAT" are the same strings that
                                // comBoxFileType_TextChanged checks for.
                                dr["FileType"] = ".U";
                                attlogTable.Rows.Add(dr);
                            }
                        }
                    }
                }
                #endregion
                #region 导入(U盘).dat文件 

                // This pass runs even when device folders were processed, so one import can hold
                // both .U and .DAT rows.
                List<TLoginfo> logs = new List<TLoginfo>();
                FileInfo[] files2 = new DirectoryInfo(udiskDir).GetFiles();
                foreach (FileInfo file2 in files2)
                {
                    int index = file2.Name.LastIndexOf('.');
                    // Unlike the earlier root scan, names without a dot are skipped by this check
                    // instead of by an exception.
                    if (index >= 0)
                    {
                        string fileName = file2.Name.Substring(0, index);
                        if (fileName.Contains("_"))
                        {
                            string[] parts = fileName.Split('_');
                            // Any extension passes here, so a file such as "1_attlog.txt" is also
                            // handed to DatLog.
                            if (parts[1] == "attlog")
                            {
                                // logs is replaced for each matching file, and every entry becomes
                                // one row.
                                logs = DatLog.Instance.ImportLog(file2.FullName);
                                foreach (TLoginfo info in logs)
                                {
                                    DataRow dr = attlogTable.NewRow();
                                    dr["pin"] = info.BADGENUMBER;
                                    dr["time_second"] = info.checktime;
                                    // .DAT records always use verify mapping 0, the same as
                                    // machine types 301 and 302.
                                    dr["verified"] = getVerifyType(info.verifyType.ToString(),0);
                                    dr["machine"] = info.macid;
                                    string badge = info.BADGENUMBER + "";
                                    // The badge is turned into a string with + "" because
                                    // pinAndName is keyed by string.
                                    dr["name"] = pinAndName.ContainsKey(badge) ? pinAndName[badge] : "";
                                    dr["status"] = info.checktype;
                                    dr["macType"] = "UnKnown";
                                    dr["FileType"] = ".DAT";
                                    attlogTable.Rows.Add(dr);
                                }
                            }
                        }
                    }
                }

                #endregion 导入(U盘).dat文件
                // An empty table shows the failure message, and the finish message is shown right
                // after it in either case.
                if (attlogTable.Rows.Count <= 0)
                {
                    m_wait.ShowInfos(ShowMsgInfos.GetInfo("ImportFailed", "导入失败"));
                }
                m_wait.ShowInfos(ShowMsgInfos.GetInfo("ImportFinish", "导入完成"));
                // The grid is bound to the shared table again, so the rows added above appear in
                // it.
                gridControl1.DataSource = attlogTable;
                m_wait.ShowProgress(100);
                m_wait.HideEx();
            }
            catch (Exception ex)
            {
                m_wait.HideEx();
                MessageBox.Show(ex.ToString());
            }
        }

        #endregion

        #endregion

        #region Btn
        #region 删除Btn

        private void buttonX3_Click(object sender, EventArgs e)
        {
            if (SysDialogs.ShowQuestionMessage(ShowMsgInfos.GetInfo("SIsDeleteData", "确定要删除选定的记录?"),
                                            MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Rows are removed only after the user answers Yes; every selected row in
                // gridView3 is deleted.
                gridView3.DeleteSelectedRows();
            }
        }

        #endregion

        #region 导出Btn

        private void btx_Daochu_Click(object sender, EventArgs e)
        {
            // Month, day, hour and minute are padded to two digits but the seconds are not, so
            // second 5 adds "5" rather than "05" to the name.
            var filename = DateTime.Now.Year + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") +
                           DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00") + DateTime.Now.Second +
                           "";
            // What is exported is what gridView3 currently shows.
            DevExpressHelper.OutData(gridView3, filename);
        }

        #endregion
        #endregion

        private void comBoxFileType_TextChanged(object sender, EventArgs e)
        {
            // Text other than ".U" or ".DAT" leaves both radio buttons as they are.
            if (comBoxFileType.Text.Trim() == ".U")
            {
                rdbFP10.Enabled = true;
            }
            else if (comBoxFileType.Text.Trim() == ".DAT")
            {
                // Choosing ".DAT" selects rdbFP9 and disables rdbFP10; choosing ".U" enables
                // rdbFP10 again but does not change which button is checked.
                rdbFP9.Checked = true;
                rdbFP10.Enabled = false;
            }
        }
    }
}
