using System;
using Galbenia.Validation.Configuration;
using Galbenia.Utility;

namespace Galbenia.Web.Validation.Validators
{
    /// <summary>
    /// Specifies that the value should be not greater than specified upper bound.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class MaxLengthAttribute : ValueValidatorAttribute
    {
        int upperBound;
        RangeBoundaryType upperBoundType;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxLengthAttribute"/> class. 
        /// The upper bound is default set to inclusive.
        /// </summary>
        /// <param name="upperBound">The upper bound of the range.</param>
        public MaxLengthAttribute(int upperBound)
            : this(upperBound, RangeBoundaryType.Inclusive)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxLengthAttribute"/> class.
        /// </summary>
        /// <param name="boundType">The type of the range bounds.</param>
        /// <param name="upperBound">The upper bound of the range.</param>
        /// <param name="upperBoundType">The type of the upper bound.</param>
        public MaxLengthAttribute(Type boundType, string upperBound, RangeBoundaryType upperBoundType)
            : this((int)RangeAttribute.ConvertBound(boundType, upperBound, "upperBound"),
                        upperBoundType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxLengthAttribute"/> class.
        /// </summary>
        /// <param name="upperBound">The upper bound of the range.</param>
        /// <param name="upperBoundType">The type of the upper bound.</param>
        public MaxLengthAttribute(int upperBound, RangeBoundaryType upperBoundType)
        {
            // Only the upper bound is checked. The lower bound is null with Ignore.
            ValidatorArgumentsValidatorHelper.ValidateRangeValidator(upperBound, upperBoundType, null, RangeBoundaryType.Ignore);

            this.upperBound = upperBound;
            this.upperBoundType = upperBoundType;
        }

        /// <summary>
        /// Creates the <see cref="MaxLengthValidator"/> described by the attribute object.
        /// </summary>
        /// <param name="targetType">The type of the object that will be validated by the validator.</param>
        /// <returns>The created <see cref="MaxLengthValidator"/>.</returns>
        protected override Validator DoCreateValidator(Type targetType)
        {
            return new MaxLengthValidator(upperBound, upperBoundType, Negated);
        }

        /// <summary>
        /// Gets the upper bound.
        /// </summary>
        internal IComparable UpperBound
        {
            // Boxed as int when compared through IComparable.
            get { return upperBound; }
        }

        /// <summary>
        /// Gets the type of the upper bound.
        /// </summary>
        internal RangeBoundaryType UpperBoundType
        {
            get { return upperBoundType; }
        }

        protected override string GetScriptTypeName()
        {
            return "MaxLengthValidator";
        }

        protected override void InitScript()
        {
            this.AddScriptProperty("upperBound", upperBound);
            // The bound type is sent only when it is not Ignore.
            this.AddScriptProperty("upperBoundType", upperBoundType, RangeBoundaryType.Ignore);

        }
    }
}
