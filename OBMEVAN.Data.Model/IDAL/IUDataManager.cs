/*
 * Reads and writes one U-disk file format. Each import fills an out list and returns an int, and
 * each export takes a list together with the target directory and machine.
 */
using System.Collections.Generic;
using System.IO;
using OBMEVAN.Data.Model;

namespace OBMEVAN.Data.IDAL.UDisk
{
    /// <summary>
    /// U盘数据读写: one implementation for each U-disk file format.
    /// </summary>
    public interface IUDataManager
    {
        bool InitializeFiles(DirectoryInfo dir, Machines Machine);
        /// <summary>
        /// UDiskBll declares the same defaults of 9 and false, and a call through UDiskBll uses its
        /// own copy, so a change to either default has to be made in both places.
        /// </summary>
        int ImportUserInfo(out List<UserInfo> lstUserInfo, int PinWidth = 9, bool IsTFT = false);
        int ImportFingerPrint(int FpVersion, out List<Template> lstTemplate);
        int ImportFingerVein(out List<FingerVein> lstFingerVein);
        int ImportFaceTemplate(out List<FaceTemp> lstFaceTemp);
        int ExportUserInfo(List<UserInfo> lstUserInfo, DirectoryInfo dir, Machines Machine);
        int ExportFingerPrint(List<Template> lstFPTemplate, DirectoryInfo dir, Machines Machine);
        int ExportFingerVein(List<FingerVein> lstFVTemplate, DirectoryInfo dir, Machines Machine);
        int ExportFaceTemplate(List<FaceTemp> lstFaceTemplate, DirectoryInfo dir, Machines Machine);
    }
}
