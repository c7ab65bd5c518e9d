/*
 * Editable data controls rendered as an input element with the Edit CSS class. DataTextEdit adds
 * focusText and a change handler after the base has run InitScript. DataNumberEdit extends
 * InitScript to send its number type, value, precision, scale and bounds, falling back to Settings
 * for precision and scale left unset. For PositiveInt the precision is derived from the maximum
 * value.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    public class DataTextEdit : DataControl
    {
        private string _onChange;
        private bool _focusText;

        public string OnChange { get { return _onChange; } set { _onChange = value; } }
        public bool FocusText { get { return _focusText; } set { _focusText = value; } }

        protected override string GetScriptTypeName()  
        {   
            return "DataTextEdit";
        }

        protected override string GetCssClass()  
        {   
            return "Edit";
        }

        /// <summary>
        /// base.RegisterInitScript calls InitScript, so in DataNumberEdit the number properties go
        /// out before focusText and the change handler.
        /// </summary>
        public override void RegisterInitScript( HtmlTextWriter writer )
        {
            base.RegisterInitScript( writer );
            AddScriptProperty( "focusText", _focusText );
            AddScriptEvent( "change", OnChange );
        }
        protected override void BeginRender( HtmlTextWriter writer )
        {
            writer.WriteBeginInput();
        }

        protected override void EndRender( HtmlTextWriter writer )
        {
            base.EndRender( writer );
            writer.WriteEndTag(); // end of input
        }
    }

    public class DataNumberEdit : DataTextEdit
    {
        private NumberType _numberType;
        private int decimalDigits;
        private int decimalPrecision;
        /// <summary>
        /// -1 means unset, and DecimalScale then falls back to Settings.DecimalScale; an explicit 0
        /// is kept as 0.
        /// </summary>
        private int decimalScale = -1;
        /// <summary>
        /// -1 marks "no value", so a Value of exactly -1 is never sent.
        /// </summary>
        private decimal value = -1;
        /// <summary>
        /// The extreme decimal values mark an unset bound, which InitScript then does not send.
        /// </summary>
        private decimal minValue = decimal.MinValue;
        private decimal maxValue = decimal.MaxValue;

        protected override string GetScriptTypeName()  
        {   
            return "DataNumberEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("numberType", NumberType );
            AddScriptProperty( "decimalDigits", decimalDigits, 0 );

            if ( value != -1 )
            {
                AddScriptProperty( "value", this.value );
            }
            // The default maxValue is decimal.MaxValue, not -1, so this branch runs for every
            // PositiveInt edit unless MaxValue was set to -1.
            if ( maxValue != -1 && NumberType == NumberType.PositiveInt )
            {
                // 将最大整数上限作为小数位精度
                maxValue = Math.Round(maxValue);
                // Example: MaxValue 999.6 rounds to 1000, giving DecimalPrecision 4 and
                // DecimalScale 0, and the rounded 1000 is kept in maxValue and sent later. Left
                // unset, decimal.MaxValue has 29 digits, so precision becomes 29 and no maxValue
                // is sent.
                DecimalPrecision = maxValue.ToString().Length;
                // 整数： 小数位为0
                DecimalScale = 0;
            }

            // Read through the property, so a stored value of 0 or less yields
            // Settings.DecimalPrecision.
            int precision = DecimalPrecision;
            // Precision and scale are sent only when precision is positive. Scale is sent only
            // when above 0, after checking it does not exceed precision; for example, precision 4
            // with scale 6 throws InvalidOperationException.
            if (precision > 0)
            {
                // 事先计算产生的decimalPrecision
                AddScriptProperty( "decimalPrecision", precision, 0 );

                int scale = DecimalScale;
                if ( scale > 0 )
                {
                    // 整数精度必须大于等于小数精度            
                    if ( precision < scale )
                        throw new InvalidOperationException( "DecimalPrecision 应大于 DecimalScale" );

                    AddScriptProperty("decimalScale", scale, 0 );
                }
            }
            
            if (minValue != decimal.MinValue)
            {
                AddScriptProperty("minValue", minValue);
            }
            if (maxValue != decimal.MaxValue)
            {
                AddScriptProperty("maxValue", maxValue);
            }
        }

        public NumberType NumberType { get { return _numberType; } set { _numberType = value; } }
        public decimal Value { get { return value; } set { this.value = value; } }

        // 整数位精度
        public int DecimalDigits { get { return decimalDigits; } set { decimalDigits = value; } }
        /// <summary>
        /// 小数精度（小数位数+整数位数）
        /// </summary>
        public int DecimalPrecision
        {
            get
            {
                // 0 or negative counts as unset here, unlike scale, where only negatives do.
                if ( decimalPrecision <= 0 ) return Settings.DecimalPrecision;
                return decimalPrecision;
            }
            set { decimalPrecision = value; }
        }
        public int DecimalScale
        {
            get
            {
                if ( decimalScale < 0 ) return Settings.DecimalScale;
                return decimalScale;
            }
            set { decimalScale = value; }
        }

        public decimal MinValue { get { return minValue; } set { minValue = value; } }
        public decimal MaxValue { get { return maxValue; } set { maxValue = value; } }
    }
}
