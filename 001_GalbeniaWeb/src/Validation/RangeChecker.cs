/*
 * Tests an IComparable against a lower and an upper bound, each of which is ignored, inclusive or
 * exclusive. Both bound checks must pass. Compare converts a bound to the target's runtime type
 * before comparing.
 */
using System;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 检查值是否在范围内
    /// </summary>
    public class RangeChecker
    {
        public RangeChecker(IComparable lowerBound, RangeBoundaryType lowerBoundType, IComparable upperBound, RangeBoundaryType upperBoundType)
        {
            LowerBound = lowerBound;
            LowerBoundType = lowerBoundType;
            UpperBound = upperBound;
            UpperBoundType = upperBoundType;
        }

        public IComparable LowerBound { get; private set; }

        public RangeBoundaryType LowerBoundType { get; private set; }

        public IComparable UpperBound { get; private set; }

        public RangeBoundaryType UpperBoundType { get; private set; }

        public bool IsInRange(IComparable target)
        {
            if (LowerBoundType != RangeBoundaryType.Ignore)
            {
                int c = Compare(target, LowerBound);
                // Exclusive rejects equality: with a lower bound of 0, Exclusive fails a target of
                // 0, while Inclusive passes it.
                if (c < 0 || (c == 0 && LowerBoundType == RangeBoundaryType.Exclusive))
                {
                    return false;
                }
            }
            // An Ignore bound lets any value through on that side.
            if (UpperBoundType != RangeBoundaryType.Ignore)
            {
                int c = Compare(target, UpperBound);
                if (c > 0 || (c == 0 && UpperBoundType == RangeBoundaryType.Exclusive))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A bound of another type (an int bound against a decimal value) is converted first.
        /// </summary>
        private static int Compare(IComparable target, IComparable bound)
        {
            if (bound != null && target != null && bound.GetType() != target.GetType())
            {
                // A bound of int 10 against a target of 10.5m compares 10m with 10.5m; a bound
                // that can't be converted makes Convert.ChangeType throw.
                bound = (IComparable)Convert.ChangeType(bound, target.GetType(), System.Globalization.CultureInfo.InvariantCulture);
            }
            return target.CompareTo(bound);
        }
    }
}
