/*
 * Maps voucher types 151 to 160 to one Ndx table name each and returns an empty string for every
 * other type. VchServiceUtils_VchSet.GetTableName_DlyNdx calls it for the types it does not list
 * itself.
 */
using System;

namespace EvdaTra.Vch
{
    internal class WLServiceUtils
    {
        /// <summary>
        /// 取物流单据所属的单据ndx表名
        /// </summary>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public static string GetWLBillNdxTableName(string vchtype)
        {
            // Text such as "0151" still parses to 151. Null converts to 0 and gives an empty
            // string, and non-numeric text throws FormatException.
            switch (Convert.ToInt32(vchtype))
            {
                case 151:
                    {
                        return "WWBOMBill";
                    }
                case 152:
                    {
                        return "WWReqBill";
                    }
                case 153:
                    {
                        return "WWOrderBill";
                    }
                case 154:
                    {
                        return "WWWLBill";
                    }
                case 155:
                    {
                        return "WWOutBill";
                    }
                case 156:
                    {
                        return "WWBackBill";
                    }
                case 157:
                    {
                        return "WWFLBLBill";
                    }
                case 158:
                    {
                        return "WWCheckoutBill";
                    }
                case 159:
                    {
                        return "WWInBill";
                    }
                case 160:
                    {
                        return "WWFeeShareBill";
                    }
                default:
                    return "";
            }
        }
    }
}
