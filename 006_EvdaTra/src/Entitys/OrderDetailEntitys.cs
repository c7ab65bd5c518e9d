using System.Collections.Generic;

namespace EvdaTra.Entitys
{
    /// <summary>
    /// Date range and page of an order or bill query; Page is 1-based.
    /// </summary>
    public class PurchaseOrderRequestEntity
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>
    /// One line of an order: goods, colour and size, summed over the order's detail rows.
    /// </summary>
    public class PurchaseOrderDetailEntity
    {
        public string VchCode { get; set; }
        public string Ptypeid { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int Dlyorder { get; set; }
        public string SizeCode { get; set; }
        public string SizeName { get; set; }
        public string ColorCode { get; set; }
        public string ColorName { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal Qty { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// One line of a goods bill: goods, colour and size, summed over the bill's detail rows.
    /// </summary>
    public class OutOrderDetailEntity
    {
        public string VchCode { get; set; }
        public string Ptypeid { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string SizeCode { get; set; }
        public string SizeName { get; set; }
        public string ColorCode { get; set; }
        public string ColorName { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPrice { get; set; }
        public decimal Qty { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// A goods line of a stock-count gain or loss, with its colours and sizes.
    /// </summary>
    public class IncreaseOrderGoodsEntity
    {
        public string typeid { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public decimal price { get; set; }
        public decimal qty { get; set; }
        public decimal total { get; set; }
        public List<IncreaseOrderColorEntity> _detailQty { get; set; }
    }

    public class BranchListEntity
    {
        public string BranchID { get; set; }
        public string ParID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Comment { get; set; }
        public int Deleted { get; set; }
    }

    public class EmployeeListEntity
    {
        public string ID { get; set; }
        public string ParID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string BranchID { get; set; }
        public int Deleted { get; set; }
    }

    public class BtypeListEntity
    {
        public string ID { get; set; }
        public string ParID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Comment { get; set; }
        public int Deleted { get; set; }
    }
}
