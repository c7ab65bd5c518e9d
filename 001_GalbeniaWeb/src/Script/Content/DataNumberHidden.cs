/*
 * A DataHidden with no changes: it writes the same hidden input.
 */
namespace Galbenia.Web.Script.Content
{
    public class DataNumberHidden : DataHidden
    {
    }
}
