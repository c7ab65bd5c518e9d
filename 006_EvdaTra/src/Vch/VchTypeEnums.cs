/*
 * Declares voucher type numbers as enums. VchType reuses SystemDefine's constants for most members
 * and numbers the rest from 1001. StockTypeEnum has a single member, and OtherCostHXService nests
 * HxTypeEnum for offset kinds.
 */
namespace EvdaTra.Vch
{
    /// <summary>
    /// Voucher types named by the summary texts. Where SystemDefine has a constant for the same
    /// kind of voucher its number is used; the others get numbers of their own above 1000.
    /// </summary>
    public enum VchType
    {
        /// <summary>
        /// These members follow SystemDefine, so a change there changes the number stored or
        /// compared for the member. Casting a number to VchType gives a named member only when it
        /// matches one of these constants or one of the numbers below.
        /// </summary>
        BuyBack = SystemDefine.BUYBACK_VCHTYPE,
        QuoteOrder = SystemDefine.Sale_Order_Vchtype,
        InferiorSale = SystemDefine.LOSE_VCHTYPE,
        InferiorSale2 = SystemDefine.GET_VCHTYPE,
        Sale = SystemDefine.SALE_VCHTYPE,
        Pandect = SystemDefine.EXPENSE_ALLOCATE_VCHTYPE,
        Collection = SystemDefine.GATHERING_VCHTYPE,
        Amalgamate = SystemDefine.PRODUCE_VCHTYPE,
        Allocation = SystemDefine.ALLOT_VCHTYPE,
        AllocationAdjust = SystemDefine.PRICE_ALLOT_VCHTYPE,
        SaleOrderBack = SystemDefine.SALEBACKCHANGE_VCHTYPE,
        Buy = SystemDefine.BUY_VCHTYPE,
        Charge = SystemDefine.CASH_EXPENSE_VCHTYPE,
        Charge1 = SystemDefine.EXPENSE_VCHTYPE,
        SaleBack = SystemDefine.SALEBACK_VCHTYPE,
        PriceAdjust = SystemDefine.CHANGE_PRICE_VCHTYPE,
        InferiorPurchaseJs = SystemDefine.DLG_STDXTJD_VCHTYPE,
        Payment = SystemDefine.PAYMENT_VCHTYPE,
        InventoryCensus = SystemDefine.STORAGE_PD_VCHTYPE,
        Depreciation = SystemDefine.FIXED_DEPRECIATION_VCHTYPE,
        Invest = SystemDefine.FIXED_BUY_VCHTYPE,
        Sale2 = SystemDefine.FIXED_SALE_VCHTYPE,
        Incoming = SystemDefine.OTHER_INCOME_VCHTYPE,
        PresentIn = SystemDefine.GIVEME_VCHTYPE,
        Give = SystemDefine.GIVE_VCHTYPE,
        ReplaceCommodity = SystemDefine.PTYPE_DETAIL_TZ,
        SaleJs = SystemDefine.DLG_WTDXCKD_VCHTYPE,
        SaleBackJs = SystemDefine.DLG_WTDXTHD_VCHTYPE,
        HandleJs = SystemDefine.DLG_WTDXJSD_VCHTYPE,
        PurchaseJs = SystemDefine.DLG_STDXRKD_VCHTYPE,
        PurchaseBackJs = SystemDefine.DLG_STDXTHD_VCHTYPE,
        ApplyAllocationGods = SystemDefine.SELF_PHAPPLY_VCHTYPE,
        ReturnsAllocation = SystemDefine.SELF_THAPPLY_VCHTYPE,
        AllocationGoodsBG = SystemDefine.JOIN_PHORDER_VCHRTYPE,
        JMAllocation = SystemDefine.JOIN_PHSALE_VCHTYPE,
        JMStoreReturnApply = SystemDefine.JOIN_THAPPLY_VCHTYPE,
        AllocationGodsPrice = SystemDefine.SELF_PH_VCHTYPE,
        AllocationGods = SystemDefine.SELF_PHTJ_VCHTYPE,
        StockToStockAllocation = SystemDefine.SELF_PHCETZ_VCHTYPE,
        JMStoreReturn = SystemDefine.JOIN_PHTH_VCHTYPE,
        ListOutVch = SystemDefine.OTHER_OUTLIB_VCHTYPE,
        ListReturnVch = SystemDefine.OTHER_INLIB_VCHTYPE,
        /// <summary>
        /// Nothing stops a SystemDefine value from matching a number in the 1001 run below. C#
        /// accepts such a duplicate without a warning, and ToString may then return either name.
        /// </summary>
        OtherCostHX = SystemDefine.WLHX_CVCHTYPE,

        /// <summary>
        /// Members after NewSale count on from 1001 in order: JMPurchase is 1002, JMSale 1005 and
        /// FillVoucher 1030. Inserting or reordering a member here shifts every later number.
        /// </summary>
        NewSale = 1001,
        JMPurchase,
        BillPurchase,
        JMPurchaseReturn,
        JMSale,
        JMSaleReturn,
        JMStoreSale,
        RealTradeSaleReturn,
        SaleBack1,
        CollectionFrom,
        PriceAmortize,
        InitBtypeARLossAdjust,
        InitBtypeARProfitAdjust,
        InitBtypeAPLossAdjust,
        InitBtypeAPProfitAdjust,
        InitStockProfitAdjust,
        RetailBackJs1,
        AllocationPrice,
        AllocationInferiorPrice,
        AllocationChitGods,
        StockAllocation,
        StoreSaleVch,
        StoreGoodsReturn,
        BalanceAccount,
        VipSale,
        VipStockSale,
        VipGive,
        VipPresentOut,
        VipPriceAdjust,
        /// <summary>
        /// A member added after FillVoucher takes 1031 without moving the others.
        /// </summary>
        FillVoucher,
    }

    /// <summary>
    /// Which stock a voucher moves.
    /// </summary>
    public enum StockTypeEnum
    {
        /// <summary>
        /// Order is 0, which is also the default of a field of this type, so an unset value reads
        /// as Order.
        /// </summary>
        Order = 0,
    }

    /// <summary>
    /// Offset of receivables and payables between two trading partners.
    /// </summary>
    public static class OtherCostHXService
    {
        /// <summary>
        /// Nested in a static class, so it is named OtherCostHXService.HxTypeEnum.
        /// </summary>
        public enum HxTypeEnum
        {
            /// <summary>
            /// Values start at 1. default(HxTypeEnum) is 0, which matches no member, so an unset
            /// value can be told apart.
            /// </summary>
            ARToAR = 1,
            APToAP = 2,
            ARToAP = 3,
        }
    }
}
