/*
 * Reads and writes U-disk data files through one IUDataManager chosen in the constructor from the
 * SDK type. Each public method passes its arguments to that object unchanged and returns its
 * result, so the counts and the out lists come from the format implementation. InitializeFiles and
 * the export methods take the target directory and machine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBMEVAN.Data.IDAL.UDisk;
using OBMEVAN.Data.Model;
using OBMEVAN.MachinesManager.UDisk;

namespace OBMEVAN.Data.BLL.UDisk
{
    /// <summary>
    /// U盘数据: the .dat files, the rows the window files as .DAT (ZEMSDK_1_In_3, StandaloneSDK, also StandAlone).
    /// The window reads the .u files itself.
    /// </summary>
    public class UDiskBll
    {
        private readonly IUDataManager dal;

        /// <summary>
        /// ZEMSDK_1_In_3 and StandaloneSDK both get StdUDiskDal, and StandAlone has the same value
        /// as StandaloneSDK, so it takes that case too. Any other value, such as (SDKType)2, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public UDiskBll(SDKType sdkType)
        {
            switch (sdkType)
            {
                case SDKType.ZEMSDK_1_In_3:
                case SDKType.StandaloneSDK:
                    dal = new StdUDiskDal();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("sdkType");
            }
        }

        public bool InitializeFiles(DirectoryInfo dir, Machines Machine)
        {
            return dal.InitializeFiles(dir, Machine);
        }

        /// <summary>
        /// PinWidth keeps 9 and IsTFT keeps false unless given; both go on unchanged.
        /// </summary>
        public int ImportUserInfo(out List<UserInfo> lstUserInfo, int PinWidth = 9, bool IsTFT = false)
        {
            return dal.ImportUserInfo(out lstUserInfo, PinWidth, IsTFT);
        }

        /// <summary>
        /// The FpVersion is passed on as given, so the implementation decides which template field
        /// it fills.
        /// </summary>
        public int ImportFingerPrint(int FpVersion, out List<Template> lstTemplate)
        {
            return dal.ImportFingerPrint(FpVersion, out lstTemplate);
        }

        public int ImportFingerVein(out List<FingerVein> lstFingerVein)
        {
            return dal.ImportFingerVein(out lstFingerVein);
        }

        public int ImportFaceTemplate(out List<FaceTemp> lstFaceTemp)
        {
            return dal.ImportFaceTemplate(out lstFaceTemp);
        }

        public int ExportUserInfo(List<UserInfo> lstUserInfo, DirectoryInfo dir, Machines Machine)
        {
            return dal.ExportUserInfo(lstUserInfo, dir, Machine);
        }

        public int ExportFingerPrint(List<Template> lstFPTemplate, DirectoryInfo dir, Machines Machine)
        {
            return dal.ExportFingerPrint(lstFPTemplate, dir, Machine);
        }
    }
}
