/*
 * Loads Machines rows into models. The constructor can point the shared static connection string
 * of DbHelperOleDb at a given database, which then affects every DAL that uses the helper. Rows
 * are mapped column by column: empty numeric columns are skipped, text columns are copied when not
 * DBNull, and the stored table description is kept both as bytes and as decoded text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class MachinesDAL : IMachines
    {
        /// <summary>
        /// The program has one database: a connection string given here becomes the helper's.
        /// </summary>
        public MachinesDAL(string connectionString)
        {
            // A null or empty string leaves the helper's current connection string unchanged.
            if (!string.IsNullOrEmpty(connectionString))
            {
                DbHelperOleDb.connectionString = connectionString;
            }
        }

        /// <summary>
        /// 获得数据列表; strWhere is given SQL
        /// </summary>
        public List<Machines> GetModelList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // "where" is always appended, so the caller must supply a condition; unlike
            // UserInfoDAL, there is no path that returns all rows.
            strSql.Append("select * from Machines where " + strWhere);
            DataSet ds = DbHelperOleDb.Query(strSql.ToString());
            List<Machines> list = new List<Machines>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                list.Add(DataRowToModel(row));
            }
            return list;
        }

        private static Machines DataRowToModel(DataRow row)
        {
            Machines model = new Machines();
            // ID is parsed without a check, so the column must hold a number.
            model.ID = int.Parse(row["ID"].ToString());
            // DBNull.ToString() is "", so this skips NULL numeric columns and leaves the model's
            // default.
            if (row["MachineNumber"].ToString() != "")
            {
                model.MachineNumber = int.Parse(row["MachineNumber"].ToString());
            }
            if (row["MachineAlias"] != DBNull.Value)
            {
                model.MachineAlias = row["MachineAlias"].ToString();
            }
            if (row["device_type"].ToString() != "")
            {
                model.device_type = int.Parse(row["device_type"].ToString());
            }
            if (row["device_name"] != DBNull.Value)
            {
                model.device_name = row["device_name"].ToString();
            }
            if (row["sn"] != DBNull.Value)
            {
                model.sn = row["sn"].ToString();
            }
            if (row["FirmwareVersion"] != DBNull.Value)
            {
                model.FirmwareVersion = row["FirmwareVersion"].ToString();
            }
            if (row["utabledesc"] != DBNull.Value)
            {
                // Stored as bytes; a description kept as text is taken as its bytes.
                model.utabledesc = row["utabledesc"] as byte[] ?? Encoding.Default.GetBytes(row["utabledesc"].ToString());
                // Decoding with Encoding.Default reverses the text-to-bytes step above, so a
                // description stored as text comes back as the same string.
                model.UDataTableDescription = Encoding.Default.GetString(model.utabledesc);
            }
            else
            {
                // No description downloaded yet: an empty one. The window's export tab
                // decodes it without a null check, then skips the machine as having no tables.
                model.utabledesc = new byte[0];
            }
            string tft = row["IsTFTMachine"].ToString();
            // A boolean column gives "True" and a numeric one gives "1", and both count as TFT.
            // NULL gives "", which counts as false.
            model.IsTFTMachine = tft == "1" || tft.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (row["FpVersion"].ToString() != "")
            {
                model.FpVersion = int.Parse(row["FpVersion"].ToString());
            }
            if (row["UserExtFmt"].ToString() != "")
            {
                model.UserExtFmt = int.Parse(row["UserExtFmt"].ToString());
            }
            return model;
        }
    }
}
