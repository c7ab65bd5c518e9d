/*
 * Lets a tag's ScriptContext and its root Tag be read and set.
 */
namespace Galbenia.Web.Script
{
    public partial interface ITag
    {
        ScriptContext Context { get; set; }

        Tag Root { get; set; }
    }
}
