/*
 * Names the product constant and parses it once into the ERPProduct enum value.
 */
using DataConfig.Entity;
using System;

namespace DataConfig
{
    public sealed class AppInfo
    {
        public const string ERPName = "CaiMao";
        public static ERPProduct ERP = (ERPProduct)Enum.Parse(typeof(ERPProduct), AppInfo.ERPName);
    }
}
