/*
 * Server control that emits a div for a client-side ECharts chart. InitScript registers the chart
 * library script and passes the DataSource object and the beforeDataBind handler to the client
 * script object; Width and Height read and write the control's Style.
 */
using System;
using Galbenia.Web.Script.UI.Tabs;
using Galbenia.Common;
using Galbenia.Web.Common;
using Galbenia.Web.Script;

namespace Galbenia.Web.Script.UI
{
    [ChildType(new Type[] { }, TypeName = "Control")]
    public class ECharts : WebControlEx
    {
        private object _dataSource;
        private string _beforeDataBind;

        public ECharts()
        {
        }

        protected override string GetScriptTypeName()
        {
            return "ECharts";
        }

        protected override string GetCssClass()
        {
            return "ECharts";
        }

        protected override void InitScript()
        {
            // The library script is registered with the page before the control's own script
            // properties are added.
            Page.RegisterGalbeniaScriptResourceInclude("js/echarts-all.js");
            base.InitScript();
            AddScriptProperty("dataSource", _dataSource);
            // OnBeforeDataBind is registered as a script event rather than a property.
            AddScriptEvent("beforeDataBind", _beforeDataBind); 
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            // The div is opened after the base begin markup and closed in EndRender after the base
            // end markup.
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndTag();
        }

        /// <summary>
        /// 对应 ECharts 配置中的 series.
        /// </summary>
        public object DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                _dataSource = value;
            }
        }

        public int Width
        {
            get
            {
                return this.Style.Width;
            }
            set
            {
                this.Style.Width = value;
            }
        }

        public int Height
        {
            get
            {
                return this.Style.Height;
            }
            set
            {
                this.Style.Height = value;
            }
        }

        public string OnBeforeDataBind
        {
            get { return _beforeDataBind; }
            set { _beforeDataBind = value; }
        }
    }
}
