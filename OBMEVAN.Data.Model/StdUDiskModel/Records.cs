/*
 * Describes the byte layout of records in the USB-disk data files. The structs are packed with no
 * padding (Pack = 1), so their marshalled size equals the record size in the file, and
 * StructureHelper reads and writes them as fixed-size blocks. Fixed-length strings and arrays take
 * their sizes from MarshalAs. Template10 has variable length and does its own parsing and
 * serialising instead.
 */
using System;
using System.Runtime.InteropServices;

namespace OBMEVAN.Data.Model.StdUDiskModel
{
    /// <summary>
    /// user.dat record of black-and-white devices (28 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct UserBW
    {
        public ushort PIN;
        public byte Privilege;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string Password;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string Name;
        public uint CardNo;
        /// <summary>
        /// This private byte still takes part in marshalling and holds offset 20, so Group stays at
        /// 21, TimeZones at 22 and PIN2 at 24. Removing it would shift those fields and change the
        /// 28-byte total (2+1+5+8+4+1+1+2+4).
        /// </summary>
        private byte cardNoReserved;
        public byte Group;
        public ushort TimeZones;
        public uint PIN2;
    }

    /// <summary>
    /// user.dat record of TFT devices (72 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct User_TFT
    {
        public ushort PIN;
        public byte Privilege;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string Password;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string Name;
        public uint CardNo;
        public byte Group;
        /// <summary>
        /// When written through Struct2Bytes, an array shorter than four is padded with zeros to
        /// four entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] TimeZones;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string PIN2;
    }

    /// <summary>
    /// template.dat record of 9.0 fingerprints (608 bytes); Size is the template's length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Template9
    {
        public ushort Size;
        public ushort PIN;
        public byte FingerID;
        public byte Valid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 602)]
        private byte[] template;

        public byte[] Template
        {
            get { return template; }
            // Setting a 512-byte template gives Size 512, and Struct2Bytes pads the array with
            // zeros to its 602-byte slot; setting null gives Size 0. After a read the array holds
            // all 602 bytes, and only Size tells how many of them belong to the template.
            set { template = value; Size = (ushort)(value == null ? 0 : value.Length); }
        }
    }

    /// <summary>
    /// ssrface.dat record (2576 bytes); Size is the face template's length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FaceTemp
    {
        public ushort Size;
        public ushort PIN;
        public byte FaceID;
        public byte Valid;
        public ushort Reserve;
        public uint ActiveTime;
        public uint VfCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2560)]
        private byte[] face;

        public byte[] Face
        {
            get { return face; }
            // As with Template9: Size follows the length assigned, and a read array always has
            // 2560 bytes of which only the first Size count.
            set { face = value; Size = (ushort)(value == null ? 0 : value.Length); }
        }
    }

    /// <summary>
    /// template.fp10.1 record of 10.0 fingerprints, variable length: Size (the whole record's
    /// length, little-endian), PIN, FingerID, Valid, then the template.
    /// </summary>
    public class Template10
    {
        private const int HeaderLength = 6;

        public ushort PIN;
        public byte FingerID;
        public byte Valid;
        public byte[] Template;

        public Template10()
        {
        }

        /// <summary>
        /// The stored size in bytes 0 and 1 is not read; the template length comes from the buffer.
        /// A 1,206-byte record yields a 1,200-byte template. A buffer shorter than the 6-byte
        /// header throws.
        /// </summary>
        public Template10(byte[] record)
        {
            PIN = BitConverter.ToUInt16(record, 2);
            FingerID = record[4];
            Valid = record[5];
            Template = new byte[record.Length - HeaderLength];
            Array.Copy(record, HeaderLength, Template, 0, Template.Length);
        }

        public ushort Size
        {
            // Size is computed on each read, so it always matches the current template: no
            // template gives 6, and a 500-byte template gives 506.
            get { return (ushort)(HeaderLength + (Template == null ? 0 : Template.Length)); }
        }

        public byte[] ToByteArray()
        {
            // This mirrors the constructor, so passing the result back to it restores the same
            // PIN, FingerID, Valid and template bytes. A null template produces the 6-byte header
            // alone.
            byte[] record = new byte[Size];
            BitConverter.GetBytes(Size).CopyTo(record, 0);
            BitConverter.GetBytes(PIN).CopyTo(record, 2);
            record[4] = FingerID;
            record[5] = Valid;
            if (Template != null)
                Template.CopyTo(record, HeaderLength);
            return record;
        }
    }
}
