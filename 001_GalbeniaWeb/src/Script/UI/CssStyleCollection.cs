/*
 * Builds an element's inline style text from named CSS properties. The indexer is the one store
 * for properties, and typed members such as Width, Margin and Float read and write through it,
 * turning pixel numbers into units on the way in and back into numbers on the way out. Visible and
 * Hidden are kept outside the list and only become display:none and visibility:hidden when Value
 * builds the text. Value assembles the text on every read, so nothing is cached between changes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// A control's inline style: properties in the order first set, then display/visibility, then
    /// AdditionalValue as given.
    /// </summary>
    public class CssStyleCollection
    {
        /// <summary>
        /// A list keeps first-set order for Value; IndexOf matches names case-insensitively, so
        /// "Width" and "width" are one entry.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
        private bool visible = true;
        private bool hidden;

        /// <summary>
        /// A null or empty value removes the property.
        /// </summary>
        public string this[string name]
        {
            get
            {
                int i = IndexOf(name);
                return i < 0 ? null : items[i].Value;
            }
            set
            {
                int i = IndexOf(name);
                // An empty value clears, so setters can pass null to drop a property; clearing an
                // absent one does nothing.
                if (string.IsNullOrEmpty(value))
                {
                    if (i >= 0) items.RemoveAt(i);
                }
                else if (i >= 0)
                {
                    // Replacing in place keeps the original position, but the key takes the
                    // spelling of the new name.
                    items[i] = new KeyValuePair<string, string>(name, value);
                }
                else
                {
                    items.Add(new KeyValuePair<string, string>(name, value));
                }
            }
        }

        private int IndexOf(string name)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (string.Equals(items[i].Key, name, System.StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Resets to the freshly constructed state, so Value reads null afterwards.
        /// </summary>
        public void Clear()
        {
            items.Clear();
            visible = true;
            hidden = false;
            AdditionalValue = null;
        }

        /// <summary>In pixels; 0 removes it, and a percent width reads as 0.</summary>
        public int Width
        {
            get { return GetPixels("width"); }
            // Example: 120 gives "120px", while 0 or a negative width removes the property.
            set { this["width"] = value > 0 ? value + "px" : null; }
        }

        public int Height
        {
            get { return GetPixels("height"); }
            set { this["height"] = value > 0 ? value + "px" : null; }
        }

        /// <summary>A plain number is taken as pixels; "50%" and other units are kept.</summary>
        public string WidthWithUnit
        {
            get { return this["width"]; }
            set { this["width"] = WithUnit(value); }
        }

        public string HeightWithUnit
        {
            get { return this["height"]; }
            set { this["height"] = WithUnit(value); }
        }

        public int Left
        {
            get { return GetPixels("left"); }
            // Unlike Width, zero and negatives are written, for example -5 gives "-5px".
            set { this["left"] = value.ToString(CultureInfo.InvariantCulture) + "px"; }
        }

        public string Position
        {
            get { return this["position"]; }
            set { this["position"] = value; }
        }

        public string Cursor
        {
            get { return this["cursor"]; }
            set { this["cursor"] = value; }
        }

        public string Margin
        {
            get { return this["margin"]; }
            set { this["margin"] = WithUnit(value); }
        }

        public string Overflow
        {
            get { return this["overflow"]; }
            set { this["overflow"] = value; }
        }

        public FloatPosition Float
        {
            get
            {
                string value = this["float"];
                // Only the exact lowercase "left" or "right" map, so "LEFT" set through the
                // indexer reads as None.
                return value == "left" ? FloatPosition.Left : value == "right" ? FloatPosition.Right : FloatPosition.None;
            }
            set { this["float"] = value == FloatPosition.None ? null : value.ToString().ToLowerInvariant(); }
        }

        /// <summary>false writes display:none.</summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>true writes visibility:hidden (the element keeps its space).</summary>
        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        /// <summary>Style text appended as it is.</summary>
        public string AdditionalValue { get; set; }

        /// <summary>The style attribute's text; null when there is nothing to write.</summary>
        public string Value
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var item in items)
                {
                    sb.Append(item.Key).Append(':').Append(item.Value).Append(';');
                }
                if (!visible) sb.Append("display:none;");
                if (hidden) sb.Append("visibility:hidden;");
                if (!string.IsNullOrEmpty(AdditionalValue)) sb.Append(AdditionalValue);
                return sb.Length == 0 ? null : sb.ToString();
            }
        }

        private int GetPixels(string name)
        {
            string value = this[name];
            // Percent values and unset properties both read 0, so 0 does not show that the
            // property is absent.
            if (value == null || value.EndsWith("%")) return 0;
            int result;
            // "12px" gives 12; text such as "2em" or "auto" fails to parse and leaves result at 0.
            int.TryParse(value.Replace("px", "").Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out result);
            return result;
        }

        private static string WithUnit(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            value = value.Trim();
            int n;
            // Examples: "120" gives "120px", "0" stays "0", and "50%", "1em" or "10 5" stay as
            // given; null or "" gives null, which removes the property.
            return int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n) && n != 0 ? value + "px" : value;
        }
    }
}
