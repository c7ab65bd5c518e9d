/*
 * Dispatches goods-related API calls by function name to private helpers. Each helper opens a
 * GoodsLogic for the caller's secret, calls the matching query and returns its reply. The brand,
 * assist type, size and color lookups call GoodsLogic without the request string, while list, info
 * and inventory forward it. Each call creates and disposes its own GoodsLogic, and unknown names
 * return API_FORMATE_ERROR.
 */
using CommunicationLib.CommunicationInterface;
using CommunicationLib.Constant;
using CommunicationLib.Entitys;
using EvdaTra.Logic;
using System.Collections.Generic;
namespace EvdaTra.Controller
{
    public class GoodsController : IController
    {
        public ReplyEntity CallAPI(string in_strEndPoint, string in_strSecret, string in_strFun, string in_strRequest)
        {
            // Stays as the reply when no case matches. For example, "Goods.brand" with a
            // lower-case b fails because the switch compares strings exactly.
            ReplyEntity _stReply = new ReplyEntity { Code = APICode.API_FORMATE_ERROR, Data = APICode.ErrorToString(APICode.API_FORMATE_ERROR) };
            switch (in_strFun)
            {
                case "Goods.Brand":
                    _stReply = GoodsBrand(in_strSecret, in_strRequest);
                    break;
                case "Goods.AssistType":
                    _stReply = GoodsAssistType(in_strSecret, in_strRequest);
                    break;
                case "Goods.Size":
                    _stReply = GoodsSize(in_strSecret, in_strRequest);
                    break;
                case "Goods.Color":
                    _stReply = GoodsColor(in_strSecret, in_strRequest);
                    break;
                case "Goods.List":
                    _stReply = GoodsList(in_strSecret, in_strRequest);
                    break;
                case "Goods.Info":
                    _stReply = GoodsInfo(in_strSecret, in_strRequest);
                    break;
                case "Goods.Inv":
                    _stReply = GoodsInv(in_strSecret, in_strRequest);
                    break;

                default:
                    break;
            }
            return _stReply;
        }

        /// <summary>
        /// in_strRequest is accepted but not passed on, because GoodsBrand takes no arguments. The
        /// assist type, size and color helpers work the same way.
        /// </summary>
        private ReplyEntity GoodsBrand(string in_strSecret, string in_strRequest)
        {
            // The using block disposes the logic object after GoodsBrand returns, so each instance
            // lives for one call only.
            using (GoodsLogic obj = new GoodsLogic(in_strSecret))
            {
                return obj.GoodsBrand();
            }
        }

        private ReplyEntity GoodsAssistType(string in_strSecret, string in_strRequest)
        {
            using (GoodsLogic obj = new GoodsLogic(in_strSecret))
            {
                return obj.GoodsAssistType();
            }
        }

        private ReplyEntity GoodsSize(string in_strSecret, string in_strRequest)
        {
            using (GoodsLogic obj = new GoodsLogic(in_strSecret))
            {
                return obj.GoodsSize();
            }
        }

        private ReplyEntity GoodsColor(string in_strSecret, string in_strRequest)
        {
            using (GoodsLogic obj = new GoodsLogic(in_strSecret))
            {
                return obj.GoodsColor();
            }
        }

        /// <summary>
        /// Passes the raw request text on unparsed, as GoodsInfo and GoodsInv also do.
        /// </summary>
        private ReplyEntity GoodsList(string in_strSecret, string in_strRequest)
        {
            using (GoodsLogic obj = new GoodsLogic(in_strSecret))
            {
                return obj.GoodsList(in_strRequest);
            }
        }
        private ReplyEntity GoodsInfo(string in_strSecret, string in_strRequest)
        {
            using (GoodsLogic obj = new GoodsLogic(in_strSecret))
            {
                return obj.GoodsInfo(in_strRequest);
            }
        }

        /// <summary>
        /// Like the other helpers, it opens a new GoodsLogic per call, and no inventory data is
        /// cached between requests.
        /// </summary>
        private ReplyEntity GoodsInv(string in_strSecret, string in_strRequest)
        {
            using (GoodsLogic obj = new GoodsLogic(in_strSecret))
            {
                return obj.GoodsInv(in_strRequest);
            }
        }
    }
}
