using EvdaTra.DB;
using System;

namespace EvdaTra.Vch
{
    /// <summary>
    /// Decimal places of one account set, used when amounts are rounded and formatted. Each is
    /// read from sysdata (SubName = the property name) and is 2, as SystemDefine's formats, when
    /// the account set keeps none.
    /// </summary>
    public class Config
    {
        public int Pub_Qty { get; private set; }
        public int Pub_Price { get; private set; }
        public int Pub_Total { get; private set; }
        public int Pub_Discount { get; private set; }
        public int Pub_Tax { get; private set; }
        public int Pub_Rate { get; private set; }
        public int Pub_UnitRate { get; private set; }

        public Config(IDBHelper dbHelper)
        {
            Pub_Qty = ReadDigits(dbHelper, "Pub_Qty");
            Pub_Price = ReadDigits(dbHelper, "Pub_Price");
            Pub_Total = ReadDigits(dbHelper, "Pub_Total");
            Pub_Discount = ReadDigits(dbHelper, "Pub_Discount");
            Pub_Tax = ReadDigits(dbHelper, "Pub_Tax");
            Pub_Rate = ReadDigits(dbHelper, "Pub_Rate");
            Pub_UnitRate = ReadDigits(dbHelper, "Pub_UnitRate");
        }

        private static int ReadDigits(IDBHelper dbHelper, string in_strName)
        {
            int iDigits;
            return int.TryParse(AppUtils.CheckUserConfig(dbHelper, "sysdata", in_strName, "2"), out iDigits) ? iDigits : 2;
        }
    }
}
