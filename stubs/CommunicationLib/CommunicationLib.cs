// Stands in for the API gateway's CommunicationLib (not available here): the plug-in contract
// IController/ControllerAttribute, the reply and database-instance entities and the reply codes,
// with only the members EvdaTra calls.
using System;
using System.Collections.Generic;

namespace CommunicationLib
{
    /// <summary>Marks a plug-in's entry type; the gateway picks it by Product.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ControllerAttribute : Attribute
    {
        public string Product { get; set; }
    }
}

namespace CommunicationLib.CommunicationInterface
{
    /// <summary>What the gateway calls on a plug-in for every request.</summary>
    public interface IController
    {
        Entitys.ReplyEntity CallAPI(string in_strEndPoint, string in_strSecret, string in_strFun, string in_strRequest);
    }
}

namespace CommunicationLib.Entitys
{
    /// <summary>The reply the gateway sends back: a code and its data.</summary>
    public class ReplyEntity
    {
        public int Code { get; set; }
        public object Data { get; set; }
    }

    /// <summary>One account-set database the gateway serves.</summary>
    public class DBInstanceEntity
    {
        public string IP { get; set; }
        public string DB { get; set; }
        public string User { get; set; }
        public string PWD { get; set; }
        public string Secret { get; set; }
        public int MaxDBCon { get; set; }
        public string Developer { get; set; }
        public string Website { get; set; }
    }
}

namespace CommunicationLib.Entitys
{
    /// <summary>The codes a plug-in's own replies use.</summary>
    public static class ReplyCode
    {
        public const int Succeed = Constant.APICode.SUCCESS;
        public const int Fail = Constant.APICode.API_FORMATE_ERROR;
        public const int Error = Constant.APICode.SERVER_ERROR;
    }
}

namespace CommunicationLib.Constant
{
    /// <summary>The gateway's reply codes and their texts.</summary>
    public static class APICode
    {
        public const int SUCCESS = 0;
        public const int Error = 1;
        public const int SecretIsNotExist = 2;
        public const int API_NOT_EXIST = 6;
        public const int API_FORMATE_ERROR = 8;
        public const int PARAMETER_MISSING = 11;
        public const int SERVER_ERROR = 500;

        static readonly Dictionary<int, string> m_dicText = new Dictionary<int, string>
        {
            { SUCCESS, "成功" },
            { Error, "调用失败" },
            { SecretIsNotExist, "密钥不存在" },
            { API_NOT_EXIST, "接口不存在" },
            { API_FORMATE_ERROR, "数据结构错误" },
            { PARAMETER_MISSING, "缺少必要参数" },
            { SERVER_ERROR, "服务器内部错误" },
        };

        public static string ErrorToString(int in_iCode)
        {
            string text;
            return m_dicText.TryGetValue(in_iCode, out text) ? text : "未知错误" + in_iCode;
        }
    }

}

namespace CommunicationLib.Constant
{
    /// <summary>The gateway's shared constants; EvdaTra names the type only.</summary>
    public static class Constants
    {
    }
}
