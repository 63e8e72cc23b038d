/*
 * Looks up, inserts and updates StructDescription rows, keyed by StructName. Add and Update share
 * one parameter array, Description then StructName. Each statement is written so its placeholders
 * appear in that same order, because OLE DB binds parameters by position.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class StructDescriptionDAL : IStructDescription
    {
        public StructDescriptionDAL()
        { }

        /// <summary>
        /// 得到一个对象实体, null when the name is unknown
        /// </summary>
        public StructDescription GetModel(string structName)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select StructName,Description from StructDescription where StructName=@StructName");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@StructName", OleDbType.VarChar, 50)};
            parameters[0].Value = structName;
            DataSet ds = DbHelperOleDb.Query(strSql.ToString(), parameters);
            // An unknown name gives an empty table, and null is returned instead of an empty
            // model.
            if (ds.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            StructDescription model = new StructDescription();
            model.StructName = ds.Tables[0].Rows[0]["StructName"].ToString();
            // A NULL Description leaves the model's property at its default.
            if (ds.Tables[0].Rows[0]["Description"] != DBNull.Value)
            {
                model.Description = ds.Tables[0].Rows[0]["Description"].ToString();
            }
            return model;
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(StructDescription model)
        {
            StringBuilder strSql = new StringBuilder();
            // Description is listed before StructName, unlike the update's key-last layout, so the
            // shared parameter order fits both statements.
            strSql.Append("insert into StructDescription(Description,StructName)");
            strSql.Append(" values (@Description,@StructName)");
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), GetParameters(model)) > 0;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(StructDescription model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update StructDescription set Description=@Description");
            // The where clause on StructName comes after the set clause, which matches the second
            // position of StructName in the parameter array.
            strSql.Append(" where StructName=@StructName");
            return DbHelperOleDb.ExecuteSql(strSql.ToString(), GetParameters(model)) > 0;
        }

        private static OleDbParameter[] GetParameters(StructDescription model)
        {
            OleDbParameter[] parameters = {
                    new OleDbParameter("@Description", OleDbType.VarChar, 255),
                    new OleDbParameter("@StructName", OleDbType.VarChar, 50)};
            parameters[0].Value = (object)model.Description ?? DBNull.Value;
            // Only Description is mapped to DBNull when null; StructName is the key and is bound
            // as given.
            parameters[1].Value = model.StructName;
            return parameters;
        }
    }
}
