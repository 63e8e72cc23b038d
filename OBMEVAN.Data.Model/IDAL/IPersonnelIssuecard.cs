namespace OBMEVAN.Data.IDAL
{
    /// <summary>
    /// 人员发卡记录
    /// </summary>
    public interface IPersonnelIssuecard
    {
        bool Delete(int id);
    }
}
