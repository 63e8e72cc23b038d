/*
 * Checks DatLog.ImportLog against files written in the attlog.dat byte-pair encoding. WriteAttLog
 * encodes tab-separated log lines into a temporary file, ImportLog reads them back, and the
 * asserts fix which lines become records and how each field maps.
 */
using System;
using System.IO;
using System.Text;
using UDiskDecodeData;
using Xunit;

namespace OBMEVAN.Tests
{
    public class DatLogTests
    {
        /// <summary>
        /// Writes text in the attlog.dat encoding: each character as the byte pair
        /// (high nibble + 120, low nibble + 122).
        /// </summary>
        internal static void WriteAttLog(string path, string text)
        {
            // Each character takes two bytes: '1' (0x31) becomes 123, 123, and a tab (0x09)
            // becomes 120, 131.
            byte[] data = new byte[text.Length * 2];
            for (int i = 0; i < text.Length; i++)
            {
                data[2 * i] = (byte)((text[i] >> 4) + 120);
                data[2 * i + 1] = (byte)((text[i] & 0x0f) + 122);
            }
            File.WriteAllBytes(path, data);
        }

        [Fact]
        public void ImportLog_ReadsGoodRecordsAndSkipsBadLines()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The fields are badge, time, machine, check type and verify type; of these five
                // lines, the test expects records only from the 1001 and 1002 lines.
                WriteAttLog(path,
                    "1001\t2026-12-01 08:30:00\t3\t1\t2\r\n" +
                    "no tabs here\r\n" +
                    "\t2026-12-01 09:00:00\t3\t0\t1\r\n" +
                    "1002\t2026-12-02 17:45:10\t4\t9\t1\r\n" +
                    "1003\t2026-12-03 10:00:00\t4\t0\t1");
                var logs = new DatLog().ImportLog(path);

                Assert.Equal(2, logs.Count);
                Assert.Equal("1001", logs[0].BADGENUMBER);
                Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), logs[0].checktime);
                Assert.Equal(3, logs[0].macid);
                Assert.Equal('O', logs[0].checktype);
                Assert.Equal(2, logs[0].verifyType);
                // A check type above 5 falls back to 0, 'I'.
                Assert.Equal("1002", logs[1].BADGENUMBER);
                Assert.Equal('I', logs[1].checktype);
                Assert.Equal(4, logs[1].macid);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ImportLog_MissingFileGivesEmptyList()
        {
            // A GUID-named path that does not exist must give an empty list; an exception would
            // fail the test.
            Assert.Empty(new DatLog().ImportLog(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "_attlog.dat")));
        }
    }
}
