/*
 * Serves read-only goods catalog data (assist types, brands, sizes, colors, goods and stock) from
 * a T-SQL database through the m_dbHelper inherited from BaseLogic. Each method builds SQL text,
 * maps result columns into response entities by their SQL alias, and wraps the list in a
 * ReplyEntity with Code 0. Methods that take a request string first parse it with
 * Common.Commonfun.ValidJson and return Code 8 if it does not parse. Goods rows and their
 * color/size stock rows are fetched separately and joined in memory by matching the string ID.
 */
using CommunicationLib.Entitys;
using EvdaTra.DB;
using EvdaTra.Entitys;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvdaTra.Logic
{
    //商品相关
    public class GoodsLogic : BaseLogic
    {
        /// <summary>
        /// The secret is handed unchanged to BaseLogic; m_dbHelper, used by every method below, is
        /// not declared here and so comes from the base class.
        /// </summary>
        public GoodsLogic(string in_strSecret) : base(in_strSecret)
        {
        }

        //货品辅助信息
        public ReplyEntity GoodsAssistType()
        {
            string strSql = "select TypeID ID,TypeName Name from AssistType";
            // The callback receives each column's alias as field, so the strings compared here
            // must match the aliases in the SQL text; a renamed alias leaves its property at its
            // default.
            var typeList = m_dbHelper.Query<GoodsAssistTypeResponseEntity>(strSql, (dataReader, entity, field, i) =>
            {
                if (field == "ID")
                    entity.ID = dataReader.GetInt32(i);
                else if (field == "Name")
                    entity.Name = dataReader.GetString(i);
            });
            // One extra query runs per assist type, so N types cost N+1 round trips; TypeID is an
            // int read from the database and is formatted straight into the text.
            strSql = "select AttributeId ID,UserName Name from AssistAttribute where TypeID={0}";
            foreach (var item in typeList)
            {
                // Each type's Attributes list is replaced by the rows whose TypeID matches that
                // type.
                item.Attributes = m_dbHelper.Query<AssistAttributeEntity>(string.Format(strSql, item.ID), (dataReader, entity, field, i) =>
                {
                    if (field == "ID")
                        entity.ID = dataReader.GetInt32(i);
                    else if (field == "Name")
                        entity.Name = dataReader.GetString(i);
                });
            }
            return new ReplyEntity()
            {
                Code = 0,
                Data = new
                {
                    List = typeList
                }
            };
        }

        //商品品牌
        public ReplyEntity GoodsBrand()
        {
            // Only leaf brands (SonCount=0) that are not deleted are returned; TypeId is read with
            // GetString, so brand IDs are strings, unlike the int IDs of sizes and colors.
            string strSql = @"select  b.TypeId ID,b.Name  from Brand b where b.SonCount=0 and b.Deleted=0 ";
            var brandList = m_dbHelper.Query<BrandResponseEntity>(strSql, (dataReader, entity, field, i) =>
            {
                if (field == "ID")  
                    entity.ID = dataReader.GetString(i);
                else if (field == "Name")
                    entity.Name = dataReader.GetString(i);
            });
            return new ReplyEntity()
            {
                Code = 0,
                Data = new
                {
                    List = brandList
                }
            };
        }

        //商品尺码信息
        public ReplyEntity GoodsSize()
        {
            string strSql = "select SizeId ID,Name from Size";
            // Sizes and colors below use the same shape as assist types: int ID, string Name, with
            // no filtering.
            var sizeList = m_dbHelper.Query<SizeResponseEntity>(strSql, (dataReader, entity, field, i) =>
            {
                if (field == "ID")
                    entity.ID = dataReader.GetInt32(i);
                else if (field == "Name")
                    entity.Name = dataReader.GetString(i);
            });
            return new ReplyEntity()
            {
                Code = 0,
                Data = new
                {
                    List = sizeList
                }
            };
        }

        //颜色信息
        public ReplyEntity GoodsColor()
        {
            string strSql = "select ColorID ID,Name from Color";
            var colorList = m_dbHelper.Query<ColorResponseEntity>(strSql, (dataReader, entity, field, i) =>
            {
                if (field == "ID")
                    entity.ID = dataReader.GetInt32(i);
                else if (field == "Name")
                    entity.Name = dataReader.GetString(i);
            });
            return new ReplyEntity()
            {
                Code = 0,
                Data = new
                {
                    List = colorList
                }
            };
        }


        //商品信息
        public ReplyEntity GoodsList(string in_strRequest)
        {
            GoodsListRequestEntity request = null;
            // A request that does not parse returns Code 8 with the error text as Data and runs no
            // SQL.
            if (!Common.Commonfun.ValidJson(in_strRequest, out request))
            {
                return new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误",
                };
            }

            ReplyEntity result = new ReplyEntity()
            {
                Code = 0
            };
            int total = 0;
            // updateTag starts as the client's version, so a reply with nothing newer echoes the
            // same version back.
            int updateTag = request.Version;     //只使用 UpdateTag作为版本标识
            // Version is an int, so concatenating it adds no quoting. Only rows with UpdateTag
            // above the client's version are selected, which makes each call return only goods
            // changed since the last sync, limited to active, audited, non-deleted leaf goods that
            // are not Stocktype 3.
            string where = " typeid<>'00000' and sonnum=0 and stop=0 and ifaudit=1 and Deleted=0 and Stocktype<>3 and UpdateTag > " + request.Version + "";      //ifaudit是否审核，deleted是否删除,sonnum:0是一个商品货号，stocktype 0正常 1停用 2备品 3、特价品不允许销售
                                                                                                                                                                  //更新的数据统计
            string strSql = "select count(*) Total,isnull(MAX(UpdateTag),0) UpdateTag from ptype where " + where;


            // The aggregate query yields one row holding the count and highest UpdateTag of all
            // matching rows.
            DataTable dataTable = m_dbHelper.Query(strSql, null);
            if (dataTable.Rows.Count > 0)
            {
                total = Convert.ToInt32(dataTable.Rows[0]["Total"]);
                updateTag = Convert.ToInt32(dataTable.Rows[0]["UpdateTag"]);
                // With no matching rows, MAX is NULL and isnull turns it into 0; the request
                // version is then kept, not reset to 0.
                if (updateTag == 0)
                    updateTag = request.Version;
            }

            if (total == 0)
            {
                // ArrayList is used so List is still an empty collection rather than null;
                // Totalpage is 0.
                result.Data = new
                {
                    Total = total,
                    Totalpage = 0,
                    Page = request.Page,
                    Size = request.Size,
                    Version = updateTag,
                    List = new System.Collections.ArrayList(),//空的数组
                };
                return result;
            }

            // Ceiling division: total 105 with Size 50 gives 2 + 1 = 3 pages. A Size of 0 raises
            // DivideByZeroException here.
            int totalpage = total / request.Size + (total % request.Size == 0 ? 0 : 1);
            int maxRow = request.Page * request.Size;
            // Page is 1-based: Page 2, Size 50 gives minRow 50 and maxRow 100, selecting rownumber
            // 51 to 100.
            int minRow = (request.Page - 1) * request.Size;
            // Rows are numbered by UpdateTag so pages follow change order. Attributes uses FOR XML
            // PATH('') to join the goods' AttributeIDs into one string, each followed by a comma,
            // e.g. "3,7,".
            strSql = @"select top {0}  ID,BrandID,ValidDay,Price,UserCode,BarCode,Name,Unit,Attributes from        
( select row_number() over(order by UpdateTag) as rownumber,
Typeid ID, BrandID,ValidDay,RetailPrice Price,UserCode,BarCode,Fullname Name,Unit1 Unit,(select (cast(AttributeID as varchar)+',')  from PtypeAttribute where PtypeId=ptype.TypeID FOR xml path('') ) Attributes  from  ptype where  " + where + ") " +
                " a  where rownumber  > {1} and rownumber <= {2} ";

            // Placeholder {0} is the TOP count, {1} and {2} the exclusive lower and inclusive
            // upper row numbers.
            List<GoodsListResponseEntity> goodsList = m_dbHelper.Query<GoodsListResponseEntity>(string.Format(strSql, request.Size, minRow, maxRow), (dataReader, entity, field, i) =>
            {
                if (field == "ID")
                    entity.ID = dataReader.GetString(i);
                else if (field == "BrandID")
                    entity.BrandID = dataReader.GetString(i);
                else if (field == "Price")
                    entity.Price = dataReader.GetDecimal(i);
                else if (field == "UserCode")
                    entity.UserCode = dataReader.GetString(i);
                else if (field == "ValidDay")
                    entity.ValidDay = dataReader.GetInt32(i);
                else if (field == "BarCode")
                    entity.BarCode = dataReader.GetString(i);
                else if (field == "Name")
                    entity.Name = dataReader.GetString(i);
                else if (field == "Unit")
                    entity.Unit = dataReader.GetString(i);
                else if (field == "Attributes")
                    entity.Attributes = dataReader.GetString(i);


            });

            // Reuses the same where clause, ordering and bounds as the goods query so it picks the
            // same page of IDs; both must change together.
            string strPtypeSql = @"select top {0}  ID from ( select  row_number() over(order by UpdateTag) as rownumber,Typeid ID  from ptype where " + where + ") a  where rownumber  > {1} and rownumber<= {2} ";

            strPtypeSql = string.Format(strPtypeSql, request.Size, minRow, maxRow);


            // Every color of a goods item is crossed with every size, and stock is left-joined, so
            // a color/size pair with no stock rows still appears with Qty 0 from isnull.
            strSql = @"select p.ID PtypeId,c.ColorID,s.SizeID,'颜色:'+c.Name+',尺码:'+s.Name Attr,isnull(sum(Qty),0) Qty  from  (" + strPtypeSql + @") p 
                 inner join PtypeColor pc on pc.ptypeid=p.ID
                 inner join Color c on c.ColorID=pc.ColorId 
                 inner join PtypeSize ps on ps.ptypeid=p.ID
                 inner join Size s on s.SizeId=ps.SizeId 
                 left join  Goodsstockdetail  gs on gs.ColorID=c.ColorID and s.SizeId=gs.SizeId and gs.ptypeid=p.ID
                group by p.ID,c.Name,s.Name,c.ColorID,s.SizeID 
";

            // PtypeId goes into entity.ID, the key used below to attach details to goods.
            var packsList = m_dbHelper.Query<GoodsDetailEntity>(strSql, (dataReader, entity, field, i) =>
            {
                if (field == "ColorID")
                    entity.ColorID = dataReader.GetInt32(i);
                else if (field == "SizeID")
                    entity.SizeID = dataReader.GetInt32(i);
                else if (field == "Attr")
                    entity.Attr = dataReader.GetString(i);
                else if (field == "Qty")
                    entity.Qty = dataReader.GetDecimal(i);
                else if (field == "PtypeId")
                    entity.ID = dataReader.GetString(i);
            });

            foreach (var item in goodsList)
            {
                // Each goods item gets its own filtered list, empty when no color/size pairs
                // exist; the scan is over all detail rows per item.
                item.Details = packsList.FindAll(t => t.ID == item.ID);
            }

            // Version is the highest UpdateTag of all matching rows, not just those on this page.
            var response = new
            {
                Total = total,
                Totalpage = totalpage,
                Page = request.Page,
                Size = request.Size,
                Version = updateTag,
                List = goodsList
            };

            result.Code = 0;
            result.Data = response;
            return result;
        }

        //商品信息
        public ReplyEntity GoodsInfo(string in_strRequest)
        {
            GoodsInfoRequestEntity request = null;
            // Same Code 8 reply as GoodsList for a request that does not parse.
            if (!Common.Commonfun.ValidJson(in_strRequest, out request))
            {
                return new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误",
                };
            }


            // Unlike GoodsList, no stop, audit or deleted filter is applied: any listed typeid is
            // returned.
            string strSql = @" select Typeid ID, BrandID, RetailPrice Price,ValidDay,UserCode,BarCode,FullName Name,Unit1 Unit,(select (cast(AttributeID as varchar)+',')  from PtypeAttribute where PtypeId=ptype.TypeID FOR xml path('') ) Attributes  from  ptype where typeid in ({0}) ";

            // Stock detail rows drive this query through inner joins, so only color/size pairs
            // with stock rows appear, and no isnull wraps sum(Qty).
            string strPackSql = "select gd.PtypeId,c.ColorID,s.SizeID, '颜色:'+c.Name+',尺码:'+s.Name Attr,sum(Qty) Qty from Goodsstockdetail  gd " +
                               " inner join Color c on c.ColorID=gd.ColorId " +
                                 "inner join Size s on s.SizeId=gd.SizeId " +
                                   "where gd.PtypeId in ({0}) group by c.Name,s.Name,Ptypeid,c.ColorID,s.SizeID ";

            List<GoodsListResponseEntity> goodsList = new List<GoodsListResponseEntity>();
            int batchCount = 0;
            int count = 0;
            string ptypes = "";
            // An empty IDs list skips the loop, so the reply holds an empty List.
            foreach (var item in request.IDs)
            {
                count++;
                // Single quotes are doubled to keep each ID inside its SQL literal; a null ID
                // becomes an empty literal.
                ptypes += "'" + (item ?? "").Replace("'", "''") + "',";
                batchCount++;
                // Queries run every 50 IDs and at the last ID: 120 IDs give batches of 50, 50 and
                // 20. Duplicate IDs within one batch return one row, but across batches they
                // return one row each.
                if (batchCount == 50 || count == request.IDs.Count)//每50条查一次，可提高性能
                {
                    batchCount = 0;
                    // Drops the trailing comma left by the last appended ID.
                    ptypes = ptypes.TrimEnd(',');
                    var list = m_dbHelper.Query<GoodsListResponseEntity>(string.Format(strSql, ptypes), (dataReader, entity, field, i) =>
                    {
                        if (field == "ID")
                            entity.ID = dataReader.GetString(i);
                        else if (field == "BrandID")
                            entity.BrandID = dataReader.GetString(i);
                        else if (field == "Unit")
                            entity.Unit = dataReader.GetString(i);
                        else if (field == "Price")
                            entity.Price = dataReader.GetDecimal(i);
                        else if (field == "ValidDay")
                            entity.ValidDay = dataReader.GetInt32(i);
                        else if (field == "UserCode")
                            entity.UserCode = dataReader.GetString(i);
                        else if (field == "BarCode")
                            entity.BarCode = dataReader.GetString(i);
                        else if (field == "Name")
                            entity.Name = dataReader.GetString(i);
                        else if (field == "Attributes")
                            entity.Attributes = dataReader.GetString(i);
                    });

                    var packList = m_dbHelper.Query<GoodsDetailEntity>(string.Format(strPackSql, ptypes), (dataReader, entity, field, i) =>
                    {
                        if (field == "ColorID")
                            entity.ColorID = dataReader.GetInt32(i);
                        else if (field == "SizeID")
                            entity.SizeID = dataReader.GetInt32(i);
                        else if (field == "Qty")
                            entity.Qty = dataReader.GetDecimal(i);
                        else if (field == "PtypeId")
                            entity.ID = dataReader.GetString(i);
                        else if (field == "Attr")
                            entity.Attr = dataReader.GetString(i);
                    });

                    foreach (var gItem in list)
                    {
                        // Details are matched only against the current batch, which holds the same
                        // IDs as the goods list.
                        gItem.Details = packList.FindAll(t => t.ID == gItem.ID);
                    }

                    goodsList.AddRange(list);
                    // Clears the ID list so the next batch starts fresh.
                    ptypes = "";
                }

            }

            var response = new
            {
                List = goodsList
            };

            return new ReplyEntity()
            {
                Code = 0,
                Data = response,
            };

        }


        //商品库存信息
        public ReplyEntity GoodsInv(string in_strRequest)
        {
            GoodsInvRequestEntity request = null;
            // Same Code 8 reply for a request that does not parse.
            if (!Common.Commonfun.ValidJson(in_strRequest, out request))
            {
                return new ReplyEntity()
                {
                    Code = 8,
                    Data = "数据结构错误",
                };
            }

            // As in GoodsInfo, only color/size pairs present in Goodsstockdetail are returned,
            // each with its summed Qty.
            string strSql = "select Ptypeid ID,s.SizeID SizeID,c. ColorID  ColorID,'颜色:'+c.Name+',尺码:'+s.Name Attr,sum(Qty) Qty from Goodsstockdetail  gs " +
                              "inner join Color c on c.ColorID=gs.ColorId " +
                                 "inner join Size s on s.SizeId=gs.SizeId  where PtypeId in ({0})  " +
                                 "group by c.Name,s.Name,Ptypeid,s.SizeID,c. ColorID ";
            List<GoodsInvResponseEntity> goodsList = new List<GoodsInvResponseEntity>();
            string ptypes = "";
            foreach (var item in request.IDs)
            {
                // IDs are quoted the same way as in GoodsInfo, but all go into one IN list with no
                // batching.
                ptypes += "'" + (item ?? "").Replace("'", "''") + "',";
            }
            // Only the trailing comma can be removed, as each ID starts with a quote; with no IDs
            // the string is empty, no query runs and List is empty.
            ptypes = ptypes.Trim(',');
            if (!string.IsNullOrEmpty(ptypes))
            {
                var packList = m_dbHelper.Query<GoodsDetailEntity>(string.Format(strSql, ptypes), (dataReader, entity, field, i) =>
                {
                    if (field == "ID")
                        entity.ID = dataReader.GetString(i);
                    else if (field == "SizeID")
                        entity.SizeID = dataReader.GetInt32(i);
                    else if (field == "ColorID")
                        entity.ColorID = dataReader.GetInt32(i);
                    else if (field == "Attr")
                        entity.Attr = dataReader.GetString(i);
                    else if (field == "Qty")
                        entity.Qty = dataReader.GetDecimal(i);
                });
                // One entry is added per requested ID in request order, including duplicates and
                // IDs with no stock rows, which get an empty Details list.
                foreach (var reqId in request.IDs)
                {
                    string ptypeid = reqId;
                    GoodsInvResponseEntity goodSize = new GoodsInvResponseEntity();
                    goodSize.ID = ptypeid;
                    goodSize.Details = packList.FindAll(t => t.ID == ptypeid);
                    goodsList.Add(goodSize);
                }
            }


            var response = new
            {
                List = goodsList
            };

            // Code 0 is returned even when no requested ID matched any stock.
            return new ReplyEntity()
            {
                Code = 0,
                Data = response
            };
        }
    }
}
