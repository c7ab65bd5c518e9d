/*
 * An empty subclass of CustomBlock; it adds no members of its own.
 */
namespace Galbenia.Web.Script.Content
{
    public class VBlock : CustomBlock
    {
    }
}
