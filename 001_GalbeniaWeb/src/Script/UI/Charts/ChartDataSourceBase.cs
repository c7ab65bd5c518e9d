using System;

namespace Galbenia.Web.Script.UI.Charts
{
    /// <summary>
    /// Base of the data a chart draws; kept in the session with its ChartParams.
    /// </summary>
    [Serializable]
    public abstract class ChartDataSourceBase
    {
    }
}
