/*
 * Answers secret-checking calls. CallAPI routes the one function name it knows to ValidateSecret,
 * which succeeds when a configuration exists for the secret. Every reply carries a code plus that
 * code's text from APICode.ErrorToString.
 */
using CommunicationLib.CommunicationInterface;
using CommunicationLib.Constant;
using CommunicationLib.Entitys;
using EvdaTra.Common;
using EvdaTra.Logic;

namespace EvdaTra.Controller
{
    public class AuthController : IController
    {
        private ReplyEntity ValidateSecret(string in_strEndPoint, string in_strSecret, string in_strRequest)
        {
            // Starts as SecretIsNotExist, so a secret with no configuration needs no else branch.
            ReplyEntity _stReply = new ReplyEntity { Code = APICode.SecretIsNotExist };
            var _dbConfig = ConfigFun.FindConfig(in_strSecret);
            if (_dbConfig != null)
            {
                _stReply.Code = APICode.SUCCESS;
            }
            _stReply.Data = APICode.ErrorToString(_stReply.Code);
            return _stReply;
        }

        public ReplyEntity CallAPI(string in_strEndPoint, string in_strSecret, string in_strFun, string in_strRequest)
        {
            ReplyEntity _stReply = new ReplyEntity { Code = APICode.API_NOT_EXIST, Data = APICode.ErrorToString(APICode.API_NOT_EXIST) };
            // The match is exact and case-sensitive; any other name keeps the API_NOT_EXIST reply.
            if (in_strFun == "Auth.ValidateSecret")
            {
                _stReply = ValidateSecret(in_strEndPoint, in_strSecret, in_strRequest);
            }
            return _stReply;
        }
    }
}
