/*
 * Declares plain property classes that carry data to and from an external archive and document
 * interface, plus two classes for extension-table records. Request classes hold inputs such as a
 * branch ID, paging fields, a date range, goods IDs or document codes. Response classes hold
 * archive entries, goods with per-color and per-size stock, and documents. GoodsOrderEntity and
 * OtherStorageGoodsEntity nest as order, goods line, color, then size, each level with its own
 * qty, while GoodsBillEntity lists color and size flat on each detail row. No class holds logic,
 * and IDs and codes vary between int, long and string across classes, so moving a value between
 * them needs an explicit conversion.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvdaTra.Entitys
{
    #region 获取门店、职员及仓库档案
    /// <summary>
    /// Page, Size and Version are ints that default to 0, so a request built without setting them
    /// carries 0 in each. The same trio appears in EmployeeListRequestEntity and
    /// GoodsListRequestEntity as separate types, so a change here does not reach them.
    /// </summary>
    public class BranchListRequestEntity
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public int Version { get; set; }
    }

    public class EmployeeListRequestEntity
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public int Version { get; set; }
    }

    /// <summary>
    /// BranchID is a string that defaults to null, and Newtonsoft.Json's default settings write a
    /// null property as null rather than omitting it.
    /// </summary>
    public class StockListRequestEntity
    {
        public string BranchID { get; set; }
    }

    /// <summary>
    /// IsDefault and Deleted are ints rather than bools, so any integer the source sends is kept as
    /// is and a check has to compare with a specific value. A new instance has both at 0.
    /// </summary>
    public class StockListEntity
    {
        //仓库编号
        public string ID { get; set; }
        //父级ID
        public string ParID { get; set; }
        //仓库名称
        public string FullName { get; set; }
        //仓库编码
        public string UserCode { get; set; }
        //备注
        public string Comment { get; set; }
        //是否为默认仓库
        public int IsDefault { get; set; }
        //删除标志
        public int Deleted { get; set; }
    }
    #endregion
    #region 获取部门档案
    /// <summary>
    /// 部门列表请求实体
    /// </summary>
    public class DepartmentRequestEntity
    {
        public string BranchID { get; set; }
    }

    /// <summary>
    /// 部门列表结果实体
    /// </summary>
    public class DepartmentListEntity
    {
        /// <summary>
        /// 本级ID
        /// </summary>
        public string Dtypeid { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 父级ID
        /// </summary>
        public string Parid { get; set; }

    }
    #endregion
    #region 获取店铺档案
    public class ShopListRequestEntity
    {
        public string BranchID { get; set; }
    }

    /// <summary>
    /// ID is an int while ShopCode and ShopName are strings. A new instance has State 0, which is
    /// none of the states listed below, so 0 can only mean no listed state was set.
    /// </summary>
    public class ShopListResponseEntity
    {
        /// <summary>
        /// 本级ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string ShopCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 状态：1-停用 2-启用  3-审核
        /// </summary>
        public int State { get; set; }

    }
    #endregion
    #region 获取客户档案
    public class BtypeListRequestEntity
    {
        public string BranchID { get; set; }
    }

    /// <summary>
    /// 外部接口（档案管理）启动参数配置列表
    /// </summary>
    public class ExternalAPIConfigEntity
    {
        /// <summary>
        /// 配置字段（Json值）
        /// </summary>
        public string K_Field { get; set; }
        /// <summary>
        ///配置值 
        /// </summary>
        public string K_Value { get; set; }
        /// <summary>
        /// 配置显示值
        /// </summary>
        public string K_Display { get; set; }
    }
    #endregion
    #region 获取商品品牌档案
    /// <summary>
    /// ID is a string, the same type as GoodsListResponseEntity.BrandID, so goods can be matched to
    /// brands by plain string comparison, which is case-sensitive with ==.
    /// </summary>
    public class BrandResponseEntity
    {
        /// <summary>
        /// 品牌ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string Name { get; set; }
    }
    #endregion
    #region 获取辅助类别及属性档案
    /// <summary>
    /// Each assist type carries its attributes inline. Attributes stays null, not empty, when the
    /// source omits the array, so callers iterating it must check for null first.
    /// </summary>
    public class GoodsAssistTypeResponseEntity
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public List<AssistAttributeEntity> Attributes { get; set; }
    }

    /// <summary>
    /// The attribute keeps no link back to its type, so its parent is known only from the list it
    /// sits in.
    /// </summary>
    public class AssistAttributeEntity
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
    #endregion
    #region 获取尺码档案
    /// <summary>
    /// Size ID is an int, matching GoodsDetailEntity.SizeID and
    /// GoodsOrderDetailColorSizeEntity.sizeid. SizeDetailQty.sizeid, IncreaseOrderSizeEntity.sizeid
    /// and GoodsBillDetailEntity.Sizeid are strings, so size 12 becomes "12" going into those and
    /// needs int.Parse coming back.
    /// </summary>
    public class SizeResponseEntity
    {
        /// <summary>
        /// 尺码ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 尺码名称
        /// </summary>
        public string Name { get; set; }
    }
    #endregion
    #region 获取颜色档案
    /// <summary>
    /// Color ID is an int, as in GoodsDetailEntity.ColorID and ComGoodsOrderData.Colorid.
    /// ColorDetailQty, IncreaseOrderColorEntity and GoodsBillDetailEntity hold it as a string, so
    /// values crossing between them need ToString or int.Parse. int.Parse throws on an empty or
    /// non-numeric string.
    /// </summary>
    public class ColorResponseEntity
    {
        /// <summary>
        /// 颜色ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 颜色名称
        /// </summary>
        public string Name { get; set; }
    }

    #endregion
    #region 获取商品档案
    public class GoodsListRequestEntity
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public int Version { get; set; }
    }

    /// <summary>
    /// Price is decimal, so a price such as 19.9 is stored exactly rather than as a binary
    /// approximation. ValidDay defaults to 0 when the source omits it, which cannot be told apart
    /// from an actual 0.
    /// </summary>
    public class GoodsListResponseEntity
    {
        public string ID { get; set; }
        public string UserCode { get; set; }
        public string BarCode { get; set; }
        public string BrandID { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public int ValidDay { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Attributes is a single string here, unlike the AssistAttributeEntity list on
        /// GoodsAssistTypeResponseEntity, and its inner format is left to the code that reads it.
        /// </summary>
        public string Attributes { get; set; }
        /// <summary>
        /// Details reuses GoodsDetailEntity, the same class as GoodsInvResponseEntity.Details, so a
        /// field added or retyped there changes both responses.
        /// </summary>
        public List<GoodsDetailEntity> Details { get; set; }
    }

    /// <summary>
    /// Selects goods by ID list. Newtonsoft.Json writes a null list as null and an empty one as [],
    /// so the two serialize differently.
    /// </summary>
    public class GoodsInfoRequestEntity
    {
        public List<string> IDs { get; set; }
    }
    #endregion
    #region 获取商品库存
    public class GoodsInvRequestEntity
    {
        public List<string> IDs { get; set; }
    }

    /// <summary>
    /// Holds stock for one goods ID with no total field, so any goods-level quantity comes from
    /// summing Details[i].Qty, e.g. rows of 3 and 5 give 8.
    /// </summary>
    public class GoodsInvResponseEntity
    {
        public string ID { get; set; }
        public List<GoodsDetailEntity> Details { get; set; }
    }

    /// <summary>
    /// ColorID and SizeID are ints defaulting to 0, and Attr is free text. Qty is decimal, so
    /// fractional amounts such as 1.5 are kept exactly.
    /// </summary>
    public class GoodsDetailEntity
    {
        public string ID { get; set; }
        public int ColorID { get; set; }
        public int SizeID { get; set; }
        public string Attr { get; set; }
        public decimal Qty { get; set; }
    }

    #endregion
    #region 设置单据编号
    public class SetVchcodesRequestEntity
    {
        /// <summary>
        /// All codes travel in this one string rather than a list, and how several codes are
        /// separated inside it is decided by the code that builds it.
        /// </summary>
        public string VchCodes { get; set; }
    }
    #endregion
    #region 获取采购订单(响应)
    /// <summary>
    /// OrderTime, Date and DeliveryDate are plain strings with no parsing here, so their format is
    /// whatever the source sends. Ordering them as strings is only correct for fixed-width formats,
    /// since "9" sorts after "10".
    /// </summary>
    public class PurchaseOrderResponseEntity
    {
        public string OrderTime { get; set; }
        public string Date { get; set; }
        public string Number { get; set; }
        public string VchCode { get; set; }
        /// <summary>
        /// Vchtype is a string here, while ComGoodsOrder.VchType is an Int32, so copying it across
        /// needs int.Parse.
        /// </summary>
        public string Vchtype { get; set; }
        public string BranchCode { get; set; }
        public string BranchCode2 { get; set; }
        public string SBranchID { get; set; }
        public string EmployeeCode { get; set; }
        public string DepartCode { get; set; }
        public string BtypeCode { get; set; }
        public string StockCode { get; set; }
        public string StockCode2 { get; set; }
        public string DeliveryDate { get; set; }
        public string Transit { get; set; }
        public string Address { get; set; }
        public string LinkMan { get; set; }
        public string LinkTel { get; set; }
        public string Summary { get; set; }
        public string Comment { get; set; }
        public string InputCode { get; set; }
        /// <summary>
        /// Qty and Total are header values held apart from Details, and nothing here recomputes
        /// them from the lines.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal Total { get; set; }
        public List<PurchaseOrderDetailEntity> Details { get; set; }
    }
    #endregion
    #region 货品订单
    /// <summary>
    /// Carries several orders in one request. GoodsOrderResponseEntity.ID is a string while each
    /// order's ID is an int, so comparing the two needs a conversion, e.g. 7 against "7".
    /// </summary>
    public class GoodsOrderRequestEntity
    {
        public List<GoodsOrderEntity> Orders { get; set; }
    }

    /// <summary>
    /// Property names are lowercase and, under Newtonsoft.Json's default settings, are written
    /// exactly as spelled, so renaming one changes its JSON key. Most ID fields such as etypeid or
    /// bctypeid are followed by a fullname field, and nothing ties a pair together, so both have to
    /// be set consistently.
    /// </summary>
    public class GoodsOrderEntity
    {
        public int ID { get; set; }
        public string date { get; set; }
        public string etypeid { get; set; }
        public string efullname { get; set; }
        public string dtypeid { get; set; }
        public string dfullname { get; set; }
        public string summary { get; set; }
        public string comment { get; set; }
        public string inputno { get; set; }
        public string inputnoname { get; set; }
        public string bctypeid { get; set; }
        public string bcfullname { get; set; }
        /// <summary>
        /// The 2 and 3 suffixes give further independent ID/name pairs, and any left unset stay
        /// null.
        /// </summary>
        public string bctypeid2 { get; set; }
        public string bcfullname2 { get; set; }
        public string ktypeid { get; set; }
        public string kfullname { get; set; }
        public string ktypeid2 { get; set; }
        public string kfullname2 { get; set; }
        public string cashatypeid { get; set; }
        public string cashafullname { get; set; }
        public string bankatypeid { get; set; }
        public string bankafullname { get; set; }
        /// <summary>
        /// cashtotal and banktotal are decimals that default to 0, so an order built without them
        /// carries zeros rather than nulls.
        /// </summary>
        public decimal cashtotal { get; set; }
        public decimal banktotal { get; set; }
        public string bctypeid3 { get; set; }
        public string bcfullname3 { get; set; }
        public string ognvchcode { get; set; }
        public string btypeid { get; set; }
        public string bfullname { get; set; }



        public string transit { get; set; }
        public string address { get; set; }
        public string linkman { get; set; }
        public string linktel { get; set; }
        public string billsource { get; set; }


        /// <summary>
        /// Header qty and total are set directly and not derived from details here, so any
        /// agreement with the line sums, e.g. 2 + 3 giving 5, depends on the code that fills them.
        /// </summary>
        public decimal qty { get; set; }
        public decimal total { get; set; }
        public List<GoodsOrderDetailEntity> details { get; set; }
    }

    /// <summary>
    /// Its _detailQty splits the line by color, and each color's _detailQty splits again by size,
    /// so quantities sit at line, color and size levels at once.
    /// </summary>
    public class GoodsOrderDetailEntity
    {
        public string typeid { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public string bpcode { get; set; }
        public decimal price { get; set; }
        /// <summary>
        /// ordvchcode is a string while ComGoodsOrderData.OrdVchcode is an Int64, so copying it
        /// across needs long.Parse, which throws on null, empty or non-numeric text.
        /// </summary>
        public string ordvchcode { get; set; }
        /// <summary>
        /// orddlyorder is a long while ComGoodsOrderData.OrdDlyorder is an Int32. Casting a value
        /// above 2147483647, e.g. 3000000000, wraps to a negative number in an unchecked context
        /// and throws in a checked one.
        /// </summary>
        public long orddlyorder { get; set; }
        public decimal total { get; set; }
        public decimal qty { get; set; }

        /// <summary>
        /// Newtonsoft.Json keeps the leading underscore, so the JSON key is _detailQty. The list is
        /// null until assigned.
        /// </summary>
        public List<GoodsOrderDetailColorEntity> _detailQty { get; set; }

    }
    /// <summary>
    /// colorid is an int here, defaulting to 0, whereas ColorDetailQty and IncreaseOrderColorEntity
    /// carry color IDs as strings.
    /// </summary>
    public class GoodsOrderDetailColorEntity
    {
        public int colorid { get; set; }
        public decimal qty { get; set; }
        public decimal total { get; set; }
        public List<GoodsOrderDetailColorSizeEntity> _detailQty { get; set; }
    }
    /// <summary>
    /// Innermost level of the goods order tree, holding a size ID with that size's qty and total.
    /// </summary>
    public class GoodsOrderDetailColorSizeEntity
    {
        public int sizeid { get; set; }
        public decimal qty { get; set; }
        public decimal total { get; set; }
    }
    #endregion
    #region 其他出入库
    public class OtherStorageGoodsRequestEntity
    {
        public List<OtherStorageGoodsEntity> Orders { get; set; }
    }

    /// <summary>
    /// Compared with GoodsOrderEntity it has qty but no total and no dtypeid. Its detail levels
    /// (StorageGoodsDetails, ColorDetailQty, SizeDetailQty) hold only quantities, with no prices or
    /// totals.
    /// </summary>
    public class OtherStorageGoodsEntity
    {
        public int ID { get; set; }
        public string date { get; set; }
        public string etypeid { get; set; }
        public string efullname { get; set; }
        public string summary { get; set; }
        public string comment { get; set; }
        public string inputno { get; set; }
        public string inputnoname { get; set; }
        public string bctypeid { get; set; }
        public string bcfullname { get; set; }

        public string ktypeid { get; set; }
        public string kfullname { get; set; }
        public string btypeid { get; set; }
        public string bfullname { get; set; }
        public decimal qty { get; set; }
        public List<StorageGoodsDetails> details { get; set; }
    }

    public class StorageGoodsDetails
    {
        public string usercode { get; set; }
        public string typeid { get; set; }
        public string fullname { get; set; }
        public decimal qty { get; set; }
        public List<ColorDetailQty> _detailQty { get; set; }
    }

    public class ColorDetailQty
    {
        /// <summary>
        /// colorid is a string here, so an int color ID from ColorResponseEntity has to be
        /// converted with ToString, e.g. 5 to "5".
        /// </summary>
        public string colorid { get; set; }
        public decimal qty { get; set; }
        public List<SizeDetailQty> _detailQty { get; set; }
    }

    public class SizeDetailQty
    {
        /// <summary>
        /// sizeid is a string, unlike the int sizeid in GoodsOrderDetailColorSizeEntity.
        /// </summary>
        public string sizeid { get; set; }
        public decimal qty { get; set; }
    }

    #endregion
    #region 货品订单及其他出入库响应实体
    /// <summary>
    /// ID and Vchcode are strings and Error holds message text, so a new instance has all three
    /// null.
    /// </summary>
    public class GoodsOrderResponseEntity
    {
        public string ID { get; set; }
        public string Vchcode { get; set; }
        public string Error { get; set; }
    }
    #endregion
    #region 查询货品订单
    /// <summary>
    /// Queries several document codes under one Vchtype, so codes of different types need separate
    /// requests.
    /// </summary>
    public class QueryGoodsOrderRequestEntity
    {
        public List<string> Vchcodes { get; set; }
        public string Vchtype { get; set; }
    }
    #endregion
    #region 查询出库单
    /// <summary>
    /// Each stock, party, employee, input and department appears as a code plus a name. Draft is a
    /// string here although OutOrderRequestEntity.Draft is an int, so comparing them needs a
    /// conversion.
    /// </summary>
    public class OutOrderEntity
    {
        public string Date { get; set; }
        public string AccountTime { get; set; }
        public string Number { get; set; }
        public string VchCode { get; set; }
        public string Draft { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string Branch2Code { get; set; }
        public string Branch2Name { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string Stock2Code { get; set; }
        public string Stock2Name { get; set; }

        public string BtypeCode { get; set; }
        public string BtypeName { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string InputCode { get; set; }
        public string InputName { get; set; }
        public string DepartCode { get; set; }
        public string DepartName { get; set; }
        public string Address { get; set; }
        public string LinkMan { get; set; }
        public string LinkTel { get; set; }
        public string Transit { get; set; }
        public string EmsAddTel { get; set; }
        public string Summary { get; set; }
        public string Comment { get; set; }
        public decimal Qty { get; set; }
        public decimal Total { get; set; }
        public List<OutOrderDetailEntity> Details { get; set; }
    }

    /// <summary>
    /// Paging is Page plus PageSize here, not Size as in BranchListRequestEntity. StartDate and
    /// EndDate are strings passed without parsing, so their format is set by whoever fills them.
    /// </summary>
    public class OutOrderRequestEntity
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Vchtype { get; set; }
        /// <summary>
        /// 0:不需要草稿  1:只需要草稿  9:所有单据
        /// </summary>
        public int Draft { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }


    }
    #endregion
    #region 查询进库单
    public class IncreaseOrderRequestEntity
    {
        public List<IncreaseOrderEntity> Orders { get; set; }
    }

    /// <summary>
    /// Carries its own vchtype as a string per order, unlike GoodsOrderEntity. Apart from
    /// bcfullname it keeps IDs without names.
    /// </summary>
    public class IncreaseOrderEntity
    {
        public int ID { get; set; }
        public string vchtype { get; set; }
        public string date { get; set; }
        public string etypeid { get; set; }
        public string dtypeid { get; set; }
        public string summary { get; set; }
        public string comment { get; set; }
        public string inputno { get; set; }
        public string bctypeid { get; set; }
        public string bcfullname { get; set; }

        public string ktypeid { get; set; }


        public decimal qty { get; set; }
        public decimal total { get; set; }
        public List<IncreaseOrderGoodsEntity> details { get; set; }
    }

    /// <summary>
    /// colorid is a string, and both this color level and its size level carry qty and total.
    /// </summary>
    public class IncreaseOrderColorEntity
    {
        public string colorid { get; set; }
        public decimal qty { get; set; }
        public decimal total { get; set; }
        public List<IncreaseOrderSizeEntity> _detailQty { get; set; }
    }

    public class IncreaseOrderSizeEntity
    {
        public string sizeid { get; set; }
        public decimal qty { get; set; }
        public decimal total { get; set; }
    }
    #endregion
    #region 查询货品单
    /// <summary>
    /// Details here are flat rows that name goods, color and size directly, instead of the nested
    /// color and size lists of GoodsOrderEntity.
    /// </summary>
    public class GoodsBillEntity
    {
        public string Date { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// Vchcode is a string here but an Int64 on ComGoodsOrder, so it needs long.Parse or
        /// ToString when moving between them.
        /// </summary>
        public string Vchcode { get; set; }
        public string Vchtype { get; set; }
        /// <summary>
        /// BranchId, BranchId2 and BranchId3 are strings with the same names as on ComGoodsOrder,
        /// so they copy across without conversion.
        /// </summary>
        public string BranchId { get; set; }
        public string BranchId2 { get; set; }
        public string BranchId3 { get; set; }
        public string EtypeId { get; set; }
        public string InputNO1 { get; set; }
        public string Dtypeid { get; set; }
        public string BtypeId { get; set; }
        public string KtypeId { get; set; }
        public string KtypeId2 { get; set; }
        public string Transit { get; set; }
        public string Address { get; set; }
        public string LinkMan { get; set; }
        public string LinkTel { get; set; }
        public string Summary { get; set; }
        public string Comment { get; set; }
        public string InputNo { get; set; }
        public decimal Qty { get; set; }
        public decimal Total { get; set; }
        public List<GoodsBillDetailEntity> Details { get; set; }
    }
    /// <summary>
    /// Carries both IDs and display names for goods, color and size. Colorid and Sizeid are
    /// strings.
    /// </summary>
    public class GoodsBillDetailEntity
    {
        /// <summary>
        /// [JsonIgnore] makes Newtonsoft.Json skip Vchcode on both writing and reading, so it is
        /// never in the JSON and can only be set in code.
        /// </summary>
        [JsonIgnore]
        public string Vchcode { get; set; }
        public string Ptypeid { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Colorid { get; set; }
        public string ColorName { get; set; }
        public string Sizeid { get; set; }
        public string SizeName { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Price, DiscountPrice, Discount and Total are separate decimals, and nothing here derives
        /// one from another.
        /// </summary>
        public decimal DiscountPrice { get; set; }
        public decimal Discount { get; set; }
        public decimal Total { get; set; }
    }
    #endregion
    #region 理货
    public class TallyRequestEntity
    {
        /// <summary>
        /// Sends document codes as a list, unlike SetVchcodesRequestEntity, which packs them into
        /// one string.
        /// </summary>
        public List<string> Vchcodes { get; set; }
    }

    public class TallyResponseEntity
    {
        public string Vchcode { get; set; }
        /// <summary>
        /// Status is an int whose meaning is set by the source, and a new instance has it at 0.
        /// </summary>
        public int Status { get; set; }
        public string Msg { get; set; }
    }
    #endregion
    #region  扩展表实体
    /// <summary>
    /// Header record with typed numeric keys (Vchcode Int64, VchType Int32, Draft Int32) where the
    /// JSON-facing classes use strings, so a copy between them has to convert those fields. Its
    /// DateTime fields default to DateTime.MinValue when unset, while string fields default to
    /// null.
    /// </summary>
    public class ComGoodsOrder
    {
        /// <summary>
        /// BillType is a Byte, so it holds only 0 to 255, and a larger int has to be range-checked
        /// before casting.
        /// </summary>
        public Byte BillType { get; set; }
        public Int32 VchType { get; set; }
        public Int64 Vchcode { get; set; }
        public Int32 Draft { get; set; }
        /// <summary>
        /// Redold and RedOld are separate properties differing only in case. C# keeps them apart,
        /// so setting one leaves the other unchanged.
        /// </summary>
        public String Redold { get; set; }
        public String Date { get; set; }
        public String Number { get; set; }
        public String BtypeId { get; set; }
        public String BranchId { get; set; }
        public String BranchId2 { get; set; }
        public String EtypeId { get; set; }
        public String KtypeId { get; set; }
        public String KtypeId2 { get; set; }
        public String IfCheck { get; set; }
        public String Checke { get; set; }
        /// <summary>
        /// Period is a short here but an Int32 on ComGoodsOrderData, so copying it needs a cast,
        /// and a value such as 40000 exceeds short's 32767 limit.
        /// </summary>
        public short Period { get; set; }
        public String RedWord { get; set; }
        public String RedOld { get; set; }
        public String Account { get; set; }
        public String InputNo { get; set; }
        public Decimal Qty { get; set; }
        public Decimal Total { get; set; }
        public int InvoiceTag { get; set; }
        public Decimal InvoiceTotal { get; set; }
        public String Dtypeid { get; set; }
        public int VipCardID { get; set; }
        public Decimal VipDiscount { get; set; }
        public Int32 BarterType { get; set; }
        public String InputNO1 { get; set; }
        public String InputNO2 { get; set; }
        public String InputNO3 { get; set; }
        public String InputNO4 { get; set; }
        public String InputNO5 { get; set; }
        public Int32 CheckAndAccept { get; set; }
        public Boolean IfTally { get; set; }
        public String LimitTime { get; set; }
        public Int64 DlyVchcode { get; set; }
        public Decimal ZdDiscount { get; set; }
        public Decimal ZdDiscountprice { get; set; }
        public Decimal Preferential { get; set; }
        public String AcceptState { get; set; }
        public String AtypeId { get; set; }
        public Decimal AtypeTotal { get; set; }
        public Decimal BackMoney { get; set; }
        public String ExpandId { get; set; }
        public Boolean IsExported { get; set; }
        public Int32 Flag { get; set; }
        public Decimal YSYFTotal { get; set; }
        public Int64 ForeignVchcode { get; set; }
        /// <summary>
        /// AccountTime, checkdate and CreateDate are DateTime, while Date on the same record is a
        /// string.
        /// </summary>
        public DateTime AccountTime { get; set; }
        public Int32 SiteId { get; set; }
        public Boolean RetailBackFlag { get; set; }
        public Decimal CurrUnDoIntegral { get; set; }
        public Decimal LastUnDoIntegral { get; set; }
        public Int32 VerifyFlow { get; set; }
        public Decimal LJYSYFTotal { get; set; }
        public Decimal ForeVIPBalance { get; set; }
        public String OrderList { get; set; }
        public String Summary { get; set; }
        public Boolean SkipFlag { get; set; }
        public String Comment { get; set; }
        public String Xw_Vsf1 { get; set; }
        public String Xw_Vsf2 { get; set; }
        public String Xw_Vsf3 { get; set; }
        public String Xw_Vsf4 { get; set; }
        public String Xw_Vsf5 { get; set; }
        public String BtypeId2 { get; set; }
        public String BranchId3 { get; set; }
        public Int32 PHID { get; set; }
        public Int32 PrintNum { get; set; }
        public DateTime checkdate { get; set; }
        public Byte TypeItem { get; set; }
        public Int32 SourceVchType { get; set; }
        public String BillSource { get; set; }
        public String OgnVchCode { get; set; }
        public String NtfList { get; set; }
        public String Transit { get; set; }
        public String Address { get; set; }
        public String LinkMan { get; set; }
        public String LinkTel { get; set; }
        public DateTime CreateDate { get; set; }
        public string Ems { get; set; }
        public string EMSAddTel { get; set; }
    }
    /// <summary>
    /// Line record that shares Vchcode (Int64), Vchtype and Draft with ComGoodsOrder. Its prices,
    /// costs, taxes and discounts are independent decimals that nothing here derives from one
    /// another.
    /// </summary>
    public class ComGoodsOrderData
    {
        public Byte BillType { get; set; }
        public Int64 Vchcode { get; set; }
        public Int32 Vchtype { get; set; }
        public Int32 Draft { get; set; }
        public Int32 DlyOrder { get; set; }
        public String RedOld { get; set; }
        public String RedWord { get; set; }
        public String AtypeId { get; set; }
        public String BtypeId { get; set; }
        public String BranchId { get; set; }
        public String EtypeId { get; set; }
        public String KtypeId { get; set; }
        public String PtypeId { get; set; }
        public Decimal Qty { get; set; }
        public Decimal Discount { get; set; }
        public Decimal DiscountPrice { get; set; }
        public Decimal CostPrice { get; set; }
        public Decimal CostTotal { get; set; }
        public Decimal Retailprice { get; set; }
        public Decimal Price { get; set; }
        public Decimal Total { get; set; }
        public Decimal TaxPrice { get; set; }
        public Decimal TaxTotal { get; set; }
        public string Date { get; set; }
        public String Usedtype { get; set; }
        public Int32 Period { get; set; }
        public Decimal Tax_total { get; set; }
        public Decimal Tax { get; set; }
        public Decimal DiscountTotal { get; set; }
        public Int32 CostMode { get; set; }
        public Int32 Unit { get; set; }
        public Int32 WLDZGroup { get; set; }
        public Int32 PDetail { get; set; }
        public String Dtypeid { get; set; }
        public Int32 InvoiceTag { get; set; }
        public Decimal InvoiceTotal { get; set; }
        public Decimal ZdDiscount { get; set; }
        public Decimal ZdDiscountPrice { get; set; }
        /// <summary>
        /// Colorid is an Int32 like ColorResponseEntity.ID, so a string colorid from
        /// GoodsBillDetailEntity needs int.Parse first.
        /// </summary>
        public Int32 Colorid { get; set; }
        public Decimal BargainTotal { get; set; }
        public int VipCardID { get; set; }
        public Decimal VipDiscount { get; set; }
        public Boolean IfSupply { get; set; }
        public Decimal Convert { get; set; }
        public Decimal JoinCostPrice { get; set; }
        public Decimal JoinCostTotal { get; set; }
        public Decimal MarketDiscount { get; set; }
        public Decimal MarketDiscount1 { get; set; }
        public Decimal SaleMoney { get; set; }
        public String PackCode { get; set; }
        public Decimal PackRate { get; set; }
        public Decimal PackQty { get; set; }
        public Int32 ForeignDlyOrder { get; set; }
        public String Comment { get; set; }
        public Int32 SiteId { get; set; }
        public Int32 RowOrder { get; set; }
        public Int32 SaleMode { get; set; }
        public String CustValue1 { get; set; }
        public String CustValue2 { get; set; }
        public String CustValue3 { get; set; }
        public String CustValue4 { get; set; }
        public String CustValue5 { get; set; }
        public String CustValue6 { get; set; }
        public Int32 OpID { get; set; }
        public Int32 PHRows { get; set; }
        public Decimal UnitRate { get; set; }
        public Int32 SingleUnit { get; set; }
        public Decimal Tax_price { get; set; }
        /// <summary>
        /// OrdDlyorder is narrower than the long orddlyorder on GoodsOrderDetailEntity.
        /// </summary>
        public Int32 OrdDlyorder { get; set; }
        public Int32 NtfDlyOrder { get; set; }
        /// <summary>
        /// OrdVchcode and NtfVchcode are Int64, matching Vchcode, so codes held as strings
        /// elsewhere need long.Parse before landing here.
        /// </summary>
        public Int64 OrdVchcode { get; set; }
        public Int64 NtfVchcode { get; set; }
        public Decimal DUQty { get; set; }
        public Decimal JcQty { get; set; }
        /// <summary>
        /// ptypestate and CostPriceChange are Bytes, limited to 0 to 255.
        /// </summary>
        public Byte ptypestate { get; set; }
        public Byte CostPriceChange { get; set; }
    }
    #endregion
}
