/*
 * Chart control that renders an img element whose picture is produced by a separate request. Most
 * properties write straight into a ChartParams object, while Width and Height live in the
 * control's Style and DecimalScale in its own field until BeginRender copies them into the
 * parameters. BeginRender then stores the parameters in the session under ClientID and points the
 * image at Chart/Image.gspx with the same ClientID, so all settings must be made before rendering.
 * InitScript passes the mode and value visibility to the client-side Chart script.
 */
using Galbenia.Web.Script.UI.Charts;
using ZedGraph;

namespace Galbenia.Web.Script.UI
{
    public class Chart : WebControlEx
    {
        /// <summary>
        /// Holds the chart settings for this control; this object is what BeginRender places in the
        /// session.
        /// </summary>
        ChartParams chartParams = new ChartParams();
        private int decimalScale = 4;

        /// <summary>
        /// Example: with ClientID chart1 this yields the system UI root followed by
        /// Chart/Image.gspx?ID=chart1.
        /// </summary>
        private string ImageSrc()
        {
            return PageTag.SysUIRootPath + "Chart/Image.gspx?ID=" + ClientID;
        }

        protected override string GetScriptTypeName()
        {
            return "Chart";
        }

        protected override void InitScript()
        {
            base.InitScript();

            // Sent to the client script under the names mode and isValueVisible.
            AddScriptProperty("mode", this.Mode);
            AddScriptProperty("isValueVisible", IsValueVisible);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {            
            chartParams.Width = this.Width;
            chartParams.Height = this.Height;
            // The saved size starts equal to the current size.
            chartParams.SavedWidth = chartParams.Width;
            chartParams.SavedHeight = chartParams.Height;
            chartParams.DecimalScale = this.decimalScale;
            // Keyed by ClientID, which the image URL also carries as its ID parameter.
            context.Session[ClientID] = chartParams;

            base.BeginRender(writer);

            // The img element is opened after the base markup and left open so that src and later
            // attributes land on it.
            writer.WriteBeginImg();
            writer.WriteSrcAttribute(ImageSrc());
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);

            // Closes the img element after the base end markup.
            writer.WriteEndInlineTag();
        }

        public bool IsGradientColor
        {
            get
            {
                return chartParams.IsGradientColor;
            }
            set
            {
                chartParams.IsGradientColor = value;
            }
        }

        public ChartLegendPos LegendPos
        {
            get
            {
                return chartParams.legendPos;
            }
            set
            {
                chartParams.legendPos = value;
            }
        }

        public PieLabelType PieLabelType
        {
            get
            {
                return chartParams.pieLabelType;
            }
            set
            {
                chartParams.pieLabelType = value;
            }
        }

        public string LabelDetailFontName
        {
            get
            {
                return chartParams.LabelDetailFontName;
            }
            set
            {
                chartParams.LabelDetailFontName = value;
            }
        }

        public string LegendFontName
        {
            get
            {
                return chartParams.LegendFontName;
            }
            set
            {
                chartParams.LegendFontName = value;
            }
        }
        

        public int LabelDetailFontSize
        {
            get
            {
                return chartParams.LabelDetailFontSize;
            }
            set
            {
                chartParams.LabelDetailFontSize = value;
            }
        }

        public int LegendFontSize
        {
            get
            {
                return chartParams.LegendFontSize;
            }
            set
            {
                chartParams.LegendFontSize = value;
            }
        }
        
        /// <summary>
        /// 模式
        /// </summary>
        public ChartMode Mode
        {
            get
            {
                return chartParams.Mode;
            }
            set
            {
                chartParams.Mode = value;
            }
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width
        {
            // Stored in Style rather than ChartParams; BeginRender copies it across.
            get { return Style.Width; }
            set { Style.Width = value; }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height
        {
            get { return Style.Height; }
            set { Style.Height = value; }
        }

        /// <summary>
        /// 获取或设置数据源
        /// </summary>
        public ChartDataSourceBase DataSource
        {
            get
            {
                return chartParams.DataSource;
            }
            set
            {
                chartParams.DataSource = value;
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return chartParams.Title;
            }
            set
            {
                chartParams.Title = value;
            }
        }

        /// <summary>
        /// X轴描述
        /// </summary>
        public string AxisXTitle
        {
            get
            {
                return chartParams.AxisXTitle;
            }
            set
            {
                chartParams.AxisXTitle = value;
            }
        }

        /// <summary>
        /// Y轴描述
        /// </summary>
        public string AxisYTitle
        {
            get
            {
                return chartParams.AxisYTitle;
            }
            set
            {
                chartParams.AxisYTitle = value;
            }
        }

        /// <summary>
        /// 背景色
        /// </summary>
        public string Color
        {
            get
            {
                // Returns the stored colour's ToString, not the string that was assigned.
                return chartParams.Color.ToString();
            }
            set
            {
                chartParams.Color = ChartCommon.ToColor(value);
            }
        }

        public string LegendColor
        {
            get
            {
                return chartParams.LegendColor.ToString();
            }
            set
            {
                chartParams.LegendColor = ChartCommon.ToColor(value);
            }
        }

        /// <summary>
        /// Defaults to 4 and reaches the parameters only at render time.
        /// </summary>
        public int DecimalScale
        {
            get { return decimalScale; }
            set { decimalScale = value; }
        }

        public string PanelColor
        {
            get { return chartParams.PanelColor.ToString(); }
            set { chartParams.PanelColor = ChartCommon.ToColor(value); }
        }

        /// <summary>
        /// 值显示
        /// </summary>
        public bool IsValueVisible
        {
            get
            {
                // Derived from the pie label type rather than stored separately.
                return chartParams.pieLabelType != PieLabelType.None;
            }
            set
            {
                // Setting true only replaces None with Value and keeps a label type already
                // chosen; setting false always sets None.
                if (value)
                {
                    if (chartParams.pieLabelType == PieLabelType.None)
                    {
                        chartParams.pieLabelType = PieLabelType.Value;
                    }
                }
                else
                {
                    chartParams.pieLabelType = PieLabelType.None;
                }
            }
        }
    }
}
