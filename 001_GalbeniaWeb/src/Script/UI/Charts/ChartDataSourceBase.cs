using System;
using System.Data;

namespace Galbenia.Web.Script.UI.Charts
{
    /// <summary>
    /// Base of the data a chart draws; kept in the session with its ChartParams.
    /// </summary>
    [Serializable]
    public abstract class ChartDataSourceBase
    {
        /// <summary>
        /// The points: the first column holds each point's label, every other column is a series
        /// (its caption or name is the series' name). A pie draws the first series.
        /// </summary>
        public abstract DataTable GetData();
    }
}
