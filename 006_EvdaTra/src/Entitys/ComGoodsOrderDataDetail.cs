/*
 * Holds one order line as plain settable properties. Type, order, size and colour codes are
 * integers, quantities and amounts are decimals, and usage type and dates are strings.
 */
using System;

namespace EvdaTra.Entitys
{
    public class ComGoodsOrderDataDetail
    {
        /// <summary>
        /// 单据内码
        /// </summary>
        public long Vchcode { get; set; }
        /// <summary>
        /// 正式单或草稿单标志，0-正式单，1-草稿单
        /// </summary>
        public int Draft { get; set; }
        public int Vchtype { get; set; }
        public int DlyOrder { get; set; }
        public int SizeID { get; set; }
        public int ColorID { get; set; }
        /// <summary>
        /// Quantities and money amounts are decimal, so a value such as 2.5 units is kept exactly,
        /// without binary rounding.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal Total { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal Tax_Total { get; set; }
        public decimal BargainTotal { get; set; }
        public decimal Convert { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal CostTotal { get; set; }
        public decimal SaleMoney { get; set; }
        public decimal JoinCostTotal { get; set; }
        public string Usedtype { get; set; }
        public int PHRows { get; set; }
        public int OrdDlyorder { get; set; }
        public int NtfDlyOrder { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Dates are plain strings with no parsing or format check.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public int NumberOrder { get; set; }
        public decimal DUQty { get; set; }
        public decimal JcQty { get; set; }
    }
}
