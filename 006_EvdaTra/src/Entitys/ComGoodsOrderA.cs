/*
 * Holds one order header record as plain settable properties with no behaviour of its own.
 */
namespace EvdaTra.Entitys
{
    public class ComGoodsOrderA
    {
        public int BillType { get; set; }
        public int VchType { get; set; }
        /// <summary>
        /// The only 64-bit number here; every other whole-number field is an int.
        /// </summary>
        public long VchCode { get; set; }
        /// <summary>
        /// 0:是正式单，1：是草稿单
        /// </summary>
        public int Draft { get; set; }
        /// <summary>
        /// Party and place identifiers are held as strings, not numbers, and nothing here checks
        /// them.
        /// </summary>
        public string AtypeId { get; set; }
        public string BtypeId { get; set; }
        public string BranchId { get; set; }
        public string EtypeId { get; set; }
        public string KtypeId { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// Date is a string, so its format is whatever the producer wrote, and nothing here parses
        /// it.
        /// </summary>
        public string Date { get; set; }
        public int Period { get; set; }
        public string UsedType { get; set; }
        public string Comment { get; set; }
        public int WLDZGroup { get; set; }
        public int DlyOrder { get; set; }
        public string Dtypeid { get; set; }
        public int InvoiceTag { get; set; }
        public decimal InvoiceTotal { get; set; }
        public string RedOld { get; set; }
        public string RedWord { get; set; }
        public int VipCardID { get; set; }
        public string XtypeID { get; set; }
        public int PayTypeId { get; set; }
    }
}
