/*
 * Classifies voucher types, given as strings, into a sign, an account id, an operation group and
 * the names of the tables that hold them. Methods that parse with Convert.ToInt32 accept forms
 * such as "06" and throw FormatException on non-numeric text. Methods that switch on the string
 * match only the exact text, so "06" falls to their default. Each table-name method returns an
 * empty string for a type it does not list, except GetTableName_DlyNdx, which hands unlisted types
 * to WLServiceUtils. The four table maps do not cover the same types, so a type can have an Ndx
 * table but no Data, DataDetail or A table.
 */
using EvdaTra.Common;
using EvdaTra.DB;
using System;

namespace EvdaTra.Vch
{
    public static class VchServiceUtils_VchSet
    {

        /// <summary>
        /// 检查暂估金额是否累计到总金额中
        /// </summary>
        /// <param name="VchType"></param>
        /// <returns></returns>
        public static int CheckVch_YSYFTotal(string VchType)
        {
            // A null VchType converts to 0 and returns 0. These groups match GetVch_YSYFAtype only
            // in part. 6 and 34 (1) get DF_YUFU there, and 11, 24 and 45 (-1) get DF_YUSHOU. By
            // contrast, 66, 232 and 234 (1) and 4, 12, 222 and 224 (-1) get an empty account id
            // there.
            switch (Convert.ToInt32(VchType))
            {
                case 6:
                case 34:
                case 66:
                case 232:
                case 234:
                    {
                        return 1;
                    }
                case 4:
                case 11:
                case 12:
                case 24:
                case 45:
                case 222:
                case 224:
                    {
                        return -1;
                    }
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 取单据操作类型
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static int GetOperationType(string vchType)
        {
            int Result = 0;
            // Unlisted types and null give 0; that includes 173, even though it has tables in
            // every map below. These groups are not the OpType values of
            // VchServiceUtils_Config.GetOperationInfos. For example, 8 and 24 are 2 here but
            // OpType 1 there, and 6 is 1 here but OpType 3 there.
            switch (vchType)
            {
                case "6":
                case "7":
                case "34":
                case "131":
                case "132":
                case "180":
                case "181":
                case "58":
                    {
                        // Group 1 spans several table families. 6 and 34 use BuyBill, 131 and 132
                        // use DlyNdxNtf, 7 uses DlyNdxOrder, and 180, 181 and 58 use
                        // CommStockBill.
                        Result = 1;
                        break;
                    }
                case "8":
                case "11":
                case "24":
                case "45":
                case "133":
                case "134":
                case "170":
                case "171":
                case "172":
                    {
                        // Group 2 mixes SaleBill (11, 24, 45), DlyNdxNtf (133, 134), DlyNdxOrder
                        // (8) and CommStockBill (170 to 172). The CommStockBill family is
                        // therefore split across groups 1 and 2.
                        Result = 2;
                        break;
                    }
                case "12":
                case "100":
                    {
                        // These are exactly the two RetailBill types.
                        Result = 3;
                        break;
                    }
                case "9":
                case "14":
                case "16":
                case "17":
                case "21":
                case "57":
                case "126":
                case "139":
                case "150":
                case "251":
                case "252":
                case "70":
                    {
                        // These are the StockBill types plus 70, which has its own Ndx and Data
                        // tables but shares StockBillA with them.
                        Result = 4;
                        break;
                    }
                case "211":
                case "225":
                case "235":
                case "226":
                case "236":
                case "221":
                case "222":
                case "223":
                case "224":
                case "232":
                case "234":
                case "230":
                case "135":
                case "136":
                    {
                        // These are the SendBill types plus 211, 221 and 223 (DlyNdxOrder) and 135
                        // and 136 (DlyNdxNtf).
                        Result = 5;
                        break;
                    }
                case "4":
                case "66":
                case "253":
                case "115":
                case "116":
                case "128":
                case "129":
                    {
                        // Groups 6 and 7 together are exactly the types that every table map sends
                        // to the MoneyBill family.
                        Result = 6;
                        break;
                    }
                case "125":
                case "35":
                case "36":
                case "93":
                case "77":
                case "78":
                case "84":
                case "85":
                    {
                        Result = 7;
                        break;
                    }
                case "151":
                case "152":
                case "153":
                case "154":
                case "155":
                case "156":
                case "157":
                case "158":
                case "159":
                case "160":
                    {
                        // Types 151 to 160 have no case in any table map here. Their only table
                        // name comes from WLServiceUtils through the default branch of
                        // GetTableName_DlyNdx.
                        Result = 8;
                        break;
                    }
                default:
                    break;
            }
            return Result;
        }

        /// <summary>
        /// 取得单据所属应付或应收费用科目
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static string GetVch_YSYFAtype(string vchtype)
        {
            // A null vchtype converts to 0 and returns an empty string. Only five types get an
            // account id, and all five are also the BuyBill and SaleBill types of the table maps.
            switch (Convert.ToInt32(vchtype))
            {
                case 11:
                case 24:
                case 45:
                    {
                        return VchServiceUtils_BillAtypeId.DF_YUSHOU;
                    }
                case 6:
                case 34:
                    {
                        return VchServiceUtils_BillAtypeId.DF_YUFU;
                    }
                default:
                    return "";
            }
        }

        #region --获取物流单据所属的单据ndx表名

        /// <summary>
        /// 取物流单据Ndx表名
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static string GetTableName_DlyNdx(string vchType)
        {
            string tbName = "";
            // A null vchType matches no case and reaches WLServiceUtils, which converts it to 0
            // and returns an empty string. Unlisted non-numeric text throws there, while the other
            // table methods simply return an empty string for it.
            switch (vchType)
            {
                case "173":
                    {
                        // 173 alone uses the IniCommStockBill family, and it has a table in all
                        // four maps.
                        tbName = "IniCommStockBill";
                        break;
                    }
                case "170":
                case "171":
                case "172":
                case "180":
                case "181":
                case "58":
                    {
                        tbName = "CommStockBill";
                        break;
                    }
                // 131 to 136 have Ndx, Data and DataDetail tables but no A table, so
                // GetTableName_DlyA returns an empty string for them.
                case "131":
                case "132":
                case "133":
                case "134":
                case "135":
                case "136":
                    {
                        tbName = "DlyNdxNtf";
                        break;
                    }
                // These share DlyNdxOrder here, but their Data and DataDetail tables are
                // BakDlyOrder and BakDlyOrderDetail, and they have no A table.
                case "8":
                case "7":
                case "211":
                case "221":
                case "223":
                    {
                        tbName = "DlyNdxOrder";
                        break;
                    }
                case "6":
                case "34":
                    {
                        tbName = "BuyBill";
                        break;
                    }
                case "11":
                case "24":
                case "45":
                    {
                        tbName = "SaleBill";
                        break;
                    }
                case "12":
                case "100":
                    {
                        tbName = "RetailBill";
                        break;
                    }
                case "9":
                case "14":
                case "16":
                case "17":
                case "21":
                case "57":
                case "126":
                case "139":
                case "150":
                case "251":
                case "252":
                    {
                        tbName = "StockBill";
                        break;
                    }
                case "225":
                case "235":
                case "226":
                case "236":
                case "222":
                case "224":
                case "232":
                case "234":
                case "230":
                    {
                        // The same nine types map to the SendBill family in all four table
                        // methods.
                        tbName = "SendBill";
                        break;
                    }
                case "125":
                case "35":
                case "36":
                case "93":
                case "77":
                case "78":
                case "84":
                case "85":
                case "4":
                case "66":
                case "253":
                case "115":
                case "116":
                case "128":
                case "129":
                    {
                        // Money types have only Ndx and A tables, so GetTableName_DlyData and
                        // GetTableName_DlyDataDetail return an empty string for them.
                        tbName = "MoneyBill";
                        break;
                    }
                case "70":
                    {
                        // 70 has its own lowercase Ndx and Data table names, no DataDetail table,
                        // and StockBillA as its A table.
                        tbName = "dlyndxchecked";
                        break;
                    }
                default:
                    // Only this map passes unlisted types on to another one. There, 151 to 160 get
                    // a WW table, and every other value gets an empty string.
                    tbName = WLServiceUtils.GetWLBillNdxTableName(vchType);
                    break;
            }

            return tbName;
        }

        /// <summary>
        /// 取物流单据Data表名
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static string GetTableName_DlyData(string vchType)
        {
            string tbName = "";
            // There is no default, so null, unlisted types, money types and 151 to 160 keep the
            // empty string.
            switch (vchType)
            {
                case "173":
                    {
                        tbName = "IniCommStockBillData";
                        break;
                    }
                case "170":
                case "171":
                case "172":
                case "180":
                case "181":
                case "58":
                    {
                        tbName = "CommStockBillData";
                        break;
                    }
                case "131":
                case "132":
                case "133":
                case "134":
                case "135":
                case "136":
                    {
                        tbName = "DlyNtf";
                        break;
                    }
                case "8":
                case "7":
                case "211":
                case "221":
                case "223":
                    {
                        tbName = "BakDlyOrder";
                        break;
                    }
                case "6":
                case "34":
                    {
                        tbName = "BuyBillData";
                        break;
                    }
                case "11":
                case "24":
                case "45":
                    {
                        tbName = "SaleBillData";
                        break;
                    }
                case "12":
                case "100":
                    {
                        tbName = "RetailBillData";
                        break;
                    }
                case "9":
                case "14":
                case "16":
                case "17":
                case "21":
                case "57":
                case "126":
                case "139":
                case "150":
                case "251":
                case "252":
                    {
                        tbName = "StockBillData";
                        break;
                    }
                case "225":
                case "235":
                case "226":
                case "236":
                case "222":
                case "224":
                case "232":
                case "234":
                case "230":
                    {
                        tbName = "SendBillData";
                        break;
                    }
                case "70":
                    {
                        tbName = "dlychecked";
                        break;
                    }
            }

            return tbName;
        }

        /// <summary>
        /// 取物流单据DataDetail表名
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static string GetTableName_DlyDataDetail(string vchType)
        {
            string tbName = "";
            // This covers the same types as GetTableName_DlyData except 70, which has no
            // DataDetail table and returns an empty string.
            switch (vchType)
            {
                case "173":
                    {
                        tbName = "IniCommStockBillDataDetail";
                        break;
                    }
                case "170":
                case "171":
                case "172":
                case "180":
                case "181":
                case "58":
                    {
                        tbName = "CommStockBillDataDetail";
                        break;
                    }
                case "131":
                case "132":
                case "133":
                case "134":
                case "135":
                case "136":
                    {
                        tbName = "DlyNtfDetail";
                        break;
                    }
                case "8":
                case "7":
                case "211":
                case "221":
                case "223":
                    {
                        tbName = "BakDlyOrderDetail";
                        break;
                    }
                case "6":
                case "34":
                    {
                        tbName = "BuyBillDataDetail";
                        break;
                    }
                case "11":
                case "24":
                case "45":
                    {
                        tbName = "SaleBillDataDetail";
                        break;
                    }
                case "12":
                case "100":
                    {
                        tbName = "RetailBillDataDetail";
                        break;
                    }
                case "9":
                case "14":
                case "16":
                case "17":
                case "21":
                case "57":
                case "126":
                case "139":
                case "150":
                case "251":
                case "252":
                    {
                        tbName = "StockBillDataDetail";
                        break;
                    }
                case "225":
                case "235":
                case "226":
                case "236":
                case "222":
                case "224":
                case "232":
                case "234":
                case "230":
                    {
                        tbName = "SendBillDataDetail";
                        break;
                    }
            }

            return tbName;
        }

        /// <summary>
        /// 取物流单据A表名
        /// </summary>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public static string GetTableName_DlyA(string vchType)
        {
            string tbName = "";
            // 131 to 136 and 7, 8, 211, 221 and 223 are absent here, so they return an empty
            // string even though they have Ndx tables. 70 shares StockBillA with the stock types.
            switch (vchType)
            {
                case "173":
                    {
                        tbName = "IniCommStockBillA";
                        break;
                    }
                case "170":
                case "171":
                case "172":
                case "180":
                case "181":
                case "58":
                    {
                        tbName = "CommStockBillA";
                        break;
                    }
                case "6":
                case "34":
                    {
                        tbName = "BuyBillA";
                        break;
                    }
                case "11":
                case "24":
                case "45":
                    {
                        tbName = "SaleBillA";
                        break;
                    }
                case "12":
                case "100":
                    {
                        tbName = "RetailBillA";
                        break;
                    }
                case "9":
                case "14":
                case "16":
                case "17":
                case "21":
                case "57":
                case "126":
                case "139":
                case "150":
                case "251":
                case "252":
                case "70":
                    {
                        tbName = "StockBillA";
                        break;
                    }
                case "225":
                case "235":
                case "226":
                case "236":
                case "222":
                case "224":
                case "232":
                case "234":
                case "230":
                    {
                        tbName = "SendBillA";
                        break;
                    }
                case "125":
                case "35":
                case "36":
                case "93":
                case "77":
                case "78":
                case "84":
                case "85":
                case "4":
                case "66":
                case "253":
                case "115":
                case "116":
                case "128":
                case "129":
                    {
                        tbName = "MoneyBillA";
                        break;
                    }
                default:
                    break;
            }

            return tbName;
        }

        #endregion --获取物流单据所属的单据ndx表名
    }
}
