using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace OBMEVAN.Data
{
    /// <summary>
    /// Converts between fixed-size record structs and the bytes of a data file.
    /// </summary>
    public static class StructureHelper
    {
        /// <summary>
        /// Reads as many whole records as the buffer holds; a trailing partial record is ignored.
        /// </summary>
        public static List<T> Bytes2StructList<T>(byte[] data) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            List<T> list = new List<T>();
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                for (int offset = 0; offset + size <= data.Length; offset += size)
                {
                    Marshal.Copy(data, offset, ptr, size);
                    list.Add((T)Marshal.PtrToStructure(ptr, typeof(T)));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return list;
        }

        /// <summary>
        /// Writes the records back to back. An inline array shorter than its fixed size is padded
        /// with zeros, since the marshaler refuses it.
        /// </summary>
        public static byte[] Struct2Bytes<T>(List<T> list) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] data = new byte[size * list.Count];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Marshal.StructureToPtr(PadArrays(list[i]), ptr, false);
                    Marshal.Copy(ptr, data, i * size, size);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return data;
        }

        private static object PadArrays(object record)
        {
            foreach (FieldInfo field in record.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                MarshalAsAttribute marshalAs = (MarshalAsAttribute)Attribute.GetCustomAttribute(field, typeof(MarshalAsAttribute));
                Array value = field.GetValue(record) as Array;
                if (marshalAs == null || marshalAs.Value != UnmanagedType.ByValArray || value == null || value.Length >= marshalAs.SizeConst)
                    continue;
                Array padded = Array.CreateInstance(field.FieldType.GetElementType(), marshalAs.SizeConst);
                Array.Copy(value, padded, value.Length);
                field.SetValue(record, padded);
            }
            return record;
        }
    }
}
