/*
 * Reads an encoded attendance log file, turns its bytes back into text at two bytes per character,
 * and splits that text into tab-separated records that become TLoginfo entries. ImportLog drives
 * the work. It calls Decrypt on the whole file, then parses each CRLF-terminated line, using
 * AnsiStr2DateTime for the time and mapping the state number through CheckInTag. A line that fails
 * to parse is dropped without notice, and a shared instance is available through Instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;

namespace UDiskDecodeData
{
    public class DatLog
    {
        /// <summary>
        /// Created on the first read of Instance. The constructor stays public, so separate
        /// instances can also be made.
        /// </summary>
        private static DatLog instance = null;
        public static DatLog Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DatLog();
                }
                return instance;
            }
        }

        public DatLog()
        {
            // ImportLog indexes this table with the state field after forcing values above 5 to 0,
            // so only the first six entries can be reached from there.
            CheckInTag = new char[] { 'I', 'O', '0', '1', 'i', 'o', 'U', 'u' };
        }

        /// <summary>
        /// Each byte pair gives one character: the high nibble is the first byte minus 120 and the
        /// low nibble is the second byte minus 122. For example, bytes 123 and 125 give 3 and 3,
        /// which is 0x33, the character '3'.
        /// </summary>
        private string Decrypt(byte[] data)
        {

            int i, chInit, chEnd;
            int Count = 0;
            i = 0;
            int length = data.Length;
            short chLast;
            // The buffer has one slot more than there are pairs, so the returned string always
            // ends with one unused '0' from this fill.
            string Result = new string('0', length / 2 + 1);
            char[] cs = Result.ToCharArray();
            for (; i < length; i = i + 2)
            {
                chInit = (data[i] - 120);
                chLast = (Int16)(data[i + 1]);
                chEnd = (chLast - 122);
                // Only the first byte of the int's bytes is decoded, which on little-endian
                // machines is the low byte. ASCII decoding turns values above 127 into '?'.
                cs[Count] = System.Text.Encoding.ASCII.GetChars(BitConverter.GetBytes((((chInit << 4) + chEnd))))[0];
                Count++;
            }
            Result = "";
            foreach (char c in cs)
            {
                Result = Result + c;
            }
            return Result;
        }

        /// <summary>
        /// If direct parsing fails, "--" is kept as a separator while single hyphens are dropped.
        /// For example, "a--b-c" becomes "a.b-c", then "a.bc", then "a-bc", and that result is
        /// parsed again. A second failure throws to the caller.
        /// </summary>
        private DateTime AnsiStr2DateTime(string s)
        {
            try
            {
                return Convert.ToDateTime(s);
            }
            catch
            {
                s = s.Replace("--", ".");
                s = s.Replace("-", "");
                s = s.Replace(".", "-");
                return Convert.ToDateTime(s);
            }
        }
        private char[] CheckInTag;       
        /// <summary>
        /// Lines parsed fully and lines added to the result. These instance fields are never reset,
        /// so they keep growing across calls on the shared instance.
        /// </summary>
        private int recCount;
        private int addNum;

        public List<TLoginfo> ImportLog(string FileName)
        {
            List<TLoginfo> logs = new List<TLoginfo>();
            try
            {
                // The loop body runs exactly once.
                for (int kk = 0; kk < 1; kk++)
                {
                    int tab;
                    int nI;
                    string st;
                    string sverify;
                    string smid;
                    string sthecheck;
                    DateTime scheck;
                    string sbadge;
                    string str = Decrypt(File.ReadAllBytes(FileName));

                    // Only text followed by CRLF is handled, so a final line without a line break
                    // is ignored.
                    nI = str.IndexOf("\r\n");
                    while (nI >= 0)
                    {

                        st = str.Substring(0, nI);
                        str = str.Substring(nI + 2, str.Length - nI - 2);
                        tab = st.IndexOf("\t");
                        // A line with no tab gets an empty badge and is skipped below.
                        if (tab < 0)
                            tab = 0;
                        sthecheck = st.Substring(0, tab);
                        sbadge = sthecheck.Trim();
                        if (sbadge == "")
                        {
                            nI = str.IndexOf("\r\n");
                            continue;
                        }
                        try
                        {

                            // After the badge, the fields are expected in this order: check time,
                            // machine id, state and verify type, each ending at a tab.
                            st = st.Substring(tab + 1);
                            tab = st.IndexOf("\t");


                            sthecheck = st.Substring(0, tab);
                            scheck = AnsiStr2DateTime(sthecheck);

                            st = st.Substring(tab + 1);
                            tab = st.IndexOf("\t");

                            smid = st.Substring(0, tab);
                            st = st.Substring(tab + 1);
                            tab = st.IndexOf("\t");

                            sthecheck = st.Substring(0, tab);
                            try
                            {
                                // A state above 5, or one that is not a number, is treated as 0.
                                if (Convert.ToInt32(sthecheck) > 5)
                                    sthecheck = "0";
                            }
                            catch
                            {
                                sthecheck = "0";
                            }


                            st = st.Substring(tab + 1);
                            tab = st.IndexOf("\t");
                            // The verify type may be the last field, with no tab after it.
                            if (tab > 0)
                            {
                                sverify = st.Substring(0, tab);
                            }
                            else
                            {
                                sverify = st;
                            }

                            try
                            {
                                 TLoginfo tlog = new TLoginfo();
                                 tlog.BADGENUMBER = sbadge.Trim();
                                 tlog.macid = Convert.ToInt32(smid);
                                 tlog.checktime = scheck;
                                 // A negative state makes this index throw, and the catch below
                                 // drops the line. The pin, userid and username fields keep their
                                 // defaults.
                                 tlog.checktype = CheckInTag[Convert.ToInt32(sthecheck)];
                                 tlog.verifyType = Convert.ToInt32(sverify);
                                 if (Convert.ToInt32(sthecheck) != 255)
                                 {
                                     logs.Add(tlog);
                                     addNum++;
                                 }
                                 recCount++;

                            }
                            catch
                            {

                            }

                        }
                        catch
                        {

                        }

                        // Moves on to the next line. The failure path also reaches this step, so
                        // one bad line doesn't stop the import.
                        nI = str.IndexOf("\r\n");

                    }

                }
            }
            catch
            {
            }

            // If reading or decoding the file fails, whatever was collected so far is returned,
            // which may be an empty list.
            return logs;
        }
    }
}
