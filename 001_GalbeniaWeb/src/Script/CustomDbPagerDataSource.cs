/*
 * Holds what a database paged source keeps besides its query: the connection string, the sort from
 * SetOrders, the filter from SetFilter and the subtotal grouping from SetSubtotal. CreateDbHelper
 * makes a new DbHelper on the stored connection string at each call. GetDataViewSort and
 * GetDataViewFilter turn the sort and the filter into DataView Sort and RowFilter expressions. In
 * them the field name is bracketed and each value single-quoted, with quotes doubled and LIKE
 * wildcards bracketed. The groupFields and subtotalFields lists are protected so that subclasses
 * can read the grouping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Base of the database paged sources: the connection, and the grid's sort and filter turned
    /// into DataView Sort and RowFilter text (field names in brackets, values quoted).
    /// </summary>
    [Serializable]
    public abstract partial class CustomDbPagerDataSource : PagerDataSource, IPagerDataSort, IPagerDataFilter
    {
        private readonly string connectionString;
        private DataFilter filter;
        private DataOrder[] order;
        /// <summary>
        /// Null until SetSubtotal is called; CancelSubtotal only resets the state and leaves both
        /// lists in place.
        /// </summary>
        protected List<string> groupFields;
        protected List<string> subtotalFields;

        protected CustomDbPagerDataSource(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataFilter Filter { get { return filter; } }

        public DataOrder[] Order { get { return order; } }

        /// <summary>Whether data fields are matched without case (summaries then use lower-case names).</summary>
        public bool FieldNameIgnoreCase { get; set; }

        public PagerDataSourceState PagerDataSourceState { get; set; }

        protected DbHelper CreateDbHelper()
        {
            return new DbHelper(connectionString);
        }

        public virtual void SetFilter(DataFilter filter)
        {
            this.filter = filter;
        }

        public virtual void SetOrders(DataOrder[] orders)
        {
            this.order = orders;
        }

        /// <summary>Groups rows by the group fields with a subtotal row of the subtotal fields after each group.</summary>
        public void SetSubtotal(List<string> groupFields, List<string> subtotalFields)
        {
            this.groupFields = groupFields;
            this.subtotalFields = subtotalFields;
            // Switching the state is what turns subtotals on; the lists alone do nothing.
            PagerDataSourceState = PagerDataSourceState.Subtotal;
        }

        protected internal virtual void CancelSubtotal()
        {
            PagerDataSourceState = PagerDataSourceState.Normal;
        }

        protected string GetDataViewSort()
        {
            // No orders give null, while an array with no usable entry gives an empty string.
            if (order == null)
            {
                return null;
            }
            StringBuilder sort = new StringBuilder();
            foreach (DataOrder item in order)
            {
                // An order without a field is skipped rather than producing "[]".
                if (item == null || string.IsNullOrEmpty(item.DataField))
                {
                    continue;
                }
                if (sort.Length > 0) sort.Append(", ");
                // For example, orders Name descending then Id ascending give "[Name] DESC, [Id]
                // ASC".
                sort.Append(QuoteField(item.DataField)).Append(item.Desc ? " DESC" : " ASC");
            }
            return sort.ToString();
        }

        protected virtual string GetDataViewFilter(DataTable table)
        {
            return filter == null ? null : BuildFilter(filter);
        }

        private static string BuildFilter(DataFilter filter)
        {
            // When Items is set, it wins and the filter's own field and values are ignored. Each
            // child that yields text is parenthesised and joined with AND, so children A and B
            // give "(A) AND (B)". If every child is empty, the result is "".
            if (filter.Items != null)
            {
                List<string> parts = new List<string>();
                foreach (DataFilter item in filter.Items)
                {
                    string part = item != null ? BuildFilter(item) : null;
                    if (!string.IsNullOrEmpty(part)) parts.Add("(" + part + ")");
                }
                return string.Join(" AND ", parts.ToArray());
            }
            if (filter.FilterType == DataFilterType.Expression)
            {
                // The Value of an Expression filter is used verbatim as RowFilter text, with no
                // quoting.
                return filter.Value;
            }
            if (string.IsNullOrEmpty(filter.DataField))
            {
                // A condition with no field gives null, which a parent filter then drops.
                return null;
            }
            string field = QuoteField(filter.DataField);
            switch (filter.FilterType)
            {
                case DataFilterType.Like:
                    // An empty Like value means no condition. Value "50%" on Name gives "[Name]
                    // LIKE '%50[%]%'", a substring match.
                    return string.IsNullOrEmpty(filter.Value) ? null : field + " LIKE '%" + EscapeLike(filter.Value) + "%'";
                case DataFilterType.Equals:
                    // Equals always yields a condition: a null Value compares with ''.
                    return field + " = " + QuoteValue(filter.Value);
                default:
                    // Any other type is a range whose ends are each optional. Value "1" and Value2
                    // "9" on Qty give "[Qty] >= '1' AND [Qty] <= '9'". Only Value2 gives "[Qty] <=
                    // '9'", and neither gives null.
                    string from = string.IsNullOrEmpty(filter.Value) ? null : field + " >= " + QuoteValue(filter.Value);
                    string to = string.IsNullOrEmpty(filter.Value2) ? null : field + " <= " + QuoteValue(filter.Value2);
                    return from != null && to != null ? from + " AND " + to : from ?? to;
            }
        }

        private static string QuoteField(string field)
        {
            // The field is bracketed so names with spaces or reserved words work, and a "]" inside
            // the name is backslash-escaped.
            return "[" + field.Replace("]", "\\]") + "]";
        }

        private static string QuoteValue(string value)
        {
            // Single quotes are doubled, so O'Neil becomes 'O''Neil'; a null value becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        private static string EscapeLike(string value)
        {
            StringBuilder text = new StringBuilder();
            foreach (char ch in value)
            {
                // The wildcards * and % and the brackets are wrapped in brackets so they match
                // literally, and quotes are doubled as in QuoteValue.
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']') text.Append('[').Append(ch).Append(']');
                else if (ch == '\'') text.Append("''");
                else text.Append(ch);
            }
            return text.ToString();
        }
    }
}
