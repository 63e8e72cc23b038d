/*
 * Adds rows to acc_levelset_door_group, each linking a level set to a door number and device.
 * Insert answers the new id, or 0 when nothing was added.
 */
using System;
using System.Data.OleDb;
using System.Text;
using OBMEVAN.Data.DBUtility;
using OBMEVAN.Data.IDAL;
using OBMEVAN.Data.Model;
namespace OBMEVAN.Data.OleDbDAL.DAL
{
    public class AccLevelsetDoorGroupDAL : IAccLevelsetDoorGroup
    {
        public AccLevelsetDoorGroupDAL()
        { }

        /// <summary>
        /// 增加一条数据, answers the new id (0 when nothing was added)
        /// </summary>
        public int Add(AccLevelsetDoorGroup model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into acc_levelset_door_group(acclevelset_id,accdoor_no_exp,accdoor_device_id)");
            strSql.Append(" values (@acclevelset_id,@accdoor_no_exp,@accdoor_device_id)");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@acclevelset_id", OleDbType.Integer, 4),
                    new OleDbParameter("@accdoor_no_exp", OleDbType.Integer, 4),
                    new OleDbParameter("@accdoor_device_id", OleDbType.Integer, 4)};
            // The three values are bound in the order of the column list, because OLE DB matches
            // parameters by position. These are plain integers, so no DBNull handling is needed.
            parameters[0].Value = model.acclevelset_id;
            parameters[1].Value = model.accdoor_no_exp;
            parameters[2].Value = model.accdoor_device_id;
            return DbHelperOleDb.Insert(strSql.ToString(), "acc_levelset_door_group", "id", parameters);
        }
    }
}
