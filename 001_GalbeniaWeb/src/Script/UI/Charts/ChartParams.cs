using System;
using System.Drawing;
using ZedGraph;

namespace Galbenia.Web.Script.UI.Charts
{
    /// <summary>
    /// A chart's settings, kept in the session under the chart's client ID for its image page.
    /// </summary>
    [Serializable]
    public class ChartParams
    {
        public string Title;
        public string AxisXTitle;
        public string AxisYTitle;
        public string LabelDetailFontName;
        public string LegendFontName;
        public int LabelDetailFontSize;
        public int LegendFontSize;
        public Color Color;
        public Color LegendColor;
        public Color PanelColor;
        public bool IsGradientColor;
        public ChartMode Mode;
        public ChartLegendPos legendPos;
        public PieLabelType pieLabelType;
        public ChartDataSourceBase DataSource;
        public int DecimalScale;
        public int Width;
        public int Height;
        public int SavedWidth;
        public int SavedHeight;
    }
}
