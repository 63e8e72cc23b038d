/*
 * Lists each person-to-access-level assignment with its level name, its time segment name and the
 * person's basic USERINFO fields, in a single query run through DbHelperOleDb.
 */
using System.Text;
using System.Data;
using OBMEVAN.Data.IDAL;
using System.Data.OleDb;
using OBMEVAN.Data.DBUtility;
namespace OBMEVAN.Data.OleDbDAL
{
   public class LevelDataClassDal:ILevelDataClass
    {
       public LevelDataClassDal()
        {
        }

       public DataSet GetList()
        {
            StringBuilder strSql = new StringBuilder();
 // The query nests three left joins from the inside out. It joins level to time segment, then
 // joins assignment to level as EE, then joins that result FF to USERINFO. Every acc_levelset_emp
 // row is kept, with null columns where no match exists.
 strSql.Append("select FF.*,USERINFO.Badgenumber, USERINFO.Name,USERINFO.lastname,USERINFO.Gender,USERINFO.CardNo from (");
            strSql.Append("select acc_levelset_emp.id,acc_levelset_emp.acclevelset_id,acc_levelset_emp.employee_id, EE.level_name,EE.timeseg_name FROM acc_levelset_emp ");
            strSql.Append("left join ( ");
            strSql.Append("select acc_levelset.id,acc_levelset.level_name,acc_timeseg.timeseg_name FROM acc_levelset ");
            strSql.Append("left join  acc_timeseg on acc_timeseg.id= acc_levelset.level_timeseg_id ");
            strSql.Append(" ) as EE on acc_levelset_emp.acclevelset_id=EE.id ");
            strSql.Append(" ) as FF ");
            strSql.Append("left join  USERINFO on FF.employee_id=USERINFO.USERID ");
            return DbHelperOleDb.Query(strSql.ToString());
        }
    }
}
