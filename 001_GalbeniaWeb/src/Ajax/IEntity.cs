namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 数据实体：作为 Web 方法的参数时经 <see cref="DbSession"/> 由客户端数据生成
    /// </summary>
    public interface IEntity
    {
    }
}
