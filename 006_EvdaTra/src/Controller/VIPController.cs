using CommunicationLib.CommunicationInterface;
using EvdaTra.Logic;
using CommunicationLib.Constant;

namespace EvdaTra.Controller
{
    /// <summary>
    /// Dispatches "VIP.*" function names through a fixed if/else chain. A name that matches no
    /// branch returns the default error reply, and no secret gate is applied here.
    /// </summary>
    public class VIPController : IController
    {
        #region IController 成员

        /// <summary> 调用入口 </summary>
        /// <param name="in_strEndPoint">The in_str end point.</param>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strFun">The in_str fun.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        public CommunicationLib.Entitys.ReplyEntity CallAPI(string in_strEndPoint, string in_strSecret, string in_strFun, string in_strRequest)
        {
            // Reply returned when no branch below matches.
            CommunicationLib.Entitys.ReplyEntity entityReply = new CommunicationLib.Entitys.ReplyEntity() { Code = APICode.Error, Data = APICode.ErrorToString(APICode.Error) };
            
            // Comparison is exact and case-sensitive. Create and Modify share one handler and
            // differ only by the flag passed to it.
            if (in_strFun == "VIP.TypeList") entityReply = VIPTypeList(in_strSecret, in_strRequest);
            else if (in_strFun == "VIP.MemberList") entityReply = VIPMemberList(in_strSecret, in_strRequest);
            else if (in_strFun == "VIP.CreateVIPCard") entityReply = UploadVIPCard(in_strSecret, in_strRequest);
            else if (in_strFun == "VIP.ModifyVIPCard") entityReply = UploadVIPCard(in_strSecret, in_strRequest, true);
            else if (in_strFun == "VIP.QueryVIPCard") entityReply = QueryVIPCard(in_strSecret, in_strRequest);
            return entityReply;
        }

        #endregion

        #region 会员

        /// <summary> 会员类型列表 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity VIPTypeList(string in_strSecret, string in_strRequest)
        {
            using (VIPLogic logic = new VIPLogic(in_strSecret))
            {
                // The request body is ignored for the type list.
                return logic.VIPTypeList();
            }
        }

        /// <summary> 会员列表 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity VIPMemberList(string in_strSecret, string in_strRequest)
        {
            using (VIPLogic logic = new VIPLogic(in_strSecret))
            {
                return logic.VIPMemberList(in_strRequest);
            }
        }

        /// <summary> 会员卡信息 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity QueryVIPCard(string in_strSecret, string in_strRequest)
        {
            using (VIPLogic logic = new VIPLogic(in_strSecret))
            {
                return logic.QueryVIPCard(in_strRequest);
            }
        }

        /// <summary> 新建、修改会员信息 </summary>
        /// <param name="in_strSecret">The in_str secret.</param>
        /// <param name="in_strRequest">The in_str request.</param>
        /// <param name="in_bUpload">if set to <c>true</c> [in_b upload].</param>
        /// <returns></returns>
        private CommunicationLib.Entitys.ReplyEntity UploadVIPCard(string in_strSecret, string in_strRequest, bool in_bUpload = false)
        {
            // in_bUpload is false for "VIP.CreateVIPCard" and true for "VIP.ModifyVIPCard".
            using (VIPLogic logic = new VIPLogic(in_strSecret))
            {
                return logic.UploadVIPCard(in_strRequest, in_bUpload);
            }
        }

        #endregion
    }
}
