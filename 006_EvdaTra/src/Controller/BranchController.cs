/*
 * Dispatches branch-related API calls by function name to private helpers. Each helper builds a
 * BranchLogic for the caller's secret, forwards the raw request string and returns that logic's
 * reply. A new BranchLogic is created and disposed on every call, so nothing is kept between
 * requests. Names that match no case get an API_FORMATE_ERROR reply.
 */
using CommunicationLib.CommunicationInterface;
using CommunicationLib.Constant;
using CommunicationLib.Entitys;
using EvdaTra.Logic;
namespace EvdaTra.Controller
{
    /// <summary>
    /// Internal to the assembly, unlike the public AuthController and GoodsController, and it keeps
    /// no fields.
    /// </summary>
    class BranchController : IController
    {
        public ReplyEntity CallAPI(string in_strEndPoint, string in_strSecret, string in_strFun, string in_strRequest)
        {
            // This is the reply for unmatched names. Unlike AuthController, an unknown function
            // here yields API_FORMATE_ERROR rather than API_NOT_EXIST.
            ReplyEntity _stReply = new ReplyEntity { Code = APICode.API_FORMATE_ERROR, Data = APICode.ErrorToString(APICode.API_FORMATE_ERROR) };
            // Matching is exact and case-sensitive, and the endpoint argument is not passed on to
            // any helper.
            switch (in_strFun)
            {
                case "Branch.BranchList":
                    _stReply = BranchList(in_strSecret, in_strRequest);
                    break;
                case "Branch.BranchAtypeList":
                    _stReply = BranchAtypeList(in_strSecret, in_strRequest);
                    break;
                case "Branch.EmployeeList":
                    _stReply = EmployeeList(in_strSecret, in_strRequest);
                    break;
                case "Branch.StockList":
                    _stReply = StockList(in_strSecret, in_strRequest);
                    break;
                case "Branch.BtypeList":
                    _stReply = BtypeList(in_strSecret, in_strRequest);
                    break;
                case "Branch.DepartmentList":
                    _stReply = DepartmentList(in_strSecret, in_strRequest);
                    break;
                case "Branch.ShopList":
                    _stReply = ShopList(in_strSecret, in_strRequest);
                    break;

                // Leaves the default error reply set above unchanged.
                default:
                    break;
            }
            return _stReply;
        }

        private ReplyEntity BranchList(string in_strSecret, string in_strRequest)
        {
            // The using block disposes the logic object only after BranchList has returned its
            // reply. Every helper below follows the same one-call lifetime.
            using (BranchLogic obj = new BranchLogic(in_strSecret))
            {
                return obj.BranchList(in_strRequest);
            }
        }

        private ReplyEntity BranchAtypeList(string in_strSecret, string in_strRequest)
        {
            using (BranchLogic obj = new BranchLogic(in_strSecret))
            {
                return obj.BranchAtypeList(in_strRequest);
            }
        }

        private ReplyEntity EmployeeList(string in_strSecret, string in_strRequest)
        {
            using (BranchLogic obj = new BranchLogic(in_strSecret))
            {
                return obj.EmployeeList(in_strRequest);
            }
        }
        private ReplyEntity StockList(string in_strSecret, string in_strRequest)
        {
            using (BranchLogic obj = new BranchLogic(in_strSecret))
            {
                return obj.StockList(in_strRequest);
            }
        }
        private ReplyEntity BtypeList(string in_strSecret, string in_strRequest)
        {
            using (BranchLogic obj = new BranchLogic(in_strSecret))
            {
                return obj.BtypeList(in_strRequest);
            }
        }
        private ReplyEntity DepartmentList(string in_strSecret, string in_strRequest)
        {
            using (BranchLogic obj = new BranchLogic(in_strSecret))
            {
                return obj.DepartmentList(in_strRequest);
            }
        }
        private ReplyEntity ShopList(string in_strSecret, string in_strRequest)
        {
            using (BranchLogic obj = new BranchLogic(in_strSecret))
            {
                return obj.ShopList(in_strRequest);
            }
        }
    }
}
