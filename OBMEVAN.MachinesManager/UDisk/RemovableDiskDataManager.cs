/*
 * Moves device tables between removable drives and DataTables through the native plcommpro
 * library. Each drive may hold folders named like "1_udata", each with tabledesc.u (one line per
 * table describing its fields), options.u (device settings) and one data file per table named
 * <table>.u. On import, GetData finds each folder's data file and its tabledesc.u line,
 * BufferToProtocolData decodes the file into comma-separated text, and the rows are copied into
 * the caller's table. On export, GetMachineDirectory prepares a machine's folder, then ExportData
 * serializes rows as tab-separated name=value text that ProtocolDataToBuffer encodes into the
 * file.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OBMEVAN.Utils;
using OBMEVAN.ConfigManager;
using OBMEVAN.Data.Model.PullSDK;
using System.Text;

namespace OBMEVAN.MachinesManager.UDisk
{
    public class RemovableDiskDataManager
    {
        /// <summary>
        /// Buffer is passed as a reference to the array's first byte, so the native code gets a
        /// pointer into the managed array and writes the decoded text back into it. ProStruct is
        /// the table's line from tabledesc.u and Datalen the count of valid input bytes; a negative
        /// return is an error code.
        /// </summary>
        [DllImport("plcommpro.dll", EntryPoint = "BufferToProtocolData")]
        public static extern int BufferToProtocolData(string ProStruct, ref byte Buffer, int Datalen);

        /// <summary>
        /// The return is the number of encoded bytes placed in Buffer, which ExportData writes to
        /// the file, or a negative error code.
        /// </summary>
        [DllImport("plcommpro.dll", EntryPoint = "ProtocolDataToBuffer")]
        public static extern int ProtocolDataToBuffer(ref byte Buffer, string Datas, string ProStruct, string TableName);

        /// <summary>
        /// 获取u盘数量
        /// </summary>
        public static int RemovableDriveCount
        {
            get
            {
                // Enumerates the drives again on each read, so the count follows drives being
                // plugged in or removed.
                return GetRemovableDiskList().Count;
            }
        }

        /// <summary>
        /// GetData handles User, Template, FingerVein, UserAuthorize, TimeZone and FaceTemplate.
        /// ExportData additionally handles FirstCard, Holiday, InOutFun and MultimCard. For any
        /// other value GetData skips every folder, and ExportData throws ArgumentException once it
        /// has rows to write.
        /// </summary>
        public enum DiskDataType
        {
            User = 0,
            Template = 1,
            FingerVein=2,
            TimeZone=3,
            UserAuthorize=4,
            FaceTemplate = 5,
            Holiday=6,
            FirstCard=7,
            MultimCard=8,
            InOutFun=9,
            LossCard=10,
        }

        /// <summary>
        /// 获取所有可移动磁盘
        /// </summary>
        /// <returns></returns>
        public static List<DriveInfo> GetRemovableDiskList()
        {
            List<DriveInfo> diList = new List<DriveInfo>();
            DriveInfo[] dl = DriveInfo.GetDrives();
            // Keeps drives reporting DriveType.Removable, except one whose name starts with "A".
            // Names look like "E:\", so the first character is the drive letter, compared
            // case-sensitively.
            foreach (DriveInfo di in dl)
            {
                //去掉A盘
                if (di.DriveType == DriveType.Removable && !di.Name.Substring(0, 1).Equals("A"))
                {
                    diList.Add(di);
                }
            }
            return diList;
        }

        /// <summary>
        /// 获取u盘下名字以_udata结尾的文件夹列表
        /// 如:1_Udata
        /// </summary>
        /// <param name="di"></param>
        /// <returns></returns>
        public static List<DirectoryInfo> GetUDataDirectoryList(DriveInfo di)
        {
            // Checks only the top-level folders of the drive root. A name counts when it splits on
            // '_' into exactly two parts whose second is "udata" in any case: "1_udata" and
            // "x_UData" match, while "a_b_udata" and "udata" do not. The first part is not checked
            // to be a number. An I/O error such as a drive that is not ready returns an empty
            // list.
            List<DirectoryInfo> ret = new List<DirectoryInfo>();

            try
            {
                DirectoryInfo rootDir = new DirectoryInfo(di.Name);
                if (rootDir == null || !rootDir.Exists)
                {
                    return ret;
                }
                DirectoryInfo[] folders = rootDir.GetDirectories();
                if (folders == null || folders.Length <= 0)
                {
                    return ret;
                }
                for (int i = 0; i < folders.Length; i++)
                {
                    string[] folderName = folders[i].Name.Split('_');
                    if (folderName.Length == 2 && folderName[1].ToLower() == "udata")
                    {
                        ret.Add(folders[i]);
                    }
                }
            }
            catch
            {
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 获取盘符下所有格式为number_udata的文件夹
        /// 以文件夹名字为键，文件夹实例 DirectoryInfo为值
        /// </summary>
        /// <param name="di"></param>
        /// <returns></returns>
        public static Dictionary<string, DirectoryInfo> GetUdataDirDictionary(DriveInfo di)
        {
            // Keys are the folder names as found, case preserved, and one directory cannot list
            // the same name twice, so Add meets no duplicate key.
            Dictionary<string, DirectoryInfo> ret = new Dictionary<string, DirectoryInfo>();
            List<DirectoryInfo> dirList = GetUDataDirectoryList(di);
            for (int i = 0; i < dirList.Count; i++)
            {
                ret.Add(dirList[i].Name, dirList[i]);
            }
            return ret;
        }

        /// <summary>
        /// 在额定文件夹中寻找指定文件
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static FileInfo GetFileInDir(string FileName, DirectoryInfo dir)
        {
            // Returns the first file whose whole name, extension included, equals FileName
            // ignoring case; returns null when none matches or dir is null. FileName must not be
            // null.
            if (dir == null)
            {
                return null;
            }
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo fileinfo in files)
            {
                if (fileinfo.Name.ToUpper() == FileName.ToUpper())
                {
                    return fileinfo;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取tabledesc.u文件的数据字典列表
        /// 
        /// 返回格式：key=USERPIN Value=USERFTR@PIN={0}@FINGERID=1@SIZE=0@VALID=1@STARTTIME=70,101002112
        /// </summary>
        /// <param name="dir">tabledesc.u所在的文件夹</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetTableDescDictionary(DirectoryInfo dir)
        {
            // Returns an empty dictionary when the folder has no tabledesc.u. Otherwise the whole
            // file is read with StreamReader's default UTF-8 decoding and parsed by
            // ConstructTableDescDic, and the using blocks close both streams even if reading
            // throws.
            StreamReader streamReader;
            FileStream fileStream;
            string TableDescContent;
            string DescFileName = "tabledesc.u";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            FileInfo fileinfo = GetFileInDir(DescFileName, dir);
            if (fileinfo == null)
            {
                return dic;
            }
            //初始化读取流
            using (fileStream = new FileStream(fileinfo.FullName, FileMode.Open, FileAccess.Read))
            using (streamReader = new StreamReader(fileStream))
            {
                TableDescContent = streamReader.ReadToEnd();
                dic = ConstructTableDescDic(TableDescContent);
            }
            return dic;
        }

        /// <summary>
        /// 构建table描述字典
        /// </summary>
        /// <param name="Description"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ConstructTableDescDic(string Description)
        {
            // Splits on CR and LF separately with empty entries removed, so both \r\n and lone \n
            // work and blank lines vanish. Each line is keyed by its lowercased text before the
            // first '=' and stored whole; "USER=..." gets key "user". When two lines share a key,
            // the first is kept. A non-empty line without '=' makes IndexOf return -1 and
            // Substring throw, so every line needs one.
            Dictionary<string, string> ret = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(Description))
            {
                return ret;
            }
            string[] Rows = Description.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string Row in Rows)
            {
                string key = Row.Substring(0, Row.IndexOf('=')).ToLower();
                if (!ret.ContainsKey(key))
                {
                    ret.Add(Row.Substring(0, Row.IndexOf('=')).ToLower(), Row);
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取所有机器的序列号和options.u文件对象对应的字典
        /// </summary>
        /// <param name="di"></param>
        /// <returns></returns>
        public static Dictionary<string, FileInfo> GetOptionDic(DriveInfo di)
        {
            // Maps each device serial number, uppercased, to the options.u file it came from: in
            // each udata folder, the first line of the form SN=value supplies the key. The name is
            // compared ignoring case, and empty parts are dropped, so a bare "SN=" is not used.
            // When the serial number is already taken by an earlier folder, the loop keeps looking
            // at that file's later lines.
            string SoptionsFileContent, tempKey;
            string OptionsDescFileName="options.u";
            string[] firstSplit, tempSplit;
            FileStream fileStream;
            StreamReader streamReader;
            FileInfo fileinfo;
            Dictionary<string, FileInfo> ret = new Dictionary<string, FileInfo>();

            List<DirectoryInfo> folderList = GetUDataDirectoryList(di);
            for (int i = 0; i < folderList.Count; i++)
            {
                fileinfo = GetFileInDir(OptionsDescFileName, folderList[i]);
                if (fileinfo != null)
                {
                    fileStream = new FileStream(fileinfo.FullName, FileMode.Open, FileAccess.Read);
                    streamReader = new StreamReader(fileStream);
                    SoptionsFileContent = streamReader.ReadToEnd();

                    streamReader.Close();
                    fileStream.Close();

                    firstSplit = SoptionsFileContent.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    foreach (string temp in firstSplit)
                    {
                        tempSplit = temp.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (tempSplit != null && tempSplit.Length > 1 && tempSplit[0].ToUpper() == "SN")
                        {
                            tempKey = tempSplit[1];
                            if (!string.IsNullOrEmpty(tempKey) && !ret.ContainsKey(tempKey.ToUpper()))
                            {
                                ret.Add(tempKey.ToUpper(), fileinfo);
                                break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 导入用户数据
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="BufferDescription"></param>
        /// <param name="dt"></param>
        public static int ImportUData(string FileName, string BufferDescription, out DataTable dt, System.Text.Encoding DataEncode)
        {
            // Returns -17 when the file is missing, 0 for an empty file, a negative code passed on
            // from BufferToProtocolData, or otherwise that call's non-negative result. dt is
            // always assigned and is empty on every early return. The first decoded line supplies
            // the column names and each later line one row of strings. Rows with a different field
            // count are dropped.
            int result = 0;
            dt = new DataTable();
            if (!File.Exists(FileName))
            {
                return -17;
            }
            byte[] originalFileBuffer = SysFile.ReadFile(FileName);
            // The native call writes the decoded text back into this same array, so its size lets
            // the output run to three times the file length; bytes past the file content start as
            // zero.
            byte[] fileBuffer = new byte[originalFileBuffer.Length * 3];
            Array.Copy(originalFileBuffer, 0, fileBuffer, 0, originalFileBuffer.Length);
            // Returning here keeps fileBuffer[0] from being taken on a zero-length array, which
            // would throw before the native call.
            if (originalFileBuffer.Length <= 0)
            {
                return result;
            }
            result = BufferToProtocolData(BufferDescription, ref fileBuffer[0], originalFileBuffer.Length);
            if (result < 0)
            {
                return result;
            }

            if (DataEncode == null)
            {
                DataEncode = System.Text.Encoding.Default;
            }
            // The whole buffer is decoded and the zero bytes after the text are cut off, so they
            // never reach the last row.
            string FileContent = DataEncode.GetString(fileBuffer).TrimEnd('\0');

            if (string.IsNullOrEmpty(FileContent))
            {
                return result;
            }
            string[] temp;
            string[] Rows = FileContent.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            temp = Rows[0].Split(',');
            for (int i = 0; i < temp.Length; i++)
            {
                dt.Columns.Add(temp[i]);
            }

            dt.BeginLoadData();
            for (int i = 1; i < Rows.Length; i++)
            {
                string[] columnValues = Rows[i].Split(',');
                if (columnValues.Length == temp.Length)
                {
                    DataRow dr = dt.NewRow();
                    for (int j = 0; j < temp.Length; j++)
                    {
                        dr[j] = columnValues[j];
                    }
                    dt.Rows.Add(dr);
                }
            }
            dt.EndLoadData();



            return result;
        }


        /// <summary>
        /// Reads a date in yyyyMMdd form from the first eight characters; an eight-digit string
        /// yields that day at midnight, and an empty string gives today's date. The parts are
        /// joined as year/month/day and parsed by Convert.ToDateTime under the current culture.
        /// Text shorter than eight characters makes Substring throw.
        /// </summary>
        public static DateTime reTime(string DT)
        {
            DateTime date = DateTime.Now.Date;
            if (DT.ToString() != "")
            {
                string year = DT.Substring(0, 4);
                string month = DT.Substring(4, 2);
                string day = DT.Substring(6, 2);
                date = Convert.ToDateTime(year + "/" + month + "/" + day);
            }
            return date;
        }

        /// <summary>
        /// 获取一个U数据文件夹中 tabledesc.u内容
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static string GetTableDescriptionFileContent(DirectoryInfo dir)
        {
            // Returns the raw text of tabledesc.u unparsed, or an empty string when the folder has
            // none.
            StreamReader streamReader;
            FileStream fileStream;
            string TableDescContent;
            string DescFileName = "tabledesc.u";
            FileInfo fileinfo = GetFileInDir(DescFileName, dir);
            if (fileinfo == null)
            {
                return "";
            }
            //初始化读取流
            fileStream = new FileStream(fileinfo.FullName, FileMode.Open, FileAccess.Read);
            streamReader = new StreamReader(fileStream);
            TableDescContent = streamReader.ReadToEnd();
            //关闭释放资源
            streamReader.Close();
            fileStream.Close();
            return TableDescContent;
        }

        /// <summary>
        /// 从u盘获取数据
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="dataEncode"></param>
        /// <param name="dtDest"></param>
        public static void GetData(DiskDataType dataType, Encoding dataEncode, DataTable dtDest)
        {
            // Scans every udata folder on every removable drive and appends rows from each
            // matching data file to dtDest, so data from several devices accumulates in one table.
            // A folder is skipped when it lacks tabledesc.u, the data file or that table's
            // description line. Only columns whose names also exist in dtDest are copied. Decode
            // errors are logged and the scan continues.
            int ret = 0;
            string FieldDescription = string.Empty;
            DataTable dtTemp;
            FileInfo fileinfo = null;

            List<DirectoryInfo> UDataFolders;
            List<DriveInfo> driveInfos = GetRemovableDiskList();
            Dictionary<string, string> dicTableDesc;
            foreach (DriveInfo driveInfo in driveInfos)
            {
                UDataFolders = GetUDataDirectoryList(driveInfo);
                if (UDataFolders.Count > 0)
                {
                    foreach (DirectoryInfo dir in UDataFolders)
                    {
                        dicTableDesc = GetTableDescDictionary(dir);
                        if (dicTableDesc.Count > 0)
                        {
                            // Resetting the description for each folder keeps an earlier folder's
                            // line from being paired with this folder's file. fileinfo is not
                            // reset, but types without a case leave the description empty and are
                            // skipped.
                            FieldDescription = string.Empty;
                            switch (dataType)
                            {
                                case DiskDataType.User:
                                    fileinfo = GetFileInDir("user.u", dir);
                                    FieldDescription = dicTableDesc.ContainsKey("user") ? dicTableDesc["user"] : "";
                                    break;
                                case DiskDataType.Template:
                                    fileinfo = GetFileInDir("templatev10.u", dir);
                                    FieldDescription = dicTableDesc.ContainsKey("templatev10") ? dicTableDesc["templatev10"] : "";
                                    break;
                                case DiskDataType.FingerVein:
                                    fileinfo = GetFileInDir("fvtemplate.u", dir);
                                    FieldDescription = dicTableDesc.ContainsKey("fvtemplate") ? dicTableDesc["fvtemplate"] : "";
                                    break;
                                case DiskDataType.UserAuthorize:
                                    fileinfo = GetFileInDir("userauthorize.u", dir);
                                    FieldDescription = dicTableDesc.ContainsKey("userauthorize") ? dicTableDesc["userauthorize"] : "";
                                    break;
                                case DiskDataType.TimeZone:
                                    fileinfo = GetFileInDir("timezone.u", dir);
                                    FieldDescription = dicTableDesc.ContainsKey("timezone") ? dicTableDesc["timezone"] : "";
                                    break;
                                case DiskDataType.FaceTemplate:
                                    fileinfo = GetFileInDir("ssrface7.u", dir);
                                    FieldDescription = dicTableDesc.ContainsKey("ssrface7") ? dicTableDesc["ssrface7"] : "";
                                    break;
                            }

                            if (fileinfo != null && !string.IsNullOrEmpty(FieldDescription))
                            {
                                ret = ImportUData(fileinfo.FullName, FieldDescription, out dtTemp, dataEncode);
                                if (ret >= 0)
                                {
                                    TransportRow(dtTemp, dtDest);
                                }
                                else
                                {
                                    // Logs the encoding actually used, Encoding.Default when none
                                    // was passed, together with the text for the error code.
                                    SysLogServer.WriteLog(string.Format(
                                        "ResolveUDataError:File={0},Describe={1},Encoding={2},ErrorInfo={3}",
                                        fileinfo.FullName, FieldDescription, dataEncode??System.Text.Encoding.Default,
                                        PullSDkErrorInfos.GetInfo(ret)), true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 传输行，主要是为了删除一些没用的字段
        /// </summary>
        /// <param name="dtSource"></param>
        /// <param name="dtDest"></param>
        private static void TransportRow(DataTable dtSource, DataTable dtDest)
        {
            // Destination names are gathered uppercased, so a source column "pin" matches a
            // destination "PIN". The value is then set by the source name, relying on
            // DataColumnCollection's name lookup falling back to a case-insensitive match. When no
            // column is shared, no rows are added at all, not even empty ones; dtSource itself is
            // left unchanged.
            List<string> relatedColumn = new List<string>();
            Dictionary<string, DataColumn> dtDestCols = new Dictionary<string, DataColumn>();
            foreach (DataColumn dc in dtDest.Columns)
            {
                if (!dtDestCols.ContainsKey(dc.ColumnName.ToUpper()))
                {
                    dtDestCols.Add(dc.ColumnName.ToUpper(), dc);
                }
            }
            foreach (DataColumn dc in dtSource.Columns)
            {
                if (dtDestCols.ContainsKey(dc.ColumnName.ToUpper()) && !relatedColumn.Contains(dc.ColumnName))
                {
                    relatedColumn.Add(dc.ColumnName);
                }
            }
            if (relatedColumn.Count <= 0)
            {
                return;
            }
            foreach (DataRow dr in dtSource.Rows)
            {
                DataRow drNew = dtDest.NewRow();
                foreach (string colName in relatedColumn)
                {
                    drNew[colName] = dr[colName];
                }
                dtDest.Rows.Add(drNew);
            }
        }

        /// <summary>
        /// 获取机器的U盘，文夹，如果不在就会创建文件夹
        /// 并且根据机器的情况创建options.u,tableDesc.u,和U文件
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="di"></param>
        /// <returns></returns>
        public static DirectoryInfo GetMachineDirectory(OBMEVAN.Data.Model.Machines machine, DriveInfo di)
        {
            // Prepares the folder <MachineNumber>_udata at the drive root for an export. An
            // existing folder has every .u file other than tabledesc.u and options.u truncated to
            // zero length. A missing folder is created only when the machine has a table
            // description. A missing tabledesc.u is written from that description, and a missing
            // options.u from the machine's details with zero counts. An empty file is then created
            // for each table key in tabledesc.u. Returns null when a needed description is empty,
            // otherwise the folder.
            FileStream fileStream;
            StreamWriter streamWriter;
            // RootDirectory.FullName ends with a separator, such as "E:\", so the folder name is
            // appended directly.
            DirectoryInfo dir = new DirectoryInfo(di.RootDirectory.FullName + machine.MachineNumber + "_udata");
            if (!dir.Exists)
            {
                if (string.IsNullOrEmpty(machine.UDataTableDescription))
                {
                    return null;
                }
                Directory.CreateDirectory(dir.FullName);
                dir = new DirectoryInfo(dir.FullName);
            }
            else
            {//清空数据文件
                FileInfo[] dataFiles = dir.GetFiles();
                for (int i = 0; i < dataFiles.Length; i++)
                {
                    if (dataFiles[i].Name.ToUpper() != "tabledesc.u".ToUpper() && dataFiles[i].Name.ToUpper() != "options.u".ToUpper() && dataFiles[i].Name.ToUpper().EndsWith(".U"))
                    {
                        // FileMode.Create on an existing file truncates it to zero bytes, clearing
                        // old data before new exports.
                        fileStream = new FileStream(dataFiles[i].FullName, FileMode.Create, FileAccess.Write);
                        fileStream.Close();
                    }
                }
            }

            //检查一遍tableDesc.u options.u文件是否存在，如果没有就会创建，创建数据文件

            FileInfo fileinfo = GetFileInDir("tabledesc.u", dir);
            if (fileinfo == null)
            {
                // An existing folder may still lack tabledesc.u, so the description is checked
                // again before writing one.
                if (string.IsNullOrEmpty(machine.UDataTableDescription))
                {
                    return null;
                }
                fileinfo = new FileInfo(dir.FullName + "\\tabledesc.u");
                fileStream = new FileStream(fileinfo.FullName, FileMode.Create, FileAccess.Write);
                streamWriter = new StreamWriter(fileStream);
                streamWriter.Write(machine.UDataTableDescription);
                streamWriter.Close();
                fileStream.Close();
            }


            fileinfo = GetFileInDir("options.u", dir);
            if (fileinfo == null)
            {
                //创建options文件
                fileinfo = new FileInfo(dir.FullName + "\\options.u");
                fileStream = new FileStream(fileinfo.FullName, FileMode.Create, FileAccess.Write);
                streamWriter = new StreamWriter(fileStream);
                // Lines are joined by \r\n with none after the last; the SN line is what
                // GetOptionDic reads to map this folder back to its device.
                streamWriter.Write(string.Format("MachineType={0}\r\nDeviceID={1}\r\nDeviceName={2}\r\nSN={3}\r\nFirmVer={4}\r\nUserCnt={5}\r\nFingerCnt={6}",
                    machine.device_type, machine.MachineNumber, machine.MachineAlias,
                    machine.sn, machine.FirmwareVersion, 0, 0));
                streamWriter.Close();
                fileStream.Close();
            }

            // Dictionary keys are lowercased, so the placeholder files get names such as user.u;
            // files that already exist are left as they are.
            Dictionary<string, string> dicDesc = GetTableDescDictionary(dir);
            foreach (string item in dicDesc.Keys)
            {
                fileinfo = new FileInfo(dir.FullName + "\\" + item + ".u");
                if (!fileinfo.Exists)
                {
                    fileStream = new FileStream(fileinfo.FullName, FileMode.Create, FileAccess.Write);
                    fileStream.Close();
                }
            }
            return dir;
        }

        /// <summary>
        /// 导出用户数据到U盘
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="dtSource"></param>
        /// <param name="DataDir"></param>
        /// <returns></returns>
        public static int ExportData(DiskDataType dataType, DataTable dtSource, DirectoryInfo DataDir)
        {
            // Replaces the content of the table's data file in DataDir; a null or empty table
            // returns 0 without touching anything. The table's line in DataDir's tabledesc.u
            // defines the output columns. GenerateTableByRowDescribe builds an empty table from
            // it, TransportRow copies the matching columns, and GenerateProtocolData serializes
            // the rows for ProtocolDataToBuffer. A missing description throws ArgumentException,
            // and a negative native result is logged and returned without writing.
            if (dtSource == null || dtSource.Rows.Count <= 0)
            {
                return 0;
            }
            int result = 0;
            string FieldDescription = string.Empty;
            string ProtocolData=string.Empty;
            byte[] databuffer=null;
            DataTable dtTemp;
            FileStream fs;
            FileInfo fileinfo = null;
            Dictionary<string, string> dicTableDesc = GetTableDescDictionary(DataDir);

            FieldDescription = string.Empty;
            switch (dataType)
            {
                case DiskDataType.User:
                    fileinfo = GetFileInDir("user.u", DataDir);
                    // When the file does not exist yet, a FileInfo for its path is used so that
                    // FileMode.Create below creates it.
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\user.u");
                    FieldDescription = dicTableDesc.ContainsKey("user") ? dicTableDesc["user"] : "";
                    break;
                case DiskDataType.Template:
                    fileinfo = GetFileInDir("templatev10.u", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\templatev10.u");
                    FieldDescription = dicTableDesc.ContainsKey("templatev10") ? dicTableDesc["templatev10"] : "";
                    break;
                case DiskDataType.FingerVein:
                    fileinfo = GetFileInDir("fvtemplate.u", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\fvtemplate.u");
                    FieldDescription = dicTableDesc.ContainsKey("fvtemplate") ? dicTableDesc["fvtemplate"] : "";
                    break;
                case DiskDataType.UserAuthorize:
                    fileinfo = GetFileInDir("userauthorize.u", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\userauthorize.u");
                    FieldDescription = dicTableDesc.ContainsKey("userauthorize") ? dicTableDesc["userauthorize"] : "";
                    break;
                case DiskDataType.TimeZone:
                    fileinfo = GetFileInDir("timezone.u", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\timezone.u");
                    FieldDescription = dicTableDesc.ContainsKey("timezone") ? dicTableDesc["timezone"] : "";
                    break;
                case DiskDataType.FaceTemplate:
                    fileinfo = GetFileInDir("ssrface7", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\ssrface7.u");
                    FieldDescription = dicTableDesc.ContainsKey("ssrface7") ? dicTableDesc["ssrface7"] : "";
                    break;
                case DiskDataType.FirstCard:
                    fileinfo = GetFileInDir("firstcard", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\firstcard.u");
                    FieldDescription = dicTableDesc.ContainsKey("firstcard") ? dicTableDesc["firstcard"] : "";
                    break;
                case DiskDataType.Holiday:
                    fileinfo = GetFileInDir("holiday", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\holiday.u");
                    FieldDescription = dicTableDesc.ContainsKey("holiday") ? dicTableDesc["holiday"] : "";
                    break;
                case DiskDataType.InOutFun:
                    fileinfo = GetFileInDir("inoutfun", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\inoutfun.u");
                    FieldDescription = dicTableDesc.ContainsKey("inoutfun") ? dicTableDesc["inoutfun"] : "";
                    break;
                case DiskDataType.MultimCard:
                    fileinfo = GetFileInDir("multimcard", DataDir);
                    fileinfo = fileinfo ?? new FileInfo(DataDir.FullName + "\\multimcard.u");
                    FieldDescription = dicTableDesc.ContainsKey("multimcard") ? dicTableDesc["multimcard"] : "";
                    break;
            }
            if (string.IsNullOrEmpty(FieldDescription))
            {
                throw new ArgumentException(ShowMsgInfos.GetInfo("RowDesriptionNotFound","未找到行描述信息，请到设备上下载"));
            }
            dtTemp = GenerateTableByRowDescribe(FieldDescription);
            TransportRow(dtSource, dtTemp);
            ProtocolData = GenerateProtocolData(dtTemp);
            // The buffer is sized by the text's UTF-8 byte count, at least what the text takes once
            // marshaled (UTF-8 under Mono), plus one byte so that empty text still has a first
            // byte; this assumes the encoded output is no larger than that.
            databuffer = new byte[Encoding.UTF8.GetByteCount(ProtocolData) + 1];
            // result counts the encoded bytes, so only that many bytes of databuffer are written
            // and the rest of the array is ignored.
            result=ProtocolDataToBuffer(ref databuffer[0], ProtocolData,FieldDescription,dtTemp.TableName);
            if (result >= 0)
            {
                fs = null;
                try
                {
                    fs = new FileStream(fileinfo.FullName, FileMode.Create, FileAccess.Write);
                    fs.Write(databuffer, 0, result);
                    fs.Flush();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            else
            {
                SysLogServer.WriteLog(string.Format("ExportUDataError:File={0},Describe={1},ErrorInfo={2}",
                    fileinfo.FullName, FieldDescription, PullSDkErrorInfos.GetInfo(result)), true);
            }
            return result;
        }

        /// <summary>
        /// 根据行描述生成空表
        /// </summary>
        /// <param name="RowDescription"></param>
        /// <returns></returns>
        private static DataTable GenerateTableByRowDescribe(string RowDescription)
        {
            // Parses one tabledesc.u line of comma-separated name=value parts, using only the
            // names. The first part's name becomes TableName and each later part's name a string
            // column. Example: "USER=a,PIN=b,Name=c" gives table USER with columns PIN and Name.
            // Empty parts are dropped, and a repeated name makes Columns.Add throw.
            DataTable ret = new DataTable();
            string[] temp = RowDescription.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (temp == null || temp.Length <= 0)
            {
                return ret;
            }
            string[] Columns = temp[0].Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (Columns != null && Columns.Length > 0)
            {
                ret.TableName = Columns[0];
            }
            for (int i = 1; i < temp.Length; i++)
            {
                Columns = temp[i].Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (Columns != null && Columns.Length > 0)
                {
                    ret.Columns.Add(Columns[0], typeof(string));
                }
            }
            return ret;
        }

        /// <summary>
        /// 用数据表生成一个传输协议
        /// </summary>
        /// <param name="dtData"></param>
        /// <returns></returns>
        private static string GenerateProtocolData(DataTable dtData)
        {
            // Each row becomes "Col1=v1\tCol2=v2\t" with a trailing tab, rows are joined by \r\n,
            // and none follows the last row. Example: two rows with columns Pin and Name give
            // "Pin=1\tName=A\t\r\nPin=2\tName=B\t". CR and LF are removed from values so that a
            // value cannot split a row, and DBNull becomes an empty value.
            DataRow dr;
            DataColumn dc;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                dr = dtData.Rows[i];
                for (int j = 0; j < dtData.Columns.Count; j++)
                {
                    dc = dtData.Columns[j];
                    sb.AppendFormat("{0}={1}\t", dc.ColumnName, dr[dc].ToString().Replace("\n","").Replace("\r",""));
                }
                if (i != dtData.Rows.Count - 1)
                {
                    sb.Append("\r\n");
                }
            }
            return sb.ToString();
        }
    }
}
