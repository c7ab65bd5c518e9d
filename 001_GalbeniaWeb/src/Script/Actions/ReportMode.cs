/*
 * Lists four report modes: Default, Design, Preview and Print.
 */
namespace Galbenia.Web.Script.Actions
{
    public enum ReportMode
    {
        Default,
        Design,
        Preview,
        Print
    }
}
