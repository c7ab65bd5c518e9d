/*
 * Validation attribute, usable more than once per member and not inherited, that holds a length
 * range and creates a LengthValidator with those bounds and the Negated flag.
 */
using Galbenia.Validation.Configuration;
using System;

namespace Galbenia.Web.Validation.Validators
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true, Inherited = false)]
    public sealed class LengthAttribute : ValueValidatorAttribute
    {
        int lowerBound;
        RangeBoundaryType lowerBoundType;
        int upperBound;
        RangeBoundaryType upperBoundType;

        /// <summary>
        /// Gives only an upper bound: the lower bound is 0 marked Ignore and the upper bound is
        /// Inclusive; for example Length(10) gives (0, Ignore, 10, Inclusive).
        /// </summary>
        public LengthAttribute(int upperBound)
            : this(0, RangeBoundaryType.Ignore, upperBound, RangeBoundaryType.Inclusive)
        {
        }

        /// <summary>
        /// Both bounds are Inclusive; for example Length(2, 5) gives (2, Inclusive, 5, Inclusive).
        /// </summary>
        public LengthAttribute(int lowerBound, int upperBound)
            : this(lowerBound, RangeBoundaryType.Inclusive, upperBound, RangeBoundaryType.Inclusive)
        {
        }

        /// <summary>
        /// The bounds are stored without checking that lowerBound is at most upperBound.
        /// </summary>
        public LengthAttribute(int lowerBound, RangeBoundaryType lowerBoundType, int upperBound, RangeBoundaryType upperBoundType)
        {
            this.lowerBound = lowerBound;
            this.lowerBoundType = lowerBoundType;
            this.upperBound = upperBound;
            this.upperBoundType = upperBoundType;
        }

        protected override Validator DoCreateValidator(System.Type targetType)
        {
            return new LengthValidator(lowerBound, lowerBoundType, upperBound, upperBoundType, Negated);
        }
    }
}
