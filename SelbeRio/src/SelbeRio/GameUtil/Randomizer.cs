using System;
using System.Collections;
using Random = UnityEngine.Random;

namespace SelbeRio.GameUtil
{
    /// <summary>
    /// Random ints in [min, max], or random indexes of a list.
    /// </summary>
    public class Randomizer
    {
        protected readonly int min;
        protected readonly int max;
        private readonly bool neverSameAsLast;
        private int? last;

        public Randomizer(int min, int max, bool neverSameAsLast)
        {
            this.min = min;
            this.max = max;
            this.neverSameAsLast = neverSameAsLast;
        }

        public Randomizer(ICollection values, bool neverSameAsLast) : this(0, values.Count - 1, neverSameAsLast)
        {
        }

        /// <summary>
        /// Creates a randomizer that draws by the rule T, a Randomizer subclass.
        /// </summary>
        public static Randomizer CreateRandomizer<T>(int min, int max, bool neverSameAsLast) where T : Randomizer
        {
            return (T)Activator.CreateInstance(typeof(T), min, max, neverSameAsLast);
        }

        public static Randomizer CreateRandomizer<T>(ICollection values, bool neverSameAsLast) where T : Randomizer
        {
            return CreateRandomizer<T>(0, values.Count - 1, neverSameAsLast);
        }

        /// <summary>
        /// With notSameAsLast (or neverSameAsLast) the previous value is not given twice in a row.
        /// </summary>
        public int getRandom(bool notSameAsLast)
        {
            int value = Draw();
            while ((notSameAsLast || neverSameAsLast) && min < max && value == last)
            {
                value = Draw();
            }
            last = value;
            return value;
        }

        protected virtual int Draw()
        {
            return Random.Range(min, max + 1);
        }
    }
}
