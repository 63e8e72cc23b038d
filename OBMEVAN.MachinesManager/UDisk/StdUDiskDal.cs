/*
 * Moves users, fingerprint templates, face templates and attendance records between the
 * application's models and the binary or text files of a USB disk. Imports scan the root of each
 * removable drive that RemovableDiskDataManager reports and append records from every drive into
 * one output list, so a file present on two drives is read twice. Exports convert the models into
 * fixed structs, serialize them with StructureHelper and write the whole file through
 * WriteData2File, replacing any earlier content. The machine's FpVersion chooses between
 * template.dat and the variable-length template.fp10.1 layout on both sides, and IsTFT or
 * IsTFTMachine chooses between the two user layouts.
 */
using System;
using System.Collections.Generic;
using OBMEVAN.Data.IDAL.UDisk;
using OBMEVAN.Data.Model;
using OBMEVAN.Data.Model.PullSDK;
using System.IO;
using OBMEVAN.Data.Model.StdUDiskModel;
using OBMEVAN.Data;
using FaceTemp = OBMEVAN.Data.Model.FaceTemp;
using StdUDiskModel = OBMEVAN.Data.Model.StdUDiskModel;
namespace OBMEVAN.MachinesManager.UDisk
{
    /// <summary>
    /// 标准U盘
    /// </summary>
    public partial class StdUDiskDal : IUDataManager
    {
        /// <summary>
        /// 初始化文件
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public bool InitializeFiles(DirectoryInfo dir,Machines Machine)
        {
            //需要创建的原始文件
            string[] fileNames = new string[5] { "user.dat",
                "template.dat", "template.fp10","template.fp10.1",
                "ssrface.dat" };

            //清除原始文件
            string tmpFName = "";
            // Creates or truncates each file in dir to zero length. With FpVersion 10 it makes
            // user.dat, template.fp10, template.fp10.1 and ssrface.dat; with any other version it
            // makes user.dat, template.dat and ssrface.dat. Returns true whenever no exception is
            // thrown.
            for (int i = 0;i < fileNames.Length; i++ )
            {
                // Adds a backslash only when the path lacks one, so a drive root such as E:\ does
                // not get a second one.
                tmpFName = dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") + fileNames[i];

                if (Machine.FpVersion == 10)
                {
                    if (fileNames[i] == "template.dat") continue;
                }
                else
                {
                    if ((fileNames[i] == "template.fp10")||(fileNames[i] == "template.fp10.1")) continue;
                }
                //清空重新创建文件
                FileStream fs = new FileStream(tmpFName, FileMode.Create, FileAccess.Write);
                // Closing at once leaves an empty file, because FileMode.Create has already
                // discarded any old content.
                fs.Close();
            }
            return true;
        }

        /// <summary>
        /// 导入用户信息
        /// </summary>
        /// <param name="lstUserInfo"></param>
        /// <param name="PinWidth"></param>
        /// <returns></returns>
        public int ImportUserInfo(out List<UserInfo> lstUserInfo ,int PinWidth = 9, bool IsTFT = false)
        {
            // The list is created before the drive scan, so it is empty, not null, when no drive
            // or no user.dat is found.
            lstUserInfo = new List<UserInfo>();
            
            //读取数据  U盘可能会有多个设备，所以这边依次读取
            List<System.IO.DriveInfo> lstDrives = RemovableDiskDataManager.GetRemovableDiskList();
            for(int i=0;i<lstDrives.Count;i++)
            {
                System.IO.DirectoryInfo dir = lstDrives[i].RootDirectory;
                string FullFile = dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") + "user.dat";
                if(System.IO.File.Exists(FullFile))
                {
                    byte[] tmpBuf = OBMEVAN.Utils.SysFile.ReadFile(FullFile);
                    //解析
                    if (IsTFT)
                    {
                        // TFT layout: PIN2 is text, and a card number of 0 means no card.
                        List<User_TFT> lst = StructureHelper.Bytes2StructList<User_TFT>(tmpBuf);
                        UserInfo model = null;
                        for (int j = 0; j < lst.Count; j++)
                        {
                            model = new UserInfo();
                            model.UserId = lst[j].PIN;
                            model.CardNo = lst[j].CardNo == 0 ? "" : lst[j].CardNo.ToString();
                            model.AccGroup = lst[j].Group;
                            model.Name = lst[j].Name;
                            model.PassWord = lst[j].Password;
                            // Badge falls back to the PIN when PIN2 is empty or "0"; PIN 12 with
                            // PIN2 "0" gives badge "12".
                            model.BadgeNumber = (string.IsNullOrEmpty(lst[j].PIN2) || lst[j].PIN2 == "0") ? (lst[j].PIN.ToString()) : lst[j].PIN2;
                            model.Privilege = lst[j].Privilege;
                            // The time-zone array is joined with commas, so { 1, 0, 0, 1 } becomes
                            // "1,0,0,1".
                            model.TimeZones = string.Join(",", lst[j].TimeZones);
                            lstUserInfo.Add(model);
                        }
                    }
                    else
                    {
                        // Black-and-white layout: PIN2 and TimeZones are single numbers rather
                        // than text and an array.
                        List<UserBW> lst = StructureHelper.Bytes2StructList<UserBW>(tmpBuf);
                        UserInfo model = null;
                        for (int j = 0; j < lst.Count; j++)
                        {
                            model = new UserInfo();
                            model.UserId = lst[j].PIN;
                            model.CardNo = ((lst[j].CardNo == 0 ? "" : lst[j].CardNo.ToString()).Trim());
                            model.AccGroup = lst[j].Group;
                            model.Name = lst[j].Name;
                            model.PassWord = lst[j].Password;
                            // A PIN2 of 0 means no separate badge, so PIN 12 with PIN2 0 yields
                            // badge "12", while PIN2 345 yields "345".
                            model.BadgeNumber = ((lst[j].PIN2 == 0) ? lst[j].PIN : lst[j].PIN2).ToString();
                            model.Privilege = lst[j].Privilege;
                            model.TimeZones = lst[j].TimeZones.ToString();
                            lstUserInfo.Add(model);
                        }
                    }

                }
            }

            // Total across all drives; duplicate users found on several drives are all kept.
            return lstUserInfo.Count;
        }


        /// <summary>
        /// 导入指纹
        /// </summary>
        /// <param name="lstTemplate"></param>
        /// <param name="FpVersion"></param>
        /// <returns></returns>
        public int ImportFingerPrint(int FpVersion,out List<Template> lstTemplate)
        {
            lstTemplate = new List<Template>();

            int Index = 0;
            string FullFile = "";
            byte[] tmpBuf = null;
            byte[] tmpBuf2 = null;
            byte[] tmpBuf3 = null;
            Template10 tmpTmp10;
            Template tmpTemplate = null;


            //读取数据  U盘可能会有多个设备，所以这边依次读取
            List<System.IO.DriveInfo> lstDrives = RemovableDiskDataManager.GetRemovableDiskList();
            for (int i = 0; i < lstDrives.Count; i++)
            {
                System.IO.DirectoryInfo dir = lstDrives[i].RootDirectory;

                // FpVersion 10 reads only template.fp10.1; any other version reads template.dat.
                FullFile = dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") +
                    (FpVersion == 10 ? "template.fp10.1" : "template.dat");

                if (System.IO.File.Exists(FullFile))
                {
                    tmpBuf = OBMEVAN.Utils.SysFile.ReadFile(FullFile);
                    //解析.fp10数据，长度不一样要作处理

                    if (FpVersion == 10)
                    {
                        int length = 0;
                        Index = 0;
                        // Walks length-prefixed records. Each starts with a ushort, read in the
                        // platform's byte order by BitConverter, that gives the record's whole
                        // size including those two bytes, and Index jumps by that size.
                        while (Index + sizeof(ushort) <= tmpBuf.Length)
                        {
                            length = BitConverter.ToUInt16(tmpBuf, Index);
                            // Stops at a length under 2, which would never advance Index, or at
                            // one that runs past the buffer end. In a 10-byte buffer a length of 6
                            // takes bytes 0 to 5; a length of 8 read at offset 6 exceeds the 4
                            // bytes left, so parsing ends there and the tail is ignored.
                            if (length < sizeof(ushort) || length > tmpBuf.Length - Index) break;
                            tmpBuf2 = new byte[length];
                            Array.Copy(tmpBuf, Index, tmpBuf2, 0, length);
                            tmpTmp10 = new Template10(tmpBuf2);
                            Index += length;
                            tmpTemplate = new Template();

                            // The low four bits hold the finger number, and the 0x10 bit that
                            // export sets when Flag is 3 is removed here, so 0x13 gives 3. Flag is
                            // rebuilt from Valid instead.
                            tmpTemplate.FINGERID = tmpTmp10.FingerID & 0x0f;
                            tmpTemplate.USERID = (int)tmpTmp10.PIN;
                            tmpTemplate.TEMPLATE4 = tmpTmp10.Template;
                            tmpTemplate.Valid = (int)tmpTmp10.Valid;
                            tmpTemplate.Flag = (Int16)tmpTmp10.Valid;
                            lstTemplate.Add(tmpTemplate);
                        }
                    }
                    else
                    {
                        List<Template9> lstTemplate9 = StructureHelper.Bytes2StructList<Template9>(tmpBuf);
                        for(int j=0;j<lstTemplate9.Count;j++)
                        {
                            // Records with no template, a Size below 6 or a Size larger than the
                            // stored array are skipped, which also keeps the six-byte check below
                            // inside the array.
                            if (lstTemplate9[j].Template == null || lstTemplate9[j].Size < 6 ||
                                lstTemplate9[j].Size > lstTemplate9[j].Template.Length) continue;
                            tmpTemplate = new Template();
                            //长度有不等的，只取实际长度，末尾有效位，精确位
                            bool isZero = true;
                            // Scans the last six bytes within Size, from index Size-1 down to
                            // Size-6, and stops at the first non-zero byte.
                            for (Index = lstTemplate9[j].Size - 1; Index > lstTemplate9[j].Size-1 - 6; Index--)
                            {
                                if (lstTemplate9[j].Template[Index] != 0)
                                {
                                    isZero = false;
                                    break;
                                }
                            }
                            //数据实际长度
                            uint nLength = !isZero ? lstTemplate9[j].Size : lstTemplate9[j].Size - 6u;
                            tmpBuf3 = new byte[nLength];
                            //拷贝
                            Array.Copy(lstTemplate9[j].Template, tmpBuf3,tmpBuf3.Length);
                            tmpTemplate.FINGERID = lstTemplate9[j].FingerID & 0x0f;
                            tmpTemplate.USERID = (int)lstTemplate9[j].PIN;
                            // Only this layout also fills the text Pin; the fp10 path leaves it
                            // unset.
                            tmpTemplate.Pin = lstTemplate9[j].PIN.ToString();
                            tmpTemplate.TEMPLATE3 = tmpBuf3;
                            tmpTemplate.Valid = (int)lstTemplate9[j].Valid;
                            tmpTemplate.Flag = (Int16)lstTemplate9[j].Valid;
                            lstTemplate.Add(tmpTemplate);
                        }
                    }
                }
            }

            return lstTemplate.Count;
        }


        /// <summary>
        /// 导入指静脉
        /// </summary>
        /// <param name="lstFingerVein"></param>
        /// <returns></returns>
        public int ImportFingerVein(out List<FingerVein> lstFingerVein)
        {
            lstFingerVein = new List<FingerVein>();
            return lstFingerVein.Count;
        }


        /// <summary>
        /// 导入人脸
        /// </summary>
        /// <param name="lstFaceTemp"></param>
        /// <returns></returns>
        public int ImportFaceTemplate(out List<FaceTemp> lstFaceTemp)
        {
            // Same drive scan as the user import, reading ssrface.dat from each drive root.
            lstFaceTemp = new List<FaceTemp>();
            //读取数据  U盘可能会有多个设备，所以这边依次读取
            List<System.IO.DriveInfo> lstDrives = RemovableDiskDataManager.GetRemovableDiskList();
            for (int i = 0; i < lstDrives.Count; i++)
            {
                System.IO.DirectoryInfo dir = lstDrives[i].RootDirectory;
                string FullFile = dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") + "ssrface.dat";
                if (System.IO.File.Exists(FullFile))
                {
                    byte[] tmpBuf = OBMEVAN.Utils.SysFile.ReadFile(FullFile);
                    //解析
                    List<StdUDiskModel.FaceTemp> lst = StructureHelper.Bytes2StructList<StdUDiskModel.FaceTemp>(tmpBuf);
                    FaceTemp model = null;
                    for (int j = 0; j < lst.Count; j++)
                    {
                        model = new FaceTemp();
                        model.ActiveTime = (int)lst[j].ActiveTime;
                        model.FaceId = (int)lst[j].FaceID;
                        model.Reserve = (int)lst[j].Reserve;
                        model.Size = (int)lst[j].Size;
                        model.Template = lst[j].Face;
                        model.UserId = (int)lst[j].PIN;
                        model.Valid = (int)lst[j].Valid;
                        model.VFCOUNT = (int)lst[j].VfCount;
                        // Every imported face is marked General, whatever its other fields hold.
                        model.FaceType = (byte)OBMEVAN.Data.Model.PullSDK.FaceType.General;
                        lstFaceTemp.Add(model);
                    }
                }
            }

            return lstFaceTemp.Count;
        }
        /// <summary>
        /// Reads one tab-separated text file given by its path, not the removable drives.
        /// </summary>
        public int ImportTransaction(string FullFileName, out List<ObjTransAction> lstTransaction, Machines Machine)
        {
            lstTransaction = new List<ObjTransAction>();

            FileStream fs = new FileStream(FullFileName, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            // The whole file is read into memory with StreamReader's default encoding handling
            // before it is split.
            string allContent = sr.ReadToEnd();
            sr.Close();

            // Splitting on the CR and LF characters separately, with empty entries removed,
            // accepts CRLF, LF or CR line ends and drops blank lines.
            string[] ss = allContent.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            string[] fieldStrs;

            ObjTransAction model;
            foreach (string fields in ss)
            {
                // Empty fields are removed too, so two adjacent tabs shift every later column left
                // by one.
                fieldStrs = fields.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // Lines with fewer than six fields are skipped. Column 0 is the PIN, 1 the time, 3
                // the state and 4 the verify mode; column 2 and any column past 4 are not read.
                if (fieldStrs.Length >= 6)
                {
                    model = new ObjTransAction();

                    model.Pin = fieldStrs[0].Trim();
                    model.Time_second = fieldStrs[1].Trim();
                    model.InOutState = fieldStrs[3].Trim();

                    int nVerify = 0;
                    int.TryParse(fieldStrs[4].Trim(), out nVerify);
                    // With an extended user format the number maps directly onto VerifiedType when
                    // it is 0 to 20, else 0. Otherwise only 0, 1 and 2 are known, and an
                    // unparsable value becomes PSW_ONLY because TryParse leaves it at 0.
                    if (Machine.UserExtFmt > 0)
                        model.Verified = (VerifiedType)(nVerify >= 0 && nVerify <= 20 ? nVerify : 0);
                    else
                        switch (nVerify)
                        {
                            case 0:
                                model.Verified = VerifiedType.PSW_ONLY;
                                break;
                            case 1:
                                model.Verified = VerifiedType.FP_ONLY;
                                break;
                            case 2:
                                model.Verified = VerifiedType.CARD_ONLY;
                                break;
                            default:
                                model.Verified = VerifiedType.NULL;
                                break;
                        }
                    // Card number is always empty and the door always "1" for these records.
                    model.Cardno = "";
                    model.DoorID = "1";
                    int nState = 0;
                    int.TryParse(model.InOutState, out nState);
                    // Only state 7 marks a remote door opening; every other state carries
                    // EventType.NULL.
                    model.EventType = nState == 7 ? EventType.EF_REMOTEOPENDOOR : EventType.NULL;
                    int nOutState = 0;
                    // States 0, 3 and 4 collapse to 0, states 1, 2 and 5 to 1, and anything else,
                    // including 7, to 2.
                    switch (nState)
                    {
                        case 0://签到
                        case 3:
                        case 4:
                            nOutState = 0;
                            break;
                        case 1://签退
                        case 2:
                        case 5:
                            nOutState = 1;
                            break;
                        default:
                            nOutState = 2;  //其他
                            break;
                    }
                    // State 5 gives (5 << 4) | 1 = 81, state 7 gives 112 | 2 = 114, and an
                    // unparsable state gives 0.
                    model.InOutState = ((nState << 4) | nOutState).ToString();    //将考勤状态和access分到2进制的高低位里

                    lstTransaction.Add(model);
                }
            }

            return lstTransaction.Count;
        }

        /// <summary>
        /// 导出用户
        /// </summary>
        /// <param name="lstUserInfo"></param>
        /// <param name="Machine"></param>
        /// <returns></returns>
        public int ExportUserInfo(List<UserInfo> lstUserInfo,DirectoryInfo dir, Machines Machine)
        {
            //转化
            byte[] tmpBuf = null;
            // TFT machines get the layout with a text PIN2 and a time-zone array; others get the
            // numeric BW layout.
            if (Machine.IsTFTMachine)
            {
                List<User_TFT> lstUT = new List<User_TFT>();
                UserInfo item = null;
                for (int i = 0; i < lstUserInfo.Count; i++)
                {
                    item = lstUserInfo[i];
                    User_TFT ut = new User_TFT();
                    // A non-empty card number must parse as an unsigned integer, or uint.Parse
                    // throws and nothing is written.
                    if (!string.IsNullOrEmpty(item.CardNo))
                        ut.CardNo = uint.Parse(item.CardNo);
                    // Group is always written as 1, whatever AccGroup the user had.
                    ut.Group = 1;
                    ut.Name = item.Name;
                    ut.Password = item.PassWord;
                    // The ushort cast keeps only the low 16 bits, so a UserId of 70000 is written
                    // as 4464.
                    ut.PIN =  (ushort)item.UserId;
                    ut.PIN2 = item.BadgeNumber;
                    ut.Privilege = (byte)item.Privilege;
                    // Every TFT user gets the same time-zone array, { 1, 0, 0, 1 }.
                    ut.TimeZones = new ushort[] { 1, 0, 0, 1 };
                    lstUT.Add(ut);
                }
                tmpBuf = StructureHelper.Struct2Bytes<User_TFT>(lstUT);
                WriteData2File(tmpBuf, dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") + "user.dat");
            }
            else
            {
                List<UserBW> lstUT = new List<UserBW>();
                UserInfo item = null;
                for (int i = 0; i < lstUserInfo.Count; i++)
                {
                    item = lstUserInfo[i];
                    UserBW ut = new UserBW();
                    if (!string.IsNullOrEmpty(item.CardNo))
                        ut.CardNo = uint.Parse(item.CardNo);
                    ut.Group = 1;
                    ut.Name = item.Name;
                    ut.Password = item.PassWord;
                    ut.PIN = (ushort)item.UserId;
                    // The BW layout needs a numeric badge. A badge that is empty or non-numeric
                    // is written as 0, which the import reads back as the PIN.
                    uint pin2;
                    uint.TryParse(item.BadgeNumber, out pin2);
                    ut.PIN2 = pin2;
                    ut.Privilege = (byte)item.Privilege;
                    ut.TimeZones = 1;   //0或1表示有效
                    lstUT.Add(ut);
                }
                tmpBuf = StructureHelper.Struct2Bytes<UserBW>(lstUT);
                WriteData2File(tmpBuf, dir.FullName + "\\" + "user.dat");
            }
            // Returns the input count, which is also the number of structs written.
            return lstUserInfo.Count;
        }


        /// <summary>
        /// 导出指纹
        /// </summary>
        /// <param name="lstFPTemplate"></param>
        /// <param name="Machine"></param>
        /// <returns></returns>
        public int ExportFingerPrint(List<Template> lstFPTemplate, DirectoryInfo dir, Machines Machine)
        {
            byte[] tmpBuf = null;
            int nIndex = 0;
            int totalLength = 0;
            int nCount = 0;
            Template item = null;
            if (Machine.FpVersion == 10)
            {
                List<byte[]> lstTmpBuf = new List<byte[]>();
                for(int i=0;i<lstFPTemplate.Count;i++)
                {
                    item = lstFPTemplate[i];
                    // Templates without TEMPLATE4 data are left out, and nCount counts only the
                    // records written.
                    if (item.TEMPLATE4 == null) continue;
                    Template10 model = new Template10();
                    // Flag 3 sets the 0x10 bit on top of the finger number, so finger 3 becomes
                    // 0x13; the import masks it off again.
                    model.FingerID =(byte)( item.FINGERID | (item.Flag==3 ? 0x10 : 0x00));
                    model.PIN = (ushort)item.USERID;
                    model.Template = item.TEMPLATE4;
                    // Valid takes Flag here, while the template.dat branch below uses Valid.
                    model.Valid =(byte) item.Flag;
                    // Sizes are summed first so the output buffer can be allocated once before the
                    // records are copied end to end.
                    totalLength += model.Size;
                    tmpBuf =model.ToByteArray();
                    lstTmpBuf.Add(tmpBuf);
                    nCount ++;
                }
                tmpBuf = new byte[totalLength];
                nIndex = 0;
                for (int i = 0; i < lstTmpBuf.Count; i++)
                {
                    Array.Copy(lstTmpBuf[i], 0, tmpBuf, nIndex, lstTmpBuf[i].Length);
                    nIndex += lstTmpBuf[i].Length;
                }
                // Records are written back to back with no header, the layout the fp10 import
                // walks.
                WriteData2File(tmpBuf, dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") + "template.fp10.1");

                return nCount;
            }
            else
            {
                List<Template9> lstTemplate9 = new List<Template9>();
                for (int i = 0; i < lstFPTemplate.Count; i++)
                {
                    item = lstFPTemplate[i];
                    // Only entries with TEMPLATE3 data are exported in this layout.
                    if (item.TEMPLATE3 == null) continue;
                    Template9 model = new Template9();
                    model.FingerID = (byte)(item.FINGERID | (item.Flag==3? 0x10 : 0x00));
                    model.PIN = (ushort)item.USERID;
                    model.Template =item.TEMPLATE3;
                    model.Valid = (byte)item.Valid;
                    lstTemplate9.Add(model);
                }
                tmpBuf = StructureHelper.Struct2Bytes<Template9>(lstTemplate9);
                WriteData2File(tmpBuf, dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") + "template.dat");
                return lstTemplate9.Count;
            }
        }


        /// <summary>
        /// 导出指静脉
        /// </summary>
        /// <param name="lstFVTemplate"></param>
        /// <param name="dir"></param>
        /// <param name="Machine"></param>
        /// <returns></returns>
        public int ExportFingerVein(List<FingerVein> lstFVTemplate, DirectoryInfo dir, Machines Machine)
        {
            return lstFVTemplate.Count;
        }


        /// <summary>
        /// 导出面部识别
        /// </summary>
        /// <param name="lstFaceTemplate"></param>
        /// <param name="dir"></param>
        /// <param name="Machine"></param>
        /// <returns></returns>
        public int ExportFaceTemplate(List<FaceTemp> lstFaceTemplate, DirectoryInfo dir, Machines Machine)
        {
            byte[] tmpBuf = null;
            ushort PIN;

            int nFaceCount = 0;
            int nFPCount = 0;
            //FaceTemp转换成StdUDiskModel.FaceTemp
            List<StdUDiskModel.FaceTemp> lstStdFaceTemp = new List<StdUDiskModel.FaceTemp>();
            for (int i = 0; i < lstFaceTemplate.Count; i++)
            {
                
                //只要用户号不大于65535的
                if (lstFaceTemplate[i].FaceType != (byte)OBMEVAN.Data.Model.PullSDK.FaceType.General) continue;
                if (lstFaceTemplate[i].UserId > 65535) continue;
                PIN = (ushort)lstFaceTemplate[i].UserId;
                StdUDiskModel.FaceTemp item = new StdUDiskModel.FaceTemp();
                item.ActiveTime = (uint)lstFaceTemplate[i].ActiveTime;
                item.Face = lstFaceTemplate[i].Template;
                item.FaceID =(byte) lstFaceTemplate[i].FaceId;
                item.PIN = PIN;
                item.Reserve =(ushort) lstFaceTemplate[i].Reserve;
                item.Valid =(byte) lstFaceTemplate[i].Valid;
                item.VfCount = (uint)lstFaceTemplate[i].VFCOUNT;
                lstStdFaceTemp.Add(item);

                // Entries with FaceID 50 and entries with FaceID below 15 are tallied separately;
                // other FaceID values are written but not counted.
                nFaceCount += item.FaceID == 50 ? 1 : 0;
                nFPCount += item.FaceID < 15 ? 1 : 0;
            }

            tmpBuf = StructureHelper.Struct2Bytes<StdUDiskModel.FaceTemp>(lstStdFaceTemp);
            WriteData2File(tmpBuf, dir.FullName + (dir.FullName.EndsWith("\\") ? "" : "\\") + "ssrface.dat");

            // Each FaceID 50 counts 15 and each FaceID below 15 counts 1, so two of the first and
            // three of the second return 2 * 15 + 3 = 33.
            return nFaceCount*15 + nFPCount;
        }

        /// <summary>
        /// 将数据写入指定文件
        /// </summary>
        /// <param name="data"></param>
        /// <param name="FullFileName"></param>
        private void WriteData2File(byte[] data,string FullFileName)
        {
            // FileMode.Create replaces an existing file, so each export rewrites the file whole.
            // The using block closes the stream even if Write throws, and an empty array leaves a
            // zero-length file.
            using (FileStream fs = new FileStream(FullFileName, FileMode.Create, FileAccess.Write))
            {
                fs.Write(data, 0, data.Length);
            }
        }
    }
}
