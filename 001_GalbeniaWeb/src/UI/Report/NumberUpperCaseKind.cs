/*
 * Chooses how NumberUpperCaseFormatter spells a number; None leaves values unchanged.
 */
namespace Galbenia.Web.UI.Report
{
    public enum NumberUpperCaseKind
    {
        None,
        /// <summary>Money: 壹佰贰拾叁元肆角伍分.</summary>
        Money,
        /// <summary>Number: 壹佰贰拾叁点肆伍.</summary>
        Number
    }
}
