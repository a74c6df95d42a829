using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace SelbeRio.GameUtil.RandomizerRules
{
    /// <summary>
    /// Gives no value again before every other value of the range came once.
    /// </summary>
    public class SemiRandom : Randomizer
    {
        private readonly List<int> left = new List<int>();

        public SemiRandom(int min, int max, bool neverSameAsLast) : base(min, max, neverSameAsLast)
        {
        }

        protected override int Draw()
        {
            if (left.Count == 0)
            {
                for (int i = min; i <= max; i++)
                {
                    left.Add(i);
                }
            }
            int value = left[Random.Range(0, left.Count)];
            left.Remove(value);
            return value;
        }
    }
}
