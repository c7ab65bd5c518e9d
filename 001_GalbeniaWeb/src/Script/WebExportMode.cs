/*
 * Selects one of three export modes; Aspose is the zero default.
 */
namespace Galbenia.Web.Script
{
    public enum WebExportMode
    {
        Aspose,
        NPOI,
        NPOI2007
    }
}
