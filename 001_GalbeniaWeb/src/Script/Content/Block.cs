/*
 * A CustomBlock with no additions; its CSS class name is "Block".
 */
namespace Galbenia.Web.Script.Content
{
    public class Block : CustomBlock
    {
    }
}
