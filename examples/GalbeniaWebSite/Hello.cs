/*
 * Puts two values in the page context. UserName comes from the query string's name, or a fixed
 * default when there is no request or the name is empty. Orders is a list of three sample orders,
 * of which only 1002 is unpaid.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;

namespace GalbeniaWebSite
{
    /// <summary>Controller of Hello.gspx: the variables its script shows.</summary>
    public class Hello : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            string name = Request != null ? Request.QueryString["name"] : null;
            Context["UserName"] = string.IsNullOrEmpty(name) ? "访客" : name;
            List<IHashObject> orders = new List<IHashObject>();
            foreach (int no in new[] { 1001, 1002, 1003 })
            {
                HashObject order = new HashObject();
                order["No"] = no;
                // Decimal arithmetic, so order 1001 gets exactly 1501.5.
                order["Amount"] = no * 1.5m;
                order["Paid"] = no != 1002;
                orders.Add(order);
            }
            Context["Orders"] = orders;
        }
    }
}
