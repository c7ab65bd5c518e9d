/*
 * A CustomBlock with no additions; its CSS class name is "Panel".
 */
namespace Galbenia.Web.Script.Content
{
    public class Panel : CustomBlock
    {
    }
}
