/*
 * A CustomBlock with no additions; its CSS class name is "HBlock".
 */
namespace Galbenia.Web.Script.Content
{
    public class HBlock : CustomBlock
    {
    }
}
