namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// The DataField's value as text.
    /// </summary>
    public class DataMemo : Text
    {
    }
}
