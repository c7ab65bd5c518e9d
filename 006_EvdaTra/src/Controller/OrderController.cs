using System;
using System.Collections.Generic;
using System.Linq;
using CommunicationLib.CommunicationInterface;
using EvdaTra.Logic;
using CommunicationLib.Constant;

namespace EvdaTra.Controller
{
    /// <summary> Order接口 </summary>
    public class OrderController : IController
    {
        /// <summary> 委托业务接口方法 </summary>
        private delegate CommunicationLib.Entitys.ReplyEntity DlayFunction(string in_strEndPoint, string in_strSecret, string in_strRequest);

        /// <summary>
        /// Maps each "Order.*" function name to its handler. Filled once in the constructor and
        /// only read afterwards.
        /// </summary>
        private Dictionary<string, DlayFunction> m_dicFunction = null;
        /// <summary>
        /// Function names in this list run only when the caller's secret equals the one the host
        /// names in its appSettings under TestSecretKey. Any other secret gets the default error reply.
        /// </summary>
        private List<string> lstTest = new List<string>()
        {
            "Order.PurchaseOfReturn",
            "Order.SalesReturn",
            "Order.QDstGoodsApply",
            "Order.SamePriceDst",
            "Order.OtherOutGoods",
            "Order.QueryPurchaseOfReturn",
            "Order.QuerySalesReturn",
            "Order.QuerySamePriceDst",
            "Order.TallyPurchaseOfReturn",
            "Order.TallySalesReturn",
            "Order.TallySamePriceDst",
            "Order.TallyOtherStorageOrder"
        };
        /// <summary> appSettings key naming the one secret allowed to call the functions in lstTest </summary>
        public const string TestSecretKey = "EvdaTra.OrderTestSecret";
        /// <summary> 构造 </summary>
        public OrderController()
        {
            // Every key must exactly match the in_strFun value sent by the caller, because lookup
            // is case-sensitive. A name with no entry here falls through to the error reply.
            m_dicFunction = new Dictionary<string, DlayFunction>();
            m_dicFunction["Order.SetVchCodes"] = SetVchCodes;
            m_dicFunction["Order.QueryPurchaseOrder"] = QueryPurchaseOrder;
            m_dicFunction["Order.StoragePurchaseOrder"] = StoragePurchaseOrder;
            m_dicFunction["Order.QuerySaleOrder"] = QuerySaleOrder;
            m_dicFunction["Order.StorageSaleOrder"] = StorageSaleOrder;
            m_dicFunction["Order.OtherStorageGoods"] = OtherStorageGoods;
            m_dicFunction["Order.QueryGoodsOrder"] = QueryGoodsOrder;
            m_dicFunction["Order.QueryOtherStorageOrder"] = QueryOtherStorageOrder;
            // This entry is registered out of the grouped order, but it is still gated by lstTest
            // like the other tally handlers.
            m_dicFunction["Order.TallyOtherStorageOrder"] = TallyOtherStorageOrder;
            m_dicFunction["Order.StorageIncreaseOrder"] = StorageIncreaseOrder;
            m_dicFunction["Order.ReportlossOrder"] = ReportlossOrder;
            m_dicFunction["Order.PurchaseOfReturn"] = PurchaseOfReturn;
            m_dicFunction["Order.SalesReturn"] = SalesReturn;
            m_dicFunction["Order.QDstGoodsApply"] = QDstGoodsApply;
            m_dicFunction["Order.SamePriceDst"] = SamePriceDst;
            m_dicFunction["Order.OtherOutGoods"] = OtherOutGoods;
            m_dicFunction["Order.QueryPurchaseOfReturn"] = QueryPurchaseOfReturn;
            m_dicFunction["Order.QuerySalesReturn"] = QuerySalesReturn;
            m_dicFunction["Order.QuerySamePriceDst"] = QuerySamePriceDst;
            m_dicFunction["Order.TallyPurchaseOfReturn"] = TallyPurchaseOfReturn;
            m_dicFunction["Order.TallySalesReturn"] = TallySalesReturn;
            m_dicFunction["Order.TallySamePriceDst"] = TallySamePriceDst;
        }

        #region IController 成员

        /// <summary> 调用入口 </summary>
        /// <param name="in_strEndPoint">The in_str end point.</param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strFun">The in_str fun.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        public CommunicationLib.Entitys.ReplyEntity CallAPI(string in_strEndPoint, string in_strSecret, string in_strFun, string in_strRequest)
        {
            // Default reply for an unknown function name or a rejected secret. Handlers replace it
            // only when they are actually invoked.
            CommunicationLib.Entitys.ReplyEntity entityReply = new CommunicationLib.Entitys.ReplyEntity() { Code = APICode.Error, Data = APICode.ErrorToString(APICode.Error) };

            DlayFunction dCallFun = null;
            // Dictionary lookup throws on a null key, so in_strFun must not be null.
            if (m_dicFunction.TryGetValue(in_strFun, out dCallFun))
            {
                // The gate is checked only after the name resolves. Unknown names and gated names
                // with the wrong secret both return the same error reply, so the caller cannot
                // tell them apart.
                string strTestSecret = System.Configuration.ConfigurationManager.AppSettings[TestSecretKey];
                if (lstTest.Contains(in_strFun) && (string.IsNullOrEmpty(strTestSecret) || in_strSecret != strTestSecret)) return entityReply;
                // The endpoint, secret and raw request pass through unchanged. Each handler
                // chooses which of them its logic method uses.
                entityReply = dCallFun.Invoke(in_strEndPoint, in_strSecret, in_strRequest);
            }

            return entityReply;
        }

        #endregion

        #region 业务入口函数

        /// <summary> SetVchCodes </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity SetVchCodes(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            // Every handler creates its own OrderLogic keyed by the caller's secret and disposes
            // it when the call ends. No logic instance is shared across requests.
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.SetVchCodes(in_strRequest);
            }
        }

        /// <summary> 采购订单查询 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QueryPurchaseOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.QueryPurchaseOrder(in_strRequest);
            }
        }

        /// <summary> 销售订单查询 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QuerySaleOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.QuerySaleOrder(in_strRequest);
            }
        }

        /// <summary> 采购入库 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity StoragePurchaseOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                // The address is forwarded only to methods that write stock movements or returns.
                // Plain queries such as QueryPurchaseOrder receive only the request.
                return logic.StoragePurchaseOrder(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 销售出库 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity StorageSaleOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.StorageSaleOrder(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 其他出入库 存货入库 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity OtherStorageGoods(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.OtherStorageGoods(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 调拨订单查询 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QueryGoodsOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.QueryGoodsOrder(in_strRequest);
            }
        }

        /// <summary> 其他出入库 查询 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QueryOtherStorageOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                // Route name and logic method differ here: QueryOtherStorageOrder maps to
                // QueryOrderData.
                return logic.QueryOrderData(in_strRequest);
            }
        }

        /// <summary> 盘盈单 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity StorageIncreaseOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                // The argument order is request first, then address. This is the reverse of most
                // other handlers in this class, and ReportlossOrder follows the same reversed
                // order.
                return logic.IncreaseOrder(in_strRequest, in_strAddress);
            }
        }

        /// <summary> 盘亏单 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity ReportlossOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.ReportlossOrder(in_strRequest, in_strAddress);
            }
        }

        /// <summary> 采购退货 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity PurchaseOfReturn(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.PurchaseOfReturn(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 销售退货 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity SalesReturn(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.SalesReturn(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 调出申请 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QDstGoodsApply(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                // The address is not passed even though the handler receives it.
                return logic.QDstGoodsApply(in_strRequest);
            }
        }

        /// <summary> 同价调拨 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity SamePriceDst(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.SamePriceDst(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 其他出库 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity OtherOutGoods(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.OtherOutGoods(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 采购退货查询 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QueryPurchaseOfReturn(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                // Unlike the other query handlers, the return and same-price-transfer queries also
                // forward the address.
                return logic.QueryPurchaseOfReturn(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 销售退货查询 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QuerySalesReturn(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.QuerySalesReturn(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 同价调拨查询 </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QuerySamePriceDst(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.QuerySamePriceDst(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 采购退货理货 </summary>
        /// <param name="in_strAddress">The in_str address.</param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity TallyPurchaseOfReturn(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.TallyPurchaseOfReturn(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 销售退货理货 </summary>
        /// <param name="in_strAddress">The in_str address.</param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity TallySalesReturn(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.TallySalesReturn(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 同价调拨理货 </summary>
        /// <param name="in_strAddress">The in_str address.</param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity TallySamePriceDst(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.TallySamePriceDst(in_strAddress, in_strRequest);
            }
        }

        /// <summary> 其他出入库理货 </summary>
        /// <param name="in_strAddress">The in_str address.</param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity TallyOtherStorageOrder(string in_strAddress, string in_strSecret, string in_strRequest)
        {
            using (OrderLogic logic = new OrderLogic(in_strSecret))
            {
                return logic.TallyOtherStorageOrder(in_strAddress, in_strRequest);
            }
        }
        #endregion
    }
}
