/*
 * Exposes a fixed ERP product name and its parsed ERPProduct value.
 */
using ConfigGuide.Entity;
using System;

namespace ConfigGuide
{
    public sealed class AppInfo
    {
        public const string ERPName = "CaiMao";
        /// <summary>
        /// If no ERPProduct member matches ERPName, type initialization throws.
        /// </summary>
        public static ERPProduct ERP=(ERPProduct)Enum.Parse(typeof(ERPProduct), ERPName);
    }
}
