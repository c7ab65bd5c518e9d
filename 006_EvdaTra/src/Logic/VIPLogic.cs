/*
 * Serves member (VIP) card requests against the vipcards tables: listing card types, creating or
 * updating cards in batches, paging through changed cards, and searching by holder details.
 * Request JSON is checked through ValidJson. Every reply is a ReplyEntity whose Data holds either
 * an error message or an object with a Data member. An upload runs CheckVipIntegrity and then
 * UploadVipCard, which fetches an optional photo through FetchPhoto and then calls CreateVipCard
 * (a stored procedure) or ModifyVipCard (a built UPDATE), all inside one transaction per batch.
 * Reads go through VipDataToList, which decodes stored passwords with SysPassWord and replaces the
 * photo with a generated URL.
 */
using CommunicationLib.Entitys;
using EvdaTra.DB;
using EvdaTra.Entitys;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using static EvdaTra.Common.Commonfun;
namespace EvdaTra.Logic
{
    /// <summary>
    /// Holds no state of its own. Every query runs through m_dbHelper, inherited from BaseLogic, so
    /// the transaction that UploadVIPCard begins covers the queries issued by the private helpers
    /// it calls.
    /// </summary>
    public class VIPLogic : BaseLogic
    {

        /// <summary>
        /// The secret goes straight to BaseLogic; nothing else is set up here.
        /// </summary>
        public VIPLogic(string in_strSecret) : base(in_strSecret) { }
        /// <summary>
        /// 获取会员类型
        /// </summary>
        /// <returns></returns>
        public ReplyEntity VIPTypeList()
        {
            // OrderID is aliased to ID, the same value that CheckVipIntegrity and CreateVipCard
            // treat as a card type. Every row is returned, including types that CheckVipIntegrity
            // would refuse for a new card.
            string strSQL = "select OrderID ID,Name from VipCardTypes";
            // The callback gets the column alias and its index, and fills the property whose alias
            // matches; aliases not listed set nothing.
            var lstData = m_dbHelper.Query<VIPCardTypeResponseEntity>(strSQL, (dataReader, entity, field, i) =>
            {
                switch (field)
                {
                    case "ID": entity.ID = dataReader.GetInt32(i); break;
                    case "Name": entity.Name = dataReader.GetString(i); break;
                }
            });
            // Wrapping the list gives the reply the shape { Data: [...] }, the same shape
            // QueryVIPCard uses.
            var stData = new { Data = lstData };
            ReplyEntity _result = new ReplyEntity
            {
                Code = ReplyCode.Succeed,
                Data = stData
            };
            return _result;
        }

        /// <summary>
        /// 上传或者更新会员数据
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <param name="in_bUpdate"></param>
        /// <returns></returns>
        public ReplyEntity UploadVIPCard(string in_strRequest, bool in_bUpdate)
        {
            VIPCardRequestEntity stRequest = null;
            // Malformed JSON, a missing Vips list and an empty Vips list each end the call with
            // Fail and a message before any transaction starts.
            if (!ValidJson<VIPCardRequestEntity>(in_strRequest, out stRequest))
                return new ReplyEntity { Code = ReplyCode.Fail, Data = "数据结构错误" };

            if (stRequest.Vips == null)
                return new ReplyEntity { Code = ReplyCode.Fail, Data = "请求参数错误" };

            if (stRequest.Vips.Count == 0)
                return new ReplyEntity { Code = ReplyCode.Fail, Data = "会员数据为空" };

            // Collects the per-card rejections; a card missing from this list was written.
            List<VIPCardResposeEntity> lstFaild = new List<VIPCardResposeEntity>();
            // One transaction spans the whole batch. Per-card errors, including exceptions thrown
            // while writing a card, are caught inside the loop. They only add an entry to
            // lstFaild, and the batch is still committed.
            m_dbHelper.BeginTransaction();
            try
            {
                foreach (var stVip in stRequest.Vips)
                {
                    //做数据完整性校验
                    string strError = CheckVipIntegrity(stVip, in_bUpdate);
                    // Validation may also change stVip: it sets TCardID from the referrer card and
                    // fills BranchID from the shop when BranchID is empty. UploadVipCard and the
                    // write methods rely on those values.
                    if (!string.IsNullOrEmpty(strError))
                    {
                        lstFaild.Add(new VIPCardResposeEntity { CardNo = stVip.CardNo, Error = strError });
                        continue;
                    }
                    // An exception from writing one card becomes that card's error text through
                    // ex.Message, so the remaining cards are still processed.
                    try
                    {
                        strError = UploadVipCard(stVip, in_bUpdate);
                    }
                    catch (Exception ex)
                    {
                        strError = ex.Message;
                    }
                    if (!string.IsNullOrEmpty(strError))
                        lstFaild.Add(new VIPCardResposeEntity { CardNo = stVip.CardNo, Error = strError });
                }
                // The commit happens even if every card failed, and the reply is still Succeed
                // with the failed list. Callers must read Data to learn what was stored. Example:
                // three cards, one of them with a duplicate number, give Succeed and one entry for
                // that card.
                m_dbHelper.Commit();
                return new ReplyEntity { Code = ReplyCode.Succeed, Data = new { Data = lstFaild } };
            }
            catch (Exception ex)
            {
                // Reached only by exceptions outside the per-card try, such as one from
                // CheckVipIntegrity's queries or from Commit itself. Everything written in the
                // batch is undone, and the reply is Error with the exception message.
                m_dbHelper.Rollback();
                return new ReplyEntity { Code = ReplyCode.Error, Data = ex.Message };
            }
        }

        /// <summary>
        /// 检验Vip卡信息
        /// </summary>
        /// <param name="in_stVip"></param>
        /// <returns></returns>
        private string CheckVipIntegrity(VIPCardEntity in_stVip, bool in_bUpdate)
        {
            // Returns an empty string when the card may be written, otherwise the message of the
            // first rule it breaks; checks run in a fixed order, so one error is reported per
            // card. Create mode (in_bUpdate false) needs a branch or shop, a holder name, a valid
            // card type and an unused card number. Update mode needs only a card number that
            // already exists, plus consistent branch and shop when given.
            string strSQL = string.Empty;
            object objValue = null;
            // A ShopID of 0 counts as missing. Example: an empty BranchID with ShopID 0 fails here
            // on create, while the same card passes on update.
            if (string.IsNullOrEmpty(in_stVip.BranchID) && (in_stVip.ShopID == null || in_stVip.ShopID == 0) && !in_bUpdate)
                return "机构与商店至少填写一个";
            if (string.IsNullOrEmpty(in_stVip.CardNo))
                return "会员卡号不能为空";
            if (string.IsNullOrEmpty(in_stVip.Cardholder) && !in_bUpdate)
                return "会员卡名称不能为空";

            // The referrer card is resolved only when creating. The cardid found is written into
            // TCardID, which CreateVipCard stores as VipRefID and uses to set ifstopvipref. No
            // matching card, or a cardid of 0 or less, is reported as a wrong referrer number.
            if (!string.IsNullOrEmpty(in_stVip.TCardNo) && !in_bUpdate)
            {
                strSQL = "select cardid from vipcards where cardno=@cardno";
                objValue = m_dbHelper.ExecuteScalar(strSQL, new List<DBParameter>
                {
                    new DBParameter{ Field="cardno",Value=in_stVip.TCardNo}
                });
                if (objValue != null && objValue != DBNull.Value && Convert.ToInt32(objValue) > 0)
                    in_stVip.TCardID = Convert.ToInt32(objValue);
                else
                    return "推荐人卡号错误";
            }
            string branChid = in_stVip.BranchID, strshopbranchid = null;

            // A given BranchID must exist in branch. The select top 1 1 query yields 1 when a row
            // is found and null otherwise.
            if (!string.IsNullOrEmpty(branChid))
            {
                strSQL = "select top 1 1 icount from branch where Branchid=@Branchid";
                objValue = m_dbHelper.ExecuteScalar(strSQL, new List<DBParameter>
                {
                    new DBParameter{ Field="Branchid",Value=in_stVip.BranchID}
                });
                if (objValue == null || objValue == DBNull.Value || Convert.ToInt32(objValue) != 1)
                    return "机构不存在";
            }
            // The shop lookup runs even when ShopID is null or a branch was given. No shop row, or
            // a shop with an empty branch, leaves strshopbranchid null.
            strSQL = "select Branchid from shop where ShopId=@ShopId";
            objValue = m_dbHelper.ExecuteScalar(strSQL, new List<DBParameter> {
                new DBParameter { Field = "ShopId", Value = in_stVip.ShopID } });
            if (objValue != null && objValue != DBNull.Value && !string.IsNullOrEmpty(objValue.ToString()))
                strshopbranchid = objValue.ToString();
            // A given branch must match the shop's branch. Example: BranchID "A" with a shop that
            // belongs to "B" fails, while BranchID "A" with no branch found for the shop passes.
            if (!string.IsNullOrEmpty(branChid) && !string.IsNullOrEmpty(strshopbranchid) && branChid != strshopbranchid)

                return "传入机构与商店所属机构不一致";
            // With no BranchID supplied, the shop's branch is copied onto the entity, so the write
            // that follows records it. If the shop has none, BranchID becomes null and
            // ModifyVipCard leaves HandOutDept alone.
            if (string.IsNullOrEmpty(branChid)) in_stVip.BranchID = strshopbranchid;

            if (!in_bUpdate)
            {
                // Type checks apply only when creating. The type must be positive, and its
                // vipcardtypes row must have isStop = 1, or the card is refused. On update, a
                // CardType is written without this check.
                if (in_stVip.CardType == null || in_stVip.CardType <= 0)
                    return "会员卡类型错误";
                strSQL = "select top 1 1 iCount from vipcardtypes where isStop = 1 and orderid=@orderid";
                objValue = m_dbHelper.ExecuteScalar(strSQL, new List<DBParameter>
                {
                    new DBParameter{ Field="orderid",Value=in_stVip.CardType}
                });
                if (objValue == null || objValue == DBNull.Value || Convert.ToInt32(objValue) != 1)
                    return "会员卡类型不存在或者被停用";
            }

            // The outcome of this existence test depends on the mode: create refuses a number that
            // exists, and update refuses one that does not.
            strSQL = "select top 1 1 icount from vipcards where cardno=@cardno";
            objValue = m_dbHelper.ExecuteScalar(strSQL, new List<DBParameter>
            {
                new DBParameter{ Field="cardno",Value=in_stVip.CardNo}
            });
            if (objValue != null && objValue != DBNull.Value && Convert.ToInt32(objValue) == 1)
            {
                if (!in_bUpdate)
                    return "会员卡号已经存在";
            }
            else
            {
                if (in_bUpdate)
                    return "会员卡号不存在";
            }


            // An empty string tells UploadVIPCard the card passed every rule.
            return string.Empty;
        }

        //会员密码编码与解码
        private string SysPassWord(string str, int encodeType = 1)
        {
            // A reversible character shift used for stored passwords. Mode 1 (the default) adds
            // each character's code to a key character picked by its position, subtracts 128 when
            // the sum passes 127, and wraps the result in '|' marks. Mode -1 strips the first and
            // last characters, subtracts the same key codes, and adds 128 when the difference is
            // negative. Null or empty input is returned unchanged in either mode.
            string s1 = "ChewgForfouInfoMatiograsp" + "Soraoubed", s3 = "";
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            else
            {
                if (encodeType == -1)
                {
                    // Decoding assumes the bar-wrapped form that encoding produces; the first and
                    // last characters are dropped whatever they are.
                    string strPwd = str.Substring(1, str.Length - 2);
                    for (int i = 0; i < strPwd.Length; i++)
                    {
                        // The key position is the index within the unwrapped text, matching the
                        // index used while encoding, so each character meets the same key
                        // character in both directions.
                        char v1 = strPwd[i], v2 = s1[i % (s1.Length + 1)];
                        int vp = (int)(v1) - (int)(v2);
                        if (vp < 0)
                        {
                            // Example: a character of code 100 paired with key code 90 was stored
                            // as 190 - 128 = 62. Here 62 - 90 = -28, and -28 + 128 = 100 restores
                            // it.
                            s3 += (char)(vp + 128);
                        }
                        else
                        {
                            s3 += (char)vp;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < str.Length; i++)
                    {
                        char v1 = str[i], v2 = s1[i % (s1.Length + 1)];
                        int vp = (int)(v1) + (int)(v2);
                        // Subtracting 128 folds sums above 127 back down. Example: 100 + 90 = 190
                        // is stored as 62.
                        if (vp > 127)
                        {
                            s3 += (char)(vp - 128);
                        }
                        else
                        {
                            s3 += (char)vp;
                        }
                    }
                    // The bars mark the encoded text and are what mode -1 removes.
                    s3 = "|" + s3 + "|";
                }
                return s3;
            }
        }
        /// <summary>
        /// 获取图片，下载指定url的图片数据
        /// </summary>
        /// <param name="in_strUrl"></param>
        /// <returns></returns>
        private byte[] FetchPhoto(string in_strUrl)
        {
            // Returns the image bytes, or null on any problem: an internal host, a status other
            // than 200, a body that is too large, or any exception such as a malformed URL, a DNS
            // failure or a WebException. UploadVipCard turns null into one error message for the
            // card.
            try
            {
                // Photos come from public addresses only: a host on this machine or the local
                // network is refused, and a redirect is not followed to one.
                if (Dns.GetHostAddresses(new Uri(in_strUrl).DnsSafeHost).Any(IsInternalAddress))
                    return null;
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(in_strUrl);
                // With redirects off, a 3xx reply comes back as the response itself and is refused
                // by the status check below.
                request.AllowAutoRedirect = false;
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/67.0.3396.99 Safari/537.36";
                request.Accept = "image/webp,image/apng,image/*,*/*;q=0.8";
                request.Accept = "zh-CN,zh;q=0.9,en;q=0.8,zh-TW;q=0.7";
                request.Method = "GET";
                // GetResponse throws a WebException for 4xx and 5xx replies, and the catch below
                // turns it into null.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode != HttpStatusCode.OK) return null;
                // ContentLength is -1 when the server sends no length. Since -1 / 1048576 is 0,
                // such replies pass here and are limited by the check inside the read loop.
                long contentLength = response.ContentLength;
                // Integer division counts whole mebibytes, so the reply is refused once the
                // declared length divided by 1,048,576 is more than 2.
                if (contentLength / (1024 * 1024) > 2) return null;
                // Reads in 20,480-byte chunks into a MemoryStream until Read returns 0.
                byte[] buffer = new byte[20480];
                using (Stream stream = response.GetResponseStream())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        while (true)
                        {
                            int size = stream.Read(buffer, 0, buffer.Length);
                            if (size <= 0)
                            {
                                break;
                            }
                            ms.Write(buffer, 0, size);
                            // Checking again after each chunk stops a body with no Content-Length,
                            // or an understated one, once it grows past the limit. Returning
                            // inside the using blocks still disposes both streams.
                            if (ms.Length / (1024 * 1024) > 2) return null;
                        }
                        // The whole body comes back as one array, which UploadVipCard stores in
                        // VipCardsGraph.Graph.
                        return ms.ToArray();
                    }
                }
            }
            catch (Exception)
            { }
            return null;
        }
        /// <summary>
        /// Loopback, private, shared, link-local and unspecified addresses, IPv4 or IPv6.
        /// </summary>
        private static bool IsInternalAddress(IPAddress in_ip)
        {
            if (in_ip.IsIPv4MappedToIPv6)
                in_ip = in_ip.MapToIPv4();
            byte[] b = in_ip.GetAddressBytes();
            // The IPv6 test covers loopback ::1, link-local fe80::/10, site-local fec0::/10,
            // unique-local fc00::/7 (the first byte masked with 0xFE equals 0xFC) and the
            // unspecified address ::.
            if (in_ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                return IPAddress.IsLoopback(in_ip) || in_ip.IsIPv6LinkLocal || in_ip.IsIPv6SiteLocal || (b[0] & 0xFE) == 0xFC || in_ip.Equals(IPAddress.IPv6Any);
            return b[0] == 0 || b[0] == 10 || b[0] == 127 || (b[0] == 169 && b[1] == 254) || (b[0] == 172 && b[1] >= 16 && b[1] < 32)
                || (b[0] == 192 && b[1] == 168) || (b[0] == 100 && b[1] >= 64 && b[1] < 128);
        }
        /// <summary>
        /// 会员卡上传
        /// </summary>
        /// <param name="in_stVip"></param>
        /// <param name="in_bUpdate"></param>
        private string UploadVipCard(VIPCardEntity in_stVip, bool in_bUpdate)
        {

            //图片校验校验
            byte[] bPhoto = null;
            // The photo is fetched before any database write, so a bad URL or an oversized image
            // leaves the card untouched and becomes that card's error. An empty Photo skips photo
            // handling and keeps whatever image is already stored.
            if (!string.IsNullOrEmpty(in_stVip.Photo))
            {
                bPhoto = FetchPhoto(in_stVip.Photo);
                if (bPhoto == null)
                {
                    return "照片Url地址错误或者照片大小超过2MB";
                }
            }
            string strSQL = string.Empty;
            int iCardID = 0;
            if (in_bUpdate)
            {
                // In update mode, the internal cardid is looked up from the card number.
                // ModifyVipCard needs that key for its WHERE clause.
                strSQL = "select Cardid from vipcards where CardNo=@CardNo";
                var objVlue = m_dbHelper.ExecuteScalar(strSQL, new List<DBParameter>
                {
                    new DBParameter{ Field="CardNo",Value=in_stVip.CardNo}
                });
                if (objVlue != null && objVlue != DBNull.Value && Convert.ToInt32(objVlue) >= 0)
                    iCardID = Convert.ToInt32(objVlue);
                else
                    return "会员卡号不存在";
            }


            // An error from the create or modify step is returned before the photo is saved, so a
            // failed write stores no image.
            if (!in_bUpdate)
            {
                string strError = CreateVipCard(in_stVip);
                if (!string.IsNullOrEmpty(strError))
                    return strError;
            }
            else
            {
                string strError = ModifyVipCard(in_stVip, iCardID);
                if (!string.IsNullOrEmpty(strError))
                    return strError;
            }

            #region  处理图片
            // Photos are replaced, not added: the VipCardsGraph rows for the card number are
            // deleted and one new row is inserted, within the same batch transaction.
            if (bPhoto != null)
            {
                strSQL = "delete  from  VipCardsGraph  where cardno=@cardno";
                m_dbHelper.ExecuteNonQuery(strSQL, new List<DBParameter>  //删除卡号对应的图片
                {
                    new DBParameter{ Field="cardno",Value=in_stVip.CardNo}
                });
                //保存卡号对应的图片
                strSQL = "insert into VipCardsGraph(CardNo,Graph) values(@CardNo,@Graph)";
                m_dbHelper.ExecuteNonQuery(strSQL, new List<DBParameter>
                    {
                        new DBParameter{ Field="CardNo",Value=in_stVip.CardNo},
                        new DBParameter{ Field="Graph",Value=bPhoto},
                    });
            }
            #endregion

            return string.Empty;
        }
        /// <summary>
        /// 修改会员卡
        /// </summary>
        /// <param name="in_stVip"></param>
        /// <param name="in_iCardID"></param>
        /// <returns></returns>
        private string ModifyVipCard(VIPCardEntity in_stVip, int in_iCardID)
        {
            // Builds an UPDATE that sets only the members that are not null, so a client can send
            // a partial card. The parameter list grows in step with the SET clauses, and each
            // clause ends in a comma that is trimmed afterward. Password, TCardNo and Photo are
            // not written here.
            List<DBParameter> lstPara = new List<DBParameter>();
            string strSQL = "update vipcards set ";
            // A new holder name also recomputes HolderPY from the name's pinyin initials under
            // GB2312, which keeps the two columns in step.
            if (in_stVip.Cardholder != null)
            {
                strSQL += "HolderName=@HolderName,HolderPY=@HolderPY,";////持卡人姓名
                lstPara.Add(new DBParameter { Field = "HolderName", Value = in_stVip.Cardholder });
                lstPara.Add(new DBParameter { Field = "HolderPY", Value = NPinyin.Pinyin.GetInitials(in_stVip.Cardholder, Encoding.GetEncoding("GB2312")) });
            }
            if (in_stVip.Phone != null)
            {
                strSQL += "HolderTel=@HolderTel,";////手机号码
                lstPara.Add(new DBParameter { Field = "HolderTel", Value = in_stVip.Phone });
            }
            if (in_stVip.DateOfBirth != null)
            {
                strSQL += "Birthday=@Birthday,";//生日
                lstPara.Add(new DBParameter { Field = "Birthday", Value = in_stVip.DateOfBirth });
            }
            if (in_stVip.CertNo != null)
            {
                strSQL += "HolderID=@HolderID,";////证件号码
                lstPara.Add(new DBParameter { Field = "HolderID", Value = in_stVip.CertNo });
            }
            if (in_stVip.IssueDate != null)
            {
                strSQL += "HandOutDate=@HandOutDate,";////发卡日期
                lstPara.Add(new DBParameter { Field = "HandOutDate", Value = in_stVip.IssueDate });
            }
            if (in_stVip.EMail != null)
            {
                strSQL += "Email=@Email,";////email
                lstPara.Add(new DBParameter { Field = "Email", Value = in_stVip.EMail });
            }
            if (in_stVip.Sex != null)
            {
                strSQL += "Sex=@Sex,";////会员性别
                // Sex 0 is stored as 女 and any other value as 男; the read queries map 女 back to 0
                // and everything else to 1.
                lstPara.Add(new DBParameter { Field = "Sex", Value = (in_stVip.Sex == 0 ? "女" : "男") });
            }
            if (in_stVip.Addr != null)
            {
                strSQL += "HolderAdd=@HolderAdd,";////会员地址
                lstPara.Add(new DBParameter { Field = "HolderAdd", Value = in_stVip.Addr });
            }
            if (in_stVip.WorkUnit != null)
            {
                strSQL += "Holderwork=@Holderwork,";////工作单位
                lstPara.Add(new DBParameter { Field = "Holderwork", Value = in_stVip.WorkUnit });
            }
            if (in_stVip.Remark != null)
            {
                strSQL += "Comment=@Comment,";////会员备注信息
                lstPara.Add(new DBParameter { Field = "Comment", Value = in_stVip.Remark });
            }
            if (in_stVip.ConsumeTotal != null)
            {
                strSQL += "AllConsume=@AllConsume,";//累计消费总额
                lstPara.Add(new DBParameter { Field = "AllConsume", Value = in_stVip.ConsumeTotal });
            }
            if (in_stVip.IntegralTotal != null)
            {
                strSQL += "AllIntegral=@AllIntegral,";//会员总积分
                lstPara.Add(new DBParameter { Field = "AllIntegral", Value = in_stVip.IntegralTotal });
            }
            // BranchID may have been filled from the shop by CheckVipIntegrity, and then
            // HandOutDept is set even though the client sent no branch.
            if (in_stVip.BranchID != null)
            {
                strSQL += "HandOutDept=@BranchID,";////会员发卡机构编号
                lstPara.Add(new DBParameter { Field = "BranchID", Value = in_stVip.BranchID });
            }
            // CardNo is non-empty after validation, so the card number is written back onto the
            // row found by cardid.
            if (in_stVip.CardNo != null)
            {
                strSQL += "CardNo=@CardNo,";////会员卡号
                lstPara.Add(new DBParameter { Field = "CardNo", Value = in_stVip.CardNo });
            }
            if (in_stVip.CardType != null)
            {
                strSQL += "CardTypeID=@Typeid,";////会员类型值
                lstPara.Add(new DBParameter { Field = "Typeid", Value = in_stVip.CardType });
            }
            if (in_stVip.State != null)
            {
                strSQL += "CardState=@State,";////会员状态
                lstPara.Add(new DBParameter { Field = "State", Value = in_stVip.State });
            }
            if (in_stVip.StoreValidDate != null)
            {
                strSQL += "savemoneyvaliddate=@validDate,";////存款有效日期
                lstPara.Add(new DBParameter { Field = "validDate", Value = in_stVip.StoreValidDate });
            }
            if (in_stVip.ShopID != null)
            {
                strSQL += "ShopID=@ShopID,";//会员发卡商店编号
                lstPara.Add(new DBParameter { Field = "ShopID", Value = in_stVip.ShopID });
            }
            if (in_stVip.Etypeid != null)
            {
                strSQL += "Etypeid=@Etypeid,";//推荐消费折扣
                lstPara.Add(new DBParameter { Field = "Etypeid", Value = in_stVip.Etypeid });
            }
            if (in_stVip.ComBrand != null)
            {
                strSQL += "commonbrand=@commonbrand,";//常穿带袜
                lstPara.Add(new DBParameter { Field = "commonbrand", Value = in_stVip.ComBrand });
            }
            if (in_stVip.ColorPref != null)
            {
                strSQL += "lovecolor=@lovecolor,";//爱好的颜色
                lstPara.Add(new DBParameter { Field = "lovecolor", Value = in_stVip.ColorPref });
            }
            if (in_stVip.Height != null)
            {
                strSQL += "mmheight=@mmheight,";//身高
                lstPara.Add(new DBParameter { Field = "mmheight", Value = in_stVip.Height });
            }
            if (in_stVip.Weight != null)
            {
                strSQL += "mmweight=@mmweight,";//体重
                lstPara.Add(new DBParameter { Field = "mmweight", Value = in_stVip.Weight });
            }
            if (in_stVip.Physique != null)
            {
                strSQL += "bodytype=@bodytype,";//体型
                lstPara.Add(new DBParameter { Field = "bodytype", Value = in_stVip.Physique });
            }
            if (in_stVip.Shophabits != null)
            {
                strSQL += "buytype=@buytype,";//购买喜好
                lstPara.Add(new DBParameter { Field = "buytype", Value = in_stVip.Shophabits });
            }
            if (in_stVip.ShopLevel != null)
            {
                strSQL += "saletype=@saletype,";//消费层次
                lstPara.Add(new DBParameter { Field = "saletype", Value = in_stVip.ShopLevel });
            }
            if (in_stVip.DueDate != null)
            {
                strSQL += "edd=@edd,";//预产期
                lstPara.Add(new DBParameter { Field = "edd", Value = in_stVip.DueDate });
            }
            if (in_stVip.Anaphylaxis != null)
            {
                strSQL += "guoming=@guoming,";//过敏源
                lstPara.Add(new DBParameter { Field = "guoming", Value = in_stVip.Anaphylaxis });
            }
            if (in_stVip.CoinPurse != null)
            {
                strSQL += "AllowdibsMoney=@AllowdibsMoney,";//钱包存款额度
                lstPara.Add(new DBParameter { Field = "AllowdibsMoney", Value = in_stVip.CoinPurse });
            }
            if (in_stVip.HangAcc != null)
            {
                strSQL += "AllowOwed=@AllowOwed,";//挂账额度
                lstPara.Add(new DBParameter { Field = "AllowOwed", Value = in_stVip.HangAcc });
            }

            // With no field to set, the method returns a message instead of running an empty SET
            // clause.
            if (lstPara.Count == 0)
                return "无需要更新的数据";

            // Example: with only Phone and Email given, the text ends
            // "HolderTel=@HolderTel,Email=@Email,". Trimming the comma and appending the WHERE
            // clause gives a valid statement keyed on cardid.
            strSQL = strSQL.TrimEnd(',');
            strSQL += " where cardid=@cardid";
            lstPara.Add(new DBParameter { Field = "cardid", Value = in_iCardID });
            m_dbHelper.ExecuteNonQuery(strSQL, lstPara);
            return string.Empty;
        }

        /// <summary>
        /// 新增会员卡
        /// </summary>
        /// <param name="in_stVip"></param>
        /// <returns></returns>
        private string CreateVipCard(VIPCardEntity in_stVip)
        {
            // Defaults applied here: an empty IssueDate becomes today as yyyy-MM-dd.
            // StoreValidDate feeds validDate, integralvaliddate and savemoneyvaliddate alike. A
            // null Sex is not 0 and so becomes 男. The password is encoded with SysPassWord mode 1.
            // ifstopvipref is 0 when a referrer was resolved and 1 otherwise. CardId is sent as 0,
            // and the placeholder members are sent as empty strings or 0.
            List<DBParameter> lstPara = new List<DBParameter>
            {
                    new DBParameter { Field = "CardId",Value = 0 },//会员编号
                    new DBParameter { Field = "HolderName",Value = in_stVip.Cardholder },//持卡人姓名
                    new DBParameter { Field = "HolderTel",Value = in_stVip.Phone },//手机号码
                    new DBParameter { Field = "Birthday",Value = in_stVip.DateOfBirth },//生日
                    new DBParameter { Field = "HolderID",Value = in_stVip.CertNo },//证件号码
                    new DBParameter { Field = "HandOutDate",Value = string.IsNullOrEmpty(in_stVip.IssueDate) ? DateTime.Now.ToString("yyyy-MM-dd") : in_stVip.IssueDate },//发卡日期
                    new DBParameter { Field = "Email",Value = in_stVip.EMail },//email
                    new DBParameter { Field = "sex",Value = (in_stVip.Sex == 0 ? "女" : "男") },//会员性别
                    new DBParameter { Field = "HolderAdd",Value = in_stVip.Addr },//会员地址
                    new DBParameter { Field = "Holderwork",Value = in_stVip.WorkUnit },//工作单位
                    new DBParameter { Field = "Comment",Value = in_stVip.Remark },//备注
                    new DBParameter { Field = "AllConsume",Value = in_stVip.ConsumeTotal },//累计消费总额
                    new DBParameter { Field = "AllIntegral",Value = in_stVip.IntegralTotal },//会员总积分
                    new DBParameter { Field = "isover",Value = 0 },//会员是否过期 (过期标志)
                    new DBParameter { Field = "PassWord",Value = SysPassWord(in_stVip.Password,1) },//会员密码
                    new DBParameter { Field = "BranchID",Value = in_stVip.BranchID },//会员发卡机构编号
                    new DBParameter { Field = "CardNo",Value = in_stVip.CardNo },//会员卡号

                    new DBParameter { Field = "Typeid",Value = in_stVip.CardType },//会员类型
                    new DBParameter { Field = "makeDate",Value =DateTime.Now.ToString("yyyy-MM-dd") },//发卡时间
                    new DBParameter { Field = "State",Value = in_stVip.State },//会员状态 ，1 正常 0 注销
                    new DBParameter { Field = "validDate",Value = in_stVip.StoreValidDate },//有效日期
                    new DBParameter { Field = "integralvaliddate",Value = in_stVip.StoreValidDate },//积分有效日期
                    new DBParameter { Field = "savemoneyvaliddate",Value = in_stVip.StoreValidDate },//存款有效日期
                    new DBParameter { Field = "LJXFJFJE",Value = 0 },//累计销售积分金额
                    new DBParameter { Field = "HolderPY",Value = NPinyin.Pinyin.GetInitials(in_stVip.Cardholder,Encoding.GetEncoding("GB2312"))},//持卡人拼音
                    new DBParameter { Field = "BirthType",Value = 0 },//0为阴历，1为阳历
                    new DBParameter { Field = "shopid",Value = in_stVip.ShopID },//发卡商店
                    new DBParameter { Field = "ifstopvipref",Value = in_stVip.TCardID > 0 ?  0 : 1},//VipRefID非空时，可冻结推荐人
                    new DBParameter { Field = "VipRefID",Value = in_stVip.TCardID },//推荐人，顾客推荐
                    new DBParameter { Field = "etypeid",Value = in_stVip.Etypeid},//推荐消费折扣

                    //会员下的宝宝扩展字，手机APP使用
                    new DBParameter { Field = "bbbirthday",Value = "" },//生日
                    new DBParameter { Field = "bbsex",Value = 0 },////性别 0：女宝宝 1：男宝宝
                    new DBParameter { Field = "bbfullname",Value = "" },//昵称
                    new DBParameter { Field = "name",Value = "" },//姓名
                    new DBParameter { Field = "shengxiao",Value = 0 },//生肖
                    new DBParameter { Field = "height",Value = 0 },//身高
                    new DBParameter { Field = "weight",Value = 0 },//体重
                    new DBParameter { Field = "milk",Value = "" },//奶粉
                    new DBParameter { Field = "diapers",Value = "" },//纸尿片

                    new DBParameter { Field = "commonbrand",Value = in_stVip.ComBrand },//常穿带袜(值)
                    new DBParameter { Field = "lovecolor",Value = in_stVip.ColorPref },//爱好的颜色(值)
                    new DBParameter { Field = "mmheight",Value = in_stVip.Height },//身高(值)
                    new DBParameter { Field = "mmweight",Value = in_stVip.Weight },//体重(值)
                    new DBParameter { Field = "bodytype",Value = in_stVip.Physique },//体型(值)
                    new DBParameter { Field = "buytype",Value = in_stVip.Shophabits },//购买喜好(值)
                    new DBParameter { Field = "saletype",Value = in_stVip.ShopLevel },//消费层次(值)
                    new DBParameter { Field = "edd",Value = in_stVip.DueDate },//预产期(值)
                    new DBParameter { Field = "guoming",Value = in_stVip.Anaphylaxis },//过敏源(值)
                    new DBParameter { Field = "ptypeids",Value = "" },
                    new DBParameter { Field = "days",Value = "" },
                    new DBParameter { Field = "memos",Value = ""},

                    new DBParameter { Field = "AllowdibsMoney",Value = in_stVip.CoinPurse },//钱包存款额度
                    new DBParameter { Field = "AllowOwed",Value = in_stVip.HangAcc },//挂账额度
                    new DBParameter { Field = "Pos",Value = 0 },//1.POS打印
                    new DBParameter { Field = "ret",Value = 0 ,Action = ParameterDirection.ReturnValue}//返回值,卡号重复返回-9，写入错误为-2，其他为其他标记
            };
            // The return-value parameter object is kept before the call, and its OutValue is read
            // afterward whatever the list passed by ref refers to then.
            var tempPara = lstPara[lstPara.Count - 1];
            // The stored procedure writes the card and reports its outcome only through the return
            // value.
            m_dbHelper.ExecuteProcedure("FN_FZSetVipCard", ref lstPara);
            int icode = Convert.ToInt32(tempPara.OutValue);
            // -9 means the card number already exists and -2 a failed write; any other value,
            // including 0, counts as success.
            if (icode == -9)
            {
                return "卡号重复，请重新输入";
            }
            else if (icode == -2)
            {
                return "写入错误，请重试";
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取会员列表
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity VIPMemberList(string in_strRequest)
        {
            // Returns a paged list of the cards whose UpdateTag is above the caller's Version. The
            // count query also returns the highest UpdateTag among those rows. The reply passes it
            // back, so the next call can ask only for later changes.
            VIPMemberRequestEntity stRequest = null;
            if (!ValidJson<VIPMemberRequestEntity>(in_strRequest, out stRequest))
                return new ReplyEntity { Code = ReplyCode.Fail, Data = "数据结构错误" };
            ReplyEntity stReply = new ReplyEntity { Code = ReplyCode.Succeed };
            int iCount = 0;
            int iUpdateTag = stRequest.Version;
            // Version is numeric and is concatenated into the filter text. The count and the page
            // query share this filter, so they see the same set of rows.
            string strQuery = "  UpdateTag > " + stRequest.Version;
            string strSQL = "select count(*) Total,isnull(MAX(UpdateTag),0) UpdateTag from vipcards where " + strQuery;
            // The aggregate query returns one row, and the Rows check keeps the defaults if it
            // does not.
            var dataTable = m_dbHelper.Query(strSQL);
            if (dataTable.Rows.Count > 0)
            {
                iCount = Convert.ToInt32(dataTable.Rows[0]["Total"]);
                iUpdateTag = Convert.ToInt32(dataTable.Rows[0]["UpdateTag"]);
                // isnull(MAX(UpdateTag),0) yields 0 when no row matches, and the caller's own
                // Version is kept instead. Example: Version 500 with no newer rows returns
                // UpdateTag 500.
                if (iUpdateTag == 0)
                    iUpdateTag = stRequest.Version;
            }
            // An empty result still echoes the request's Page and Size, with TotalPage 0 and an
            // empty array.
            if (iCount == 0)
            {
                stReply.Data = new
                    {
                        Total = iCount,
                        TotalPage = 0,
                        Page = stRequest.Page,
                        Size = stRequest.Size,
                        UpdateTag = iUpdateTag,
                        Data = new ArrayList()
                    };

                return stReply;
            }
            else
            {
                // Ceiling division: 105 cards with Size 50 give 2 + 1 = 3 pages.
                int iTotalPage = iCount / stRequest.Size + (iCount % stRequest.Size == 0 ? 0 : 1);
                // Page is 1-based. The filter keeps row numbers above (Page-1)*Size and up to
                // Page*Size, so endIndex is the lower bound and startFrom the upper. Example: Page
                // 2 with Size 50 selects rows 51 to 100.
                int startFrom = stRequest.Page * stRequest.Size;
                int endIndex = (stRequest.Page - 1) * stRequest.Size;
                // Rows are numbered by CardID within the UpdateTag filter, and the outer query
                // takes the page slice, with top {0} capping it at Size. The aliases match the
                // names VipDataToList expects. Sex maps 女 to 0 and any other text to 1, and
                // TCardNo is looked up through VipRefID.
                strSQL = @"select top {0}  * from  (select row_number() over(order by CardID) as rownumber
                        ,HandOutDept BranchID
                        ,shopid ShopID
                        ,SaveMoneyValidDate StoreValidDate
                        ,cardno CardNo
                        ,[PassWord] [Password]
                        ,CardTypeID CardType
                        ,(select v.cardno from vipcards v where v.cardid=vipcards.VipRefID) TCardNo
                        ,AllowdibsMoney CoinPurse
                        ,AllowOwed HangAcc
                        ,HolderName Cardholder
                        ,(case Sex when '女' then 0 else 1 end) Sex
                        ,HolderTel Phone
                        ,HolderID CertNo
                        ,HandOutDate IssueDate
                        ,mmheight Height
                        ,mmweight Weight
                        ,commonbrand ComBrand
                        ,lovecolor ColorPref
                        ,bodytype Physique
                        ,buytype Shophabits
                        ,saletype ShopLevel
                        ,edd DueDate
                        ,guoming Anaphylaxis
                        ,Birthday DateOfBirth
                        ,Email EMail
                        ,HolderAdd Addr
                        ,Holderwork WorkUnit
                        ,AllConsume ConsumeTotal
                        ,AllIntegral IntegralTotal
                        ,'' Photo
                        ,Comment Remark
                        ,CardState [State] 
                          from  vipcards where  " + strQuery + @")  a  where  rownumber   > {1} and rownumber<= {2}  ";
                // string.Format puts Size into {0}, the lower bound into {1} and the upper bound
                // into {2}. Every inserted value is numeric, so no parameters are passed.
                var data = VipDataToList(string.Format(strSQL, stRequest.Size, endIndex, startFrom), null);

                var reslutData = new
                    {
                        Total = iCount,
                        TotalPage = iTotalPage,
                        Page = stRequest.Page,
                        Size = stRequest.Size,
                        UpdateTag = iUpdateTag,
                        Data = data
                    };
                stReply.Data = reslutData;
                return stReply;
            }
        }

        /// <summary>
        /// 查询会员卡
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity QueryVIPCard(string in_strRequest)
        {
            // Searches cards by substring on any mix of holder name, card number, certificate
            // number and phone. At least one of them must be non-empty, or the request fails
            // before any query runs.
            QueryVIPRequestEntity stRequest = null;
            if (!ValidJson<QueryVIPRequestEntity>(in_strRequest, out stRequest))
                return new ReplyEntity { Code = ReplyCode.Fail, Data = "数据结构错误" };
            if (string.IsNullOrEmpty(stRequest.CardNo) &&
                string.IsNullOrEmpty(stRequest.Cardholder) &&
                string.IsNullOrEmpty(stRequest.CertNo) &&
                string.IsNullOrEmpty(stRequest.Phone))
                return new ReplyEntity { Code = ReplyCode.Fail, Data = "查询条件错误" };
            List<DBParameter> lstPara = new List<DBParameter>();
            // The 1=1 seed lets each criterion be appended as " and ...", so the criteria combine
            // with AND. Each value is bound as a parameter and wrapped in % inside SQL. Example:
            // Phone "138" alone matches every card whose HolderTel contains 138.
            string strQuite = "  1=1 ";
            if (!string.IsNullOrEmpty(stRequest.Cardholder))
            {
                strQuite += " and HolderName like '%'+@HolderName+'%' ";
                lstPara.Add(new DBParameter { Field = "HolderName", Value = stRequest.Cardholder });
            }
            if (!string.IsNullOrEmpty(stRequest.CardNo))
            {
                strQuite += " and CardNo like '%'+@CardNo+'%' ";
                lstPara.Add(new DBParameter { Field = "CardNo", Value = stRequest.CardNo });
            }
            if (!string.IsNullOrEmpty(stRequest.CertNo))
            {
                strQuite += " and HolderID like '%'+@CertNo+'%' ";
                lstPara.Add(new DBParameter { Field = "CertNo", Value = stRequest.CertNo });
            }
            if (!string.IsNullOrEmpty(stRequest.Phone))
            {
                strQuite += " and HolderTel like '%'+@Phone+'%' ";
                lstPara.Add(new DBParameter { Field = "Phone", Value = stRequest.Phone });
            }
            // Uses the same aliases as the paged list so VipDataToList can map both. There is no
            // paging or row limit, so every match is returned.
            string strSQL = @"select HandOutDept BranchID
                        ,shopid ShopID
                        ,SaveMoneyValidDate StoreValidDate
                        ,cardno CardNo
                        ,[PassWord] [Password]
                        ,CardTypeID CardType
                        ,(select v.cardno from vipcards v where v.cardid=vipcards.VipRefID) TCardNo
                        ,AllowdibsMoney CoinPurse
                        ,AllowOwed HangAcc
                        ,HolderName Cardholder
                        ,(case Sex when '女' then 0 else 1 end) Sex
                        ,HolderTel Phone
                        ,HolderID CertNo
                        ,HandOutDate IssueDate
                        ,mmheight Height
                        ,mmweight Weight
                        ,commonbrand ComBrand
                        ,lovecolor ColorPref
                        ,bodytype Physique
                        ,buytype Shophabits
                        ,saletype ShopLevel
                        ,edd DueDate
                        ,guoming Anaphylaxis
                        ,Birthday DateOfBirth
                        ,Email EMail
                        ,HolderAdd Addr
                        ,Holderwork WorkUnit
                        ,AllConsume ConsumeTotal
                        ,AllIntegral IntegralTotal
                        ,'' Photo
                        ,Comment Remark
                        ,CardState [State] 
                          from  vipcards where " + strQuite;
            var data = VipDataToList(strSQL, lstPara);

            // The reply has the shape { Data: [...] }, the same as VIPTypeList.
            var stData = new { Data = data };
            ReplyEntity stReply = new ReplyEntity { Code = ReplyCode.Succeed, Data = stData };
            return stReply;
        }

        /// <summary>
        /// Maps a result set into VIPCardEntity objects by column alias and is shared by
        /// VIPMemberList and QueryVIPCard; in_lstPara is null when the SQL has no parameters. An
        /// alias missing from the switch, such as the empty Photo column, sets nothing.
        /// </summary>
        private List<VIPCardEntity> VipDataToList(string in_strSQL, List<DBParameter> in_lstPara)
        {
            return m_dbHelper.Query<VIPCardEntity>(in_strSQL,
                (dataReader, entity, field, i) =>
                {
                    switch (field)
                    {
                        case "BranchID": entity.BranchID = dataReader.GetString(i); break;
                        case "ShopID": entity.ShopID = dataReader.GetInt32(i); break;
                        case "StoreValidDate": entity.StoreValidDate = dataReader.GetString(i); break;
                        // Photo is rebuilt from the database instance's Website base and the card
                        // number. DateTime.Now.Ticks makes each returned URL differ between calls.
                        case "CardNo":
                            entity.CardNo = dataReader.GetString(i);
                            entity.Photo = m_stDBInstance.Website + "Base/GoodsImage.gspx?ptypeid=" + entity.CardNo + "&style=vipcards&temp=" + DateTime.Now.Ticks;
                            break;
                        // Stored passwords are decoded with SysPassWord mode -1, so the reply
                        // carries the text as it was before CreateVipCard encoded it.
                        case "Password": entity.Password = SysPassWord(dataReader.GetString(i), -1); break;
                        case "CardType": entity.CardType = dataReader.GetInt32(i); break;
                        case "TCardNo": entity.TCardNo = dataReader.GetString(i); break;
                        case "CoinPurse": entity.CoinPurse = dataReader.GetInt32(i); break;
                        case "HangAcc": entity.HangAcc = dataReader.GetInt32(i); break;
                        case "Cardholder": entity.Cardholder = dataReader.GetString(i); break;
                        // Sex arrives as 0 or 1 from the SQL case expression, not as the stored
                        // text.
                        case "Sex": entity.Sex = dataReader.GetInt32(i); break;
                        case "Phone": entity.Phone = dataReader.GetString(i); break;
                        case "CertNo": entity.CertNo = dataReader.GetString(i); break;
                        case "IssueDate": entity.IssueDate = dataReader.GetString(i); break;
                        case "Height": entity.Height = dataReader.GetDecimal(i); break;
                        case "Weight": entity.Weight = dataReader.GetDecimal(i); break;
                        case "ComBrand": entity.ComBrand = dataReader.GetString(i); break;
                        case "ColorPref": entity.ColorPref = dataReader.GetString(i); break;
                        case "Physique": entity.Physique = dataReader.GetString(i); break;
                        case "Shophabits": entity.Shophabits = dataReader.GetString(i); break;
                        case "ShopLevel": entity.ShopLevel = dataReader.GetInt32(i); break;
                        case "DueDate": entity.DueDate = dataReader.GetString(i); break;
                        case "Anaphylaxis": entity.Anaphylaxis = dataReader.GetString(i); break;
                        case "DateOfBirth": entity.DateOfBirth = dataReader.GetString(i); break;
                        case "EMail": entity.EMail = dataReader.GetString(i); break;
                        case "Addr": entity.Addr = dataReader.GetString(i); break;
                        case "WorkUnit": entity.WorkUnit = dataReader.GetString(i); break;
                        case "ConsumeTotal": entity.ConsumeTotal = dataReader.GetDecimal(i); break;
                        case "IntegralTotal": entity.IntegralTotal = dataReader.GetDecimal(i); break;
                        case "Remark": entity.Remark = dataReader.GetString(i); break;
                        // CardState is read with GetInt16, which expects a 16-bit integer column;
                        // each other read likewise needs the column type its Get call names.
                        case "State": entity.State = dataReader.GetInt16(i); break;
                    }
                }, in_lstPara);
        }
    }
}
