/*
 * Answers JSON list requests against several database tables and wraps the resulting rows in a
 * ReplyEntity. Each public method parses its request string with Commonfun.ValidJson and returns
 * code 8 if parsing fails. Otherwise it queries through the inherited m_dbHelper and puts the row
 * list under COUNTER in an anonymous payload. BranchList and EmployeeList are incremental and
 * paged: they count rows whose UpdateTag exceeds the caller's Version, slice one page by row
 * number, and return the highest UpdateTag found as the new Version. The other methods filter by
 * BranchID and return every matching row at once.
 */
using EvdaTra.Common;
using EvdaTra.DB;
using EvdaTra.Entitys;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CommunicationLib.Entitys;
using CommunicationLib.Constant;
using apicode = CommunicationLib.Constant.APICode;
using SysConst = CommunicationLib.Constant.Constants;
namespace EvdaTra.Logic
{
    /// <summary>
    /// Holds no state of its own; every query goes through m_dbHelper, which is inherited from
    /// BaseLogic.
    /// </summary>
    class BranchLogic : BaseLogic
    {
        /// <summary>
        /// The secret is only passed on to the BaseLogic constructor.
        /// </summary>
        public BranchLogic(string in_strSecret)
            : base(in_strSecret)
        {

        }

        /// <summary>
        /// Returns one page of Branch rows changed after the caller's Version, together with paging
        /// totals and the Version to send on the next call.
        /// </summary>
        public ReplyEntity BranchList(string in_strRequest)
        {
            BranchListRequestEntity request;
            if (!Commonfun.ValidJson(in_strRequest, out request))
            {
                ReplyEntity replyStock = new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误"
                };
                return replyStock;
            }
            int count = 0;

            // Version acts as a watermark: only rows with a strictly greater UpdateTag are
            // returned, so a caller that passes back the returned Version receives only later
            // changes.
            int updateTag = request.Version;
            // The watermark is an int, so formatting it into the SQL text yields a plain number
            // and needs no parameter list.
            String sqlWhere = String.Format(" UpdateTag > {0}", updateTag);
            // A single query gives both the number of matching rows and their highest UpdateTag,
            // so the totals and the next Version describe the same filter as the page query below.
            String sqlCount = "select count(*) Total,MAX(UpdateTag) UpdateTag from Branch" +
                " where " + sqlWhere;
            DataTable countResult = m_dbHelper.Query(sqlCount, null);
            if (countResult.Rows.Count > 0)
            {
                count = Convert.ToInt32(countResult.Rows[0]["Total"]);
                // When no row is newer, MAX returns NULL and the caller's own Version is echoed
                // back; for example, Version 100 with newer tags 105 and 120 returns 120, and with
                // no newer rows it returns 100.
                updateTag = countResult.Rows[0]["UpdateTag"] == DBNull.Value ? updateTag : Convert.ToInt32(countResult.Rows[0]["UpdateTag"]);
            }
            // Ceiling division expects Size to be positive; for example, 25 rows with Size 10 give
            // 25/10 = 2 plus 1 for the remainder of 5, so MaxPage is 3.
            int maxpage = count / request.Size + (count % request.Size == 0 ? 0 : 1);
            // Page is 1-based: Page 3 with Size 10 gives beginRow 20 and endRow 30, which selects
            // row numbers 21 through 30; with 25 rows only rows 21 to 25 come back.
            int endRow = request.Page * request.Size;
            int beginRow = (request.Page - 1) * request.Size;
            // row_number over rec gives a stable ordering, so the same Page and Version select the
            // same slice; top {0} caps the result at Size rows.
            String sql = @"select top {0} 
                                BranchID,ParID,UserCode,FullName,Comment,Deleted from 
                            (
                             select row_number() over(order by rec) as rownumber,
                                BranchID,ParID,UserCode,FullName,Comment,Deleted
                              from Branch where " + sqlWhere + @"
                            ) a 
                             where rownumber>{1} and rownumber <={2} ";
            // The callback receives a column name and its index, and the switch copies each known
            // column into the entity; columns not listed in the switch are ignored.
            List<BranchListEntity> plat = m_dbHelper.Query<BranchListEntity>(String.Format(sql, request.Size, beginRow, endRow), (IDataReader dataReader, BranchListEntity entity, string field, int i) =>
            {
                switch (field)
                {
                    case "BranchID":
                        entity.BranchID = dataReader.GetString(i);
                        break;
                    case "ParID":
                        entity.ParID = dataReader.GetString(i);
                        break;
                    case "UserCode":
                        entity.UserCode = dataReader.GetString(i);
                        break;
                    case "FullName":
                        entity.FullName = dataReader.GetString(i);
                        break;
                    case "Comment":
                        entity.Comment = dataReader.GetString(i);
                        break;
                    case "Deleted":
                        // Deleted is read as a boolean and sent as 1 or 0.
                        entity.Deleted = dataReader.GetBoolean(i) ? 1 : 0;
                        break;
                }

            }, null);
            // Page and Size are echoed unchanged, so a Page beyond MaxPage returns an empty
            // COUNTER with the same totals.
            var responseEntity = new
            {
                Total = count,
                MaxPage = maxpage,
                Page = request.Page,
                Size = request.Size,
                Version = updateTag,
                COUNTER = plat
            };
            ReplyEntity reply = new ReplyEntity()
            {
                Code = 0,
                Data = responseEntity

            };

            return reply;
        }


        /// <summary>
        /// Returns the atype rows of one branch whose TypeID starts with either of two fixed
        /// prefixes, with no paging and no Version.
        /// </summary>
        public ReplyEntity BranchAtypeList(string in_strRequest)
        {
            BranchAtypeListRequestEntity request;
            // Unlike StockList, BtypeList and DepartmentList, this method does not check BranchID
            // for emptiness after parsing; an empty BranchID simply matches whatever rows carry
            // that value.
            if (!Commonfun.ValidJson(in_strRequest, out request))
            {
                ReplyEntity replyStock = new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误"
                };
                return replyStock;
            }
            // The two LIKE patterns match TypeID by prefix, so any deeper TypeID under either
            // prefix is included.
            String sql = "select BranchID,TypeID,FullName,ParID from atype where BranchID=@BranchID and (typeid like '0000100003%' or typeid like '0000100004%')";
            // This method converts a whole DataTable with Commonfun.DataTableToList instead of
            // mapping each field through a callback.
            List<BranchAtypeListEntity> clientTypes = Commonfun.DataTableToList<BranchAtypeListEntity>(m_dbHelper.Query(sql, new List<DBParameter>()
            {
                new DBParameter()
                {
                    Field = "BranchID",
                    Value = request.BranchID
                }
            }));

            var responseEntity = new
            {
                COUNTER = clientTypes
            };
            ReplyEntity reply = new ReplyEntity()
            {
                Code = 0,
                Data = responseEntity

            };
            return reply;
        }

        /// <summary>
        /// Same incremental, paged scheme as BranchList, applied to the Employee table.
        /// </summary>
        public ReplyEntity EmployeeList(string in_strRequest)
        {
            EmployeeListRequestEntity request;
            if (!Commonfun.ValidJson(in_strRequest, out request))
            {
                ReplyEntity replyStock = new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误"
                };
                return replyStock;
            }
            int count = 0;

            int updateTag = request.Version;
            // Rec>1 also filters the count query, so Total, MaxPage and Version all leave out rows
            // with Rec of 1 or below.
            String sqlWhere = String.Format(" Rec>1 and UpdateTag > {0}", updateTag);
            String sqlCount = "select count(*) Total,MAX(UpdateTag) UpdateTag from Employee" +
                " where " + sqlWhere;
            DataTable countResult = m_dbHelper.Query(sqlCount, null);
            if (countResult.Rows.Count > 0)
            {
                count = Convert.ToInt32(countResult.Rows[0]["Total"]);
                updateTag = countResult.Rows[0]["UpdateTag"] == DBNull.Value ? updateTag : Convert.ToInt32(countResult.Rows[0]["UpdateTag"]);
            }
            // For example, 7 employees with Size 5 give 7/5 = 1 plus 1 for the remainder of 2, so
            // MaxPage is 2.
            int maxpage = count / request.Size + (count % request.Size == 0 ? 0 : 1);
            int endRow = request.Page * request.Size;
            int beginRow = (request.Page - 1) * request.Size;
            // TypeId is aliased to ID in the inner query, so the outer select and the callback
            // refer to it as ID.
            String sql = @"select top {0} "+
                "ID,ParID,FullName ,UserCode,BranchID,Deleted from "+
                            " ( select row_number() over(order by rec) as rownumber, " +
                                "TypeId ID,ParID,FullName ,UserCode,BranchID,Deleted "+
                              " from "+
                             "Employee where " + sqlWhere + @")  a "+
                             " where rownumber>{1} and rownumber<={2} ";
            List<EmployeeListEntity> plat = m_dbHelper.Query<EmployeeListEntity>(String.Format(sql, request.Size, beginRow, endRow), (IDataReader dataReader, EmployeeListEntity entity, string field, int i) =>
            {
                switch (field)
                {
                    case "ID":
                        entity.ID = dataReader.GetString(i);
                        break;
                    case "ParID":
                        entity.ParID = dataReader.GetString(i);
                        break;
                    case "FullName":
                        entity.FullName = dataReader.GetString(i);
                        break;
                    case "UserCode":
                        entity.UserCode = dataReader.GetString(i);
                        break;
                    case "BranchID":
                        entity.BranchID = dataReader.GetString(i);
                        break;                       
                    case "Deleted":
                        entity.Deleted = dataReader.GetBoolean(i) ? 1 : 0;
                        break;
                }

            }, null);
            var responseEntity = new
            {
                Total = count,
                MaxPage = maxpage,
                Page = request.Page,
                Size = request.Size,
                Version = updateTag,
                COUNTER = plat
            };
            ReplyEntity reply = new ReplyEntity()
            {
                Code = 0,
                Data = responseEntity

            };

            return reply;
        }

        /// <summary>
        /// Returns every Stock row of one branch, with no paging and no Version.
        /// </summary>
        public ReplyEntity StockList(string in_strRequest)
        {
            StockListRequestEntity request;
            if (!Commonfun.ValidJson(in_strRequest, out request))
            {
                ReplyEntity replyStock = new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误"
                };
                return replyStock;
            }

            // A missing or empty BranchID is rejected with code 11 before any query runs, and the
            // message text comes from APICode.ErrorToString.
            if (String.IsNullOrEmpty(request.BranchID))
            {
                return new ReplyEntity()
                {
                    Code = 11,
                    Data = APICode.ErrorToString(11)

                };
            }
            // The branch is bound as the @BranchID parameter and TypeID is aliased to ID for the
            // callback.
            String sql = "select TypeID ID,ParID,FullName,UserCode,Comment,IsDefault,Deleted from Stock where BranchID=@BranchID";

            List<StockListEntity> clientTypes = m_dbHelper.Query<StockListEntity>(sql, (IDataReader dataReader, StockListEntity entity, string field, int i) =>
            {
                switch (field)
                {
                    case "ID":
                        entity.ID = dataReader.GetString(i);
                        break;
                    case "ParID":
                        entity.ParID = dataReader.GetString(i);
                        break;
                    case "FullName":
                        entity.FullName = dataReader.GetString(i);
                        break;
                    case "UserCode":
                        entity.UserCode = dataReader.GetString(i);
                        break;
                    case "Comment":
                        entity.Comment = dataReader.GetString(i);
                        break;
                    case "IsDefault":
                        // IsDefault and Deleted are both read as booleans and sent as 1 or 0.
                        entity.IsDefault = dataReader.GetBoolean(i) ? 1 : 0;
                        break;
                    case "Deleted":
                        entity.Deleted = dataReader.GetBoolean(i) ? 1 : 0;
                        break;
                }

            }, new List<DBParameter>()
            {
                new DBParameter()
                {
                    Field = "BranchID",
                    Value = request.BranchID
                }
            });
            var responseEntity = new
            {
                COUNTER = clientTypes
            };
            ReplyEntity reply = new ReplyEntity()
            {
                Code = 0,
                Data = responseEntity

            };

            return reply;
        }


        /// <summary>
        /// Returns every btype row of one branch, with the same checks and reply shape as
        /// StockList.
        /// </summary>
        public ReplyEntity BtypeList(string in_strRequest)
        {
            BtypeListRequestEntity request;
            if (!Commonfun.ValidJson(in_strRequest, out request))
            {
                ReplyEntity replyStock = new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误"
                };
                return replyStock;
            }

            if (String.IsNullOrEmpty(request.BranchID))
            {
                return new ReplyEntity()
                {
                    Code = 11,
                    Data = APICode.ErrorToString(11)

                };
            }
            // TypeId is aliased to ID so the callback's "ID" case receives it.
            String sql = "select TypeId ID,ParID,UserCode,FullName,Comment,Deleted" +
                " from btype where BranchID=@BranchID";

            List<BtypeListEntity> plat = m_dbHelper.Query<BtypeListEntity>(sql, (IDataReader dataReader, BtypeListEntity entity, string field, int i) =>
            {
                switch (field)
                {
                    case "ID":
                        entity.ID = dataReader.GetString(i);
                        break;
                    case "ParID":
                        entity.ParID = dataReader.GetString(i);
                        break;
                    case "UserCode":
                        entity.UserCode = dataReader.GetString(i);
                        break;
                    case "FullName":
                        entity.FullName = dataReader.GetString(i);
                        break;
                    case "Comment":
                        entity.Comment = dataReader.GetString(i);
                        break;
                    case "Deleted":
                        entity.Deleted = dataReader.GetBoolean(i) ? 1 : 0;
                        break;
                }

            }, new List<DBParameter>()
            {
                new DBParameter()
                {
                    Field = "BranchID",
                    Value = request.BranchID
                }
            });
            var responseEntity = new
            {
                COUNTER = plat
            };
            ReplyEntity reply = new ReplyEntity()
            {
                Code = 0,
                Data = responseEntity

            };

            return reply;
        }

        /// <summary>
        /// Returns the departments of one branch that are not marked deleted, so the reply has no
        /// Deleted field.
        /// </summary>
        public ReplyEntity DepartmentList(string in_strRequest)
        {
            DepartmentRequestEntity request;
            if (!Commonfun.ValidJson(in_strRequest, out request))
            {
                ReplyEntity replyStock = new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误"
                };
                return replyStock;
            }

            if (String.IsNullOrEmpty(request.BranchID))
            {
                return new ReplyEntity()
                {
                    Code = 11,
                    Data = APICode.ErrorToString(11)

                };
            }
            // TypeId and FullName are renamed to Dtypeid and Name so the columns match the
            // callback's case labels.
            String sql = "select TypeId Dtypeid,UserCode,FullName Name,Parid,SonCount" +
                " from Department where BranchID=@BranchID and Deleted=0";

            List<DepartmentListEntity> plat = m_dbHelper.Query<DepartmentListEntity>(sql, (IDataReader dataReader, DepartmentListEntity entity, string field, int i) =>
            {
                switch (field)
                {
                    case "Dtypeid":
                        entity.Dtypeid = dataReader.GetString(i);
                        break;
                    case "UserCode":
                        entity.UserCode = dataReader.GetString(i);
                        break;
                    case "Name":
                        entity.Name = dataReader.GetString(i);
                        break;
                    case "Parid":
                        entity.Parid = dataReader.GetString(i);
                        break;
                }

            }, new List<DBParameter>()
            {
                new DBParameter()
                {
                    Field = "BranchID",
                    Value = request.BranchID
                }
            });
            var responseEntity = new
            {
                COUNTER = plat
            };
            ReplyEntity reply = new ReplyEntity()
            {
                Code = 0,
                Data = responseEntity

            };

            return reply;
        }
        /// <summary>
        /// Returns the shops of one branch and is the only method here that catches query errors
        /// instead of letting them reach the caller.
        /// </summary>
        public ReplyEntity ShopList(string in_strRequest)
        {
            ShopListRequestEntity request;
            if (!Commonfun.ValidJson(in_strRequest, out request))
            {
                return new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误"
                };
            }
            // A missing BranchID gives code 8 with its own message, not the code 11 used by the
            // other BranchID checks.
            if (String.IsNullOrEmpty(request.BranchID))
            {
                ReplyEntity reply1 = new ReplyEntity()
                {
                    Code = 8,
                    Data = "请求参数错误"
                };
                return reply1;
            }
            // Start is aliased to the bracketed name State, which the callback reads as an
            // integer.
            String sql = @"select ShopId ID,ShopCode,ShopName,Start [State]  from shop where Branchid=@Branchid";
            ReplyEntity response;
            try
            {
                // ID and State are read with GetInt32, unlike the string keys of the other lists.
                List<ShopListResponseEntity> plat = m_dbHelper.Query<ShopListResponseEntity>(sql, (IDataReader dataReader, ShopListResponseEntity entity, string field, int i) =>
                     {
                         switch (field)
                         {
                             case "ID":
                                 entity.ID = dataReader.GetInt32(i);
                                 break;
                             case "ShopCode":
                                 entity.ShopCode = dataReader.GetString(i);
                                 break;
                             case "ShopName":
                                 entity.ShopName = dataReader.GetString(i);
                                 break;
                             case "State":
                                 entity.State = dataReader.GetInt32(i);
                                 break;
                         }

                     }, new List<DBParameter>()
                {
                    new DBParameter()
                    {
                        // The parameter name Branchid matches the @Branchid placeholder in the SQL
                        // text.
                        Field = "Branchid",
                        Value = request.BranchID
                    }
                });
                var responseEntity = new
                {
                    COUNTER = plat
                };
                response = new ReplyEntity()
                {
                    Code = 0,
                    Data = responseEntity
                };
            }
            catch (Exception ex)
            {
                // Any exception from the query or the mapping becomes code 500 with the exception
                // message as Data, so the caller always gets a ReplyEntity.
                response = new ReplyEntity()
                {
                    Code = 500,
                    Data = ex.Message
                };
            }
            return response;
        }

    }
}
