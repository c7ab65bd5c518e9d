namespace Galbenia.Web.Script.Internal
{
    internal partial interface ITagFactory
    {
        /// <summary>
        /// Makes an ITag from a name; ElementScript passes null for the attributes.
        /// </summary>
        ITag CreateTag(string name, XmlAttributes attributes);
    }
}
