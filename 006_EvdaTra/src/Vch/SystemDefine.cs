/*
 * Collects shared constants in one sealed class: edition texts, layout sizes, number formats,
 * account IDs, voucher-type codes, numbered options and forum settings. Callers read them through
 * the class name, and apart from two properties returning fixed strings nothing is computed.
 * Because C# copies const values into each calling assembly at compile time, changing one here has
 * no effect on a caller until that caller is rebuilt. Values are plain ints and strings, so
 * nothing stops two constants from sharing a value.
 */
namespace EvdaTra.Vch
{
    /// <summary>
    /// Only constants, two read-only static properties and a nested enum live here; no member
    /// touches instance data, so everything is reached through the type name.
    /// </summary>
    public sealed class SystemDefine
    {
        #region 系统企业版本定义，关联到
        public const string SYSTEM_EDITION = "2.4";
        /// <summary>
        /// A property rather than a const, so its text is read from this assembly at run time
        /// instead of being copied into callers; CheckUPdateValid behaves the same way.
        /// </summary>
        public static string FULL_VERSION
        {
            get
            {
                return "母婴用品管理系统";
            }
        }
        public const string SYSTEM_PUBDATE = "2017-07-28";
        public const string SYSTEM_OCXEDITION = "4.1N";
        /// <summary>
        /// The value is numeric text, so comparisons with it are textual: "665" matches, but "0665"
        /// or a boxed int 665 does not.
        /// </summary>
        public static string CheckUPdateValid
        {
            get
            {
                return "665";
            }
        }
        public const string PRODUCTTAG = "MY";
        #endregion

        #region 系统常数
        public const string rePassword = "CHANGE_ME";
        /// <summary>
        /// Held as a string while gridWidth is an int ten units wider; arithmetic with cstWidth
        /// needs a parse first.
        /// </summary>
        public const string cstWidth = "1000";
        public const int gridWidth = 1010;
        public const int MaxDetailCount = 300;
        public const int gridHeigh = 768;
        public const int pagerNumericCount = 5;
        public const int MAXIDLESECOND = 180;
        public const int dbHelperCommandTimeOut = 2000;
        public const int sysInputCount = 30;
        public const int reportGridHeight = 460;
        #endregion

        #region 类型值
        /// <summary>
        /// The three ck codes are consecutive and start at 1, so a zero value matches none of them.
        /// </summary>
        public const int ckCheck = 1;
        public const int ckGet = 2;
        public const int ckSet = 3;
        #endregion //类型

        #region 科目关联定义
        //字符长度
        public const int ID_LEVEL_LENGTH = 5;
        //公用标志
        public const int PUBLIC_COUNT = 1;

        //NDX ndx数目定义
        public const string PUB_VERSION_NO = " V9.0";
        public const string PUB_VERSION = "GJPFZXIWA";
        public const string PUB_UPGRADEFILENAME = "GJPFZB90";
        public const string PUB_UPGRADEDBFILENAME = "GJPFZDB90";
        public const string PUB_VERSION_DETAIL = "20100319";
        public const int MAX_NDX_COUNT = 510;
        public const int MAX_DLY_COUNT = 513;      //dly数目定义

        //公用连接串
        public const string PUBLIC_VERSION = "f";
        #endregion

        #region 频幕分辨率对应值
        /// <summary>
        /// COLOR_GRIDFIXED and COLOR_TOTAL hold the same hexadecimal value, as do COLOR_BACK and
        /// COLOR_BTNBOTTOM; as separate constants, either member of a pair can change without
        /// touching the other.
        /// </summary>
        public const int COLOR_GRIDFIXED = 0xF7EBE5;
        public const int COLOR_TOTAL = 0xF7EBE5;
        public const int COLOR_BACK = 0xF0F0F0;
        public const int COLOR_BTNBOTTOM = 0xF0F0F0;
        public const int FRAME_GRID_ROW_HEIGHT = 17;
        /// <summary>
        /// STRING_START and STRING_END mark the ends of the 1000 to 4000 span; keep the start below
        /// the end when changing either.
        /// </summary>
        public const int STRING_START = 1000;
        public const int STRING_END = 4000;

        /// <summary>
        /// Negative, so it cannot collide with any other value in this class, all of which are zero
        /// or positive.
        /// </summary>
        public const int ERRORCODE = -1;

        /// <summary>
        /// .NET custom format: each # is an optional decimal place, so at most two decimals print
        /// and trailing zeros drop: 3.50 shows as 3.5, 2.456 as 2.46 and 4.00 as 4, while the
        /// leading 0 keeps 0.5 from printing as .5.
        /// </summary>
        public const string TOTAL_FMT = "0.##";
        public const string QTY_FMT = "0.##";
        public const string PRICE_FMT = "0.##";
        public const string COSTTOTAL_FMT = "0.##";
        public const string DISCOUNT_FMT = "0.##";
        /// <summary>
        /// Six optional decimal places instead of two: 1.2345678 prints as 1.234568 and 1.5 stays
        /// 1.5.
        /// </summary>
        public const string TAXPRICE_FMT = "0.######";
        public const string TAX_FMT = "0.##";
        #endregion

        #region 会计科目ID定义
        /// <summary>
        /// Account IDs are built from five-character segments, the length held in ID_LEVEL_LENGTH,
        /// and a child's ID begins with its parent's: F_GOODS_ID is F_ASSETS_ID followed by one
        /// more segment. The five IDs that open this region are one segment each.
        /// </summary>
        public const string F_ASSETS_ID = "00001";
        public const string F_DEBIT_ID = "00002";
        public const string F_ALL_INCOME_ID = "00003";
        public const string F_ALL_EXPENSE_ID = "00004";
        public const string F_POWER_ID = "00005";
        /// <summary>
        /// Every ID from here to F_SENDGOODS_ID begins with F_ASSETS_ID, so a prefix test on that
        /// value picks out the whole asset branch.
        /// </summary>
        public const string F_GOODS_ID = "0000100001";
        public const string F_FIXED_ID = "0000100002";
        /// <summary>
        /// Three segments long, so it sits two levels below F_ASSETS_ID.
        /// </summary>
        public const string F_CASH_ID = "000010000300001";
        public const string F_CASH_BANK_ID = "0000100004";
        public const string F_AR_ID = "0000100005";
        public const string F_LEND_ID = "0000100006";
        public const string F_WAIT_EXPENSE_ID = "0000100007";
        public const string F_COMMISSION_ID = "0000100008";
        public const string F_SENDGOODS_ID = "0000100009";
        /// <summary>
        /// F_AP_ID through F_RECOMMISSION_ID begin with F_DEBIT_ID, the two income IDs with
        /// F_ALL_INCOME_ID, and F_SALE_COST_ID and F_EXPENSE_ID with F_ALL_EXPENSE_ID.
        /// </summary>
        public const string F_AP_ID = "0000200001";
        public const string F_BORROW_ID = "0000200002";
        public const string F_RECOMMISSION_ID = "0000200003";
        public const string F_SALE_INCOME_ID = "0000300001";
        public const string F_OTHER_INCOME_ID = "0000300003";
        public const string F_SALE_COST_ID = "0000400001";
        public const string F_EXPENSE_ID = "0000400003";
        /// <summary>
        /// Both three-segment IDs here extend F_EXPENSE_ID and differ only in the last segment;
        /// being strings, they keep the leading zeros an integer type would drop.
        /// </summary>
        public const string F_PREFERENTIAL_ID = "000040000300004";
        public const string F_YOUHUI_ID = "000040000300003";
        #endregion

        #region 交易类型
        /// <summary>
        /// Voucher-type codes are plain ints with no enforced uniqueness; several pairs in this
        /// region share a value, noted at the later member of each pair, and no such pair can
        /// appear as two case labels in one C# switch.
        /// </summary>
        public const int SALE_VCHTYPE = 11;
        public const int SALEBACK_VCHTYPE = 45;
        public const int SALEBACKCHANGE_VCHTYPE = 24;
        public const int BUY_VCHTYPE = 34;
        public const int BUYBACK_VCHTYPE = 6;
        public const int LEND_SALE_VCHTYPE = 89;
        public const int BORROW_BUY_VCHTYPE = 73;
        public const int PRICE_ALLOT_VCHTYPE = 21;
        public const int CHANGE_PRICE_VCHTYPE = 57;
        public const int COMMISSION_R_VCHTYPE = 100;
        public const int COMMISSION_P_VCHTYPE = 101;
        public const int LEND_VCHTYPE = 87;
        public const int BORROW_VCHTYPE = 71;
        public const int LENDBACK_VCHTYPE = 88;
        public const int BORROWBACK_VCHTYPE = 72;
        public const int AGENT_RECEIVE_VCHTYPE = 90;
        public const int AGENT_SALE_VCHTYPE = 91;
        public const int GIVE_VCHTYPE = 139;
        public const int GIVEME_VCHTYPE = 126;
        public const int LOSE_VCHTYPE = 9;
        public const int GET_VCHTYPE = 14;
        public const int INLIB_VCHTYPE = 140;
        public const int OUTLIB_VCHTYPE = 141;
        public const int ALLOT_VCHTYPE = 17;
        public const int SEND_GOODS_VCHTYPE = 119;
        public const int GET_GOODS_VCHTYPE = 120;
        public const int OTHER_INLIB_VCHTYPE = 252;
        public const int OTHER_OUTLIB_VCHTYPE = 251;
        public const int EXPENSE_VCHTYPE = 36;
        public const int CASH_EXPENSE_VCHTYPE = 35;
        public const int OTHER_INCOME_VCHTYPE = 93;
        public const int MONEY_CHANGE_VCHTYPE = 77;
        public const int GATHERING_VCHTYPE = 4;
        public const int PAYMENT_VCHTYPE = 66;
        public const int FIXED_BUY_VCHTYPE = 84;
        public const int FIXED_SALE_VCHTYPE = 85;
        public const int FIXED_DEPRECIATION_VCHTYPE = 78;
        public const int EXPENSE_HAPPEN_VCHTYPE = 5;
        public const int EXPENSE_ALLOCATE_VCHTYPE = 10;
        public const int GETMONEY_REDUCE_VCHTYPE = 115;
        public const int GETMONEY_ADD_VCHTYPE = 116;
        public const int PUTMONEY_ADD_VCHTYPE = 128;
        public const int PUTMONEY_REDUCE_VCHTYPE = 129;
        public const int MONEY_REDUCE_VCHTYPE = 130;
        public const int MONEY_ADD_VCHTYPE = 131;
        public const int GET_TO_INIT_VCHTYPE = 132;
        public const int EXPENSE_TO_INIT_VCHTYPE = 133;
        public const int GET_MONEY_VCHTYPE = 117;
        public const int SEND_MONEY_VCHTYPE = 118;
        public const int RETAIL_VCHTYPE = 12;
        public const int RETAILBACK_VCHTYPE = 13;
        public const int Buy_Order_Vchtype = 7;
        public const int Sale_Order_Vchtype = 8;
        /// <summary>
        /// BuyIn_Ntf_VchType, BuyBack_Ntf_VchType and SaleOut_Ntf_VchType equal MONEY_ADD_VCHTYPE,
        /// GET_TO_INIT_VCHTYPE and EXPENSE_TO_INIT_VCHTYPE in that order, so a test against one
        /// member of each pair also matches the other.
        /// </summary>
        public const int BuyIn_Ntf_VchType = 131;
        public const int BuyBack_Ntf_VchType = 132;
        public const int SaleOut_Ntf_VchType = 133;
        public const int SaleBack_Ntf_VchType = 134;
        public const int JMSSend_Ntf_VchType = 135;
        public const int JMSBack_Ntf_VchType = 136;
        public const int OTHER_PAYMENT_VCHTYPE = 3;
        public const int OTHER_GATHERING_VCHTYPE = 2;
        public const int PRODUCE_VCHTYPE = 16;
        public const int COUNT_VCHTYPE = 125;
        public const int ORDER_BUY_VCHTYPE = 150;
        public const int ORDER_SALE_VCHTYPE = 151;
        public const int FACTSTOCK_INLIB_VCHTYPE = 46;
        public const int FACTSTOCK_OUTLIB_VCHTYPE = 47;
        public const int BUY_FEE_ALLOT_VCHTYPE = 160;
        public const int INSTOCK_VALUE_VCHTYPE = 161;
        public const int PRODUCE_CHECK_VCHTYPE = 162;
        public const int COMM_PRODUCE_CHECK_VCHTYPE = 163;
        public const int COMM_PRODUCE_OUTSTOCK_VCHTYPE = 164;
        public const int COMM_PRODUCE_FEE_ALLOT_VCHTYPE = 165;
        public const int PRODUCE_GET_GOODS_VCHTYPE = 166;
        public const int PRODUCE_BACK_GOODS_VCHTYPE = 167;
        public const int COMM_GET_GOODS_VCHTYPE = 168;
        public const int COMM_BACK_GOODS_VCHTYPE = 169;
        public const int SELF_PHAPPLY_VCHTYPE = 211;
        public const int SELF_PH_VCHTYPE = 225;
        public const int AGENT_RETAIL_VCHTYPE = 213;
        public const int SELF_THAPPLY_VCHTYPE = 214;
        public const int SELF_TH_VCHTYPE = 215;
        public const int AGENT_THRETAIL_VCHTYPE = 216;
        public const int SELF_PHTJ_VCHTYPE = 226;
        public const int JOIN_PHORDER_VCHRTYPE = 221;
        public const int JOIN_PHSALE_VCHTYPE = 222;
        public const int JOIN_THAPPLY_VCHTYPE = 223;
        public const int JOIN_PHTH_VCHTYPE = 234;
        /// <summary>
        /// Same value as SELF_PH_VCHTYPE, so a stored 225 cannot by itself tell the two apart.
        /// </summary>
        public const int JOIN_TP_VCHTYPE = 225;
        public const int JOIN_THRETAIL_VCHTYPE = 227;
        public const int JOIN_RETAILXP_VCHTYPE = 228;
        public const int SELF_PHCETZ_VCHTYPE = 230;
        public const int TURNOVER_TZ_VCHTYPE = 240;
        public const int SHOP_JS_VCHTYPE = 250;  //门店结算
        /// <summary>
        /// Equals COMMISSION_R_VCHTYPE.
        /// </summary>
        public const int SHOP_RETAIL_VCH = 100;
        /// <summary>
        /// The highest voucher code in this region and the only one above 253.
        /// </summary>
        public const int SHOP_BACKRETAIL_VCH = 301;
        public const int STORAGE_PD_VCHTYPE = 70;  //商品盘点
        /// <summary>
        /// Equals ORDER_BUY_VCHTYPE.
        /// </summary>
        public const int PTYPE_DETAIL_TZ = 150;  //商品明细调整
        public const int WLHX_CVCHTYPE = 253; //往来核销
        /// <summary>
        /// JOIN_LOSE_VCHTYPE and JOIN_GET_VCHTYPE equal INLIB_VCHTYPE and OUTLIB_VCHTYPE; the JOIN
        /// values then run on to 144, and no earlier constant in this region uses 142 to 144.
        /// </summary>
        public const int JOIN_LOSE_VCHTYPE = 140; //联营商品报损单
        public const int JOIN_GET_VCHTYPE = 141; //联营商品领用单
        public const int JOIN_GIVEME_VCHTYPE = 142; //联营商品赠送单
        public const int JOIN_GIVE_VCHTYPE = 143;  //联营商品领用退回单
        public const int JOIN_PTYPE_DETAIL_TZ = 144;   //联营品明细调整单
        //委托单
        public const int DLG_WTDXCKD_VCHTYPE = 170;      //委托出库单
        public const int DLG_WTDXTHD_VCHTYPE = 171;      //委托退回单
        public const int DLG_WTDXJSD_VCHTYPE = 172;      //委托结算单
        //受托单
        public const int DLG_STDXRKD_VCHTYPE = 180;      //受托入库单
        public const int DLG_STDXTHD_VCHTYPE = 181;      //受托退回单
        /// <summary>
        /// Unlike its 180-series neighbours this code is 58, a value no other voucher type in this
        /// region uses.
        /// </summary>
        public const int DLG_STDXTJD_VCHTYPE = 58;       //受托调价单
        #endregion

        #region 固定常数定义
        /// <summary>
        /// Option numbers rise with gaps (10, 23 to 25, 42, 48 and 49 among them are unused in this
        /// class) and never repeat, so a new option can take any unused number without clashing.
        /// </summary>
        public const int syscon_readrecprice = 1;
        public const int syscon_readsaleprice = 2;
        public const int syscon_ModSalePrice = 3;
        public const int syscon_XsOperator = 4;
        public const int syscon_MhSearch = 5;
        public const int syscon_NoLowMonthDate = 6;
        public const int syscon_LrJSEtypeid = 7;
        public const int syscon_PriceGz = 8;
        public const int syscon_XsGoodsstock = 9;
        public const int syscon_DyRowNumber = 11;
        public const int syscon_PrintChinaDx = 12;
        public const int syscon_VchZdCode = 13;
        public const int syscon_PromiseFkc = 14;
        public const int syscon_NameQb = 15;
        public const int syscon_RjYl = 16;
        public const int syscon_TsCbPrice = 17; //用作销售单订单的超服务周期的数量颜色预警
        public const int syscon_DraftBl = 18;
        public const int syscon_NumberRight = 19;
        public const int syscon_TotalRight = 20;
        public const int syscon_VchLxLr = 21;
        public const int syscon_AtuoPosition = 22;
        public const int syscon_XsYe = 26;//POS机在单据上显示会员信息
        public const int syscon_CxPYM = 27;
        public const int syscon_XsAddrAndPhone = 28;
        public const int syscon_UseDoubleUnit = 29;
        public const int syscon_GzLxCode = 30; //入库单规则模式
        public const int syscon_YxModeCode = 31;
        public const int syscon_SearchSelfYw = 32;
        public const int syscon_AutoZy = 33;
        public const int syscon_TsGoodsstcok = 34;
        public const int syscon_StartBj = 35;
        public const int syscon_BaseOrdCode = 36;
        public const int syscon_GzJcDate = 37;
        public const int syscon_RetailPrint = 38;
        public const int syscon_TjBzGs = 39;
        public const int syscon_StartDm = 40;
        public const int syscon_SizeHp = 41;
        public const int syscon_XsZeroRow = 43;
        public const int syscon_XsLbHjRow = 44;
        public const int syscon_XsHjRow = 45;
        public const int syscon_PtypeGz = 46;
        public const int syscon_QdLastBit = 47;

        /// <summary>
        /// The CanMode options fill 50 to 57 with no gaps.
        /// </summary>
        public const int syscon_CanModeLdDate = 50;
        public const int syscon_CanModeBtype = 51;
        public const int syscon_CanModeKtype = 52;
        public const int syscon_CanModSkzh = 53;
        public const int syscon_CanModJsr = 54;
        public const int syscon_CanModePrice = 55;
        public const int syscon_CanMOdeDis = 56;
        public const int syscon_CanWriteGrid = 57;

        public const int syscon_PrintSave = 58;//打印选项--保存后打印
        public const int syscon_PrintOpen = 59;//打印选项--打开后再打印
        public const int syscon_ZcKxp = 60;

        /// <summary>
        /// 70 to 76 form another unbroken block.
        /// </summary>
        public const int syscon_UserFastPrint = 70; //是否启用快速打印
        public const int syscon_UserLowPrint = 71; //是否启用低保真打印
        public const int syscon_Xj = 72;
        public const int syscon_Xyk = 73;
        public const int syscon_Hyk = 74;
        public const int syscon_Djj = 75;
        public const int syscon_Dyj = 76;

        /// <summary>
        /// 81 through 103 run without gaps, followed by 105.
        /// </summary>
        public const int syscon_NoSameName = 81; //不允许名称相同
        public const int syscon_NoSameCode = 82; //不允许编号相同
        public const int syscon_SaleFkcTs = 83; //保存时的反库存提示
        public const int syscon_CbycTs = 84;
        public const int syscon_DraftDelTs = 85;
        public const int syscon_StartDjBj = 86; //启用多等级差异化控制
        public const int syscon_SizeGdNoZero = 87;//保存时扫码尺码不能为0
        public const int syscon_UseStRetail = 88;//启用店铺零售管理,方便转换单据时，调用相应的组件。
        public const int syscon_YsXeTs = 89;//启用超过限额提示
        public const int syscon_ReatilPosPrint = 90; //零售pos小票打印
        public const int syscon_DyLrSelfVch = 91; //打印网单的时候打印录入员单据
        public const int syscon_DySearchSelf = 92;  //音扫打印的时候查询包括实体销售单和零售单
        public const int syscon_DySearchZbStock = 93; //对音扫的时候判断商品是否在助播库存中
        public const int syscon_CgKhhNoGz = 94; //采购单客户号产生规则的条件控制标识符
        public const int syscon_DefaultVchSzie = 95; //默认单据档位
        public const int syscon_TzdDefaultBl = 96; //调价单上是否需要默认本量信息
        public const int syscon_CanModeGoodsNum = 97; //发布商品时，条形码是否可修改
        public const int syscon_CanUserYh = 98; //开启优惠管理模式
        public const int syscon_UserJsrKz = 99;  //历史单据开启结算人

        public const int syscon_LsThDyLsd = 100; //零售退货发布设置，如果为1则打印零售单
        public const int syscon_AutoZero = 101; //零库存自动处理
        public const int syscon_ZydDpdAutoGz = 102;
        public const int syscon_PmCodeAuto = 103; //pos机配码是不是自动匹配
        public const int syscon_QuickDy = 105;//打印选项--快速打印
        public const int syscon_UnderCostPriceHint = 109; //低于成本价提示
        /// <summary>
        /// Listed after 109 but numbered 106; lookups go by value, so source order has no effect.
        /// </summary>
        public const int syscon_StartupCheckFlow = 106;  //启用审核流程
        public const int syscon_ForbidChangeGoodsGZ = 110; //pos机上禁止用户修改市场指导价格
        public const int syscon_GetFirstPtypeFromBar = 111; //扫条码时如果ptypecode不存在，将从条码读取的第一个现代条码存入ptypecode里注意： 条码格式中不能有数字
        public const int syscon_StartupDPDCheckFlow = 112;  //启用审核流程打包单
        /// <summary>
        /// Stands apart from the rest; the nearest lower option number is 112.
        /// </summary>
        public const int syscon_AtuoPositionAtype = 143; //是否自动定穴
        #endregion //固定常数定义

        #region BBS定义
        public const int BBS_ADD_EXP = 3;                   //发帖加经验
        public const int BBS_REPLY_EXP = 1;                 //回帖加经验
        /// <summary>
        /// As a separator, this run of dashes ending in ! must never occur inside a parentId, or
        /// splitting on it would cut that id in two.
        /// </summary>
        public const string BBS_DIFF_TAG = "------------------!";    //parentId之间的分隔标志
        public const int DESKTOP_LIST_COUNT = 8;                       //desktop交流快递的个数
        #endregion //BBS定义

        /// <summary>
        /// Values are distinct powers of two, so they can be OR-ed: a | c gives 5, and (value &amp;
        /// MyTest.c) != 0 tests for c. Without a [Flags] attribute, ToString on 5 prints 5 rather
        /// than the member names.
        /// </summary>
        public enum MyTest
        {
            a = 1,
            b = 2,
            c = 4,
            d = 8
        }
    }
}
