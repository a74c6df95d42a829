/*
 * An inclusive integer range check: with min 1 and max 5, both 1 and 5 pass and 6 fails, and min
 * above max lets nothing pass.
 */
namespace SelbeRio.GameUtil
{
    [System.Serializable]
    public class NumberRange
    {
        public enum ComparisonMethod
        {
            /// <summary>min and max are inside the range.</summary>
            EQ,
        }

        public int min;
        public int max;

        public bool verify(int value, ComparisonMethod method)
        {
            return value >= min && value <= max;
        }
    }
}
