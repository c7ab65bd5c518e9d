/*
 * Turns API requests into ERP bills and back. It lists audited or draft bills in a date range that
 * the current account secret has not yet marked as downloaded, records downloaded codes, creates
 * goods bills from JSON orders, and tallies bills that already exist as drafts. Most public entry
 * points parse the request with Commonfun.ValidJson and answer Code 8 when that fails, then pass a
 * numeric bill type (vchtype) to a shared worker that picks table names, operation ids and bill
 * classes. Creating a bill runs SaveOrderDraft, an optional SetGoodNumber, SaveBillInOrOut and
 * SaveBillAllTally between one BeginTransaction and Commit per order, and rolls back at the first
 * failure. Tallying reloads the saved draft rows and runs only the stock and finance steps. All
 * SQL goes through the inherited m_dbHelper, and request text reaches the SQL strings through
 * SqlText and SqlNumber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CommunicationLib.Entitys;
using EvdaTra.Common;
using EvdaTra.DB;
using EvdaTra.Entitys;
using EvdaTra.Vch;

namespace EvdaTra.Logic
{
    /// <summary>
    /// 订单处理类
    /// </summary>
    public class OrderLogic : BaseLogic
    {
        private ExternalAPIConfigEntity m_stBranchid;
        private ExternalAPIConfigEntity m_stEtypeid;
        private ExternalAPIConfigEntity m_stBtypejz;
        private ExternalAPIConfigEntity m_stBankatype;
        private ExternalAPIConfigEntity m_stKtypeid;
        private static object m_lockObject = new object();

        /// <summary>  /// 订单处理类  /// </summary>
        /// <param name="connectionStr"></param>
        public OrderLogic(string connectionStr) : base(connectionStr) { }
        #region 下载单据类

        /// <summary>
        /// 按批号或有效期为单据明细分配另存货
        /// </summary>
        /// <param name="vchtype"></param>
        /// <param name="vchcode"></param>
        private void SetGoodNumber(string vchtype, string vchcode)
        {
            // Resolve the bill's line table and size-row table from vchtype. They fill
            // placeholders {1} and {2} of the update below, and {0} is the bill code.
            string strTableData = Vch.VchServiceUtils_VchSet.GetTableName_DlyData(vchtype);
            string strTableDetail = Vch.VchServiceUtils_VchSet.GetTableName_DlyDataDetail(vchtype);
            // posMode is a single system setting in sysdata. It decides whether stock batches are
            // chosen by batch order or by expiry date when a new bill's size rows are filled in.
            string strSQL = "SELECT subvalue FROM sysdata WHERE SubName='posMode'";
            string strPosMode = "";
            DataTable dtPosMode = m_dbHelper.Query(strSQL, (List<DBParameter>)null);
            // When there is no row, or the value is NULL, strPosMode stays empty. That falls into
            // the final else, so the bill is left as saved.
            if (dtPosMode.Rows.Count > 0 && dtPosMode.Rows[0][0] != DBNull.Value)
            {
                strPosMode = dtPosMode.Rows[0][0].ToString();
            }
            // Mode "1" picks by batch order. The CTE groups GoodsNumberstockdetail rows for each
            // product, warehouse, orderid, color and size found on this bill and keeps the
            // smallest numberorder. The UPDATE then copies goodsnumber, validDate and NumberOrder
            // from the stock row at that order onto each matching size row, but only if that row
            // has qty above 0. Example: rows with numberorder 3 and 5, both with qty 2, give the
            // line the batch of row 3. Mode "2" works the same way using the earliest validdate.
            if (strPosMode == "1")
            {
                //按批号顺序
                strSQL = "WITH GoodsPtype AS ( " +
                    " SELECT a.Ptypeid,a.ktypeid,a.orderid,a.colorid,a.sizeid,MIN(a.numberorder) AS numberorder " +
                    " FROM dbo.GoodsNumberstockdetail a " +
                    " INNER JOIN {1} c ON a.PtypeId=c.PtypeId AND a.KtypeId=c.ktypeid " +
                    " INNER JOIN {2} d ON c.dlyorder=c.dlyorder AND c.vchcode=d.vchcode " +
                    " WHERE c.vchcode='{0}' AND a.sizeid=d.sizeid AND a.Colorid=d.colorid " +
                    " GROUP BY a.Ptypeid,a.ktypeid,a.orderid,a.colorid,a.sizeid " +
                    " ) " +
                    " UPDATE a " +
                    " SET a.goodsnumber=c.goodsnumber,a.validDate=c.validDate,a.NumberOrder=c.NumberOrder " +
                    " from {2} a " +
                    " INNER JOIN {1} b on a.vchcode=b.vchcode AND a.dlyorder=b.dlyorder AND a.usedtype=b.usedtype " +
                    " INNER JOIN " +
                    " (SELECT b.*  FROM GoodsPtype g " +
                    " INNER JOIN dbo.GoodsNumberstockdetail b " +
                    " ON g.ptypeid=b.ptypeid AND g.ktypeid=b.ktypeid AND g.colorid=b.colorid " +
                    " AND g.sizeid=b.sizeid AND g.numberorder=b.NumberOrder AND b.qty>0) c " +
                    " ON b.ptypeid=c.ptypeid  AND a.colorid=c.colorid AND a.sizeid=c.sizeid " +
                    " WHERE b.vchcode={0}";
            }
            else if (strPosMode == "2")
            {
                //按有效期
                strSQL = "WITH GoodsPtype AS ( " +
                    " SELECT a.Ptypeid,a.ktypeid,a.orderid,a.colorid,a.sizeid,MIN(a.validdate) AS validdate " +
                    " FROM dbo.GoodsNumberstockdetail a " +
                    " INNER JOIN {1} c ON a.PtypeId=c.PtypeId AND a.KtypeId=c.ktypeid " +
                    " INNER JOIN {2} d ON c.dlyorder=c.dlyorder AND c.vchcode=d.vchcode " +
                    " WHERE c.vchcode={0} AND a.sizeid=d.sizeid AND a.Colorid=d.colorid " +
                    " GROUP BY a.Ptypeid,a.ktypeid,a.orderid,a.colorid,a.sizeid " +
                    " ) " +
                    " UPDATE a " +
                    " SET a.goodsnumber=c.goodsnumber,a.validDate=c.validDate,a.NumberOrder=c.NumberOrder " +
                    " from {2} a " +
                    " INNER JOIN {1} b on a.vchcode=b.vchcode AND a.dlyorder=b.dlyorder AND a.usedtype=b.usedtype " +
                    " INNER JOIN " +
                    " (SELECT b.*  FROM GoodsPtype g " +
                    " INNER JOIN dbo.GoodsNumberstockdetail b " +
                    " ON g.ptypeid=b.ptypeid AND g.ktypeid=b.ktypeid AND g.colorid=b.colorid " +
                    " AND g.sizeid=b.sizeid AND g.validdate=b.validdate AND b.qty>0) c " +
                    " ON b.ptypeid=c.ptypeid  AND a.colorid=c.colorid AND a.sizeid=c.sizeid " +
                    " WHERE b.vchcode={0}";
            }
            else
            {
                // Any posMode other than "1" or "2" means no batch assignment, and the method ends
                // without running SQL.
                return;
            }
            // Both the line and size-row tables are named for this bill's vchtype. The bill code
            // is placed into the statement as text, and callers pass the generated numeric
            // vchcode.
            m_dbHelper.ExecuteNonQuery(string.Format(strSQL, vchcode, strTableData, strTableDetail), null);
        }

        /// <summary>
        /// 获取门店可以或者租户对订单类型发货类型的配置
        /// </summary>
        /// <param name="vchType"></param>
        /// <param name="BranchId"></param>
        /// <param name="dbHelper"></param>
        /// <returns></returns>
        public Hashtable GetEveryConfigureByBranch(string vchType, string BranchId, IDBHelper dbHelper)
        {
            // Collects three settings for a bill type and branch into one Hashtable.
            // operationConfig holds the page options, billSourceConfig the bill types this type
            // can be built from, and billTargetConfig the types it can be turned into. The three
            // bill-creation paths copy all three into hashData before building the bill object.
            Hashtable hashReturn = new Hashtable();
            // op is only used for the GetBranchParams call after the defaults block.
            Vch.OperationConfigService op = new Vch.OperationConfigService();
            int billType = 0;
            Hashtable hash = new Hashtable();
            // Each key below is a page option name with default 0. The table goes to
            // GetBranchParams together with the bill's operation type and the branch, and the
            // result becomes operationConfig.
            hash.Add("rdoList", 0);/* user can use it to filter bill*/
            hash.Add("cboQuickPrint", 0);/*check print after save when in cash posmode*/
            hash.Add("cboPrintAfterPost", 0);/*print after save*/
            hash.Add("cboPriceTrack", 0);/*update price book during save*/
            hash.Add("cboGZSDJRQBXYDQRQXT", 0);    /*公众号单据不能大于当前系统日期*/
            hash.Add("cboCanPrintAfterPost", 0);	/*允许审核后打印单据*/
            hash.Add("cboNullSizePrint", 0);	/*打印空白码*/
            hash.Add("MoreUnallowedSave", 0);/*超额禁止保存*/
            hash.Add("LessUnallowedSave", 0);/*欠货禁止保存*/
            hash.Add("cboPtypeStock", 0);	/*商品库存检查*/
            //通过单据类型获取页面操作配置
            billType = Vch.VchServiceUtils_VchSet.GetOperationType(vchType);
            // The operation settings use the full BranchId, unlike the two flow lookups below,
            // which may use a shortened id.
            Hashtable operationConfig = op.GetBranchParams(dbHelper, billType, hash, BranchId);
            //获取单据来源类型
            List<Hashtable> billSourceConfig = new List<Hashtable>();
            // Every branch id that starts with "00001" reads the flow rows stored under "00001".
            // For example "0000103" and "00001" share one configuration, while "00002" reads its
            // own. The id is escaped with SqlText, but vchType is inserted unquoted, so it has to
            // be a plain number.
            string bid = BranchId.StartsWith("00001") ? "00001" : BranchId;
            // Source types are BillFlowConfig rows whose Vchtype is this bill type. Each returns
            // its EnVchtype (renamed vchtype) with the name from VchType, limited to rows marked
            // IfInclude or IfMust.
            billSourceConfig = dbHelper.Select(string.Format("SELECT envchtype as vchtype,name FROM dbo.BillFlowConfig A INNER JOIN dbo.VchType B ON A.EnVchtype = B.Vchtype WHERE A.Branchid = '{0}' AND A.Vchtype = {1} AND (A.IfInclude = 1 OR A.IfMust = 1)", SqlText(bid), vchType), null);
            //获取单据转单类型
            List<Hashtable> billTargetConfig = new List<Hashtable>();
            // The target lookup applies the same "00001" prefix rule again.
            bid = BranchId.StartsWith("00001") ? "00001" : BranchId;
            // Target types mirror the source query. They are rows whose EnVchtype is this bill
            // type, returning their Vchtype and name with the same IfInclude/IfMust filter.
            billTargetConfig = dbHelper.Select(string.Format("SELECT a.vchtype,name FROM dbo.BillFlowConfig A INNER JOIN dbo.VchType B ON A.Vchtype = B.Vchtype WHERE A.Branchid = '{0}' AND A.EnVchtype = {1} AND (A.IfInclude = 1 OR A.IfMust = 1)", SqlText(bid), vchType), null);
            // Callers read these three keys with GetValue<Hashtable> and GetValue<IList>, so the
            // key names and value types must stay as written.
            hashReturn["operationConfig"] = operationConfig;
            hashReturn["billSourceConfig"] = billSourceConfig;
            hashReturn["billTargetConfig"] = billTargetConfig;
            return hashReturn;
        }

        /// <summary>
        /// 保存草稿订单 可以传入IBillDataTool  或者 只传入table数据
        /// </summary>
        /// <returns></returns>
        /// <param name="Vchtype">Vchtype.</param>
		/// <param name="etypeid"></param>
		/// <param name="in_billData"></param>
        /// <param name="tvpBill"></param>
        /// <param name="tvpBillData"></param>
        /// <param name="tvpBillDataDetail"></param>
        /// <param name="tvpMoneyBillA"></param>
        /// <param name="tvpPtypeUniqueCode"></param>
        /// <param name="tvpCarriageBill"></param>
        private Hashtable SaveOrderDraft(string Vchtype, string etypeid, IBillDataTool in_billData = null, DataTable tvpBill = null, DataTable tvpBillData = null,
            DataTable tvpBillDataDetail = null, DataTable tvpMoneyBillA = null, DataTable tvpPtypeUniqueCode = null, DataTable tvpCarriageBill = null)
        {
            // Writes the whole bill through the SaveAllBill procedure: header, lines, size rows,
            // money rows, unique codes and carriage rows. It returns status 1 on success, or 0
            // with msg. It is always the first save step when a bill is created.
            Hashtable hashReturn = new Hashtable();
            hashReturn["status"] = 1;
            // When a bill data object is given, its six tables replace any table arguments.
            // Callers therefore pass either the object or the separate tables.
            if (in_billData != null)
            {
                tvpBill = in_billData.tvpBill;
                tvpBillData = in_billData.tvpBillData;
                tvpBillDataDetail = in_billData.tvpBillDataDetail;
                tvpMoneyBillA = in_billData.tvpMoneyBillA;
                tvpPtypeUniqueCode = in_billData.tvpPtypeUniqueCode;
                tvpCarriageBill = in_billData.tvpCarriageBill;
            }
            List<DBParameter> parameters = new List<DBParameter>();
            // Each table goes as a structured (table-valued) parameter. The names here must match
            // the parameter names SaveAllBill declares.
            parameters.Add(new DBParameter("tvpBill", tvpBill, System.Data.ParameterDirection.Input, SqlDbType.Structured));
            parameters.Add(new DBParameter("tvpBillData", tvpBillData, System.Data.ParameterDirection.Input, SqlDbType.Structured));
            parameters.Add(new DBParameter("tvpBillDataDetail", tvpBillDataDetail, System.Data.ParameterDirection.Input, SqlDbType.Structured));
            parameters.Add(new DBParameter("tvpMoneyBillA", tvpMoneyBillA, System.Data.ParameterDirection.Input, SqlDbType.Structured));
            parameters.Add(new DBParameter("tvpPtypeUniqueCode", tvpPtypeUniqueCode, System.Data.ParameterDirection.Input, SqlDbType.Structured));
            parameters.Add(new DBParameter("tvpCarriageBill", tvpCarriageBill, System.Data.ParameterDirection.Input, SqlDbType.Structured));
            parameters.Add(new DBParameter("Operator", etypeid, ParameterDirection.Input));//操作员typeid
            // TbName is the header table that GetTableName_DlyNdx returns for this vchtype. This
            // tells the procedure which header table the bill goes into.
            parameters.Add(new DBParameter("TbName", Vch.VchServiceUtils_VchSet.GetTableName_DlyNdx(Vchtype), ParameterDirection.Input));
            // SaveAllBill's return code comes back in ret.OutValue after the call, and a negative
            // value means failure.
            DBParameter ret = new DBParameter("ret", 0, ParameterDirection.ReturnValue);
            parameters.Add(ret);
            DataTable dataTable = m_dbHelper.ExecuteOutputTableProcedure("SaveAllBill", ref parameters);
            int val = System.Convert.ToInt32(ret.OutValue);
            // On failure, the first row of the returned table carries the text in column
            // ErrorMessage. If no row comes back, Rows[0] throws, and the exception reaches the
            // caller's catch block.
            if (val < 0)
            {
                hashReturn["status"] = 0;
                hashReturn["msg"] = dataTable.Rows[0]["ErrorMessage"].ToString();
            }
            return hashReturn;
        }

        /// <summary>
        /// 单据入库和出库
        /// </summary>
        /// <param name="Vchcode">单据 </param>
        /// <param name="Vchtype">类型</param>
        /// <param name="etypeid">员工</param>
        /// <returns></returns>
        private Hashtable SaveBillInOrOut(string Vchcode, string Vchtype, string etypeid)
        {
            // Posts the saved bill's stock movement through the BillInOrOut procedure. It returns
            // status 1 on success, or 0 with a msg prefixed by a fixed failure text.
            Hashtable hashReturn = new Hashtable();
            hashReturn["status"] = 1;
            string vchcodeStr = string.Empty;
            // Ten numbers from Guid.NewGuid().ToInt64() are joined into one comma-separated string
            // and sent as newvchcode. A fresh set is made on every call.
            for (int i = 0; i < 10; ++i)
            {
                vchcodeStr += ((long)Guid.NewGuid().ToInt64()).ToString() + ",";
            }
            // Trim removes the trailing comma that the loop leaves after the tenth number.
            vchcodeStr = vchcodeStr.Trim(',');
            var updateParameters = new List<DBParameter>();
            // The procedure takes a tvpVchcodeList_Typeid table parameter, and this path sends it
            // with no rows.
            DataTable tvpVchcodeList_Typeid = CreateTable_tvpVchcodeList_Typeid();
            updateParameters.Add(new DBParameter("tvpVchcodeList_Typeid", tvpVchcodeList_Typeid, ParameterDirection.Input, SqlDbType.Structured, "tvpVchcodeList_Typeid"));
            updateParameters.Add(new DBParameter("vchcode", Vchcode, ParameterDirection.Input));//单据 
            // tbname is the header table for the bill type, the same value SaveOrderDraft sends as
            // TbName.
            updateParameters.Add(new DBParameter("tbname", Vch.VchServiceUtils_VchSet.GetTableName_DlyNdx(Vchtype), ParameterDirection.Input));
            updateParameters.Add(new DBParameter("newvchcode", vchcodeStr, ParameterDirection.Input));
            updateParameters.Add(new DBParameter("operator", etypeid, ParameterDirection.Input));//操作员typeid
            DBParameter ret = new DBParameter("ret", 0, ParameterDirection.ReturnValue);
            updateParameters.Add(ret);
            // The returned table is read only when the return code is negative.
            var billInOrOutDt = m_dbHelper.ExecuteOutputTableProcedure("BillInOrOut", ref updateParameters);
            int val = Convert.ToInt32(ret.OutValue);
            // A negative code fails the step. The procedure's errormessage from the first result
            // row is appended to the fixed failure text.
            if (val < 0)
            {
                hashReturn["status"] = 0;
                hashReturn["msg"] = "单据出入库失败。" + billInOrOutDt.Rows[0]["errormessage"].ToString();
            }
            return hashReturn;
        }

        /// <summary>
        /// 不需要出入库单据，直接调用这个表参数方法
        /// </summary>
        /// <returns></returns>
        private DataTable CreateTable_tvpVchcodeList_Typeid()
        {
            // Builds the column layout of the tvpVchcodeList_Typeid parameter: did (int), plus
            // branchid, typeid, vchcode and billnumber (strings). These names and types are what
            // BillInOrOut receives.
            DataTable table = new DataTable();
            DataColumn[] paras = new DataColumn[5] {
                    new DataColumn("did",typeof(int)),
                    new DataColumn("branchid",typeof(string)),
                    new DataColumn("typeid",typeof(string)),
                    new DataColumn("vchcode",typeof(string)),
                    new DataColumn("billnumber",typeof(string))
                };
            table.Columns.AddRange(paras);

            // The table is returned empty, and SaveBillInOrOut sends it as is.
            return table;
        }
        /// <summary>
        /// 单据财务
        /// </summary>
        /// <returns></returns>
        /// <param name="Vchcode">Vchcode.</param>
        /// <param name="Vchtype">Vchtype.</param>
        /// <param name="tvpMoneyBillA"></param>
        /// <param name="tvpCarriageBill"></param>
        private Hashtable SaveBillAllTally(string Vchcode, string Vchtype, string etypeid, IBillDataTool in_billData = null, DataTable tvpMoneyBillA = null,
            DataTable tvpCarriageBill = null)
        {

            // Writes the bill's finance entries through the BillAllTally procedure. It returns
            // status 1 on success, or 0 with msg. During creation it is the last step before
            // commit, and during tallying it follows stock posting.
            Hashtable hashReturn = new Hashtable();
            hashReturn["status"] = 1;
            // As in SaveOrderDraft, a bill data object overrides the money and carriage table
            // arguments. TallyGoodsBill passes null here together with its own tables.
            if (in_billData != null)
            {
                tvpMoneyBillA = in_billData.tvpMoneyBillA;
                tvpCarriageBill = in_billData.tvpCarriageBill;
            }
            var updateParameters = new List<DBParameter>();
            // Money rows and carriage rows go as structured parameters with type names
            // tvpMoneyBillA and tvpCarriageBill.
            updateParameters.Add(new DBParameter("tvpMoneyBillA", tvpMoneyBillA, ParameterDirection.Input, SqlDbType.Structured, "tvpMoneyBillA"));
            updateParameters.Add(new DBParameter("tvpCarriageBill", tvpCarriageBill, ParameterDirection.Input, SqlDbType.Structured, "tvpCarriageBill"));
            updateParameters.Add(new DBParameter("vchcode", Vchcode, ParameterDirection.Input));//单据 
            updateParameters.Add(new DBParameter("tbname", Vch.VchServiceUtils_VchSet.GetTableName_DlyNdx(Vchtype), ParameterDirection.Input));
            updateParameters.Add(new DBParameter("operator", etypeid, ParameterDirection.Input));//操作员typeid
            // Only one fresh code from Guid.NewGuid().ToInt64() goes as newvchcode here, unlike
            // the ten sent for stock posting.
            updateParameters.Add(new DBParameter("newvchcode", ((long)Guid.NewGuid().ToInt64()).ToString(), ParameterDirection.Input));
            DBParameter ret = new DBParameter("ret", 0, ParameterDirection.ReturnValue);
            updateParameters.Add(ret);
            // The return code is read from ret after the call, and the table only supplies the
            // error text.
            var billAllTallyDt = m_dbHelper.ExecuteOutputTableProcedure("BillAllTally", ref updateParameters);
            int val = System.Convert.ToInt32(ret.OutValue);
            if (val < 0)
            {
                // Return code -232 is not treated as a failure: status stays 1 and no message is
                // set, so the caller carries on to commit. Any other negative code reports the
                // errormessage of the first result row.
                if (val == -232)
                {
                }
                else
                {
                    hashReturn["status"] = 0;
                    hashReturn["msg"] = "单据财务科目写入失败。" + billAllTallyDt.Rows[0]["errormessage"].ToString();
                }
            }
            return hashReturn;
        }

        #endregion

        #region 公共方法
        /// <summary>
        /// 拼入SQL的文本，转义单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            // Doubles every single quote so the value can sit inside '...' in SQL text, for
            // example O'Neil becomes O''Neil. Convert.ToString turns a null object into an empty
            // string, so null gives ''.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 拼入SQL的单据编号，非数字按NULL处理
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlNumber(object value)
        {
            // Turns a bill code into a SQL number literal. Null or empty input gives an empty
            // string. Text that parses as a long after trimming gives its canonical form, and
            // anything else gives NULL.
            string text = Convert.ToString(value);
            if (string.IsNullOrEmpty(text))
                return "";
            long number;
            // Examples: " 42 " gives "42", "0042" gives "42", and "12a" gives "NULL". Because the
            // number is reparsed, only digits and a leading minus sign can appear in the SQL text.
            return long.TryParse(text.Trim(), out number) ? number.ToString() : "NULL";
        }
        #endregion

        /// <summary>
        /// ERP端保存已经从云端下载过的单据
        /// </summary>
        /// <param name="in_strRequest">订单编号数组（换成字符串了需要系统解析，API提供出去，ERP端传过来的时候不需要解析，直接处理）</param>
        /// <returns></returns>
        public ReplyEntity SetVchCodes(string in_strRequest)
        {
            // Records bill codes as downloaded for the current account secret (m_strSecret). The
            // paged download queries then leave them out via API_DownedVchcode. VchCodes is one
            // comma-separated string of codes.
            SetVchcodesRequestEntity stRequest = null;
            if(!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }

            Hashtable hashSet = new Hashtable();
            // Code 0 is returned whether or not any row was inserted. Only an exception changes it
            // to 500.
            ReplyEntity out_stReply = new ReplyEntity() { Code = 0 };
            // One transaction covers the table check, the optional table creation and the insert.
            m_dbHelper.BeginTransaction();
            try
            {
                // This looks for API_DownedVchcode as a user table. A count other than 1 runs the
                // create script.
                int count = m_dbHelper.ExecuteNonQuery("SELECT  top 1 1  FROM    dbo.sysobjects WHERE   id = OBJECT_ID(N'[dbo].[API_DownedVchcode]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1", null);
                // The create script checks again with IF NOT EXISTS, so running it when the table
                // is present changes nothing.
                if (count != 1)
                {
                    // The table holds one row per secret and bigint bill code. The pair is the
                    // primary key, so the same code can be recorded once per secret.
                    string strSQLOrderCode = @"IF NOT EXISTS ( SELECT  *
                                        FROM    dbo.sysobjects
                                        WHERE   id = OBJECT_ID(N'[dbo].[API_DownEdVchcode]')
                                                AND OBJECTPROPERTY(id, N'IsUserTable') = 1 ) 
                        CREATE TABLE [dbo].API_DownedVchcode(
	                        in_strSecret varchar(100), --账套密钥 如<ACCOUNT_SECRET>
	                        Vchcode Bigint 
	                          CONSTRAINT [PK_API_DownedVchcode]  PRIMARY KEY (in_strSecret,Vchcode)
	                        )  ON [PRIMARY]

                        ";
                    // The table is created inside the same transaction, so the insert below can
                    // use it at once.
                    m_dbHelper.ExecuteNonQuery(strSQLOrderCode, null);
                }
                // The rows to insert come from a UNION ALL of one-row SELECTs, one per code, that
                // is built next.
                string strInsert = "insert into API_DownedVchcode(in_strSecret,Vchcode) ";
                string strUnion = "";
                // Codes are split on commas only. SqlNumber trims each piece and turns non-numeric
                // pieces into NULL.
                string[] arrVchcode = stRequest.VchCodes.Split(',');
                for(int i = 0; i < arrVchcode.Length; i++)
                {
                    // The first piece names the columns a and b that the wrapper below filters on,
                    // and later pieces are appended with union all. For "101,102" this gives
                    // select secret as a,101 as b union all select secret,102.
                    strUnion = (strUnion == "")?
                        "select '"+ m_strSecret + "' as a," + SqlNumber(arrVchcode[i]) + " as b " :
                            strUnion+ " union all select '" + m_strSecret + "'," + SqlNumber(arrVchcode[i]);
                }
                if(strUnion!="")
                {
                    // Codes already recorded for this secret are filtered out, so marking a bill
                    // twice does not break the primary key on secret and Vchcode.
                    strUnion = "select a,b from (" + strUnion + ") x where not exists (select * from API_DownEdVchcode c where x.a=c.in_strSecret and c.vchcode =x.b)";
                    strInsert += strUnion;
                }
                // iRet is the row count the helper reports for the insert.
                int iRet = 0;
                iRet = m_dbHelper.ExecuteNonQuery(strInsert, null);
                // Both branches commit and answer Code 0. The early return only skips the shared
                // exit path.
                if (iRet != 0)
                {
                    m_dbHelper.Commit();
                    out_stReply.Code = 0;
                    return out_stReply;
                }
                // Reached when the helper reports 0 rows, for example when every code was already
                // recorded for this secret.
                m_dbHelper.Commit();
            }
            catch (Exception ex)
            {
                // Any exception rolls back the open transaction and answers Code 500 with the
                // exception message.
                m_dbHelper.Rollback();
                out_stReply.Code = 500;
                out_stReply.Data=ex.Message;
            }
            return out_stReply;
        }

        #region 单据查询

        /// <summary>
        /// 获取ERP采购订单，按每次传入的订单类型，根据不同的表名获取指定数据
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity QueryPurchaseOrder(string in_strRequest)
        {
            // Lists audited purchase orders (vchtype 7) in the request's date range that this
            // secret has not yet marked as downloaded, one page at a time.
            PurchaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }

            Hashtable hashReturn = new Hashtable();
            string strVchtype = "7";
            // The reply carries the anonymous {TotalCount, TotalPage, Orders} object built by the
            // private QueryGoodsOrder.
            var orders = QueryGoodsOrder(strVchtype, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = orders};

            return reply;
        }
        /// <summary>
        /// 获取ERP销售订单，按每次传入的订单类型，根据不同的表名获取指定数据
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity QuerySaleOrder(string in_strRequest)
        {
            // This is QueryPurchaseOrder again, for sale orders of vchtype 8.
            PurchaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }

            Hashtable hashReturn = new Hashtable();
            string strVchtype = "8";
            var orders = QueryGoodsOrder(strVchtype, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = orders };

            return reply;
        }

        /// <summary>
        /// 按每次传入的订单类型，根据不同的表名获取指定数据
        /// </summary>
        /// <param name="in_strVchtype"></param>
        /// <param name="in_stRequest"></param>
        /// <returns></returns>
        private object QueryGoodsOrder(string in_strVchtype, PurchaseOrderRequestEntity in_stRequest)
        {
            // Every order type reads the same order tables: DlyNdxOrder for headers, BakDlyOrder
            // for lines and BakDlyOrderDetail for size rows. The vchtype column tells the types
            // apart.
            string strBill = "DlyNdxOrder";
            string strBillData = "BakDlyOrder";
            string strBillDetail = "BakDlyOrderDetail";
            // Counts headers of this vchtype that are audited (IfAudit = 1), dated from StartDate
            // to EndDate inclusive, and have no API_DownedVchcode row for this secret. The dates
            // are escaped with SqlText and compared inside quotes.
            string strSQL = "select count(*) as count from {0} a where vchtype ={1} and date>='{2}' and date<='{3}' and IfAudit =1 and " +
                " not exists (select top 1 1 from API_DownedVchcode b where b.in_strSecret='" + m_strSecret.ToString() + "' and a.vchcode=b.vchcode)";
            // Placeholders: {0} header table, {1} vchtype, {2} start date, {3} end date.
            strSQL = string.Format(strSQL, strBill,  in_strVchtype, SqlText(in_stRequest.StartDate), SqlText(in_stRequest.EndDate));
            var rowCount = m_dbHelper.SelectFirstRow(strSQL, null);
            // The count only feeds TotalCount and TotalPage. The page itself is picked below with
            // the same filter.
            int nCount = Convert.ToInt32(rowCount["count"].ToString());
            // The page count rounds up, so 45 bills with PageSize 20 give 2 + 1 = 3 pages. A
            // PageSize of 0 makes the division throw.
            int total_Page = nCount / in_stRequest.PageSize + ((nCount % in_stRequest.PageSize == 0) ? 0 : 1);
            // Page is 1-based. start is the last row number of the requested page and end is the
            // last row of the page before it. So Page 2 with PageSize 20 keeps row numbers greater
            // than 20 and at most 40.
            int start = in_stRequest.Page * in_stRequest.PageSize;
            int end = (in_stRequest.Page - 1) * in_stRequest.PageSize;

            // The header query numbers qualifying bills by OrderTime with row_number and sums the
            // BakDlyOrder line totals per bill. It also renames columns to the response names and
            // keeps the rows inside the page window. OrderTime is formatted with CONVERT style 20
            // (yyyy-mm-dd hh:mi:ss).
            strSQL = "select top {0} OrderTime,Date,Number,VchCode,BranchCode,BranchCode2,SBranchID,EmployeeCode,DepartCode,BtypeCode,StockCode,StockCode2,DeliveryDate," +
                "Transit,Address,LinkMan,LinkTel,Summary,Comment,InputCode,Qty,Total " +
                " from  ( select row_number() over(order by  b.OrderTime) as rownumber,CONVERT(varchar(100),b.OrderTime,20) OrderTime,b.date Date,b.Number,b.VchCode,b.branchid BranchCode," +
                "b.branchid2 BranchCode2,b.branchid3 SBranchID,b.etypeid EmployeeCode,b.Dtypeid DepartCode,b.BtypeId BtypeCode,b.KtypeId StockCode,b.KtypeId2 StockCode2,b.todate DeliveryDate," +
                "b.Transit,b.Address,b.LinkMan,b.LinkTel,b.Summary,b.Comment,b.InputNo InputCode,b.Qty,sum(a.total) Total  from {1} b  inner join {7} a on a.VchCode=b.VchCode  where b.vchtype ={2} " +
                "and b.date>='{3}' and b.date<='{4}' and  IfAudit =1  and " +
                " not exists (select top 1 1 from API_DownedVchcode c where c.in_strSecret='" + m_strSecret.ToString() + "' and c.vchcode=b.vchcode) " +
                " group by b.date,b.OrderTime,b.Number,b.VchCode,b.branchid,b.branchid3,b.etypeid,b.Dtypeid,b.BtypeId,b.KtypeId,b.todate,b.Transit,b.Address,b.LinkMan,b.LinkTel,b.Summary,b.Comment,b.InputNo,b.Qty,b.branchid2,b.KtypeId2 " +
                " ) " +
                " a where rownumber > {5} and rownumber<= {6} ";
            // Placeholders: {0} page size, {1} header table, {2} vchtype, {3}/{4} escaped dates,
            // {5} end, {6} start, {7} line table.
            strSQL = string.Format(strSQL, in_stRequest.PageSize, strBill, in_strVchtype, SqlText(in_stRequest.StartDate), SqlText(in_stRequest.EndDate), end, start,strBillData);
            // DataTableToList maps the result columns onto PurchaseOrderResponseEntity by name.
            var orders = Commonfun.DataTableToList<PurchaseOrderResponseEntity>(m_dbHelper.Query(strSQL, (List<DBParameter>)null));


            // This selects the codes of the same page with the same filter and ordering. It is
            // never run on its own and becomes the subquery of the detail query below.
            strSQL = " select top {0} VchCode FROM " +
                "(select row_number() over(order by  OrderTime) as rownumber,VchCode  from {1} a where vchtype ={2} and date>='{3}' and date<='{4}'" +
                " and IfAudit =1  and  not exists " +
                " (select top 1 1 from API_DownedVchcode b where b.in_strSecret='" + m_strSecret.ToString() + "' and b.vchcode=a.VchCode)) a where rownumber > {5} and rownumber<= {6}";
            // The page subquery is formatted here, before the detail query wraps it.
            strSQL = string.Format(strSQL, in_stRequest.PageSize, strBill, in_strVchtype, SqlText(in_stRequest.StartDate), SqlText(in_stRequest.EndDate), end, start);

            // The detail query joins size rows to their lines by VchCode and DlyOrder, adds
            // product, color and size names, and keeps only codes from the page subquery. It sums
            // qty and qty × discountprice per bill, line, color, size and price fields. Example:
            // one group with qty 2 at discountprice 10 gives Qty 2 and Total 20.
            strSQL= " select a.VchCode,c.typeid Ptypeid,c.UserCode,c.FullName,a.Dlyorder,e.sizeid as SizeCode,e.name as SizeName,d.colorid as ColorCode,d.Name as ColorName,b.Price,b.Discount,b.DiscountPrice,sum(a.qty) as Qty,sum(a.qty*b.discountprice) as Total " +
                " from {0} a inner join {1} b on a.VchCode =b.VchCode and b.DlyOrder=a.DlyOrder " +
                " inner join ptype c on b.ptypeid=c.typeid inner join color d on b.colorid=d.colorid inner join size e on a.sizeid=e.sizeid " +
                " and exists(select top 1 1 from (" + strSQL + ") x where b.VchCode =x.VchCode)" +
                "Group by a.VchCode,c.UserCode,c.FullName,d.colorid, d.name,a.Dlyorder,e.sizeid ,e.Name ,b.Price,b.Discount,b.DiscountPrice,c.typeid";
            // {0} is the size-row table and {1} the line table. The embedded subquery already has
            // its values.
            strSQL = string.Format(strSQL, strBillDetail, strBillData);

            // Detail rows are mapped onto PurchaseOrderDetailEntity by column name.
            var orderDetails = Commonfun.DataTableToList<PurchaseOrderDetailEntity>(m_dbHelper.Query(strSQL, (List<DBParameter>)null));

            // 按订单类型 组织返回参数
            foreach (PurchaseOrderResponseEntity order in orders)
            {
                // Each order is stamped with the requested vchtype and receives the detail rows
                // whose VchCode equals its own. An order without rows gets an empty list.
                order.Vchtype = in_strVchtype;
                // FindAll scans the whole detail list for each order, so the work grows with page
                // size × detail rows.
                order.Details = orderDetails.FindAll(t => t.VchCode == order.VchCode);
            }
            //返回订单，订单点单总数，当前是第几页
            var ret = new { TotalCount = nCount, TotalPage = total_Page, Orders = orders};
            return ret;
        }



        /// <summary>
        /// ERP采购订单入库
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity StoragePurchaseOrder(string in_strAddress, string in_strRequest)//采购订单入库
        {
            GoodsOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Creates purchase receipts (vchtype 34) with source type 7. Orders holds one result
            // per request order, with either a Vchcode or an Error.
            List<GoodsOrderResponseEntity> erp_response = StorageGoodsOrder("34", "7", in_strAddress, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };
            return reply;
        }
        /// <summary>
        /// ERP采购退货入库
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity PurchaseOfReturn(string in_strAddress, string in_strRequest)
        {
            GoodsOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() {Code = 8,Data = "数据结构错误"};
            }
            // Purchase returns are created as vchtype 6 with no source type. Their operation id
            // comes from the branch's OpType 3 row.
            var erp_response = StorageGoodsOrder("6", "", in_strAddress, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response}};
            return reply;
        }

        /// <summary>
        /// Creates sales returns as vchtype 45 with no source type, using the OpType 3 operation.
        /// The reply has the same per-order shape as the other creation entry points.
        /// </summary>
        public ReplyEntity SalesReturn(string in_strAddress, string in_strRequest)
        {
            GoodsOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // StorageGoodsOrder builds the 45 bill with GoodsBillService_45.
            var erp_response = StorageGoodsOrder("45", "", in_strAddress, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };
            return reply;
        }
        /// <summary>
        /// ERP销售订单入库
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity StorageSaleOrder(string in_strAddress, string in_strRequest)
        {
            GoodsOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Sale orders become vchtype 11 bills with source type 8. They use the branch's OpType
            // 1 operation and GoodsBillData_11.
            List<GoodsOrderResponseEntity> erp_response = StorageGoodsOrder("11", "8", in_strAddress, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };
            return reply;
        }

        /// <summary>
        /// 公共处理类，对应上下的处理
        /// 在下载方法的时候就已经把所有的订单下载保存下来了，数据已经全部备份
        /// </summary>
        /// <param name="strVchtype"></param>
        /// <param name="sourcevchtype"></param>
        /// <param name="in_strAddress"></param>
        /// <param name="stRequest"></param>
        /// <returns></returns>
        private List<GoodsOrderResponseEntity> StorageGoodsOrder(string strVchtype, string sourcevchtype, string in_strAddress, GoodsOrderRequestEntity stRequest)
        {
            // Gets one response entry per request order, in request order, either with the new
            // Vchcode or with an Error. One order's failure never stops the rest.
            List<GoodsOrderResponseEntity> erp_response = new List<GoodsOrderResponseEntity>();
            string strSQL = "";
            // Each order goes through the checks, then header and line building outside any
            // transaction, then the four save steps inside its own transaction.
            foreach (GoodsOrderEntity stOrder in stRequest.Orders)
            {
                // The try covers the whole order, so a thrown exception from a lookup or a save is
                // reported against this order only.
                try
                {
                    // iRowIndex numbers size rows across the whole order from 1. ifGoodNumber
                    // turns true once any product needs batch handling, and total collects the
                    // size totals.
                    int iRowIndex = 1;
                    bool ifGoodNumber = false;
                    decimal total = 0;
                    //验证订单门店是不是在当前年月建帐了，如果没有建帐则返回
                    if (!GetBranchIniOver(stOrder.bctypeid))
                    {
                        // GetBranchIniOver returned false for the order's branch, so the order is
                        // refused with the branch name followed by the not-opened text.
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = stOrder.bcfullname + "未开帐" });
                        continue;
                    }
                    // An order quantity of exactly 0 is refused; negative quantities pass this
                    // check.
                    if (stOrder.qty == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = "商品数量为零" });
                        continue;
                    }
                    // A null or empty details list is refused before a bill number is taken.
                    if (stOrder.details == null || stOrder.details.Count == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = "订单没有明细数据" });
                        continue;
                    }
                    //初始化单据数据
                    Hashtable hashData = new Hashtable();
                    // The bill code is a random 64-bit value from Guid.NewGuid().ToInt64().
                    // sessionid and vchcode share it, and the later steps and the response use
                    // vchcode.
                    hashData["sessionid"] = (long)Guid.NewGuid().ToInt64();
                    hashData["vchcode"] = hashData["sessionid"];
                    hashData["vchtype"] = strVchtype;
                    hashData["date"] = stOrder.date;
                    //保存类型，如果STATUS =1 则是直接保存，这里默认先保存
                    hashData["savetag"] = "2";

                    //获取单据号
                    Hashtable hashBill = new Hashtable();
                    // The number request is keyed by date, bill type and branch.
                    hashBill.Add("date", hashData["date"]);
                    hashBill.Add("vchtype", hashData["vchtype"]);
                    hashBill.Add("bctypeid", stOrder.bctypeid);
                    // The bill number comes from GetVchNumber, then FZModifyVchnumber runs with
                    // the same vchtype and date. Both happen before BeginTransaction below, so
                    // they are outside this order's transaction.
                    hashData["number"] = Vch.VchServiceUtils_BaseInfo.GetVchNumber(hashBill,in_strAddress,m_dbHelper);
                    var parameters1 = new List<DBParameter>();
                    parameters1.Add(new DBParameter("nVchtype", hashData["vchtype"], ParameterDirection.Input));
                    parameters1.Add(new DBParameter("Date", hashData["date"], ParameterDirection.Input));
                    m_dbHelper.ExecuteProcedure("FZModifyVchnumber", ref parameters1);

                    //获取单据操作配置
                    Hashtable everyConfig = GetEveryConfigureByBranch(hashData["vchtype"].ToString(), stOrder.bctypeid, m_dbHelper);
                    hashData["operationConfig"] = everyConfig.GetValue<Hashtable>("operationConfig");
                    hashData["billSourceConfig"] = everyConfig.GetValue<IList>("billSourceConfig");
                    hashData["billTargetConfig"] = everyConfig.GetValue<IList>("billTargetConfig");

                    hashData["etypeid"] = stOrder.etypeid;
                    // Optional text fields are stored as "" when null or empty, so hashData never
                    // holds null for them.
                    hashData["efullname"] = string.IsNullOrEmpty(stOrder.efullname) ? "" : stOrder.efullname;
                    hashData["dtypeid"] = string.IsNullOrEmpty(stOrder.dtypeid) ? "" : stOrder.dtypeid;
                    hashData["dfullname"] = string.IsNullOrEmpty(stOrder.dfullname) ? "" : stOrder.dfullname;
                    // The summary is prefixed with the DB instance's Developer. For example,
                    // Developer "D1" with summary "rush" gives "(APID1)rush", and an empty summary
                    // gives "(APID1)".
                    hashData["summary"] = "(API"+this.m_stDBInstance.Developer+")"+(string.IsNullOrEmpty(stOrder.summary) ? "" : stOrder.summary);
                    hashData["comment"] = string.IsNullOrEmpty(stOrder.comment) ? "" : stOrder.comment;
                    // Header discounts are fixed at 100, which means no discount, and every line
                    // below does the same.
                    hashData["sysdiscount"] = 100;
                    hashData["vipdiscount"] = 100;

                    hashData["inputno"] = stOrder.inputno;
                    hashData["inputnoname"] = string.IsNullOrEmpty(stOrder.inputnoname) ? "" : stOrder.inputnoname;
                    hashData["bctypeid"] = stOrder.bctypeid;
                    hashData["bcfullname"] = string.IsNullOrEmpty(stOrder.bcfullname) ? "" : stOrder.bcfullname;
                    hashData["bctypeid2"] = string.IsNullOrEmpty(stOrder.bctypeid2) ? "" : stOrder.bctypeid2;
                    hashData["bcfullname2"] = string.IsNullOrEmpty(stOrder.bcfullname2) ? "" : stOrder.bcfullname2;
                    hashData["ktypeid"] = stOrder.ktypeid;
                    hashData["kfullname"] = string.IsNullOrEmpty(stOrder.kfullname) ? "" : stOrder.kfullname;
                    hashData["ktypeid2"] = string.IsNullOrEmpty(stOrder.ktypeid2) ? "" : stOrder.ktypeid2;
                    hashData["kfullname2"] = string.IsNullOrEmpty(stOrder.kfullname2) ? "" : stOrder.kfullname2;
                    // Cash and bank account ids and amounts are copied as given. Only their names
                    // get the empty-string default.
                    hashData["cashatypeid"] = stOrder.cashatypeid;
                    hashData["cashafullname"] = string.IsNullOrEmpty(stOrder.cashafullname) ? "" : stOrder.cashafullname;
                    hashData["bankatypeid"] = stOrder.bankatypeid;
                    hashData["bankafullname"] = string.IsNullOrEmpty(stOrder.bankafullname) ? "" : stOrder.bankafullname;
                    hashData["cashtotal"] = stOrder.cashtotal;
                    hashData["banktotal"] = stOrder.banktotal;

                    // strOpid will hold the OperationInfo OpID that goes on the header and on
                    // every line. If none is found, the order is refused.
                    string strOpid = "";//发送单据类型
                    //默认系统给配置的发送明细
                    strSQL = "select top 1 OpID from OperationInfo where BranchID='" + SqlText(stOrder.bctypeid) + "' and OpType=2  and IsDel=0 ";
                    //销售单的处理
                    if (strVchtype == "11")
                        strSQL = "select top 1 OpID from OperationInfo where  BranchID='" + SqlText(stOrder.bctypeid) + "'  and OpType=1 and IsDel=0 ";
                    else if (strVchtype == "6") //采购退货
                        strSQL = "select top 1 OpID from OperationInfo where  BranchID='" + SqlText(stOrder.bctypeid) + "' and OpType=3 and IsDel=0 ";
                    else if (strVchtype == "45") //零售退货
                        strSQL = "select top 1 OpID from OperationInfo where  BranchID='" + SqlText(stOrder.bctypeid) + "' and OpType=3 and IsDel=0 ";
                    else if (strVchtype == "226") //同价调拨
                    {
                        // A same-price transfer (226) takes the branch's OpType 1 operation,
                        // unless it carries an original code.
                        strSQL = "select top 1 OpID from OperationInfo where  BranchID='" + SqlText(stOrder.bctypeid) + "' and OpType=1 and IsDel=0 ";
                        // With an original code, the OpID comes from that order's BakDlyOrder row
                        // instead, and the bill is labelled with its source name.
                        if (!string.IsNullOrEmpty(stOrder.ognvchcode))
                        {
                            // ognvchcode goes through SqlNumber. A non-numeric code becomes NULL,
                            // no row matches, and the order is then refused for having no
                            // operation.
                            strSQL = "select top 1 OpID from BakDlyOrder where Vchcode=" + SqlNumber(stOrder.ognvchcode);
                            hashData["sourcevchname"] = "配货申请单";
                        }
                        hashData["phid"] = 1; //同价调拨需传入大于0的PHID
                    }
                    else if (strVchtype == "251") //其他出库
                        strSQL = "select top 1 OpID from OperationInfo where  BranchID='" + SqlText(stOrder.bctypeid) + "' and OpType=4 and IsDel=0 ";

                    // ExecuteScalar returns the first column of the first row. A missing row or a
                    // NULL leaves strOpid empty.
                    object obj = m_dbHelper.ExecuteScalar(strSQL, null);
                    if (obj != null && obj != System.DBNull.Value)
                        strOpid = System.Convert.ToString(obj);

                    // Every vchtype in this method, including 34 through the default OpType 2
                    // query, needs an operation row to go on.
                    if (string.IsNullOrEmpty(strOpid))
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = stOrder.bcfullname + "未配置发货类型" });
                        continue;
                    }
                    // The found OpID is stored on the header here and on each line below.
                    hashData["opid"] = strOpid;
                    hashData["qty"] = stOrder.qty;
                    hashData["bctypeid3"] = string.IsNullOrEmpty(stOrder.bctypeid3) ? "" : stOrder.bctypeid3;
                    hashData["bcfullname3"] = string.IsNullOrEmpty(stOrder.bcfullname3) ? "" : stOrder.bcfullname3;
                    // sourcevchtype is the fixed source type the entry point passed ("7", "8",
                    // "211" or empty). It is stored as "" when empty.
                    hashData["sourcevchtype"] = string.IsNullOrEmpty(sourcevchtype) ? "" : sourcevchtype;
                    hashData["ognvchcode"] = string.IsNullOrEmpty(stOrder.ognvchcode) ? "" : stOrder.ognvchcode;

                    hashData["btypeid"] = string.IsNullOrEmpty(stOrder.btypeid) ? "" : stOrder.btypeid;
                    hashData["bfullname"] = string.IsNullOrEmpty(stOrder.bfullname) ? "" : stOrder.bfullname;
                    hashData["transit"] = string.IsNullOrEmpty(stOrder.transit) ? "" : stOrder.transit;
                    hashData["address"] = string.IsNullOrEmpty(stOrder.address) ? "" : stOrder.address;
                    hashData["linkman"] = string.IsNullOrEmpty(stOrder.linkman) ? "" : stOrder.linkman;
                    hashData["linktel"] = string.IsNullOrEmpty(stOrder.linktel) ? "" : stOrder.linktel;
                    hashData["billsource"] = string.IsNullOrEmpty(stOrder.billsource) ? "" : stOrder.billsource;
                    hashData["qty"] = stOrder.qty;
                    // This total from the request is overwritten after the line loop by the sum of
                    // the size totals.
                    hashData["total"] = stOrder.total;

                    // details is a list of line Hashtables. Each line holds a _detailQty list of
                    // colors, and each color holds a _detailQty list of sizes. The bill data
                    // object receives this three-level shape through hashData.
                    List<object> hashOrders = new List<object>();
                    hashData["details"] = hashOrders;
                    // Every request line becomes one line Hashtable, added to the list before its
                    // fields are set.
                    foreach (GoodsOrderDetailEntity stDetail in stOrder.details)
                    {
                        var item = new Hashtable();
                        hashOrders.Add(item);
                        item["typeid"] = stDetail.typeid;
                        item["usercode"] = stDetail.usercode;
                        item["fullname"] = stDetail.fullname;
                        item["bpcode"] = stDetail.bpcode;
                        // The line's retail price is fixed at 0 in this path.
                        item["retailprice"] = 0;

                        //获取价格和另存货信息
                        decimal price = stDetail.price;
                        // The line price is taken from the request. The ptype lookup only supplies
                        // the batch and expiry flags.
                        int usegoodnumber = 0;
                        int usegoodvaliddate = 0;
                        // The product id is escaped with SqlText. If no ptype row exists, both
                        // flags stay 0.
                        strSQL = "select RetailPrice,UseGoodNumber,UseGoodValidDate from ptype where typeid='" + SqlText(stDetail.typeid) + "'";
                        DataRow tbRow = m_dbHelper.SelectFirstRow(strSQL, null);
                        if (tbRow != null)
                        {
                            // A NULL flag counts as 0.
                            if (tbRow["UseGoodNumber"] != DBNull.Value)
                                usegoodnumber = Convert.ToInt32(tbRow["usegoodnumber"]);
                            if (tbRow["UseGoodValidDate"] != DBNull.Value)
                                usegoodvaliddate = Convert.ToInt32(tbRow["UseGoodValidDate"]);
                        }
                        //是否需要另存货
                        if (usegoodnumber > 0)
                            ifGoodNumber = true;
                        // Either flag above 0 on any line turns on SetGoodNumber for the whole
                        // bill.
                        if (usegoodvaliddate > 0)
                            ifGoodNumber = true;

                        // Every price field here equals the request price: price, taxprice,
                        // discountprice and tax_price.
                        item["price"] = price;

                        // ordvchcode and orddlyorder are copied from the request line. orddlyorder
                        // is also copied onto every color and size row below.
                        item["ordvchcode"] = stDetail.ordvchcode;
                        item["orddlyorder"] = stDetail.orddlyorder;
                        item["taxprice"] = price;
                        item["discount"] = 100;
                        item["vipdiscount"] = 100;
                        item["discountprice"] = price;
                        item["tax_price"] = price;
                        item["opid"] = strOpid;

                        item["typeid"] = stDetail.typeid;
                        item["fullname"] = stDetail.fullname;
                        item["fullname"] = stDetail.fullname;
                        // The two flags are stored on the line as read from ptype.
                        item["usegoodnumber"] = usegoodnumber;
                        item["usegoodvaliddate"] = usegoodvaliddate;
                        item["qty"] = stDetail.qty;
                        item["total"] = stDetail.total;
                        // Discount and tax amounts are 0, and bargaintotal and tax_total equal
                        // total, so the line money is exactly the request's line total.
                        item["discounttotal"] = 0;
                        item["convert"] = 0;
                        item["bargaintotal"] = item["total"];
                        item["taxtotal"] = 0;
                        item["tax_total"] = item["total"];
                        item["retailtotal"] = 0;

                        // Colors come from the request line's _detailQty.
                        List<object> hashColor = new List<object>();
                        item["_detailQty"] = hashColor;
                        foreach (GoodsOrderDetailColorEntity stDetailColor in stDetail._detailQty)
                        {
                            var itemColor = new Hashtable();
                            hashColor.Add(itemColor);
                            itemColor["colorid"] = stDetailColor.colorid;
                            itemColor["qty"] = stDetailColor.qty;
                            itemColor["total"] = stDetailColor.total;
                            itemColor["convert"] = 0;
                            // Each color's total is repeated into bargaintotal, tax_total and
                            // retailtotal.
                            itemColor["bargaintotal"] = itemColor["total"];
                            itemColor["taxtotal"] = 0;
                            itemColor["tax_total"] = itemColor["total"];
                            itemColor["retailtotal"] = itemColor["total"];
                            itemColor["orddlyorder"] = stDetail.orddlyorder;

                            // Sizes come from each color's _detailQty.
                            List<object> hashSize = new List<object>();
                            itemColor["_detailQty"] = hashSize;
                            foreach (GoodsOrderDetailColorSizeEntity stDetailColorSize in stDetailColor._detailQty)
                            {
                                var itemSize = new Hashtable();
                                hashSize.Add(itemSize);
                                itemSize["sizeid"] = stDetailColorSize.sizeid;
                                itemSize["qty"] = stDetailColorSize.qty;
                                itemSize["total"] = stDetailColorSize.total;
                                // The bill total adds up size totals only, never line or color
                                // totals. Example: sizes of 30 and 20 under one color give 50.
                                total += stDetailColorSize.total;
                                itemSize["convert"] = 0;
                                itemSize["bargaintotal"] = itemSize["total"];
                                itemSize["taxtotal"] = 0;
                                itemSize["tax_total"] = itemSize["total"];
                                // A size row's retailtotal is set to its color's total, not its
                                // own total.
                                itemSize["retailtotal"] = itemColor["total"];
                                itemSize["orddlyorder"] = stDetail.orddlyorder;

                                // __rowIndex counts size rows over all lines and colors. Two lines
                                // with two sizes each are numbered 1 to 4.
                                itemSize["__rowIndex"] = iRowIndex;
                                iRowIndex++;
                            }
                        }

                    }

                    // The header total becomes the size sum and replaces the request's total.
                    hashData["total"] = total;

                    //实例单据BLL
                    IBillDataTool billData = null;
                    // vchtype chooses the bill data class, and each one receives hashData, the
                    // helper, m_sysConfig, m_dVersion and m_strIus. A vchtype with no branch here
                    // leaves billData null.
                    if (strVchtype == "34")
                        billData = new Vch.CommonBillData_34(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);
                    else if (strVchtype == "11")
                        billData = new Vch.GoodsBillData_11(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);
                    else if (strVchtype == "6")
                        billData = new Vch.GoodsBillService_6(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);
                    else if (strVchtype == "45")
                        billData = new Vch.GoodsBillService_45(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);
                    else if (strVchtype == "226")//同价调拨
                        billData = new Vch.GoodsBillService_226(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);
                    else if (strVchtype == "251")//其他出库
                        billData = new Vch.GoodsBillService_251(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);

                    // 保存单据草稿调用方法

                    m_dbHelper.BeginTransaction();
                    // The draft save is the first step in the transaction. A status of 0 reports
                    // the procedure's message and rolls back.
                    Hashtable hashSaveOrder = SaveOrderDraft(hashData["vchtype"].ToString(), hashData["etypeid"].ToString(), billData);
                    if (hashSaveOrder.GetValue<int>("status") == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    //调用另存货
                    if (ifGoodNumber)
                    {
                        // Batches are assigned after the draft exists, because SetGoodNumber
                        // updates the saved size rows by vchcode. It also runs before stock
                        // posting.
                        SetGoodNumber(strVchtype, hashData["vchcode"].ToString());
                    }
                    //单据入库与出库
                    hashSaveOrder = SaveBillInOrOut(hashData["vchcode"].ToString(), hashData["vchtype"].ToString(), hashData["etypeid"].ToString());//单据入库出库
                    // If stock posting fails, and below if the finance step fails, the whole order
                    // is rolled back, including the saved draft and batch updates.
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    //单据财务科目
                    hashSaveOrder = SaveBillAllTally(hashData["vchcode"].ToString(), hashData["vchtype"].ToString(), hashData["etypeid"].ToString(), billData);
                    // The finance step gets the same bill data object, so it uses the money and
                    // carriage tables the draft was saved with.
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    //上面三个方法都成功了，才会执行这个提交
                    m_dbHelper.Commit();
                    // On success the reply carries the request ID and the new vchcode as text.
                    erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Vchcode = hashData["vchcode"].ToString() });
                }
                catch (Exception ex)
                {
                    // Any exception becomes this order's Error, followed by a rollback. The loop
                    // then carries on with the next order.
                    erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = ex.Message });
                    m_dbHelper.Rollback();
                }
            }

            return erp_response;
        }

        /// <summary>
        /// 其他入库方法
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity OtherStorageGoods(string in_strAddress, string in_strRequest)
        {
            // Creates other-receipt bills (vchtype 252), one response entry per order. It follows
            // the same checks, save order and transaction shape as StorageGoodsOrder, but prices
            // come from the product record rather than the request.
            OtherStorageGoodsRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // The results go back in Orders even when every order failed. Code stays 0.
            List<GoodsOrderResponseEntity> erp_response = new List<GoodsOrderResponseEntity>();
            string strSQL = "";
            foreach (OtherStorageGoodsEntity stOrder in stRequest.Orders)
            {
                try
                {
                    int iRowIndex = 1;
                    bool ifGoodNumber = false;
                    decimal total = 0;
                    // The same three refusals as the other creation paths: branch not opened, zero
                    // quantity, and no lines.
                    if (!GetBranchIniOver(stOrder.bctypeid))
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = stOrder.bcfullname + "未开帐" });
                        continue;
                    }
                    if (stOrder.qty == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = "商品数量为零" });
                        continue;
                    }
                    if (stOrder.details == null || stOrder.details.Count == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = "订单没有明细数据" });
                        continue;
                    }

                    Hashtable hashData = new Hashtable();


                    // A random 64-bit code is shared by sessionid and vchcode.
                    hashData["sessionid"] = (long)Guid.NewGuid().ToInt64();
                    hashData["vchcode"] = hashData["sessionid"];
                    // The type is fixed at 252, the same type TallyOtherStorageOrder later
                    // tallies.
                    hashData["vchtype"] = "252";
                    hashData["date"] = stOrder.date;
                    hashData["savetag"] = "2";

                    Hashtable hashBill = new Hashtable();
                    hashBill.Add("date", hashData["date"]);
                    hashBill.Add("vchtype", hashData["vchtype"]);
                    hashBill.Add("bctypeid", stOrder.bctypeid);
                    // The number request and FZModifyVchnumber run before the transaction, as in
                    // StorageGoodsOrder.
                    hashData["number"] = Vch.VchServiceUtils_BaseInfo.GetVchNumber(hashBill, in_strAddress, m_dbHelper);

                    var parameters1 = new List<DBParameter>();
                    parameters1.Add(new DBParameter("nVchtype", hashData["vchtype"], ParameterDirection.Input));
                    parameters1.Add(new DBParameter("Date", hashData["date"], ParameterDirection.Input));
                    m_dbHelper.ExecuteProcedure("FZModifyVchnumber", ref parameters1);

                    // Branch settings for type 252 are copied into hashData.
                    Hashtable everyConfig = GetEveryConfigureByBranch(hashData["vchtype"].ToString(), stOrder.bctypeid, m_dbHelper);
                    hashData["operationConfig"] = everyConfig.GetValue<Hashtable>("operationConfig");
                    hashData["billSourceConfig"] = everyConfig.GetValue<IList>("billSourceConfig");
                    hashData["billTargetConfig"] = everyConfig.GetValue<IList>("billTargetConfig");

                    hashData["etypeid"] = stOrder.etypeid;
                    hashData["efullname"] = string.IsNullOrEmpty(stOrder.efullname) ? "" : stOrder.efullname;
                    hashData["comment"] = string.IsNullOrEmpty(stOrder.comment) ? "":stOrder.comment;
                    // The summary gets the same "(API" + Developer + ")" prefix.
                    hashData["summary"] = "(API" + this.m_stDBInstance.Developer + ")" + (string.IsNullOrEmpty(stOrder.summary) ? "" : stOrder.summary);
                    hashData["sysdiscount"] = 100;
                    hashData["vipdiscount"] = 100;

                    hashData["inputno"] = stOrder.inputno;
                    hashData["inputnoname"] = string.IsNullOrEmpty(stOrder.inputnoname) ? "" : stOrder.inputnoname;
                    hashData["bctypeid"] = stOrder.bctypeid;
                    hashData["ktypeid"] = stOrder.ktypeid;
                    hashData["kfullname"] = string.IsNullOrEmpty(stOrder.kfullname) ? "" : stOrder.kfullname;
                    hashData["btypeid"] = stOrder.btypeid;
                    hashData["bfullname"] = string.IsNullOrEmpty(stOrder.bfullname) ? "" : stOrder.bfullname;

                    // OpID "12" is used when the branch has no OpType 5 row, so this path never
                    // refuses an order for a missing operation.
                    string strOpid = "12";
                    strSQL = "select top 1 OpID from OperationInfo where BranchID='" + SqlText(stOrder.bctypeid) + "' and OpType=5 ";
                    object obj = m_dbHelper.ExecuteScalar(strSQL, null);
                    if (obj != null && obj != System.DBNull.Value)
                        strOpid = System.Convert.ToString(obj);

                    // The header carries the chosen OpID, and each line below gets it too.
                    hashData["opid"] = strOpid;
                    hashData["opid"] = strOpid;
                    hashData["qty"] = stOrder.qty;

                    List<object> hashOrders = new List<object>();
                    hashData["details"] = hashOrders;

                    // In the line loop, prices come from ptype.RetailPrice, not from the request.
                    foreach (StorageGoodsDetails stDetail in stOrder.details)
                    {
                        var item = new Hashtable();
                        hashOrders.Add(item);
                        item["usercode"] = stDetail.usercode;
                        item["retailprice"] = 0;

                        // price starts at 0. A product with no row or a NULL RetailPrice therefore
                        // has 0 for every total on its line.
                        decimal price = 0;
                        int usegoodnumber = 0;
                        int usegoodvaliddate = 0;
                        strSQL = "select RetailPrice,UseGoodNumber,UseGoodValidDate from ptype where typeid='" + SqlText(stDetail.typeid) + "'";
                        DataRow tbRow = m_dbHelper.SelectFirstRow(strSQL, null);
                        if (tbRow != null)
                        {
                            if (tbRow["RetailPrice"] != DBNull.Value)  //这里是查数据库的
                                price = Convert.ToDecimal(tbRow["RetailPrice"]);
                            if (tbRow["UseGoodNumber"] != DBNull.Value)
                                usegoodnumber = Convert.ToInt32(tbRow["usegoodnumber"]);
                            if (tbRow["UseGoodValidDate"] != DBNull.Value)
                                usegoodvaliddate = Convert.ToInt32(tbRow["UseGoodValidDate"]);
                        }
                        // The same rule as before: either flag above 0 on any line turns on batch
                        // assignment.
                        if (usegoodnumber > 0)
                            ifGoodNumber = true;
                        if (usegoodvaliddate > 0)
                            ifGoodNumber = true;

                        // All price fields equal RetailPrice, with discount 100.
                        item["price"] = price;

                        item["taxprice"] = price;
                        item["discount"] = 100;
                        item["vipdiscount"] = 100;
                        item["discountprice"] = price;
                        item["tax_price"] = price;
                        item["opid"] = strOpid;

                        item["typeid"] = stDetail.typeid;					
                        item["fullname"] = stDetail.fullname;
                        item["usegoodnumber"] = usegoodnumber;
                        item["usegoodvaliddate"] = usegoodvaliddate;
                        item["qty"] = stDetail.qty;
                        // The line total is the request quantity × RetailPrice, so qty 3 at 25
                        // gives 75.
                        item["total"] = (stDetail.qty*price);
                        item["discounttotal"] = 0;
                        item["convert"] = 0;
                        item["bargaintotal"] = item["total"];
                        item["taxtotal"] = 0;
                        item["tax_total"] = item["total"];
                        item["retailtotal"] = 0;

                        List<object> hashColor = new List<object>();
                        item["_detailQty"] = hashColor;

                        foreach (ColorDetailQty stDetailColor in stDetail._detailQty)
                        {
                            var itemColor = new Hashtable();
                            hashColor.Add(itemColor);
                            itemColor["colorid"] = stDetailColor.colorid;
                            itemColor["qty"] = stDetailColor.qty;
                            // The color total uses the color's own quantity × price.
                            itemColor["total"] = (stDetailColor.qty * price);
                            itemColor["convert"] = 0;
                            itemColor["bargaintotal"] = itemColor["total"];
                            itemColor["taxtotal"] = 0;
                            itemColor["tax_total"] = itemColor["total"];
                            itemColor["retailtotal"] = 0;

                            List<object> hashSize = new List<object>();
                            itemColor["_detailQty"] = hashSize;
                            foreach (SizeDetailQty stDetailColorSize in stDetailColor._detailQty)
                            {
                                var itemSize = new Hashtable();
                                hashSize.Add(itemSize);
                                itemSize["sizeid"] = stDetailColorSize.sizeid;
                                itemSize["qty"] = stDetailColorSize.qty;

                                // Each size total is qty × price and is added to the bill total.
                                // Sizes of 2 and 1 at price 25 give 50 and 25, so the total is 75.
                                decimal totalItem = stDetailColorSize.qty * price;
                                total += totalItem;

                                itemSize["total"] = totalItem;
                                itemSize["convert"] = 0;
                                itemSize["bargaintotal"] = itemSize["total"];
                                itemSize["taxtotal"] = 0;
                                itemSize["tax_total"] = itemSize["total"];
                                itemSize["retailtotal"] = 0;

                                // __rowIndex runs over the whole bill from 1.
                                itemSize["__rowIndex"] = iRowIndex; ;
                                iRowIndex++;
                            }
                        }

                    }

                    // The header total is the sum of the size totals.
                    hashData["total"] = total;
                    // The generic GoodsBillData is the bill class for type 252.
                    IBillDataTool billData = new Vch.GoodsBillData(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);//实例Bill

                    // Everything from the draft save to commit is one transaction.
                    m_dbHelper.BeginTransaction();//控制事务

                    // Same sequence as StorageGoodsOrder: draft, optional batches, stock, finance,
                    // then commit.
                    Hashtable hashSaveOrder = SaveOrderDraft(hashData["vchtype"].ToString(), hashData["etypeid"].ToString(), billData);
                    if (hashSaveOrder.GetValue<int>("status") == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    if (ifGoodNumber)
                    {
                        // SetGoodNumber uses type 252 to find this bill's line and size-row
                        // tables.
                        SetGoodNumber(hashData["vchtype"].ToString(), hashData["vchcode"].ToString());
                    }
                    // A failed stock posting rolls back the draft as well.
                    hashSaveOrder = SaveBillInOrOut(hashData["vchcode"].ToString(), hashData["vchtype"].ToString(), hashData["etypeid"].ToString());//单据入库出库
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    // Finance reads its money and carriage tables from the same bill data object.
                    hashSaveOrder = SaveBillAllTally(hashData["vchcode"].ToString(), hashData["vchtype"].ToString(), hashData["etypeid"].ToString(), billData);
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    // Commit runs only after all save steps report success.
                    m_dbHelper.Commit();
                    erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Vchcode = hashData["vchcode"].ToString() });
                }
                catch (Exception ex)
                {
                    // The exception message is reported for this order only, and its work is
                    // rolled back.
                    erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = ex.Message });
                    m_dbHelper.Rollback();
                }
            }

            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };
            return reply;
        }


        /// <summary>
        /// Returns saved bills by code for types 11, 34 and 252 with their size-level lines. There
        /// is no paging and no downloaded-code filter.
        /// </summary>
        public ReplyEntity QueryGoodsOrder(string in_strRequest)
        {
            QueryGoodsOrderRequestEntity queryVchRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out queryVchRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // An empty code list is refused with Code 8 before any SQL runs.
            if (queryVchRequest.Vchcodes.Count == 0)
            {
                return new ReplyEntity() { Code = 8, Data = "单据编号为空" };
            }
            // 获取订单
            string strNdx = "salebill";
            string strNdxData = "salebilldata";
            string strNdxDetail = "salebilldatadetail";

            // vchtype picks the header, line and size-row tables. Any other type is refused with
            // Code 8.
            switch (queryVchRequest.Vchtype)
            {
                case "11":
                    strNdx = "salebill";
                    strNdxData = "salebilldata";
                    strNdxDetail = "salebilldatadetail";
                    break;
                case "34":
                    strNdx = "buybill";
                    strNdxData = "buybilldata";
                    strNdxDetail = "buybilldatadetail";
                    break;
                case "252":
                    strNdx = "stockbill";
                    strNdxData = "stockbilldata";
                    strNdxDetail = "stockbilldatadetail";
                    break;
                default:
                    return new ReplyEntity() { Code = 8, Data = "单据类型错误" };
            }

            // This builds the IN list. Codes go through SqlNumber, so ["5","x"] becomes "5,NULL",
            // which matches only 5.
            string strvchcodes = "";
            for (int i = 0; i < queryVchRequest.Vchcodes.Count; i++)
            {
                if (i != 0)
                    strvchcodes += ",";
                // Commas go between items only, so there is no trailing comma to trim.
                strvchcodes += SqlNumber(queryVchRequest.Vchcodes[i]);
            }

            // Header query: the inner joins to branch, btype, employee (operator and input person)
            // and stock drop any bill without those rows. The second branch, second stock and
            // department are optional and shown as '' via ISNULL. Codes here are usercode values,
            // and AccountTime is formatted with CONVERT style 20.
            string strSQL = " select a.Draft,a.Date,CONVERT(varchar(100),a.accounttime,20) AccountTime,a.VchCode,a.Number,b.usercode BranchCode,b.fullname as BranchName,Isnull(c.usercode,'') as Branch2Code,Isnull(c.fullname,'') as Branch2Name,f.usercode as StockCode,f.fullname as StockName," +
                " Isnull(g.usercode,'') as Stock2Code,Isnull(g.fullname,'') as Stock2Name,d.usercode as BtypeCode,d.fullname as BtypeName,e.usercode as EmployeeCode,e.fullname as EmployeeName,isnull(h.usercode,'') as DepartCode,isnull(h.fullname,'') as DepartName,k.usercode as InputCode,k.fullname as InputName,a.Address,a.LinkMan,a.LinkTel,a.EmsAddTel,a.Summary,a.Comment," +
                " a.Qty,a.Total,a.Transit " +
                " from {0} a  inner join branch b on a.branchid=b.branchid  left join branch c on a.branchid2=c.branchid  inner join btype d on a.btypeid=d.typeid  inner join employee e on a.etypeid=e.typeid  inner join" +
                " employee k on a.inputno=k.typeid  inner join stock f on a.ktypeid=f.typeid  left join stock g on a.ktypeid2=g.typeid  left join department h on a.dtypeid=h.typeid " +
                " where a.vchtype ={1} and a.vchcode in ({2}) ";
            // Placeholders: {0} header table, {1} vchtype, {2} code list.
            strSQL = string.Format(strSQL, strNdx, queryVchRequest.Vchtype, strvchcodes);

            // Header rows are mapped onto OutOrderEntity by column name.
            List<OutOrderEntity> orders = Commonfun.DataTableToList<OutOrderEntity>(m_dbHelper.Query(strSQL, (List<DBParameter>)null));
            //获取详细数据
            strSQL = " select a.VchCode,c.typeid Ptypeid,c.UserCode,c.FullName,e.sizeid as SizeCode,e.name as SizeName,d.colorid as ColorCode,d.Name as ColorName,b.Price,b.Discount,b.DiscountPrice,sum(a.qty) as Qty,sum(a.qty*b.discountprice) as Total " +
                " from {0} a inner join {1} b on a.VchCode =b.VchCode and b.DlyOrder=a.DlyOrder " +
                " inner join ptype c on b.ptypeid=c.typeid inner join color d on b.colorid=d.colorid inner join size e on a.sizeid=e.sizeid " +
                " where b.VchCode in ({2}) Group by a.VchCode,c.UserCode,c.FullName,d.colorid, d.name ,e.sizeid ,e.Name ,b.Price,b.Discount,b.DiscountPrice,c.typeid";
            // Details are grouped per bill, product, color, size and price fields, and then
            // summed. Dlyorder is not part of the grouping, so equal product, color and size at
            // the same prices on two lines merge into one row. Placeholders: {0} size-row table,
            // {1} line table, {2} codes.
            strSQL = string.Format(strSQL, strNdxDetail, strNdxData,strvchcodes);

            // The detail SQL is written through Commonfun.Log before it runs.
            Commonfun.Log(strSQL);
            var orderDetails = Commonfun.DataTableToList<OutOrderDetailEntity>(m_dbHelper.Query(strSQL, (List<DBParameter>)null));

            // 按订单类型 组织返回参数
            foreach (OutOrderEntity stOrder in orders)
            {
                // Each bill receives the detail rows with its VchCode. A requested code that does
                // not exist produces no entry at all.
                stOrder.Details = orderDetails.FindAll(t => t.VchCode == stOrder.VchCode);
            }
            // The reply wraps only Orders, with no counts.
            var ret = new { Orders = orders};
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = ret };

            return reply;
        }

        /// <summary>
        /// API下载的时候调用这个方法
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity QueryOrderData(string in_strRequest)
        {
            // Pages through other-receipt bills (vchtype 252) for download and leaves out codes
            // this secret has marked. The Vchtype and Draft the request carried are overwritten.
            OutOrderRequestEntity queryVchRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out queryVchRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }

            // 获取订单
            string strNdx = "salebill";
            string strNdxData = "salebilldata";
            string strNdxDetail = "salebilldatadetail";
            string strNdxBillA = "salebilla";
            // Vchtype and Draft are forced to 252 and 1. The switch therefore always takes the 252
            // branch, and only draft values 1 and 10 are listed.
            queryVchRequest.Vchtype = "252";
            queryVchRequest.Draft = 1;
            switch (queryVchRequest.Vchtype)
            {
                case "252":
                    strNdx = "stockbill";
                    strNdxData = "stockbilldata";
                    strNdxDetail = "stockbilldatadetail";
                    strNdxBillA = "stockbilla";
                    break;
                default:
                    return new ReplyEntity() { Code = 8, Data = "请求数据错误" };
            }

            // The count filter covers vchtype and date range plus an audit rule. A bill passes if
            // it has no AuditingBill row, or has one with IfAudit = 1.
            string strSQL = "select count(*) as count from {0} a where a.vchtype ={1} and a.date>='{2}' and a.date<='{3}' " +
                " and (not exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode) or exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode and AuditingBill.IfAudit=1)) "
                ;
            string strDraft = "";

            // Draft 1 keeps draft values 1 and 10, and Draft 2 keeps 2. Any other value adds no
            // draft filter.
            if (queryVchRequest.Draft == 1)//审核单据
                strDraft = " and a.draft in (1,10) ";
            else if (queryVchRequest.Draft == 2)//未审核单据
                strDraft = " and a.draft =2 ";
            // The downloaded-code exclusion for m_strSecret is appended after the draft filter,
            // before formatting.
            strSQL = strSQL + strDraft + " and  not exists (select top 1 1 from API_DownedVchcode b where b.in_strSecret='" + m_strSecret.ToString() + "' and a.vchcode=b.vchcode)";
            // Placeholders: {0} header table, {1} vchtype, {2}/{3} escaped dates.
            strSQL = string.Format(strSQL, strNdx, queryVchRequest.Vchtype, SqlText(queryVchRequest.StartDate), SqlText(queryVchRequest.EndDate));
            var rowCount = m_dbHelper.SelectFirstRow(strSQL, null);
            // The page maths is the same 1-based window as in the order query.
            int nCount = Convert.ToInt32(rowCount["count"].ToString());
            // Example: 0 matching bills give TotalPage 0 and an empty Orders list.
            int total_Page = nCount / queryVchRequest.PageSize + ((nCount % queryVchRequest.PageSize == 0) ? 0 : 1);
            int start = queryVchRequest.Page * queryVchRequest.PageSize;
            int end = (queryVchRequest.Page - 1) * queryVchRequest.PageSize;

            // Header query: row_number by accounttime over the filtered bills, with joins for
            // codes and names added outside the window. btype is a left join here, while branch,
            // both employees and stock are inner joins. Codes are typeid and BranchID values, not
            // usercode as in the by-code query.
            strSQL = "select top {0}  Draft,Date,AccountTime,VchCode,Number,b.BranchID BranchCode,b.fullname as BranchName,Isnull(c.Branchid,'') as Branch2Code,Isnull(c.fullname,'') as Branch2Name,f.typeid as StockCode,f.fullname as StockName," +
                " Isnull(g.typeid,'') as Stock2Code,Isnull(g.fullname,'') as Stock2Name,d.typeid as BtypeCode,d.fullname as BtypeName,e.typeid as EmployeeCode,e.fullname as EmployeeName,isnull(h.typeid,'') as DepartCode,isnull(h.fullname,'') as DepartName,k.typeid as InputCode,k.fullname as InputName,a.Address,a.LinkMan,a.LinkTel,a.EmsAddTel,a.Summary,a.Comment," +
                " a.Qty,a.Total,a.Transit " +
                " from  ( select row_number() over(order by a.accounttime) as rownumber,a.Draft,a.branchid,a.branchid2,a.ktypeid,a.ktypeid2,a.etypeid,a.dtypeid,a.inputno,a.btypeid ,a.date,CONVERT(varchar(100),a.accounttime,20) AccountTime," +
                "a.VchCode,a.number,a.address,a.linkman,a.linktel,a.EmsAddTel,a.comment,a.qty,a.total,a.Summary,a.Transit " +
                " from {1} a  where a.vchtype ={2} and a.date>='{3}' and a.date<='{4}' " + strDraft +
                " and (not exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode) or exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode and AuditingBill.IfAudit=1)) " +
                " and  not exists (select top 1 1 from API_DownedVchcode c where c.in_strSecret='" + m_strSecret.ToString() + "' and c.vchcode=a.vchcode) )  a " +
                " inner join branch b on a.branchid=b.branchid  left join branch c on a.branchid2=c.branchid  left join btype d on a.btypeid=d.typeid  inner join employee e on a.etypeid=e.typeid  inner join" +
                " employee k on a.inputno=k.typeid  inner join stock f on a.ktypeid=f.typeid  left join stock g on a.ktypeid2=g.typeid  left join department h on a.dtypeid=h.typeid " +
                " where rownumber > {5} and rownumber<= {6} ";
            // Placeholders: {0} page size, {1} header table, {2} vchtype, {3}/{4} dates, {5} end,
            // {6} start. strDraft was already concatenated in.
            strSQL = string.Format(strSQL, queryVchRequest.PageSize, strNdx, queryVchRequest.Vchtype, SqlText(queryVchRequest.StartDate), SqlText(queryVchRequest.EndDate), end, start);

            List<OutOrderEntity> orders = Commonfun.DataTableToList<OutOrderEntity>(m_dbHelper.Query(strSQL, (List<DBParameter>)null));


            // This lists the codes of the same page with the same filters and order. It is used
            // only as a subquery of the detail query.
            strSQL = "select top {0} VchCode FROM " +
                "(select row_number() over(order by  accounttime) as rownumber,VchCode  from {1} a where vchtype ={2} and date>='{3}' and date<='{4}' " + strDraft +
                " and (not exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode) or exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode and AuditingBill.IfAudit=1)) " +
                " and  not exists " +
                " (select top 1 1 from API_DownedVchcode b where b.in_strSecret='" + m_strSecret.ToString() + "' and b.vchcode=a.VchCode)) a where rownumber > {5} and rownumber<= {6}";
            strSQL = string.Format(strSQL, queryVchRequest.PageSize, strNdx, queryVchRequest.Vchtype, SqlText(queryVchRequest.StartDate), SqlText(queryVchRequest.EndDate), end, start);

            // Details for the page's codes are grouped per bill, product, color, size and price
            // fields, without Dlyorder.
            strSQL = " select a.VchCode,c.typeid Ptypeid,c.UserCode,c.FullName,e.sizeid as SizeCode,e.name as SizeName,d.colorid as ColorCode,d.Name as ColorName,b.Price,b.Discount,b.DiscountPrice,sum(a.qty) as Qty,sum(a.qty*b.discountprice) as Total " +
                " from {0} a inner join {1} b on a.VchCode =b.VchCode and b.DlyOrder=a.DlyOrder " +
                " inner join ptype c on b.ptypeid=c.typeid inner join color d on b.colorid=d.colorid inner join size e on a.sizeid=e.sizeid " +
                " and exists(select top 1 1 from (" + strSQL + ") x where b.VchCode =x.VchCode)" +
                "Group by a.VchCode,c.UserCode,c.FullName,d.colorid, d.name ,e.sizeid ,e.Name ,b.Price,b.Discount,b.DiscountPrice,c.typeid";
            // {0} is the size-row table and {1} the line table.
            strSQL = string.Format(strSQL, strNdxDetail, strNdxData);

            var orderDetails = Commonfun.DataTableToList<OutOrderDetailEntity>(m_dbHelper.Query(strSQL, (List<DBParameter>)null));

            // 按订单类型 组织返回参数
            foreach (OutOrderEntity stOrder in orders)
            {
                // Each order receives its own detail rows by VchCode.
                stOrder.Details = orderDetails.FindAll(t => t.VchCode == stOrder.VchCode);
            }
            //返回订单，订单点单总数，当前是第几页
            var ret = new { TotalCount = nCount, TotalPage = total_Page, Orders = orders };
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = ret };

            return reply;
        }


        /// <summary>
        /// 零售加价单
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity IncreaseOrder(string in_strRequest, string in_strAddress)
        {
            IncreaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Retail price-increase bills are created as vchtype 14.
            List<GoodsOrderResponseEntity> erp_response = StorageIncreaseOrder(stRequest, "14",in_strAddress);

            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };

            return reply;
        }


        /// <summary>
        /// 零售损溢单
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity ReportlossOrder(string in_strRequest, string in_strAddress)
        {
            IncreaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Retail loss-and-overflow bills are created as vchtype 9.
            List<GoodsOrderResponseEntity> erp_response = StorageIncreaseOrder(stRequest, "9", in_strAddress);

            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };

            return reply;
        }

        /// <summary>
        /// 零售加价单/零售损溢单公共方法
        /// </summary>
        /// <param name="in_stRequest"></param>
        /// <param name="in_strVchtype"></param>
        /// <param name="in_strAddress"></param>
        /// <returns></returns>
        private List<GoodsOrderResponseEntity> StorageIncreaseOrder(IncreaseOrderRequestEntity in_stRequest, string in_strVchtype, string in_strAddress)
        {
            // Creates bills of the given vchtype (14 or 9 from its callers) with the same checks
            // and save sequence as StorageGoodsOrder. It has no OperationInfo lookup and no second
            // branch or second warehouse.
            List<GoodsOrderResponseEntity> erp_response = new List<GoodsOrderResponseEntity>();
            string strSQL = "";
            foreach (IncreaseOrderEntity stOrder in in_stRequest.Orders)
            {
                try
                {
                    // Same per-order counters as the other creation paths.
                    int iRowIndex = 1;
                    bool ifGoodNumber = false;
                    decimal total = 0;
                    if (!GetBranchIniOver(stOrder.bctypeid))
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = stOrder.bcfullname + "未开帐" });
                        continue;
                    }
                    if (stOrder.qty == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = "商品数量为零" });
                        continue;
                    }
                    if (stOrder.details == null || stOrder.details.Count == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = "订单没有明细数据" });
                        continue;
                    }

                    // The vchtype is written onto the request order object itself, then copied
                    // into hashData.
                    stOrder.vchtype = in_strVchtype;

                    Hashtable hashData = new Hashtable();


                    hashData["sessionid"] = (long)Guid.NewGuid().ToInt64();
                    hashData["vchcode"] = hashData["sessionid"];
                    // hashData's vchtype decides the header table, the number series and the batch
                    // tables.
                    hashData["vchtype"] = stOrder.vchtype;
                    hashData["date"] = stOrder.date;
                    hashData["savetag"] = "2";

                    Hashtable hashBill = new Hashtable();
                    hashBill.Add("date", hashData["date"]);
                    hashBill.Add("vchtype", hashData["vchtype"]);
                    hashBill.Add("bctypeid", stOrder.bctypeid);
                    // The number request and FZModifyVchnumber happen outside the order's
                    // transaction.
                    hashData["number"] = Vch.VchServiceUtils_BaseInfo.GetVchNumber(hashBill, in_strAddress, m_dbHelper);

                    var parameters1 = new List<DBParameter>();
                    parameters1.Add(new DBParameter("nVchtype", hashData["vchtype"], ParameterDirection.Input));
                    parameters1.Add(new DBParameter("Date", hashData["date"], ParameterDirection.Input));
                    m_dbHelper.ExecuteProcedure("FZModifyVchnumber", ref parameters1);

                    // Branch settings for type 14 or 9 are copied into hashData.
                    Hashtable everyConfig = GetEveryConfigureByBranch(hashData["vchtype"].ToString(), stOrder.bctypeid, m_dbHelper);
                    hashData["operationConfig"] = everyConfig.GetValue<Hashtable>("operationConfig");
                    hashData["billSourceConfig"] = everyConfig.GetValue<IList>("billSourceConfig");
                    hashData["billTargetConfig"] = everyConfig.GetValue<IList>("billTargetConfig");

                    hashData["etypeid"] = stOrder.etypeid;
                    hashData["dtypeid"] = string.IsNullOrEmpty(stOrder.dtypeid) ? "" : stOrder.dtypeid;
                    hashData["comment"] = string.IsNullOrEmpty(stOrder.comment) ? "" : stOrder.comment;
                    // The summary gets the same Developer prefix as the other paths.
                    hashData["summary"] = "(API" + this.m_stDBInstance.Developer + ")" + (string.IsNullOrEmpty(stOrder.summary) ? "" : stOrder.summary);
                    hashData["sysdiscount"] = 100;
                    hashData["vipdiscount"] = 100;

                    hashData["inputno"] = stOrder.inputno;
                    hashData["bctypeid"] = stOrder.bctypeid;
                    hashData["ktypeid"] = stOrder.ktypeid;
                    hashData["qty"] = stOrder.qty;
                    // The header total is the request's total, and the line and size totals below
                    // also come from the request.
                    hashData["total"] = stOrder.total;

                    List<object> hashOrders = new List<object>();
                    hashData["details"] = hashOrders;
                    // Lines take their price and totals from the request, and ptype only supplies
                    // the batch flags.
                    foreach (IncreaseOrderGoodsEntity stDetail in stOrder.details)
                    {
                        var item = new Hashtable();
                        hashOrders.Add(item);
                        item["usercode"] = stDetail.usercode;
                        item["retailprice"] = 0;

                        //获取价格和另存货信息
                        decimal price = stDetail.price;
                        // A missing ptype row or NULL flags count as 0.
                        int usegoodnumber = 0;
                        int usegoodvaliddate = 0;
                        // The product id is escaped with SqlText.
                        strSQL = "select RetailPrice,UseGoodNumber,UseGoodValidDate from ptype where typeid='" + SqlText(stDetail.typeid) + "'";
                        DataRow tbRow = m_dbHelper.SelectFirstRow(strSQL, null);
                        if (tbRow != null)
                        {
                            if (tbRow["UseGoodNumber"] != DBNull.Value)
                                usegoodnumber = Convert.ToInt32(tbRow["usegoodnumber"]);
                            if (tbRow["UseGoodValidDate"] != DBNull.Value)
                                usegoodvaliddate = Convert.ToInt32(tbRow["UseGoodValidDate"]);
                        }
                        //是否需要另存货
                        if (usegoodnumber > 0)
                            ifGoodNumber = true;
                        if (usegoodvaliddate > 0)
                            ifGoodNumber = true;

                        // All price fields equal the request price, with discount 100.
                        item["price"] = price;

                        item["taxprice"] = price;
                        item["discount"] = 100;
                        item["vipdiscount"] = 100;
                        item["discountprice"] = price;
                        item["tax_price"] = price;
                        item["typeid"] = stDetail.typeid;

                        item["usegoodnumber"] = usegoodnumber;
                        item["usegoodvaliddate"] = usegoodvaliddate;
                        item["qty"] = stDetail.qty;
                        // The line total is the request value, and bargaintotal and tax_total copy
                        // it.
                        item["total"] = stDetail.total;
                        item["discounttotal"] = 0;
                        item["convert"] = 0;
                        item["bargaintotal"] = item["total"];
                        item["taxtotal"] = 0;
                        item["tax_total"] = item["total"];
                        item["retailtotal"] = 0;

                        List<object> hashColor = new List<object>();
                        item["_detailQty"] = hashColor;
                        // Colors and sizes copy quantities and totals from the request.
                        // retailtotal is 0 at every level here.
                        foreach (IncreaseOrderColorEntity stDetailColor in stDetail._detailQty)
                        {
                            var itemColor = new Hashtable();
                            hashColor.Add(itemColor);
                            itemColor["colorid"] = stDetailColor.colorid;
                            itemColor["qty"] = stDetailColor.qty;
                            // The color total is taken as given, not computed.
                            itemColor["total"] = stDetailColor.total;
                            itemColor["convert"] = 0;
                            itemColor["bargaintotal"] = itemColor["total"];
                            itemColor["taxtotal"] = 0;
                            itemColor["tax_total"] = itemColor["total"];
                            itemColor["retailtotal"] = 0;

                            List<object> hashSize = new List<object>();
                            itemColor["_detailQty"] = hashSize;
                            foreach (IncreaseOrderSizeEntity stDetailColorSize in stDetailColor._detailQty)
                            {
                                var itemSize = new Hashtable();
                                hashSize.Add(itemSize);
                                itemSize["sizeid"] = stDetailColorSize.sizeid;
                                itemSize["qty"] = stDetailColorSize.qty;

                                // The size total is taken as given, with no quantity × price
                                // calculation.
                                decimal totalItem = stDetailColorSize.total;
                                total += totalItem;

                                itemSize["total"] = totalItem;
                                itemSize["convert"] = 0;
                                itemSize["bargaintotal"] = itemSize["total"];
                                itemSize["taxtotal"] = 0;
                                itemSize["tax_total"] = itemSize["total"];
                                itemSize["retailtotal"] = 0;

                                // The row index counts sizes over the whole bill from 1.
                                itemSize["__rowIndex"] = iRowIndex; ;
                                iRowIndex++;
                            }
                        }

                    }

                    // The generic GoodsBillData serves both 14 and 9.
                    IBillDataTool billData = new Vch.GoodsBillData(hashData, "", false, "", m_dbHelper, m_sysConfig, m_dVersion, m_strIus);

                    // One transaction covers the draft, optional batches, stock and finance, as in
                    // the other creation paths.
                    m_dbHelper.BeginTransaction();

                    // A draft failure reports the procedure's message and rolls back.
                    Hashtable hashSaveOrder = SaveOrderDraft(hashData["vchtype"].ToString(), hashData["etypeid"].ToString(), billData);
                    if (hashSaveOrder.GetValue<int>("status") == 0)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    if (ifGoodNumber)
                    {
                        // Batch assignment looks up tables by this bill's vchtype.
                        SetGoodNumber(hashData["vchtype"].ToString(), hashData["vchcode"].ToString());
                    }
                    // A failure in stock posting, and below in finance, rolls back the whole bill.
                    hashSaveOrder = SaveBillInOrOut(hashData["vchcode"].ToString(), hashData["vchtype"].ToString(), hashData["etypeid"].ToString());//单据入库出库
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    hashSaveOrder = SaveBillAllTally(hashData["vchcode"].ToString(), hashData["vchtype"].ToString(), hashData["etypeid"].ToString(), billData);
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    // Commit runs only after all save steps succeed.
                    m_dbHelper.Commit();
                    erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Vchcode = hashData["vchcode"].ToString() });
                }
                catch (Exception ex)
                {
                    // On an exception, this order reports the message and its work is rolled back.
                    erp_response.Add(new GoodsOrderResponseEntity() { ID = stOrder.ID.ToString(), Error = ex.Message });
                    m_dbHelper.Rollback();
                }
            }

            return erp_response;
        }
        #endregion

        #region 铺货
        /// <summary>
        /// 铺货 同价调拨申请单
        /// </summary>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity QDstGoodsApply(string in_strRequest)
        {
            PurchaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }

            Hashtable hashReturn = new Hashtable();
            // Same-price transfer applications are listed from the order tables as vchtype 211 by
            // the shared order query.
            string strVchtype = "211";
            var orders = QueryGoodsOrder(strVchtype, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = orders };

            return reply;
        }

        /// <summary>
        /// 同价调拨
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity SamePriceDst(string in_strAddress, string in_strRequest)
        {
            GoodsOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Same-price transfers (226) are created with source type 211. An order with
            // ognvchcode takes its OpID from that original order.
            List<GoodsOrderResponseEntity> erp_response = StorageGoodsOrder("226", "211", in_strAddress, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };
            return reply;
        }

        /// <summary>
        ///其他出库
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity OtherOutGoods(string in_strAddress, string in_strRequest)
        {
            GoodsOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }

            // Other issues are vchtype 251, with an OpType 4 operation and no source type.
            var erp_response = StorageGoodsOrder("251", "", in_strAddress, stRequest);
            ReplyEntity reply = new ReplyEntity() { Code = 0, Data = new { Orders = erp_response } };
            return reply;
        }
        #endregion

        #region 公共回调 共用
        /// <summary>  /// 查询采购退货载入订单  /// </summary>
        /// <param name="in_strAddress">Address</param>  /// <param name="in_strRequest">请求数据体</param>  /// <returns></returns>
        public ReplyEntity QueryPurchaseOfReturn(string in_strAddress, string in_strRequest)
        {
            PurchaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Lists draft purchase returns (vchtype 6) from the BuyBill tables that pass the audit
            // rule and are not yet marked for this secret.
            var orders = QueryGoodsBill("6", stRequest);
            var reply = new ReplyEntity() { Code = 0, Data = orders };

            return reply;
        }
        
        /// <summary>  /// 查询零售退货载入订单  /// </summary>
        /// <param name="in_strAddress">Address</param>  /// <param name="in_strRequest">请求数据体</param>  /// <returns></returns>
        public ReplyEntity QuerySalesReturn(string in_strAddress, string in_strRequest)
        {
            PurchaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Sales returns (45) are listed from the SaleBill tables.
            var orders = QueryGoodsBill("45", stRequest);
            var reply = new ReplyEntity() { Code = 0, Data = orders };

            return reply;
        }

        /// <summary>
        /// 查询同价调拨
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity QuerySamePriceDst(string in_strAddress, string in_strRequest)
        {
            PurchaseOrderRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Same-price transfers (226) are listed from the SendBill tables.
            var orders = QueryGoodsBill("226", stRequest);
            var reply = new ReplyEntity() { Code = 0, Data = orders };

            return reply;
        }

        /// <summary>
        /// 查询订单(共用)
        /// </summary>
        /// <param name="in_strVchtype"></param>
        /// <param name="in_stRequest"></param>
        /// <returns></returns>
        private object QueryGoodsBill(string in_strVchtype, PurchaseOrderRequestEntity in_stRequest)
        {
            // The table names depend on vchtype: 6 reads the BuyBill tables, 45 the SaleBill
            // tables and 226 the SendBill tables.
            string strBill = "";
            string strBillDetail = "";
            string strBillData = "";
            string strSQL = "";
            if (in_strVchtype == "6")//采购退货
            {
                strBill = "BuyBill";
                strBillData = "BuyBillData";
                strBillDetail = "BuyBillDataDetail";
            }
            else if (in_strVchtype == "45")//零售退货
            {
                strBill = "SaleBill";
                strBillData = "SaleBillData";
                strBillDetail = "SaleBillDataDetail";
            }
            else if (in_strVchtype == "226")//同价调拨
            {
                strBill = "SendBill";
                strBillData = "SendBillData";
                strBillDetail = "SendBillDataDetail";
            }

            // Counts draft-1 bills of this vchtype in the date range that pass the audit rule (no
            // AuditingBill row, or one with IfAudit = 1) and are not marked as downloaded for this
            // secret.
            strSQL = "select count(*) as count from {0} a where vchtype ={1} and date>='{2}' and date<='{3}' and Draft =1 " +
                " and (not exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode) or exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode and AuditingBill.IfAudit=1)) " +
                " and  not exists (select top 1 1 from API_DownedVchcode b where b.in_strSecret='" + m_strSecret.ToString() + "' and a.vchcode=b.vchcode)";
            strSQL = string.Format(strSQL, strBill, in_strVchtype, SqlText(in_stRequest.StartDate), SqlText(in_stRequest.EndDate));
            var rowCount = m_dbHelper.SelectFirstRow(strSQL, null);
            // The count feeds TotalCount and the page count.
            int nCount = Convert.ToInt32(rowCount["count"].ToString());
            // Same round-up page count and 1-based window as the other paged queries, for example
            // Page 3 with PageSize 10 keeps rows 21 to 30.
            int total_Page = nCount / in_stRequest.PageSize + ((nCount % in_stRequest.PageSize == 0) ? 0 : 1);
            int start = in_stRequest.Page * in_stRequest.PageSize;
            int end = (in_stRequest.Page - 1) * in_stRequest.PageSize;

            // The header query selects raw id columns ordered by createdate. Its GROUP BY lists
            // every selected column, so it only merges identical rows. Placeholders: {0} page
            // size, {1} table, {2}/{3} dates, {4} end, {5} start, {6} vchtype.
            strSQL = "select top {0} * from (select row_number() over(order by a.createdate) as rownumber,[Date],Number,Vchcode,Vchtype,BranchId,BranchId2,BranchId3,EtypeId,InputNO1,Dtypeid,BtypeId,KtypeId,KtypeId2,Transit,[Address],LinkMan,LinkTel,Summary,Comment,InputNo,Qty,Total " +
                " from {1} a  where not exists (select top 1 1 from API_DownedVchcode b where b.in_strSecret='" + m_strSecret.ToString() + "' and a.vchcode=b.vchcode) " +
                " and (not exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode) or exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode and AuditingBill.IfAudit=1)) " +
                " and a.date>='{2}' and a.date<='{3}' and Draft=1 and vchtype ={6} " +
                " group by [Date],Number,BranchId,BranchId2,BranchId3,EtypeId,InputNO1,Dtypeid,BtypeId,KtypeId,KtypeId2,Transit,[Address],LinkMan,LinkTel,Summary,Comment,InputNo,Qty,Total,a.createdate,a.Vchcode,a.Vchtype ) t  " +
                " where rownumber > {4} and rownumber<= {5} ";
            strSQL = string.Format(strSQL, in_stRequest.PageSize, strBill, SqlText(in_stRequest.StartDate), SqlText(in_stRequest.EndDate), end, start, in_strVchtype);

            // Rows are mapped through a callback run once per column: field is the column name and
            // i its position. Each name picks a typed getter, Vchcode and Vchtype are read as
            // numbers and turned into strings, and columns not listed are ignored.
            var orders = m_dbHelper.Query<GoodsBillEntity>(strSQL,
                (reader, entity, field, i) =>
                {
                    if (field == "Date") entity.Date = reader.GetString(i);
                    else if (field == "Number") entity.Number = reader.GetString(i);
                    else if (field == "Vchcode") entity.Vchcode = reader.GetInt64(i).ToString();
                    else if (field == "Vchtype") entity.Vchtype = reader.GetInt32(i).ToString();
                    else if (field == "BranchId") entity.BranchId = reader.GetString(i);
                    else if (field == "BranchId2") entity.BranchId2 = reader.GetString(i);
                    else if (field == "BranchId3") entity.BranchId3 = reader.GetString(i);
                    else if (field == "EtypeId") entity.EtypeId = reader.GetString(i);
                    else if (field == "InputNO1") entity.InputNO1 = reader.GetString(i);
                    else if (field == "Dtypeid") entity.Dtypeid = reader.GetString(i);
                    else if (field == "BtypeId") entity.BtypeId = reader.GetString(i);
                    else if (field == "KtypeId") entity.KtypeId = reader.GetString(i);
                    else if (field == "KtypeId2") entity.KtypeId2 = reader.GetString(i);
                    else if (field == "Transit") entity.Transit = reader.GetString(i);
                    else if (field == "Address") entity.Address = reader.GetString(i);
                    else if (field == "LinkMan") entity.LinkMan = reader.GetString(i);
                    else if (field == "LinkTel") entity.LinkTel = reader.GetString(i);
                    else if (field == "Summary") entity.Summary = reader.GetString(i);
                    else if (field == "Comment") entity.Comment = reader.GetString(i);
                    else if (field == "InputNo") entity.InputNo = reader.GetString(i);
                    else if (field == "Qty") entity.Qty = reader.GetDecimal(i);
                    else if (field == "Total") entity.Total = reader.GetDecimal(i);
                }
            );



            // Codes of the same page, grouped by createdate and VchCode, are used only as a
            // subquery of the detail query.
            strSQL = " select top {0} VchCode FROM " +
                "(select row_number() over(order by  createdate) as rownumber,a.VchCode  from {1} a where vchtype ={2} and date>='{3}' and date<='{4}' and a.Draft=1 " +
                " and (not exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode) or exists (select top 1 1 from AuditingBill where AuditingBill.VchCode=a.VchCode and AuditingBill.IfAudit=1)) " +
                " and  not exists (select top 1 1 from API_DownedVchcode b where b.in_strSecret='" + m_strSecret.ToString() + "' and b.vchcode=a.VchCode ) " +
                " group by createdate,VchCode) a where rownumber > {5} and rownumber<= {6}";
            // Placeholders: {0} page size, {1} table, {2} vchtype, {3}/{4} dates, {5} end, {6}
            // start.
            strSQL = string.Format(strSQL, in_stRequest.PageSize, strBill, in_strVchtype, SqlText(in_stRequest.StartDate), SqlText(in_stRequest.EndDate), end, start);

            // Detail rows for the page are grouped per bill, product, color, line (Dlyorder), size
            // and price fields. The aliases Sizeid and Colorid match the callback below.
            strSQL = " select a.Vchcode,c.typeid Ptypeid,c.UserCode,c.FullName,e.sizeid as Sizeid,e.name as SizeName,d.colorid as Colorid,d.Name as ColorName,b.Price,b.Discount,b.DiscountPrice,sum(a.qty) as Qty,sum(a.qty*b.discountprice) as Total " +
                " from {0} a inner join {1} b on a.VchCode =b.VchCode and b.DlyOrder=a.DlyOrder " +
                " inner join ptype c on b.ptypeid=c.typeid inner join color d on b.colorid=d.colorid inner join size e on a.sizeid=e.sizeid " +
                " and exists(select top 1 1 from (" + strSQL + ") x where b.VchCode =x.VchCode)" +
                "Group by a.VchCode,c.UserCode,c.FullName,d.colorid, d.name,a.Dlyorder,e.sizeid ,e.Name ,b.Price,b.Discount,b.DiscountPrice,c.typeid";
            // {0} is the size-row table and {1} the line table.
            strSQL = string.Format(strSQL, strBillDetail, strBillData);

            var orderDetails = m_dbHelper.Query<GoodsBillDetailEntity>(strSQL,
                (reader, entity, field, i) =>
                {
                    // Size and color ids are read as integers and stored as strings.
                    if (field == "Vchcode") entity.Vchcode = reader.GetInt64(i).ToString();
                    else if (field == "Ptypeid") entity.Ptypeid = reader.GetString(i);
                    else if (field == "UserCode") entity.UserCode = reader.GetString(i);
                    else if (field == "FullName") entity.FullName = reader.GetString(i);
                    else if (field == "Sizeid") entity.Sizeid = reader.GetInt32(i).ToString();
                    else if (field == "SizeName") entity.SizeName = reader.GetString(i);
                    else if (field == "Colorid") entity.Colorid = reader.GetInt32(i).ToString();
                    else if (field == "ColorName") entity.ColorName = reader.GetString(i);
                    else if (field == "Price") entity.Price = reader.GetDecimal(i);
                    else if (field == "Discount") entity.Discount = reader.GetDecimal(i);
                    else if (field == "DiscountPrice") entity.DiscountPrice = reader.GetDecimal(i);
                    else if (field == "Qty") entity.Qty = reader.GetDecimal(i);
                    else if (field == "Total") entity.Total = reader.GetDecimal(i);
                }
            );

            // Details are attached to each order when the Vchcode strings are equal.
            foreach (GoodsBillEntity order in orders)
            {
                order.Details = orderDetails.FindAll(t => t.Vchcode == order.Vchcode);
            }
            //返回订单，订单点单总数，当前是第几页
            var ret = new { TotalCount = nCount, TotalPage = total_Page, Orders = orders };
            // The returned object has TotalCount, TotalPage and Orders.
            return ret;
        }
        #endregion

        #region 公共方法 [审核订单开始]
        /// <summary>
        /// 数据审核 共用 零售退货 进货退货  同价调拨申请单 其他出入库
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity TallyPurchaseOfReturn(string in_strAddress, string in_strRequest)
        {
            TallyRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            // Tallies purchase returns (6) through the shared tally method.
            return TallyGoodsBill("6", stRequest);
            
        }

        /// <summary>
        /// 零售退货
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity TallySalesReturn(string in_strAddress, string in_strRequest)
        {
            TallyRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            
            // Tallies sales returns (45). Only this type reads JcQty from its tables.
            return TallyGoodsBill("45", stRequest);
        }

        /// <summary>
        /// 同价调拨申请单
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity TallySamePriceDst(string in_strAddress, string in_strRequest)
        {
            TallyRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }
            
            // Tallies same-price transfers (226), which GetTableName maps to SendBill headers.
            return TallyGoodsBill("226", stRequest);
        }

        /// <summary>
        /// 其他出入库
        /// </summary>
        /// <param name="in_strAddress"></param>
        /// <param name="in_strRequest"></param>
        /// <returns></returns>
        public ReplyEntity TallyOtherStorageOrder(string in_strAddress, string in_strRequest)
        {
            TallyRequestEntity stRequest = null;
            if (!Commonfun.ValidJson(in_strRequest, out stRequest))
            {
                return new ReplyEntity() { Code = 8, Data = "数据结构错误" };
            }

            // Tallies other receipts (252), which use the StockBill tables.
            return TallyGoodsBill("252", stRequest);
        }

        /// <summary>
        /// 审核方法(公共方法)
        /// </summary>
        /// <param name="in_strVchtype"></param>
        /// <param name="in_stRequest"></param>
        /// <returns></returns>
        public ReplyEntity TallyGoodsBill(string in_strVchtype, TallyRequestEntity in_stRequest)
        {
            // Posts stock and finance for existing draft-1 bills listed in the request, each in
            // its own transaction. It returns one TallyResponseEntity per requested code: Status 0
            // with "记账成功" on success, -1 with a message otherwise.
            ReplyEntity reply = new ReplyEntity() { Code = 0 };
            string strNdx = "";
            string strNdxData = "";
            string strNdxDetail = "";
            string strBillA = "";
            // GetTableName fills the header, line, size-row and money table names for the type.
            // int.Parse throws on a non-numeric type, and GetTableName throws on an unsupported
            // one.
            GetTableName(int.Parse(in_strVchtype), ref strNdx, ref strNdxDetail, ref strNdxData, ref strBillA);
            string strSQL = "";
            string strWhere = "";
            List<TallyResponseEntity> tallyResults = new List<TallyResponseEntity>();

            // Codes pass through SqlNumber and are joined with commas.
            foreach (string vchcodeStr in in_stRequest.Vchcodes)
                strWhere = strWhere + SqlNumber(vchcodeStr) + ",";
            // TrimEnd removes the trailing comma, and any run of commas left by empty codes at the
            // end.
            strWhere = strWhere.TrimEnd(',');
            // An empty list, or one with only empty codes such as ["",""], gives Code 8 before any
            // query runs.
            if (string.IsNullOrEmpty(strWhere))
            {
                reply.Code = 8;
                reply.Data = "订单编号为空";
                return reply;
            }
            //查出我想要审核的订单，对应的值
            strSQL = "select BillType,VchType,Vchcode,Draft,Redold,[Date],Number,BtypeId,BranchId,BranchId2,EtypeId,KtypeId,KtypeId2,IfCheck,Checke,Period," +
                "RedOld,RedWord,Account,InputNo,Qty,Total,InvoiceTag,InvoiceTotal,Dtypeid,VipCardID,VipDiscount,BarterType,CheckAndAccept,IfTally,LimitTime,ZdDiscount,ZdDiscountprice,Preferential," +
                "AcceptState,AtypeId,AtypeTotal,ExpandId,BackMoney,IsExported,Flag,YSYFTotal,ForeignVchcode,AccountTime,SiteId,RetailBackFlag,CurrUnDoIntegral,LastUnDoIntegral,VerifyFlow,LJYSYFTotal,ForeVIPBalance,OrderList," +
                "SkipFlag,Xw_Vsf1,Xw_Vsf2,Xw_Vsf3,Xw_Vsf4,Xw_Vsf5,PrintNum,checkdate,TypeItem,NtfList,CreateDate,InputNO1,InputNO2,InputNO3,InputNO4,InputNO5,DlyVchcode,Summary,Comment,Btypeid2,BranchId3,PHID," +
                "SourceVchType,BillSource,OgnVchCode,Transit,[Address],LinkMan,LinkTel,Ems,EMSAddTel from {0}" +
                " where Vchcode in ({1})" +
                " and Draft=1";
            // Placeholders: {0} header table, {1} code list. Only bills with Draft = 1 load, so
            // already posted or unknown codes produce no order.
            strSQL = string.Format(strSQL, strNdx, strWhere);
            // FillComGoodsOrder maps each selected column onto ComGoodsOrder.
            List<ComGoodsOrder> orders = FillComGoodsOrder(strSQL);

            // For vchtype 45 the JcQty column is read from the table. For other types "0.0 " is
            // inserted, so the column becomes the constant 0.0 named JcQty, for example
            // "DUQty,JcQty" versus "DUQty,0.0 JcQty".
            strSQL = "select BillType,Vchcode,VchType,Draft,DlyOrder,AtypeId,BtypeId,BranchId,EtypeId,KtypeId,Ptypeid,Qty,Discount,DiscountPrice,CostPrice,CostTotal,Retailprice,Price,Total,TaxPrice,TaxTotal,[Date],Usedtype,Tax_total,Tax,DiscountTotal,CostMode,Unit,WLDZGroup,PDetail,InvoiceTag,InvoiceTotal,ZdDiscount,ZdDiscountPrice,Colorid,BargainTotal,VipCardID,VipDiscount,IfSupply,[Convert],JoinCostPrice,JoinCostTotal,MarketDiscount,MarketDiscount1,SaleMoney,PackCode,PackRate,PackQty,Comment,OpID,PHRows,UnitRate,Tax_price,OrdDlyorder,NtfDlyOrder,OrdVchcode,NtfVchcode,CostPriceChange,RedOld,RedWord,Period,Dtypeid,ForeignDlyOrder,SiteId,RowOrder,SaleMode,CustValue1,CustValue2,CustValue3,CustValue4,CustValue5,CustValue6,SingleUnit,DUQty," + (in_strVchtype == "45" ? "" : "0.0 ") + "JcQty,ptypestate from {0}" +
                " where Vchcode in ({1})" +
                " and Draft=1"
                ;
            // Placeholders: {0} line table, {1} code list.
            strSQL = string.Format(strSQL, strNdxData, strWhere);
            List<ComGoodsOrderData> orderDatas = FillComGoodsOrderData(strSQL);

            // Size rows follow the same JcQty rule.
            strSQL = "select Vchcode,Draft,Vchtype,DlyOrder,SizeID,ColorID,Qty,Total,TaxTotal,Tax_Total,BargainTotal,[Convert],DiscountTotal,CostTotal,SaleMoney,JoinCostTotal,Usedtype,PHRows,OrdDlyorder,NtfDlyOrder,GoodsNumber,ProduceDate,ValidDate,NumberOrder,DUQty," + (in_strVchtype == "45" ? "" : "0.0 ") + "JcQty from {0}" +
                " where Vchcode in ({1})" +
                " and Draft=1"
                ;
            strSQL = string.Format(strSQL, strNdxDetail, strWhere);
            List<ComGoodsOrderDataDetail> orderDataDetails = FillComGoodsOrderDataDetail(strSQL);

            // Money rows select BillType, Period and DlyOrder as the constant 0.
            strSQL = "select 0 BillType,VchType,Vchcode,Draft,AtypeId,BtypeId,BranchId,EtypeId,KtypeId,Total,[Date],0 Period,UsedType,Comment,WLDZGroup,0 DlyOrder,Dtypeid,InvoiceTag,InvoiceTotal,RedOld,RedWord,VipCardID,PayTypeId from {0}" +
                " where VchCode in ({1})" +
                " and Draft=1";
            strSQL = string.Format(strSQL, strBillA, strWhere);
            // Money rows are mapped onto ComGoodsOrderA.
            var orderAs = FillComGoodsOrderA(strSQL);

            // billTool is only used here to create empty table structures.
            var billTool = new Vch.GoodsBillData(m_dVersion, m_strIus);
            // Bills are handled in the order the header query returned them.
            foreach (ComGoodsOrder order in orders)
            {
                // Rows for this bill are picked out of the bulk results by Vchcode.
                List<ComGoodsOrderData> details = orderDatas.FindAll(t => t.Vchcode == order.Vchcode);
                List<ComGoodsOrderDataDetail> detailDatils = orderDataDetails.FindAll(t => t.Vchcode == order.Vchcode);
                List<ComGoodsOrderA> as1 = orderAs.FindAll(t => t.VchCode == order.Vchcode);

                // tvpBill holds this bill's one header row.
                DataTable tvpBill = billTool.Create_tvpBill();
                FilltvpBill(order, tvpBill);

                // Line rows go into tvpBillData through the ComGoodsOrderData overload.
                DataTable tvpBillData = billTool.Create_tvpBillData();
                FilltvpBillDataDetail(details, tvpBillData);

                // Size rows go into tvpBillDataDetail through the ComGoodsOrderDataDetail
                // overload.
                DataTable tvpBillDataDetail = billTool.Create_tvpBillDataDetail();
                FilltvpBillDataDetail(detailDatils, tvpBillDataDetail);

                // tvpCarriageBill stays empty and is passed to SaveBillAllTally as is.
                DataTable tvpCarriageBill = billTool.Create_tvpCarriageBill();

                // The money rows are the finance input for SaveBillAllTally.
                DataTable tvpMoneyBillA = billTool.Create_tvpMoneyBillA();
                FilltvpMoneyBillA(as1, tvpMoneyBillA);

                DataTable tvpPtypeUniqueCode = billTool.Create_tvpPtypeUniqueCode();

                // Each bill gets its own transaction, and bills committed earlier in the loop stay
                // committed when a later one fails.
                m_dbHelper.BeginTransaction();
                try
                {
                    // Stock posting runs first, with the bill's own code, type and employee.
                    Hashtable hashSaveOrder = SaveBillInOrOut(order.Vchcode.ToString(), order.VchType.ToString(), order.EtypeId);
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        tallyResults.Add(new TallyResponseEntity() { Vchcode = order.Vchcode.ToString(), Status = -1, Msg = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    // Finance receives the explicit tables with in_billData null, so no bill data
                    // object replaces them.
                    hashSaveOrder = SaveBillAllTally(order.Vchcode.ToString(), order.VchType.ToString(), order.EtypeId.ToString(), null, tvpMoneyBillA, tvpCarriageBill);
                    if (hashSaveOrder.GetValue<int>("status") != 1)
                    {
                        tallyResults.Add(new TallyResponseEntity() { Vchcode = order.Vchcode.ToString(), Status = -1, Msg = hashSaveOrder.GetValue<string>("msg") });
                        m_dbHelper.Rollback();
                        continue;
                    }
                    m_dbHelper.Commit();//提交事务
                    tallyResults.Add(new TallyResponseEntity() { Vchcode = order.Vchcode.ToString(), Status = 0, Msg = "记账成功" });
                }
                catch (Exception ex)
                {
                    // The rollback happens before the failure is recorded, and the loop moves on
                    // to the next bill.
                    m_dbHelper.Rollback();//回滚事务
                    tallyResults.Add(new TallyResponseEntity() { Vchcode = order.Vchcode.ToString(), Status = -1, Msg = ex.Message });
                }
                // This runs whatever the outcome and changes the caller's Vchcodes list.
                // List.Remove drops one entry equal to the code's string form, so a code sent
                // twice leaves one copy for the leftover loop.
                in_stRequest.Vchcodes.Remove(order.Vchcode.ToString());
            }

            // 未找到的订单都按失败返回
            foreach (string strVchcode in in_stRequest.Vchcodes)
                tallyResults.Add(new TallyResponseEntity() { Vchcode = strVchcode, Status = -1, Msg = "单据已被处理" });
            // Data lists the processed bills first, then one failure per leftover code.
            reply.Data = tallyResults;
            return reply;
        }

        /// <summary>
        /// 订单填充单据头
        /// </summary>
        /// <param name="in_stOrder"></param>
        /// <param name="in_tvpBill"></param>
        private void FilltvpBill(ComGoodsOrder in_stOrder, DataTable in_tvpBill)
        {
            // Adds one header row and copies every ComGoodsOrder field into the column of the same
            // name. The row is added first and filled in place, and every column must exist in the
            // Create_tvpBill structure.
            DataRow row = in_tvpBill.NewRow();
            in_tvpBill.Rows.Add(row);
            row["BillType"] = in_stOrder.BillType;//1为其他非零售类单据，2为零售类单据
            row["VchType"] = in_stOrder.VchType;
            row["Vchcode"] = in_stOrder.Vchcode;
            row["Draft"] = in_stOrder.Draft;//0 2 为未审核
            row["Date"] = in_stOrder.Date;
            row["Number"] = in_stOrder.Number;
            row["BtypeId"] = in_stOrder.BtypeId;
            row["BranchId"] = in_stOrder.BranchId;
            row["BranchId2"] = in_stOrder.BranchId2;
            row["EtypeId"] = in_stOrder.EtypeId;
            row["KtypeId"] = in_stOrder.KtypeId;
            row["KtypeId2"] = in_stOrder.KtypeId2;
            row["IfCheck"] = in_stOrder.IfCheck;
            row["Checke"] = in_stOrder.Checke;
            row["Period"] = in_stOrder.Period;
            row["RedWord"] = in_stOrder.RedWord;
            row["RedOld"] = in_stOrder.RedOld;
            row["Account"] = in_stOrder.Account;
            row["InputNo"] = in_stOrder.InputNo;
            row["Qty"] = in_stOrder.Qty;
            row["Total"] = in_stOrder.Total;
            row["InvoiceTag"] = in_stOrder.InvoiceTag;
            row["InvoiceTotal"] = in_stOrder.InvoiceTotal;
            row["Dtypeid"] = in_stOrder.Dtypeid;
            row["VipCardID"] = in_stOrder.VipCardID;
            row["VipDiscount"] = in_stOrder.VipDiscount;
            row["BarterType"] = in_stOrder.BarterType;
            row["InputNO1"] = in_stOrder.InputNO1;
            row["InputNO2"] = in_stOrder.InputNO2;
            row["InputNO3"] = in_stOrder.InputNO3;
            row["InputNO4"] = in_stOrder.InputNO4;
            row["InputNO5"] = in_stOrder.InputNO5;
            row["CheckAndAccept"] = in_stOrder.CheckAndAccept;
            row["IfTally"] = in_stOrder.IfTally;
            row["LimitTime"] = in_stOrder.LimitTime;
            row["DlyVchcode"] = in_stOrder.DlyVchcode;
            row["ZdDiscount"] = in_stOrder.ZdDiscount;
            row["ZdDiscountprice"] = in_stOrder.ZdDiscountprice;
            row["Preferential"] = in_stOrder.Preferential;
            row["AcceptState"] = in_stOrder.AcceptState;
            row["AtypeId"] = in_stOrder.AtypeId;
            row["AtypeTotal"] = in_stOrder.AtypeTotal;
            row["BackMoney"] = in_stOrder.BackMoney;
            row["ExpandId"] = in_stOrder.ExpandId;
            row["IsExported"] = in_stOrder.IsExported;
            row["Flag"] = in_stOrder.Flag;
            row["YSYFTotal"] = in_stOrder.YSYFTotal;
            row["ForeignVchcode"] = in_stOrder.ForeignVchcode;
            row["AccountTime"] = in_stOrder.AccountTime;
            row["SiteId"] = in_stOrder.SiteId;
            row["RetailBackFlag"] = in_stOrder.RetailBackFlag;
            row["CurrUnDoIntegral"] = in_stOrder.CurrUnDoIntegral;
            row["LastUnDoIntegral"] = in_stOrder.LastUnDoIntegral;
            row["VerifyFlow"] = in_stOrder.VerifyFlow;
            row["LJYSYFTotal"] = in_stOrder.LJYSYFTotal;
            row["ForeVIPBalance"] = in_stOrder.ForeVIPBalance;
            row["OrderList"] = in_stOrder.OrderList;
            row["Summary"] = in_stOrder.Summary;
            row["SkipFlag"] = in_stOrder.SkipFlag;
            row["Comment"] = in_stOrder.Comment;
            row["Xw_Vsf1"] = in_stOrder.Xw_Vsf1;
            row["Xw_Vsf2"] = in_stOrder.Xw_Vsf2;
            row["Xw_Vsf3"] = in_stOrder.Xw_Vsf3;
            row["Xw_Vsf4"] = in_stOrder.Xw_Vsf4;
            row["Xw_Vsf5"] = in_stOrder.Xw_Vsf5;
            row["BtypeId2"] = in_stOrder.BtypeId2;
            row["BranchId3"] = in_stOrder.BranchId3;
            row["PHID"] = in_stOrder.PHID;
            row["PrintNum"] = in_stOrder.PrintNum;
            row["checkdate"] = in_stOrder.checkdate;
            row["TypeItem"] = in_stOrder.TypeItem;
            row["SourceVchType"] = in_stOrder.SourceVchType;
            row["BillSource"] = in_stOrder.BillSource;
            row["OgnVchCode"] = in_stOrder.OgnVchCode;
            row["NtfList"] = in_stOrder.NtfList;
            row["Transit"] = in_stOrder.Transit;
            row["Address"] = in_stOrder.Address;
            row["LinkMan"] = in_stOrder.LinkMan;
            row["LinkTel"] = in_stOrder.LinkTel;
            row["CreateDate"] = in_stOrder.CreateDate;
            row["Ems"] = in_stOrder.Ems;
            row["EMSAddTel"] = in_stOrder.EMSAddTel;
        }

        /// <summary>
        /// 订单填充单据详细A
        /// </summary>
        /// <param name="in_lstOrderData"></param>
        /// <param name="in_tvpBillDataDetail"></param>
        private void FilltvpBillDataDetail(List<ComGoodsOrderData> in_lstOrderData, DataTable in_tvpBillDataDetail)
        {
            // Adds one row per line and copies the fields by column name. TallyGoodsBill uses this
            // overload to fill tvpBillData.
            foreach (ComGoodsOrderData stOrderData in in_lstOrderData)
            {
                DataRow row = in_tvpBillDataDetail.NewRow();
                in_tvpBillDataDetail.Rows.Add(row);
                row["BillType"] = stOrderData.BillType;
                row["Vchcode"] = stOrderData.Vchcode;
                row["Vchtype"] = stOrderData.Vchtype;
                row["Draft"] = stOrderData.Draft;
                row["DlyOrder"] = stOrderData.DlyOrder;
                row["RedOld"] = stOrderData.RedOld;
                row["RedWord"] = stOrderData.RedWord;
                row["AtypeId"] = stOrderData.AtypeId;
                row["BtypeId"] = stOrderData.BtypeId;
                row["BranchId"] = stOrderData.BranchId;
                row["EtypeId"] = stOrderData.EtypeId;
                row["KtypeId"] = stOrderData.KtypeId;
                row["PtypeId"] = stOrderData.PtypeId;
                row["Qty"] = stOrderData.Qty;
                row["Discount"] = stOrderData.Discount;
                row["DiscountPrice"] = stOrderData.DiscountPrice;
                row["CostPrice"] = stOrderData.CostPrice;
                row["CostTotal"] = stOrderData.CostTotal;
                row["Retailprice"] = stOrderData.Retailprice;
                row["Price"] = stOrderData.Price;
                row["Total"] = stOrderData.Total;
                row["TaxPrice"] = stOrderData.TaxPrice;
                row["TaxTotal"] = stOrderData.TaxTotal;
                row["Date"] = stOrderData.Date;
                // A blank or whitespace Usedtype is stored as "1".
                row["Usedtype"] = string.IsNullOrWhiteSpace(stOrderData.Usedtype) ? "1" : stOrderData.Usedtype;
                row["Period"] = stOrderData.Period;
                row["Tax_total"] = stOrderData.Tax_total;
                row["Tax"] = stOrderData.Tax;
                row["DiscountTotal"] = stOrderData.DiscountTotal;
                row["CostMode"] = stOrderData.CostMode;
                row["Unit"] = stOrderData.Unit;
                row["WLDZGroup"] = stOrderData.WLDZGroup;
                row["PDetail"] = stOrderData.PDetail;
                row["Dtypeid"] = stOrderData.Dtypeid;
                row["InvoiceTag"] = stOrderData.InvoiceTag;
                row["InvoiceTotal"] = stOrderData.InvoiceTotal;
                row["ZdDiscount"] = stOrderData.ZdDiscount;
                row["ZdDiscountPrice"] = stOrderData.ZdDiscountPrice;
                row["Colorid"] = stOrderData.Colorid;
                row["BargainTotal"] = stOrderData.BargainTotal;
                row["VipCardID"] = stOrderData.VipCardID;
                row["VipDiscount"] = stOrderData.VipDiscount;
                row["IfSupply"] = stOrderData.IfSupply;
                row["Convert"] = stOrderData.Convert;
                row["JoinCostPrice"] = stOrderData.JoinCostPrice;
                row["JoinCostTotal"] = stOrderData.JoinCostTotal;
                row["MarketDiscount"] = stOrderData.MarketDiscount;
                row["MarketDiscount1"] = stOrderData.MarketDiscount1;
                row["SaleMoney"] = stOrderData.SaleMoney;
                row["PackCode"] = stOrderData.PackCode;
                row["PackRate"] = stOrderData.PackRate;
                row["PackQty"] = stOrderData.PackQty;
                row["ForeignDlyOrder"] = stOrderData.ForeignDlyOrder;
                row["Comment"] = stOrderData.Comment;
                row["SiteId"] = stOrderData.SiteId;
                row["RowOrder"] = stOrderData.RowOrder;
                row["SaleMode"] = stOrderData.SaleMode;
                row["CustValue1"] = stOrderData.CustValue1;
                row["CustValue2"] = stOrderData.CustValue2;
                row["CustValue3"] = stOrderData.CustValue3;
                row["CustValue4"] = stOrderData.CustValue4;
                row["CustValue5"] = stOrderData.CustValue5;
                row["CustValue6"] = stOrderData.CustValue6;
                row["OpID"] = stOrderData.OpID;
                row["PHRows"] = stOrderData.PHRows;
                row["UnitRate"] = stOrderData.UnitRate;
                row["SingleUnit"] = stOrderData.SingleUnit;
                row["Tax_price"] = stOrderData.Tax_price;
                row["OrdDlyorder"] = stOrderData.OrdDlyorder;
                row["NtfDlyOrder"] = stOrderData.NtfDlyOrder;
                row["OrdVchcode"] = stOrderData.OrdVchcode;
                row["NtfVchcode"] = stOrderData.NtfVchcode;
                row["DUQty"] = stOrderData.DUQty;
                row["JcQty"] = stOrderData.JcQty;
                row["ptypestate"] = stOrderData.ptypestate;
            }
        }
        /// <summary>
        /// 订单填充单据详细B
        /// </summary>
        /// <param name="in_lstOrderDetail"></param>
        /// <param name="in_tvpBillDataDetail"></param>
        private void FilltvpBillDataDetail(List<ComGoodsOrderDataDetail> in_lstOrderDetail, DataTable in_tvpBillDataDetail)
        {
            // Adds one row per size row, linked to its line through Vchcode and DlyOrder.
            foreach (ComGoodsOrderDataDetail detail in in_lstOrderDetail)
            {
                DataRow row = in_tvpBillDataDetail.NewRow();
                in_tvpBillDataDetail.Rows.Add(row);
                row["DlyOrder"] = detail.DlyOrder;
                row["Draft"] = detail.Draft;
                row["SizeID"] = detail.SizeID;
                row["ColorID"] = detail.ColorID;
                row["Qty"] = detail.Qty;
                row["Total"] = detail.Total;
                row["TaxTotal"] = detail.TaxTotal;
                row["Tax_Total"] = detail.Tax_Total;
                row["BargainTotal"] = detail.BargainTotal;
                row["Convert"] = detail.Convert;
                row["DiscountTotal"] = detail.DiscountTotal;
                row["CostTotal"] = detail.CostTotal;
                row["SaleMoney"] = detail.SaleMoney;
                row["JoinCostTotal"] = detail.JoinCostTotal;
                // Same Usedtype default of "1" as the line rows.
                row["Usedtype"] = string.IsNullOrWhiteSpace(detail.Usedtype) ? "1" : detail.Usedtype;
                row["PHRows"] = detail.PHRows;
                row["Vchcode"] = detail.Vchcode;
                row["OrdDlyorder"] = detail.OrdDlyorder;
                row["NtfDlyOrder"] = detail.NtfDlyOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                row["NumberOrder"] = detail.NumberOrder;
                row["Vchtype"] = detail.Vchtype;
                row["DUQty"] = detail.DUQty;
                row["JcQty"] = detail.JcQty;
            }
        }

        /// <summary>
        /// 订单填充财务A
        /// </summary>
        /// <param name="in_lstOrderA"></param>
        /// <param name="in_tvpMoneyBillA"></param>
        private void FilltvpMoneyBillA(List<ComGoodsOrderA> in_lstOrderA, DataTable in_tvpMoneyBillA)
        {
            // Adds one money row per ComGoodsOrderA. Every column name written here must exist in
            // the tvpMoneyBillA structure.
            foreach (ComGoodsOrderA stOrderA in in_lstOrderA)
            {
                DataRow row = in_tvpMoneyBillA.NewRow();
                in_tvpMoneyBillA.Rows.Add(row);
                row["BillType"] = stOrderA.BillType;
                row["VchType"] = stOrderA.VchType;
                row["VchCode"] = stOrderA.VchCode;
                row["Draft"] = stOrderA.Draft;
                row["AtypeId"] = stOrderA.AtypeId;
                row["BtypeId"] = stOrderA.BtypeId;
                row["BranchId"] = stOrderA.BranchId;
                row["EtypeId"] = stOrderA.EtypeId;
                row["KtypeId"] = stOrderA.KtypeId;
                row["Total"] = stOrderA.Total;
                row["Date"] = stOrderA.Date;
                row["Period"] = stOrderA.Period;
                row["UsedType"] = stOrderA.UsedType;
                row["Comment"] = stOrderA.Comment;
                row["WLDZGroup"] = stOrderA.WLDZGroup;
                row["DlyOrder"] = stOrderA.DlyOrder;
                row["Dtypeid"] = stOrderA.Dtypeid;
                row["InvoiceTag"] = stOrderA.InvoiceTag;
                row["InvoiceTotal"] = stOrderA.InvoiceTotal;
                row["RedOld"] = stOrderA.RedOld;
                row["RedWord"] = stOrderA.RedWord;
                row["VipCardID"] = stOrderA.VipCardID;
                row["XtypeID"] = stOrderA.XtypeID;
                row["PayTypeId"] = stOrderA.PayTypeId;
            }
        }
        /// <summary>
        /// 采购或者调拨主表 明细专用
        /// </summary>
        /// <param name="in_strSQL"></param>
        /// <returns></returns>
        private List<ComGoodsOrder> FillComGoodsOrder(string in_strSQL)
        {
            // Runs the query and builds one ComGoodsOrder per row. The callback gets each column
            // name and position and calls the getter for that column's SQL type: GetByte for
            // BillType, GetInt16 for Period, GetInt64 for codes. Names are compared
            // case-sensitively, so Redold and RedOld feed two different properties and Btypeid2
            // feeds BtypeId2.
            return m_dbHelper.Query<ComGoodsOrder>(in_strSQL,
                (reader, entity, field, i) =>
                {
                    if (field == "BillType") entity.BillType = reader.GetByte(i);
                    else if (field == "VchType") entity.VchType = reader.GetInt32(i);
                    else if (field == "Vchcode") entity.Vchcode = reader.GetInt64(i);
                    else if (field == "Draft") entity.Draft = reader.GetInt32(i);
                    else if (field == "Redold") entity.Redold = reader.GetString(i);
                    else if (field == "Date") entity.Date = reader.GetString(i);
                    else if (field == "Number") entity.Number = reader.GetString(i);
                    else if (field == "BtypeId") entity.BtypeId = reader.GetString(i);
                    else if (field == "BranchId") entity.BranchId = reader.GetString(i);
                    else if (field == "BranchId2") entity.BranchId2 = reader.GetString(i);
                    else if (field == "EtypeId") entity.EtypeId = reader.GetString(i);
                    else if (field == "KtypeId") entity.KtypeId = reader.GetString(i);
                    else if (field == "KtypeId2") entity.KtypeId2 = reader.GetString(i);
                    else if (field == "IfCheck") entity.IfCheck = reader.GetString(i);
                    else if (field == "Checke") entity.Checke = reader.GetString(i);
                    else if (field == "Period") entity.Period = reader.GetInt16(i);
                    else if (field == "RedWord") entity.RedWord = reader.GetString(i);
                    else if (field == "RedOld") entity.RedOld = reader.GetString(i);
                    else if (field == "Account") entity.Account = reader.GetString(i);
                    else if (field == "InputNo") entity.InputNo = reader.GetString(i);
                    else if (field == "Qty") entity.Qty = reader.GetDecimal(i);
                    else if (field == "Total") entity.Total = reader.GetDecimal(i);
                    else if (field == "InvoiceTag") entity.InvoiceTag = reader.GetInt32(i);
                    else if (field == "InvoiceTotal") entity.InvoiceTotal = reader.GetDecimal(i);
                    else if (field == "Dtypeid") entity.Dtypeid = reader.GetString(i);
                    else if (field == "VipCardID") entity.VipCardID = reader.GetInt32(i);
                    else if (field == "VipDiscount") entity.VipDiscount = reader.GetDecimal(i);
                    else if (field == "BarterType") entity.BarterType = reader.GetInt32(i);
                    else if (field == "InputNO1") entity.InputNO1 = reader.GetString(i);
                    else if (field == "InputNO2") entity.InputNO2 = reader.GetString(i);
                    else if (field == "InputNO3") entity.InputNO3 = reader.GetString(i);
                    else if (field == "InputNO4") entity.InputNO4 = reader.GetString(i);
                    else if (field == "InputNO5") entity.InputNO5 = reader.GetString(i);
                    else if (field == "CheckAndAccept") entity.CheckAndAccept = reader.GetInt32(i);
                    else if (field == "IfTally") entity.IfTally = reader.GetBoolean(i);
                    else if (field == "LimitTime") entity.LimitTime = reader.GetString(i);
                    else if (field == "DlyVchcode") entity.DlyVchcode = reader.GetInt64(i);
                    else if (field == "ZdDiscount") entity.ZdDiscount = reader.GetDecimal(i);
                    else if (field == "ZdDiscountprice") entity.ZdDiscountprice = reader.GetDecimal(i);
                    else if (field == "Preferential") entity.Preferential = reader.GetDecimal(i);
                    else if (field == "AcceptState") entity.AcceptState = reader.GetString(i);
                    else if (field == "AtypeId") entity.AtypeId = reader.GetString(i);
                    else if (field == "AtypeTotal") entity.AtypeTotal = reader.GetDecimal(i);
                    else if (field == "BackMoney") entity.BackMoney = reader.GetDecimal(i);
                    else if (field == "ExpandId") entity.ExpandId = reader.GetString(i);
                    else if (field == "IsExported") entity.IsExported = reader.GetBoolean(i);
                    else if (field == "Flag") entity.Flag = reader.GetInt32(i);
                    else if (field == "YSYFTotal") entity.YSYFTotal = reader.GetDecimal(i);
                    else if (field == "ForeignVchcode") entity.ForeignVchcode = reader.GetInt64(i);
                    else if (field == "AccountTime") entity.AccountTime = reader.GetDateTime(i);
                    else if (field == "SiteId") entity.SiteId = reader.GetInt32(i);
                    else if (field == "RetailBackFlag") entity.RetailBackFlag = reader.GetBoolean(i);
                    else if (field == "CurrUnDoIntegral") entity.CurrUnDoIntegral = reader.GetDecimal(i);
                    else if (field == "LastUnDoIntegral") entity.LastUnDoIntegral = reader.GetDecimal(i);
                    else if (field == "VerifyFlow") entity.VerifyFlow = reader.GetInt32(i);
                    else if (field == "LJYSYFTotal") entity.LJYSYFTotal = reader.GetDecimal(i);
                    else if (field == "ForeVIPBalance") entity.ForeVIPBalance = reader.GetDecimal(i);
                    else if (field == "OrderList") entity.OrderList = reader.GetString(i);
                    else if (field == "Summary") entity.Summary = reader.GetString(i);
                    else if (field == "SkipFlag") entity.SkipFlag = reader.GetBoolean(i);
                    else if (field == "Comment") entity.Comment = reader.GetString(i);
                    else if (field == "Xw_Vsf1") entity.Xw_Vsf1 = reader.GetString(i);
                    else if (field == "Xw_Vsf2") entity.Xw_Vsf2 = reader.GetString(i);
                    else if (field == "Xw_Vsf3") entity.Xw_Vsf3 = reader.GetString(i);
                    else if (field == "Xw_Vsf4") entity.Xw_Vsf4 = reader.GetString(i);
                    else if (field == "Xw_Vsf5") entity.Xw_Vsf5 = reader.GetString(i);
                    else if (field == "Btypeid2") entity.BtypeId2 = reader.GetString(i);
                    else if (field == "BranchId3") entity.BranchId3 = reader.GetString(i);
                    else if (field == "PHID") entity.PHID = reader.GetInt32(i);
                    else if (field == "PrintNum") entity.PrintNum = reader.GetInt32(i);
                    else if (field == "checkdate") entity.checkdate = reader.GetDateTime(i);
                    else if (field == "TypeItem") entity.TypeItem = reader.GetByte(i);
                    else if (field == "SourceVchType") entity.SourceVchType = reader.GetInt32(i);
                    else if (field == "BillSource") entity.BillSource = reader.GetString(i);
                    else if (field == "OgnVchCode") entity.OgnVchCode = reader.GetString(i);
                    else if (field == "NtfList") entity.NtfList = reader.GetString(i);
                    else if (field == "Transit") entity.Transit = reader.GetString(i);
                    else if (field == "Address") entity.Address = reader.GetString(i);
                    else if (field == "LinkMan") entity.LinkMan = reader.GetString(i);
                    else if (field == "LinkTel") entity.LinkTel = reader.GetString(i);
                    else if (field == "CreateDate") entity.CreateDate = reader.GetDateTime(i);
                    else if (field == "Ems") entity.Ems = reader.GetString(i);
                    else if (field == "EMSAddTel") entity.EMSAddTel = reader.GetString(i);
                }
            );
        }

        /// <summary>
        /// Querys the purchase order data.
        /// </summary>
        /// <returns>The purchase order data.</returns>
        /// <param name="in_strSQL">In string s ql.</param>
        private List<ComGoodsOrderData> FillComGoodsOrderData(string in_strSQL)
        {
            // Same callback pattern for line rows. Period is read with GetInt32 here, and the
            // columns VchType, Ptypeid and CostPriceChange fill Vchtype, PtypeId and
            // CostPriceChange.
            return m_dbHelper.Query<ComGoodsOrderData>(in_strSQL,
                (reader, entity, field, i) =>
                {
                    if (field == "BillType") entity.BillType = reader.GetByte(i);
                    else if (field == "Vchcode") entity.Vchcode = reader.GetInt64(i);
                    else if (field == "VchType") entity.Vchtype = reader.GetInt32(i);
                    else if (field == "Draft") entity.Draft = reader.GetInt32(i);
                    else if (field == "DlyOrder") entity.DlyOrder = reader.GetInt32(i);
                    else if (field == "RedOld") entity.RedOld = reader.GetString(i);
                    else if (field == "RedWord") entity.RedWord = reader.GetString(i);
                    else if (field == "AtypeId") entity.AtypeId = reader.GetString(i);
                    else if (field == "BtypeId") entity.BtypeId = reader.GetString(i);
                    else if (field == "BranchId") entity.BranchId = reader.GetString(i);
                    else if (field == "EtypeId") entity.EtypeId = reader.GetString(i);
                    else if (field == "KtypeId") entity.KtypeId = reader.GetString(i);
                    else if (field == "Ptypeid") entity.PtypeId = reader.GetString(i);
                    else if (field == "Qty") entity.Qty = reader.GetDecimal(i);
                    else if (field == "Discount") entity.Discount = reader.GetDecimal(i);
                    else if (field == "DiscountPrice") entity.DiscountPrice = reader.GetDecimal(i);
                    else if (field == "CostPrice") entity.CostPrice = reader.GetDecimal(i);
                    else if (field == "CostTotal") entity.CostTotal = reader.GetDecimal(i);
                    else if (field == "Retailprice") entity.Retailprice = reader.GetDecimal(i);
                    else if (field == "Price") entity.Price = reader.GetDecimal(i);
                    else if (field == "Total") entity.Total = reader.GetDecimal(i);
                    else if (field == "TaxPrice") entity.TaxPrice = reader.GetDecimal(i);
                    else if (field == "TaxTotal") entity.TaxTotal = reader.GetDecimal(i);
                    else if (field == "Date") entity.Date = reader.GetString(i);
                    else if (field == "Usedtype") entity.Usedtype = reader.GetString(i);
                    else if (field == "Period") entity.Period = reader.GetInt32(i);
                    else if (field == "Tax_total") entity.Tax_total = reader.GetDecimal(i);
                    else if (field == "Tax") entity.Tax = reader.GetDecimal(i);
                    else if (field == "DiscountTotal") entity.DiscountTotal = reader.GetDecimal(i);
                    else if (field == "CostMode") entity.CostMode = reader.GetInt32(i);
                    else if (field == "Unit") entity.Unit = reader.GetInt32(i);
                    else if (field == "WLDZGroup") entity.WLDZGroup = reader.GetInt32(i);
                    else if (field == "PDetail") entity.PDetail = reader.GetInt32(i);
                    else if (field == "Dtypeid") entity.Dtypeid = reader.GetString(i);
                    else if (field == "InvoiceTag") entity.InvoiceTag = reader.GetInt32(i);
                    else if (field == "InvoiceTotal") entity.InvoiceTotal = reader.GetDecimal(i);
                    else if (field == "ZdDiscount") entity.ZdDiscount = reader.GetDecimal(i);
                    else if (field == "ZdDiscountPrice") entity.ZdDiscountPrice = reader.GetDecimal(i);
                    else if (field == "Colorid") entity.Colorid = reader.GetInt32(i);
                    else if (field == "BargainTotal") entity.BargainTotal = reader.GetDecimal(i);
                    else if (field == "VipCardID") entity.VipCardID = reader.GetInt32(i);
                    else if (field == "VipDiscount") entity.VipDiscount = reader.GetDecimal(i);
                    else if (field == "IfSupply") entity.IfSupply = reader.GetBoolean(i);
                    else if (field == "Convert") entity.Convert = reader.GetDecimal(i);
                    else if (field == "JoinCostPrice") entity.JoinCostPrice = reader.GetDecimal(i);
                    else if (field == "JoinCostTotal") entity.JoinCostTotal = reader.GetDecimal(i);
                    else if (field == "MarketDiscount") entity.MarketDiscount = reader.GetDecimal(i);
                    else if (field == "MarketDiscount1") entity.MarketDiscount1 = reader.GetDecimal(i);
                    else if (field == "SaleMoney") entity.SaleMoney = reader.GetDecimal(i);
                    else if (field == "PackCode") entity.PackCode = reader.GetString(i);
                    else if (field == "PackRate") entity.PackRate = reader.GetDecimal(i);
                    else if (field == "PackQty") entity.PackQty = reader.GetDecimal(i);
                    else if (field == "ForeignDlyOrder") entity.ForeignDlyOrder = reader.GetInt32(i);
                    else if (field == "Comment") entity.Comment = reader.GetString(i);
                    else if (field == "SiteId") entity.SiteId = reader.GetInt32(i);
                    else if (field == "RowOrder") entity.RowOrder = reader.GetInt32(i);
                    else if (field == "SaleMode") entity.SaleMode = reader.GetInt32(i);
                    else if (field == "CustValue1") entity.CustValue1 = reader.GetString(i);
                    else if (field == "CustValue2") entity.CustValue2 = reader.GetString(i);
                    else if (field == "CustValue3") entity.CustValue3 = reader.GetString(i);
                    else if (field == "CustValue4") entity.CustValue4 = reader.GetString(i);
                    else if (field == "CustValue5") entity.CustValue5 = reader.GetString(i);
                    else if (field == "CustValue6") entity.CustValue6 = reader.GetString(i);
                    else if (field == "OpID") entity.OpID = reader.GetInt32(i);
                    else if (field == "PHRows") entity.PHRows = reader.GetInt32(i);
                    else if (field == "UnitRate") entity.UnitRate = reader.GetDecimal(i);
                    else if (field == "SingleUnit") entity.SingleUnit = reader.GetInt32(i);
                    else if (field == "Tax_price") entity.Tax_price = reader.GetDecimal(i);
                    else if (field == "OrdDlyorder") entity.OrdDlyorder = reader.GetInt32(i);
                    else if (field == "NtfDlyOrder") entity.NtfDlyOrder = reader.GetInt32(i);
                    else if (field == "OrdVchcode") entity.OrdVchcode = reader.GetInt64(i);
                    else if (field == "NtfVchcode") entity.NtfVchcode = reader.GetInt64(i);
                    else if (field == "DUQty") entity.DUQty = reader.GetDecimal(i);
                    else if (field == "JcQty") entity.JcQty = reader.GetDecimal(i);
                    else if (field == "ptypestate") entity.ptypestate = reader.GetByte(i);
                    else if (field == "CostPriceChange") entity.CostPriceChange = reader.GetByte(i);
                }
            );
        }

        /// <summary>
        /// 订单明细详细
        /// </summary>
        /// <param name="in_strSQL"></param>
        /// <returns></returns>
        private List<ComGoodsOrderDataDetail> FillComGoodsOrderDataDetail(string in_strSQL)
        {
            // Same pattern for size rows. GoodsNumber, ProduceDate and ValidDate are read as
            // strings, and JcQty may be the constant from the query.
            return m_dbHelper.Query<ComGoodsOrderDataDetail>(in_strSQL,
                (reader, entity, field, i) =>
                {
                    if (field == "Vchcode") entity.Vchcode = reader.GetInt64(i);
                    else if (field == "Draft") entity.Draft = reader.GetInt32(i);
                    else if (field == "Vchtype") entity.Vchtype = reader.GetInt32(i);
                    else if (field == "DlyOrder") entity.DlyOrder = reader.GetInt32(i);
                    else if (field == "SizeID") entity.SizeID = reader.GetInt32(i);
                    else if (field == "ColorID") entity.ColorID = reader.GetInt32(i);
                    else if (field == "Qty") entity.Qty = reader.GetDecimal(i);
                    else if (field == "Total") entity.Total = reader.GetDecimal(i);
                    else if (field == "TaxTotal") entity.TaxTotal = reader.GetDecimal(i);
                    else if (field == "Tax_Total") entity.Tax_Total = reader.GetDecimal(i);
                    else if (field == "BargainTotal") entity.BargainTotal = reader.GetDecimal(i);
                    else if (field == "Convert") entity.Convert = reader.GetDecimal(i);
                    else if (field == "DiscountTotal") entity.DiscountTotal = reader.GetDecimal(i);
                    else if (field == "CostTotal") entity.CostTotal = reader.GetDecimal(i);
                    else if (field == "SaleMoney") entity.SaleMoney = reader.GetDecimal(i);
                    else if (field == "JoinCostTotal") entity.JoinCostTotal = reader.GetDecimal(i);
                    else if (field == "Usedtype") entity.Usedtype = reader.GetString(i);
                    else if (field == "PHRows") entity.PHRows = reader.GetInt32(i);
                    else if (field == "OrdDlyorder") entity.OrdDlyorder = reader.GetInt32(i);
                    else if (field == "NtfDlyOrder") entity.NtfDlyOrder = reader.GetInt32(i);
                    else if (field == "GoodsNumber") entity.GoodsNumber = reader.GetString(i);
                    else if (field == "ProduceDate") entity.ProduceDate = reader.GetString(i);
                    else if (field == "ValidDate") entity.ValidDate = reader.GetString(i);
                    else if (field == "NumberOrder") entity.NumberOrder = reader.GetInt32(i);
                    else if (field == "DUQty") entity.DUQty = reader.GetDecimal(i);
                    else if (field == "JcQty") entity.JcQty = reader.GetDecimal(i);
                }
            );
        }

        /// <summary>
        /// 采购或者调拨注意是要删除表名的！
        /// </summary>
        /// <param name="in_strSQL"></param>
        /// <returns></returns>
        private List<ComGoodsOrderA> FillComGoodsOrderA(string in_strSQL)
        {
            // Same pattern for money rows. BillType, Period and DlyOrder arrive as the integer
            // constant 0, and the column Vchcode fills VchCode.
            return m_dbHelper.Query<ComGoodsOrderA>(in_strSQL,
                (reader, entity, field, i) =>
                {
                    if (field == "BillType") entity.BillType = reader.GetInt32(i);
                    else if (field == "VchType") entity.VchType = reader.GetInt32(i);
                    else if (field == "Vchcode") entity.VchCode = reader.GetInt64(i);
                    else if (field == "Draft") entity.Draft = reader.GetInt32(i);
                    else if (field == "AtypeId") entity.AtypeId = reader.GetString(i);
                    else if (field == "BtypeId") entity.BtypeId = reader.GetString(i);
                    else if (field == "BranchId") entity.BranchId = reader.GetString(i);
                    else if (field == "EtypeId") entity.EtypeId = reader.GetString(i);
                    else if (field == "KtypeId") entity.KtypeId = reader.GetString(i);
                    else if (field == "Total") entity.Total = reader.GetDecimal(i);
                    else if (field == "Date") entity.Date = reader.GetString(i);
                    else if (field == "Period") entity.Period = reader.GetInt32(i);
                    else if (field == "UsedType") entity.UsedType = reader.GetString(i);
                    else if (field == "Comment") entity.Comment = reader.GetString(i);
                    else if (field == "WLDZGroup") entity.WLDZGroup = reader.GetInt32(i);
                    else if (field == "DlyOrder") entity.DlyOrder = reader.GetInt32(i);
                    else if (field == "Dtypeid") entity.Dtypeid = reader.GetString(i);
                    else if (field == "InvoiceTag") entity.InvoiceTag = reader.GetInt32(i);
                    else if (field == "InvoiceTotal") entity.InvoiceTotal = reader.GetDecimal(i);
                    else if (field == "RedOld") entity.RedOld = reader.GetString(i);
                    else if (field == "RedWord") entity.RedWord = reader.GetString(i);
                    else if (field == "VipCardID") entity.VipCardID = reader.GetInt32(i);
                    else if (field == "XtypeID") entity.XtypeID = reader.GetString(i);
                    else if (field == "PayTypeId") entity.PayTypeId = reader.GetInt32(i);
                }
            );
        }
        /// <summary>
        /// Maps a numeric bill type to its header, line, size-row and money table names through the
        /// ref arguments, or throws for an unknown type.
        /// </summary>
        private void GetTableName(int billType, ref string strNdx, ref string strNdxDetail, ref string strNdxData, ref string strBillA)
        {
            // Only the names set in the matching case change, and the others keep what the caller
            // passed in.
            switch (billType)
            {
                // Purchase types 6 and 34 use the BuyBill tables.
                case 6:
                case 34:
                    strNdx = "BuyBill";
                    strNdxData = "BuyBillData";
                    strNdxDetail = "BuyBillDataDetail";
                    strBillA = "BuyBillA";
                    break;
                // Types 11, 24 and 45 use the SaleBill tables.
                case 11:
                case 24:
                case 45:
                    strNdx = "SaleBill";
                    strNdxData = "SaleBillData";
                    strNdxDetail = "SaleBillDataDetail";
                    strBillA = "SaleBillA";
                    break;
                // Types 12 and 100 use the RetailBill header, line and size-row tables.
                case 12:
                case 100:
                    strNdx = "RetailBill";
                    strNdxData = "RetailBillData";
                    strNdxDetail = "RetailBillDataDetail";
                    strNdxData = "RetailBillA";
                    break;
                // These stock types, including 9, 14, 251 and 252, use the StockBill tables.
                case 9:
                case 14:
                case 16:
                case 17:
                case 21:
                case 57:
                case 126:
                case 139:
                case 150:
                case 251:
                case 252:
                    strNdx = "StockBill";
                    strNdxData = "StockBillData";
                    strNdxDetail = "StockBillDataDetail";
                    strBillA = "StockBillA";
                    break;
                // Transfer types, 226 among them, use SendBill headers with StockBill line,
                // size-row and money tables.
                case 222:
                case 224:
                case 225:
                case 226:
                case 230:
                case 232:
                case 234:
                case 235:
                case 236:
                    strNdx = "SendBill";
                    strNdxData = "StockBillData";
                    strNdxDetail = "StockBillDataDetail";
                    strBillA = "StockBillA";
                    break;
                // Money-only types set just the header and money table names.
                case 4:
                case 35:
                case 36:
                case 66:
                case 77:
                case 78:
                case 84:
                case 85:
                case 93:
                case 115:
                case 116:
                case 125:
                case 128:
                case 129:
                case 253:
                    strNdx = "MoneyBill";
                    strBillA = "MoneyBillA";
                    break;
                // Any other type throws. In TallyGoodsBill this happens before any transaction is
                // opened.
                default:
                    throw new Exception("不支持的单据类型");
            }
        }
        #endregion
    }
}
