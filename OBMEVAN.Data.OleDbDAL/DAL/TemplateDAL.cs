/*
 * Reads, inserts and updates fingerprint rows in the template table. Rows are fetched per user in
 * TEMPLATEID order and mapped to Template models, with empty numeric columns skipped and binary
 * columns kept as byte arrays. Add and Update share one six-value parameter array in column order,
 * and Update appends TEMPLATEID for its where clause, because OLE DB binds by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class TemplateDAL : ITemplate
    {
        public TemplateDAL()
        { }

        /// <summary>
        /// 获取人员的指纹模板
        /// </summary>
        public List<Template> GetModelList(int userId)
        {
            StringBuilder strSql = new StringBuilder();
            // Rows come back in TEMPLATEID order, so a user's templates list in the order they
            // were added; an unknown user gives an empty list.
            strSql.Append("select TEMPLATEID,USERID,FingerID,Valid,Flag,Template3,Template4 from template where USERID=@USERID order by TEMPLATEID");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@USERID", OleDbType.Integer, 4)};
            parameters[0].Value = userId;
            DataSet ds = DbHelperOleDb.Query(strSql.ToString(), parameters);
            List<Template> list = new List<Template>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                Template model = new Template();
                model.TEMPLATEID = int.Parse(row["TEMPLATEID"].ToString());
                // DBNull.ToString() is "", so a NULL number is skipped and the model keeps its
                // default.
                if (row["USERID"].ToString() != "")
                {
                    model.USERID = int.Parse(row["USERID"].ToString());
                }
                if (row["FingerID"].ToString() != "")
                {
                    model.FINGERID = int.Parse(row["FingerID"].ToString());
                }
                if (row["Valid"].ToString() != "")
                {
                    model.Valid = int.Parse(row["Valid"].ToString());
                }
                if (row["Flag"].ToString() != "")
                {
                    // Flag is parsed as a short, so a stored value outside -32,768 to 32,767
                    // throws an OverflowException.
                    model.Flag = short.Parse(row["Flag"].ToString());
                }
                // `as byte[]` turns a NULL column into null rather than throwing.
                model.TEMPLATE3 = row["Template3"] as byte[];
                model.TEMPLATE4 = row["Template4"] as byte[];
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// 增加一条数据, answers the new template id (0 when nothing was added)
        /// </summary>
        public int Add(Template model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into template(");
            strSql.Append("USERID,FingerID,Valid,Flag,Template3,Template4)");
            strSql.Append(" values (");
            strSql.Append("@USERID,@FingerID,@Valid,@Flag,@Template3,@Template4)");
            // TEMPLATEID is not written, so the key comes from the database. The table and key
            // column names go to Insert along with the statement.
            return DbHelperOleDb.Insert(strSql.ToString(), "template", "TEMPLATEID", GetParameters(model));
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Template model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update template set ");
            strSql.Append("USERID=@USERID,");
            strSql.Append("FingerID=@FingerID,");
            strSql.Append("Valid=@Valid,");
            strSql.Append("Flag=@Flag,");
            strSql.Append("Template3=@Template3,");
            strSql.Append("Template4=@Template4");
            strSql.Append(" where TEMPLATEID=@TEMPLATEID");
            // The six shared values come first, then TEMPLATEID, matching the trailing where
            // clause.
            List<OleDbParameter> parameters = new List<OleDbParameter>(GetParameters(model));
            OleDbParameter id = new OleDbParameter("@TEMPLATEID", OleDbType.Integer, 4);
            id.Value = model.TEMPLATEID;
            parameters.Add(id);
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), parameters.ToArray()) > 0;
        }

        /// <summary>
        /// The values of the written columns, in the order Add and Update name them.
        /// </summary>
        private static OleDbParameter[] GetParameters(Template model)
        {
            OleDbParameter[] parameters = {
                    new OleDbParameter("@USERID", OleDbType.Integer, 4),
                    new OleDbParameter("@FingerID", OleDbType.Integer, 4),
                    new OleDbParameter("@Valid", OleDbType.Integer, 4),
                    new OleDbParameter("@Flag", OleDbType.Integer, 4),
                    new OleDbParameter("@Template3", OleDbType.Binary, 0),
                    new OleDbParameter("@Template4", OleDbType.Binary, 0)};
            parameters[0].Value = model.USERID;
            parameters[1].Value = model.FINGERID;
            parameters[2].Value = model.Valid;
            // The short Flag is widened to int to suit the Integer parameter type.
            parameters[3].Value = (int)model.Flag;
            // A null template is stored as SQL NULL, which GetModelList reads back as null.
            parameters[4].Value = (object)model.TEMPLATE3 ?? DBNull.Value;
            parameters[5].Value = (object)model.TEMPLATE4 ?? DBNull.Value;
            return parameters;
        }
    }
}
