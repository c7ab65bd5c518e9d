namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// A tag that takes any attribute (through SetAttribute) rather than binding them to properties.
    /// </summary>
    internal abstract partial class DynaTag : Tag
    {
    }
}
