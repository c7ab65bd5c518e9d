namespace Galbenia.Web.Script.UI
{
    public enum DropDownStyle
    {
        /// <summary>The text can be typed or picked.</summary>
        DropDown,
        /// <summary>The text can only be picked.</summary>
        DropDownList
    }
}
