/*
 * Declares the plain data types used by the decoder: attendance-log and user records, list types
 * over them, and fixed-size records whose MarshalAs attributes set inline array lengths so that
 * they can be copied to or from unmanaged memory. TLoginfo is the record DatLog.ImportLog
 * produces.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;



namespace UDiskDecodeData
{
    /// <summary>
    /// Has no members.
    /// </summary>
    class Structs
    {
        
    }

    public struct TDEVUserInfo
    {
        public string Name; //用户名 
        public string emPassword; //密码 
        public bool Enabled; //状态(禁用/正常) 
        public int EnrollNUm; //用户号，我们要用 
        public int eManchineNum; 
        public int BackupNumber;
        public int MachinePrivilage; //权限 
        public int UEnabled; //状态：0-正常；1-空用户 
        public int pin1; //内部用户号 
        public string CardNum; //卡号 
        public string checkitem; 
        public int ishavefp; //是否有指纹模板 
        public int UserID; //内部用户号，和pin1相同
    }

    /// <summary>
    /// A named list type, so collections of TLog can be passed around as one type.
    /// </summary>
    public class TLogs : List<TLog> { };

    public struct TLog
    {
        public int UserID; //用户号 
        public DateTime CheckTime; //考勤时间 
        public byte State; //考勤状态 
    }

    /// <summary>
    /// A named list type over TDEVUserInfo records.
    /// </summary>
    public class TUserInfos : List<TDEVUserInfo> { };

    /// <summary>
    /// ImportLog fills the badge, machine id, time, check type and verify type. The other fields
    /// keep their defaults there.
    /// </summary>
    public struct TLoginfo
    {
        public int pin;
        public string BADGENUMBER;
        public int macid;
        public DateTime checktime;
        /// <summary>
        /// Holds one letter from DatLog's CheckInTag table, chosen by the state number in the log
        /// line.
        /// </summary>
        public char checktype; //考勤方式
        public int verifyType;
        public int userid;
        public string username;
    }
    /// <summary>
    /// With Pack = 1 the fields are laid out with no padding, so the unmanaged size is just the sum
    /// of the field sizes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TSmsStru
    {
        public byte Tag;
        public char Id;
        public char ValidMinutes;
        public char reserved;
        public uint StartTime;
        /// <summary>
        /// Marshaled inline as exactly 61 elements. The managed array must have that length when it
        /// is copied out.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 61)]
        public char[] Content;
    }
    /// <summary>
    /// Has the same fields as TSmsStru but a 321-element content array, and it has no Pack setting,
    /// so the default alignment may add padding.
    /// </summary>
    public struct TSmsStru_ssr24
    {
        public byte Tag;
        public char Id;
        public char ValidMinutes;
        public char reserved;
        public uint StartTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 321)]
        public char[] Content;
    }
    /// <summary>
    /// Uses a DateTime and a managed string instead of a uint and a fixed array, so it is not a
    /// fixed-size record like TSmsStru.
    /// </summary>
    public struct TSmsStru1
    {
        public int smstype;
        public char Id;
        public char ValidMinutes;
        public DateTime StartTime;
        public string Content;
    };
    public struct TusrSmsStru
    {
        public char pin;
        public char smsid;
    }
    public struct TFaceTmp
    {
        public char Size;
        public char PIN;
        public byte FaceID;
        public byte Valid;
        public char Reserve;
        public int ActiveTime;  //新增加的成员
        public int VfCount;    //新增加的成员
        /// <summary>
        /// A 2560-byte face template stored inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2560)]
        public byte[] Face;
    }
    public struct Tcheckstru
    {
        public char pin;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public char[] item;

    }
    public struct Tlogstru
    {
        public char pin;
        public byte checkitem;
        public byte CheckResult;
        public Int32 CheckTime;
    }
    
    public struct userstru
    {
        public char pin;
        public byte Privilege;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public char[] Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] cardno;
        public byte Group;
        public char TimeZones;
        public Int32 Pin2;
    }
    /// <summary>
    /// A wider variant of userstru with longer password and name arrays and a 4-byte card number.
    /// Pin2 is a 24-element char array here, not an Int32.
    /// </summary>
    public struct userstru_ssr24
    {
        public char pin;
        public byte Privilege;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public char[] Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] cardno;
        public byte Group;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] TimeZones;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] Pin2;
    }
    public struct tmplatestru
    {
        public char size;
        public char pin;
        public byte Fingerid;
        public byte Valid;
        /// <summary>
        /// A 602-byte fingerprint template stored inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 602)]
        public byte[] Template;
    }
    /// <summary>
    /// The same as tmplatestru, except that Fingerid and Valid are ints rather than bytes, which
    /// changes the record size and offsets.
    /// </summary>
    public struct tmplatestru2
    {
        public char size;
        public char pin;
        public int Fingerid;
        public int Valid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 602)]
        public byte[] Template;
    }

}
