/*
 * Renders a paged or unpaged list of repeated items and hands the client script what it needs to
 * build them. Data controls nested in the list register themselves through AddControl while their
 * tags run, and InitScript turns each one into create parameters. BeginRender first settles
 * PageSize, then may write a top pager before opening the item container. EndRender writes the
 * body and may add a bottom pager. Pagers are rendered without script, so RegisterInitScript
 * registers their scripts after the list's own.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Galbenia.Web.Script.UI
{
    [ChildType( typeof(ListTemplate) )] 
    public class ListView : WebControl
    {
        /// <summary>
        /// Both start from site-wide Settings defaults when the list is constructed.
        /// </summary>
        private bool pagerSaveQueryParams = Settings.GridDefaultSavedQueryParams;
        private bool pagerDropDownNumericButton = Settings.GridPagerDropDownNumericButton; 
        
        private int _itemWidth = 200;
        private int _itemHeight = 300;
        /// <summary>
        /// The default -1 cancels the +1 in DoCalculatePageSize, so each item then takes exactly
        /// ItemWidth.
        /// </summary>
        private int _itemMargin = -1;
        private int _pagerNumericButtonCount = 10;
        private int _pageSize = 10;//缺省数值
        private object _dataSource;
        private string _dataKeyField;
        private string _onChange;
        private string _onItemRendering;
        private string _onItemClick;
        private string _onAfterDataBind;
        private int maxPageSize;
        private int configID;
        /// <summary>
        /// Filled by DataControl.DoTag through AddControl, in the order the child tags run.
        /// </summary>
        private readonly IList<DataControl> _controls = new List<DataControl>();
        private int _defaultRowCount;
        private int _defaultColumnCount;
        /// <summary>
        /// _pager always refers to the pager created last, _pager2 to the top one and _pager1 to
        /// the bottom one; each stays null when the position asks for no pager there.
        /// </summary>
        private ListPager _pager1;
        private ListPager _pager2;
        private ListPager _pager;
        private PagerPosition _pagerPosition;

        /// <summary>
        /// 界面配置记录的标识
        /// </summary>
        public int ConfigID { get { return configID; } set { configID = value; } }

        /// <summary>
        /// 缺省每页显示记录数
        /// Pager设置时值才可用
        /// </summary>
        public int PageSize { get { return this._pageSize; } set { this._pageSize = value; } }

        /// <summary>
        /// 最大每页记录数
        /// </summary>
        public int MaxPageSize { get { return this.maxPageSize; } set { this.maxPageSize = value; } }
        /// <summary>
        /// 列表宽度
        /// </summary>
        public int Width { get { return Style.Width; } set { Style.Width = value; } }
        /// <summary>
        /// 列表高度
        /// </summary>
        public int Height { get { return Style.Height; } set { Style.Height = value; } }
        /// <summary>
        /// 每一个 item 的宽，为0则为自动计算
        /// </summary>
        public int ItemWidth { get { return _itemWidth; } set { _itemWidth = value; } }

        /// <summary>
        /// 缺省行数
        /// </summary>
        public int DefaultRowCount { get { return _defaultRowCount; } set { _defaultRowCount = value; } }
        /// <summary>
        /// 缺省列数，该列数针对数据项固定大小
        /// </summary>
        public int DefaultColumnCount { get { return _defaultColumnCount; } set { _defaultColumnCount = value; } }
        /// <summary>
        /// 每一个 item 的高，为0则为自动计算
        /// </summary>
        public int ItemHeight { get { return _itemHeight; } set { _itemHeight = value; } }
        /// <summary>
        /// 每一个 item 的左右边距，为0则为自动计算
        /// </summary>
        public int ItemMargin { get { return _itemMargin; } set { _itemMargin = value; } }
        /// <summary>
        /// 翻页条位置
        /// </summary>
        public PagerPosition Pager { get { return _pagerPosition; } set { _pagerPosition = value; } }

        /// <summary>
        /// 主键字段名
        /// </summary>
        public string DataKeyField { get { return _dataKeyField; } set { _dataKeyField = value; } }
        /// <summary>
        /// 数据集
        /// </summary>
        public object DataSource { get { return _dataSource; } set { _dataSource = value; } }

        /// <summary>
        /// 页链接间数字的个数
        /// </summary>
        public int PagerNumericButtonCount { get { return _pagerNumericButtonCount; } set { _pagerNumericButtonCount = value; } }

        /// <summary>
        /// 在客户端当前行改变后触发
        /// </summary>
        public string OnChange { get { return _onChange; } set { _onChange = value; } }
        /// <summary>
        /// 当一个 DataItem 进行呈现时发生
        /// </summary>
        public string OnItemRendering { get { return _onItemRendering; } set { _onItemRendering = value; } }
        /// <summary>
        /// 当一个 DataItem 上的某个控件被点击时发生
        /// </summary>
        public string OnItemClick { get { return _onItemClick; } set { _onItemClick = value; } }
        /// <summary>
        /// 当数据绑定完成后发生
        /// </summary>
        public string OnAfterDataBind { get { return _onAfterDataBind; } set { _onAfterDataBind = value; } }


        /// <summary>
        /// 设置是否保存查询参数
        /// </summary>
        public bool PagerSaveQueryParams { get { return pagerSaveQueryParams; } set { pagerSaveQueryParams = value; } }

        /// <summary>
        /// 是否支持每页显示记录数选择
        /// </summary>
        public bool PagerDropDownNumericButton { get { return pagerDropDownNumericButton; } set { pagerDropDownNumericButton = value; } }

        protected override string GetCssClass()
        {
            return "UI_ListView";
        }

        protected override string GetScriptTypeName()
        {
            return "ListView";
        }

        protected override void InitScript()
        {
            Page.RegisterGalbeniaScriptResourceInclude( "js/controlsEx.js" );
            base.InitScript();
            AddScriptProperty( "guid", GUID );
            AddScriptProperty( "configID", configID );
            AddScriptProperty( "dataKeyField", DataKeyField );
            // The third argument of each of these three calls equals the matching field's initial
            // value (-1, 200, 300).
            AddScriptProperty( "itemMargin", ItemMargin, -1 );
            AddScriptProperty( "itemWidth", ItemWidth, 200 );
            AddScriptProperty( "itemHeight", ItemHeight, 300 );
            AddScriptProperty( "defaultColumnCount", _defaultColumnCount );

            AddScriptEvent( "change", OnChange );
            AddScriptEvent( "itemRendering", _onItemRendering );
            AddScriptEvent( "itemClick", _onItemClick );
            AddScriptEvent( "afterDataBind", _onAfterDataBind );

            AddScriptProperty( "dropDownNumericButton", pagerDropDownNumericButton, false );

            // With no pager the whole data source is sent; an IPagerDataSource needs a pager, so
            // it is rejected with a ScriptException naming the list's ID.
            if ( _pager == null )
            {
                if ( _dataSource is IPagerDataSource )
                    throw new ScriptException( string.Format( "只有翻页的ListView才支持 IPagerDataSource，请检查{0}数据源", ID ) );

                AddScriptProperty( "dataSource", _dataSource );
            }
            else
            {
                // Uses whichever pager CreatePager made last and sends only its first page of
                // items.
                AddScriptProperty( "pagerId", _pager.ID );
                AddScriptProperty( "dataSource", _pager.GetDataSourceFirstPageItemList() );
            }
            // Create parameters of every DataControl registered during DoTag, in registration
            // order.
            AddScriptProperty( "controlScripts", GetControlsScripts() );
        }

        private void DoCalculatePageSize()
        {
            // With MaxPageSize above 0, a PageSize saved in the panel config under GUID_configID
            // wins and the geometry calculation is skipped.
            if ( MaxPageSize > 0 ) {
                // 读配置获取
                IHashObject config = PanelConfig.LoadData( GUID + "_" + configID );
                if ( config != null && config.ContainsKey( "PageSize" ) )
                {
                    PageSize = config.GetValue<int>( "PageSize" );
                    return;
                }
            }
            // Without a default row count or a fixed item width, PageSize keeps its current value,
            // 10 unless set.
            if ( DefaultRowCount == 0 || ItemWidth == 0 ) return;

            int width = Width;
            // Width 0 falls back to the client width posted in the request context; a missing or
            // unparsable value leaves width at 0.
            if ( width == 0 ) int.TryParse( Convert.ToString( Context[Settings.ClientWidthContextName] ),
                out width );

            if ( width == 0 ) return;

            // Example: DefaultRowCount 2, width 1000, ItemWidth 200 and ItemMargin -1 give 2 *
            // (1000 / 200) = 10; with ItemMargin 9 the divisor is 210, integer division gives 4
            // and PageSize becomes 8.
            PageSize = DefaultRowCount * ( width / ( ItemWidth + ItemMargin + 1 ) );
        }

        /// <summary>
        /// 当从服务器端只输出 HTML 内容时，系统在连接到页面前会调用此方法
        /// </summary>
        /// <remarks>
        /// 若服务器更新了控件数据，则客户端脚本需要重新注册控件的初始化脚本
        /// </remarks>
        /// <param name="writer"></param>
        public override void RegisterInitScript( HtmlTextWriter writer )
        {
            // The list's script goes first; the pagers, rendered without script, are registered
            // here, top pager before bottom.
            base.RegisterInitScript( writer );
            // 如果包含翻页，那么一起注册翻页的初始化脚本
            if ( _pager2 != null )
                _pager2.RegisterInitScript( writer );
            if ( _pager1 != null )
                _pager1.RegisterInitScript( writer );
        }

        protected override void BeginRender( HtmlTextWriter writer )
        {
            base.BeginRender( writer );
            // PageSize must be settled here, because CreatePager copies it into the pager.
            DoCalculatePageSize();

            // LeftAndRight also produces a top pager, as TopAndBottom does; it likewise gets a
            // bottom pager in EndRender.
            if ( _pagerPosition == PagerPosition.Top || _pagerPosition == PagerPosition.TopAndBottom|| _pagerPosition == PagerPosition.LeftAndRight)
            {
                CreatePager( writer, "ListTopPager", "pager2" );
                this._pager2 = this._pager;
            }
            writer.WriteBeginDiv();
        }

        protected override void EndRender( HtmlTextWriter writer )
        {
            base.EndRender( writer );
            InvokeBody( writer );
            writer.WriteEndTag(); // end of div

            if ( _pagerPosition == PagerPosition.Bottom || _pagerPosition == PagerPosition.TopAndBottom || _pagerPosition == PagerPosition.LeftAndRight)
            {
                CreatePager( writer, "ListBottomPager", "pager1" );
                _pager1 = _pager;
            }
        }

        /// <summary>
        /// No duplicate check: a control added twice appears twice in controlScripts.
        /// </summary>
        public void AddControl( DataControl control )
        {
            _controls.Add( control );
        }

        private object GetControlsScripts()
        {
            IList answer = new ArrayList();
            foreach ( DataControl control in _controls )
            {
                IHashObject param = control.GetCreateParams();
                answer.Add( param );
            }
            return answer;
        }

        /// <summary>
        /// Configures a new pager from the list's current settings. Its ID is this list's ID plus
        /// "_pager1" or "_pager2", and its Target is the list's ClientID. The pager's markup is
        /// written without script.
        /// </summary>
        private void CreatePager( HtmlTextWriter writer, string cssClass, string id )
        {
            _pager = CreatePager( this );
            _pager.CssClass = cssClass;
            _pager.ID = ID + "_" + id;
            _pager.DataSource = DataSource;
            _pager.Target = ClientID;
            _pager.PageSize = PageSize;
            _pager.NumericButtonCount = PagerNumericButtonCount;
            _pager.SaveQueryParams = PagerSaveQueryParams;
            _pager.MaxPageSize = MaxPageSize;
            _pager.RenderTagWithoutScript( writer );
        }

        /// <summary>
        /// Override to supply a ListPager subclass; the default binds the pager to this list's
        /// Context and Root.
        /// </summary>
        protected virtual ListPager CreatePager( ListView view )
        {
            return new ListPager( view );
        }
    }
}
