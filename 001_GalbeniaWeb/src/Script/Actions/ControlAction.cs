/*
 * Server-side script tags describe client actions that attach to an enclosing control, and they
 * publish their settings as script properties and events. ControlAction finds its bound control by
 * walking up to the nearest UI.Control ancestor. If no ID is set, it builds one from that
 * control's ID. It runs its tag body before it registers the init script. Report adds report form,
 * grid, field and print options. Nested MasterFields and DetailFields tags add their ReportField
 * children to the Report's two lists while that body runs. InitScript then turns both lists into
 * _ScriptReportField arrays, together with session-based data taken from GetInitData.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Galbenia.Web.Script.Actions
{
    #region ControlAction
    /// <summary>
    /// 控件动作基类。
    /// </summary>
    public abstract class ControlAction : UI.ScriptControl
    {
        /// <summary>
        /// Serves as the initial value of _event and as the default argument for the "event"
        /// property in InitScript.
        /// </summary>
        private static string cClick = "click";

        /// <summary>
        /// Cached by the BindControl getter, so the ancestor search runs at most once unless the
        /// setter assigns a control first.
        /// </summary>
        private UI.Control bindControl;
        private string _event = cClick;
        private string onBeforeExecute;
        private string onAfterExecute;
        private string _if;

        protected override string GetScriptNamespace()
        {
            return "Sys.UI.Actions";
        }

        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            // When no ID is set, the ID is built from the bound control's server ID, an underscore
            // and GetID(); a bound control "btnPrint" gives "btnPrint_" followed by whatever GetID
            // returns. Reading BindControl here throws ScriptTagException if no control tag
            // encloses this one.
            if (String.IsNullOrEmpty(InternalID))
            {
                ID = BindControl.ID + "_" + GetID();
            }
            // The body must run before registration, because child tags such as MasterFields and
            // DetailFields fill the Report's field lists while the body executes.
            InvokeBody(writer);     // 先执行 Body
            RegisterInitScript(ID, null);
        }

        protected override void InitScript()
        {
            // The client action types live in the js/controlsEx.js resource, so it is registered
            // before any properties are added.
            Page.RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");

            AddScriptProperty("event", _event, cClick);
            // controlId carries the bound control's server ID, while id below carries this
            // action's ClientID.
            AddScriptProperty("controlId", BindControl.ID);
            AddScriptProperty("id", ClientID);
            AddScriptProperty("if", _if);
            // The before and after hooks are passed as script events rather than properties, so
            // their string values are handed over as event handlers.
            AddScriptEvent("beforeExecute", onBeforeExecute);
            AddScriptEvent("afterExecute", onAfterExecute);
        }

        public UI.Control BindControl
        {
            get
            {
                if (bindControl == null)
                {
                    // Takes the nearest ancestor tag of type UI.Control; if the search gives null,
                    // the getter throws instead of caching null.
                    bindControl = (UI.Control)FindAncestorWithType(typeof(UI.Control));
                    if (bindControl == null)
                        throw new ScriptTagException("This tag must be enclosed inside a Control tag");
                }
                return bindControl;
            }
            set { bindControl = value; }
        }

        public string Event
        {
            get { return _event; }
            set { _event = value; }
        }

        public string OnBeforeExecute
        {
            get { return onBeforeExecute; }
            set { onBeforeExecute = value; }
        }

        /// <summary>
        /// 在执行<see cref="Galbenia.Web.Script.Actions.ControlAction"/>结束后执行。
        /// </summary>
        public string OnAfterExecute
        {
            get { return onAfterExecute; }
            set { onAfterExecute = value; }
        }

        /// <summary>
        /// 根据条件判断是否执行<see cref="Galbenia.Web.Script.Actions.ControlAction"/>。
        /// </summary>
        public string If
        {
            get { return _if; }
            set { _if = value; }
        }
    }
    #endregion

    #region Report
    /// <summary>
    /// Declares ReportFieldCollectionTag as the child tag type, which matches the MasterFields and
    /// DetailFields tags defined further down.
    /// </summary>
    [ChildType(typeof(ReportFieldCollectionTag))]
    public class Report : ControlAction  // 这个类本来想派生自 Galbenia.Web.Script.UI.Dialog，但是这不好实现批量计算明细表单元格的功能。
    {
        #region 内部类

        /// <summary>
        /// Carries the values that GetInitData builds per request: the session cookie string, any
        /// extra master fields from Settings.ReportInit, and the quick print flag.
        /// </summary>
        public sealed class _ScriptInitData
        {
            public string cookie;
            public IHashObject masterFields;
            public bool quickPrint;
        }
        #endregion

        private string formUrl;
        private int formWidth;
        private int formHeight;
        /// <summary>
        /// Starts as true, the same value passed as the default for "showModal" in InitScript.
        /// </summary>
        private bool showModal = true;
        private string grid;
        private string reportName;
        private string productName;
        private int reportNumber;
        /// <summary>
        /// Filled first by MasterFields child tags during the body; InitScript then appends hidden
        /// fields from ReportInit after them.
        /// </summary>
        List<ReportField> masterFields = new List<ReportField>();
        List<ReportField> detailFields = new List<ReportField>();
        private string onGetMasterData;
        private string onGetDetailData;
        private string onInitDetailData;
        private string onInitDetailList;
        private string onInterceptorBeforePrint;
        private string onError;
        private string setupUrl;
        private bool showMasterFields = true;
        private bool ajaxMode;
        private bool createReport;
        private bool directPrint;
        private ReportMode reportMode;
        private string rowNoExpr;
        private string masterDetailKeyFields;
        private bool allowPrint;
        private bool allowExport;
        private bool defaultUseNewDesignForm = true;

        /// <summary>
        /// Sets the form and setup URLs under PageTag.SysUIRootPath and takes the product name from
        /// Script.Settings; tag attributes assigned later replace these values.
        /// </summary>
        public Report()
        {
            FormUrl = UI.PageTag.SysUIRootPath + "Report/Report.gspx";
            SetupUrl = UI.PageTag.SysUIRootPath + "Report/Setup.gspx";
            productName = Script.Settings.PrintProductName;
        }

        /// <summary>
        /// Settings.AllPrintUseService picks the client type: "ReportPrintService" when on,
        /// "ReportPlatform" otherwise.
        /// </summary>
        protected override string GetScriptTypeName()
        {
            if (Script.Settings.AllPrintUseService)
            {
                return "ReportPrintService";
            }

            return "ReportPlatform";
        }

        protected override void InitScript()
        {
            // The base adds the shared action properties (event, controlId, id, if, hooks) before
            // the report-specific ones.
            base.InitScript();
            // At least one identifier is required: ReportName "" with ReportNumber 0 throws
            // MissingAttributeException, while ReportName "" with ReportNumber 5 passes.
            if (String.IsNullOrEmpty(reportName) && reportNumber == 0)
                throw new MissingAttributeException("ReportName 或 ReportNumber");

            // Both form URLs go through context.ConvertUrl before they reach the client, and
            // setupUrl does the same further down.
            AddScriptProperty("formUrl", context.ConvertUrl(formUrl));
            AddScriptProperty("formWidth", formWidth, 0);
            AddScriptProperty("formHeight", formHeight, 0);
            AddScriptProperty("showModal", showModal, true);
            AddScriptProperty("gridId", grid);

            AddScriptProperty("reportName", reportName);
            AddScriptProperty("reportNumber", reportNumber, 0);
            _ScriptInitData initData = GetInitData(context.Session);
            if (initData.masterFields != null)
            {
                // 页面设置的其他字段，用于参数化。
                ReportField scriptField;
                // Each extra entry becomes a hidden ReportField whose name is the key and whose
                // value is the value. These are appended after any fields declared in markup, so
                // the markup fields keep their leading positions.
                foreach (var item in initData.masterFields)
                {
                    scriptField = new ReportField();
                    scriptField.Name = item.Key;
                    scriptField.Value = item.Value;
                    scriptField.Visible = false;
                    masterFields.Add(scriptField);
                }
            }
            // The lists are converted only at this point, so every field added by child tags or by
            // ReportInit above is included.
            AddScriptProperty("masterFields", GetScriptFields(masterFields));
            AddScriptProperty("detailFields", GetScriptFields(detailFields));
            AddScriptProperty("showMasterFields", showMasterFields, true);
            AddScriptProperty("createReport", createReport, false);
            AddScriptProperty("directPrint", directPrint, false);
            AddScriptProperty("ajaxMode", ajaxMode, false);
            AddScriptProperty("reportMode", reportMode, ReportMode.Default);
            AddScriptProperty("masterDetailKeyFields", masterDetailKeyFields);
            AddScriptProperty("allowPrint", allowPrint);
            AddScriptProperty("allowExport", allowExport);
            AddScriptProperty("defaultUseNewDesignForm", defaultUseNewDesignForm);
            // Hands the session cookie string from GetInitData to the client script.
            AddScriptProperty("cookie", initData.cookie);
            AddScriptProperty("setupUrl", context.ConvertUrl(setupUrl));
            AddScriptProperty("rowNoExpr", rowNoExpr);
            // Reads through the property, so a ProductName set on the tag replaces the Settings
            // default from the constructor.
            AddScriptProperty("productName", ProductName);

            AddScriptEvent("error", onError);
            AddScriptEvent("getMasterData", onGetMasterData);
            AddScriptEvent("initDetailData", onInitDetailData);
            AddScriptEvent("initDetailList", onInitDetailList);
            AddScriptEvent("interceptorBeforePrint", onInterceptorBeforePrint);
            AddScriptEvent("getDetailData", onGetDetailData);
        }

        /// <summary>
        /// Without a ReportInit, masterFields stays null and quickPrint stays false. quickPrint is
        /// set only when UseGalbeniaReport is also on.
        /// </summary>
        internal static _ScriptInitData GetInitData(System.Web.SessionState.HttpSessionState session)
        {
            _ScriptInitData initData = new _ScriptInitData();
            // When no ReportInit is configured, this block is skipped and only the cookie is
            // filled in.
            IReportInit reportInit = Settings.ReportInit;
            if (reportInit != null)
            {
                // 页面设置的其他字段，用于参数化。
                HashObject otherFields = new HashObject();
                // ReportInit fills a fresh HashObject, so each call to GetInitData gets its own
                // field set.
                reportInit.AddMasterFields(otherFields);
                initData.masterFields = otherFields;
                if (Settings.UseGalbeniaReport)
                {
                    // A new ReportParams is handed to ReportInit to fill in, and only its
                    // QuickPrint value is read back.
                    ReportParams reportParams = new ReportParams();
                    reportInit.SetReportParams(reportParams);
                    initData.quickPrint = reportParams.QuickPrint;
                }
            }

            // Always set, whether or not ReportInit exists; a session ID of "abc" gives
            // "ASP.NET_SessionId=abc". The session argument must not be null, or reading SessionID
            // throws.
            initData.cookie = "ASP.NET_SessionId=" + session.SessionID;
            return initData;
        }

        /// <summary>
        /// Returns the live list, which MasterFields child tags add to directly.
        /// </summary>
        public List<ReportField> MasterFields
        {
            get { return masterFields; }
        }

        public List<ReportField> DetailFields
        {
            get { return detailFields; }
        }

        public string FormUrl
        {
            get { return formUrl; }
            set { formUrl = value; }
        }

        public int FormWidth
        {
            get { return formWidth; }
            set { formWidth = value; }
        }

        public int FormHeight
        {
            get { return formHeight; }
            set { formHeight = value; }
        }

        public bool ShowModal
        {
            get { return showModal; }
            set { showModal = value; }
        }

        public string Grid
        {
            get { return grid; }
            set { grid = value; }
        }

        public string ReportName
        {
            get { return reportName; }
            set { reportName = value; }
        }

        public string MasterDetailKeyFields
        {
            get { return masterDetailKeyFields; }
            set { masterDetailKeyFields = value; }
        }

        public int ReportNumber
        {
            get { return reportNumber; }
            set { reportNumber = value; }
        }

        public string SetupUrl
        {
            get { return setupUrl; }
            set { setupUrl = value; }
        }

        public string OnGetMasterData
        {
            get { return onGetMasterData; }
            set { onGetMasterData = value; }
        }

        public string OnGetDetailData
        {
            get { return onGetDetailData; }
            set { onGetDetailData = value; }
        }

        public string OnError
        {
            get { return onError; }
            set { onError = value; }
        }

        public string OnInitDetailData
        {
            get { return onInitDetailData; }
            set { onInitDetailData = value; }
        }

        public string OnInitDetailList
        {
            get { return onInitDetailList; }
            set { onInitDetailList = value; }
        }

        public string OnInterceptorBeforePrint
        {
            get { return onInterceptorBeforePrint; }
            set { onInterceptorBeforePrint = value; }
        }

        public bool ShowMasterFields
        {
            get { return showMasterFields; }
            set { showMasterFields = value; }
        }

        public bool CreateReport
        {
            get { return createReport; }
            set { createReport = value; }
        }

        public bool DirectPrint
        {
            get { return directPrint; }
            set { directPrint = value; }
        }

        public bool AjaxMode
        {
            get { return ajaxMode; }
            set { ajaxMode = value; }
        }

        /// <summary>
        /// 报表显示模式。
        /// </summary>
        public ReportMode ReportMode
        {
            get { return reportMode; }
            set { reportMode = value; }
        }

        /// <summary>
        /// 行号表达式，这是针对明细表格的。
        /// </summary>
        public string RowNoExpr
        {
            get { return rowNoExpr; }
            set { rowNoExpr = value; }
        }

        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public bool AllowPrint
        {
            get { return allowPrint; }
            set { allowPrint = value; }
        }

        public bool AllowExport
        {
            get { return allowExport; }
            set { allowExport = value; }
        }

        public bool DefaultUseNewDesignForm
        {
            get { return defaultUseNewDesignForm; }
            set { defaultUseNewDesignForm = value; }
        }

        /// <summary>
        /// Builds one _ScriptReportField per ReportField in list order; an empty list gives an
        /// empty array.
        /// </summary>
        private static Object[] GetScriptFields(List<ReportField> fields)
        {
            int count = fields.Count;
            Object[] result = new Object[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = new _ScriptReportField(fields[i]);
            }
            return result;
        }

        /// <summary>
        /// 表示一个客户端报表栏位。
        /// </summary>
        public class _ScriptReportField
        {
            /// <summary>
            /// 栏位名称。
            /// </summary>
            public String name;

            /// <summary>
            /// 栏位宽度。
            /// </summary>
            public int size;

            /// <summary>
            /// 栏位对应的数据栏位名称。
            /// </summary>
            public String dataField;

            /// <summary>
            /// 栏位值。
            /// </summary>
            public Object value;

            /// <summary>
            /// 不显示。
            /// </summary>
            public Boolean hidden;

            /// <summary>
            /// 相对其他栏位的位置。
            /// </summary>
            public String after;

            /// <summary>
            /// 是否是合计栏位。
            /// </summary>
            public Boolean isFooter;

            /// <summary>
            /// 栏位类型。
            /// </summary>
            public String columnType;

            public _ScriptReportField(ReportField field)
            {
                name = field.Name;
                size = field.Size;
                dataField = field.DataField;
                value = field.Value;
                // Inverts the server-side flag, so a ReportField with Visible false reaches the
                // client with hidden true.
                hidden = !field.Visible;
                after = field.After;
                isFooter = field.IsFooter;
                // The tag's Type is sent under the client name columnType; it defaults to "" on
                // ReportField.
                columnType = field.Type;
            }
        }
    }
    #endregion

    #region Report 新增的两个标签

    /// <summary>
    /// Base for the tags that collect ReportField children into one of the enclosing Report's two
    /// lists.
    /// </summary>
    public abstract class ReportFieldCollectionTag : Tag
    {
        private Report GetReportAction()
        {
            // Looks for the nearest Report ancestor and throws ScriptTagException if none is
            // found.
            Report reportAction = (Report)FindAncestorWithType(typeof(Report));
            if (reportAction == null)
                throw new ScriptTagException("该标签必须在 ReportAction 标签中");
            return reportAction;
        }

        /// <summary>
        /// Not cached: each read repeats the ancestor search in GetReportAction.
        /// </summary>
        protected Report ReportAction
        {
            get { return GetReportAction(); }
        }

        public abstract void Add(ReportField field);

        public override void DoTag(HtmlTextWriter writer)
        {
            // Checks for the enclosing Report before running the body, so a misplaced tag fails
            // before any child field tries to add itself.
            GetReportAction();
            InvokeBody(writer);
        }
    }

    [ChildType(typeof(ReportField))]
    public class MasterFields : ReportFieldCollectionTag
    {
        public override void Add(ReportField field)
        {
            // Adds the ReportField tag instance itself to the Report's master list.
            ReportAction.MasterFields.Add(field);
        }
    }

    [ChildType(typeof(ReportField))]
    public class DetailFields : ReportFieldCollectionTag
    {
        public override void Add(ReportField field)
        {
            ReportAction.DetailFields.Add(field);
        }
    }

    public class ReportField : Tag
    {
        private String name;
        private int size;
        private String dataField;
        private Object value;
        /// <summary>
        /// Fields are visible unless the tag sets otherwise, and type starts as "" rather than
        /// null.
        /// </summary>
        private Boolean visible = true;
        private String after;
        private Boolean isFooter;
        private String type = "";

        public override void DoTag(HtmlTextWriter writer)
        {
            // Only a null name is rejected; an empty name passes this check.
            if (name == null)
                throw new MissingAttributeException("name");
           
            // The nearest MasterFields or DetailFields ancestor decides which Report list receives
            // this field, through its Add override.
            ReportFieldCollectionTag collectionTag = (ReportFieldCollectionTag)FindAncestorWithType(typeof(ReportFieldCollectionTag));
            if (collectionTag == null)
                throw new ScriptTagException("Field 必须在 MasterFields 或 DetailFields 标签中");
            collectionTag.Add(this);
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        public String DataField
        {
            get { return dataField; }
            set { dataField = value; }
        }

        public Object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public Boolean Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public String After
        {
            get { return after; }
            set { after = value; }
        }

        public Boolean IsFooter
        {
            get { return isFooter; }
            set { isFooter = value; }
        }

        public String Type
        {
            get { return type; }
            set { type = value; }
        }
    }
    #endregion
}
