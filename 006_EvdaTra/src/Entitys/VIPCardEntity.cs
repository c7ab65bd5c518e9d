using Newtonsoft.Json;

namespace EvdaTra.Entitys
{
    /// <summary>
    /// One membership card as sent over the API; nullable fields let a caller leave a value unset.
    /// </summary>
    public class VIPCardEntity
    {        
        /// <summary>
        /// 发卡门店代码
        /// </summary>
        public string BranchID { get; set; }
        /// <summary>
        /// 发卡门店内码
        /// </summary>
        public int? ShopID { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        public string StoreValidDate { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// Sent in plain form, like every other property here.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 0:普通卡 1：计次卡
        /// </summary>
        public int? CardType { get; set; }
        /// <summary>
        /// 旧卡号
        /// </summary>
        public string TCardNo { get; set; }
        /// <summary>
        /// Filled on the server side only; JSON input and output always skip it.
        /// </summary>
        [JsonIgnore]
        public int TCardID { get; set; }
        /// <summary>
        /// 点值
        /// </summary>
        public int? CoinPurse { get; set; }
        /// <summary>
        /// 挂账额
        /// </summary>
        public int? HangAcc { get; set; }
        /// <summary>
        /// 持卡人
        /// </summary>
        public string Cardholder { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int? Sex { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// 证件编号
        /// </summary>
        public string CertNo { get; set; }
        /// <summary>
        /// 发卡日
        /// </summary>
        public string IssueDate { get; set; }
        /// <summary>
        /// 身高
        /// </summary>
        public decimal? Height { get; set; }
        public decimal? Weight { get; set; }
        /// <summary>
        /// 颜色偏好
        /// </summary>
        public string ColorPref { get; set; }
        /// <summary>
        /// 品牌偏好
        /// </summary>
        public string ComBrand { get; set; }
        /// <summary>
        /// 体型偏好
        /// </summary>
        public string Physique { get; set; }
        /// <summary>
        /// 款式偏好
        /// </summary>
        public string Shophabits { get; set; }
        public int? ShopLevel { get; set; }
        /// <summary>
        /// DueDate and the other date fields are strings with no format check in this type.
        /// </summary>
        public string DueDate { get; set; }
        /// <summary>
        /// 过敏史
        /// </summary>
        public string Anaphylaxis { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public string DateOfBirth { get; set; }
        public string EMail { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Addr { get; set; }
        /// <summary>
        /// 工作单位
        /// </summary>
        public string WorkUnit { get; set; }
        public decimal? ConsumeTotal { get; set; }
        public decimal? IntegralTotal { get; set; }
        public string Photo { get; set; }
        public string Remark { get; set; }
        public string Etypeid { get; set; }
        public int? State { get; set; }
    }
}
