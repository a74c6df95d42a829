/*
 * Static holder for the last star score, passed through an exchangeable IStarsScoreGeter before it
 * is read. LastScore can only be read through GetScore.
 */
using UnityEngine;

namespace SelbeRio.Interface
{
    public class StarsScoreHelper
    {
        public static int LastScore
        {
            private get;
            set;
        }
        private static IStarsScoreGeter _iGeter;

        /// <summary>
        /// Created lazily, so when it is null or set to null, the next access uses a new
        /// DefaultStarsScoreGeter.
        /// </summary>
        public static IStarsScoreGeter iGeter
        {
            get
            {
                if (_iGeter == null)
                {
                    _iGeter = new DefaultStarsScoreGeter();
                }
                return _iGeter;
            }

            set
            {
                _iGeter = value;
            }
        }

        public void ResetScoreGeter()
        {
            _iGeter = null;
        }

        /// <summary>
        /// Gets the score based on the iGeter. Use this when you can, since the score will change at some point, and you dont want to update all your code!
        /// </summary>
        /// <returns></returns>
        public static int GetScore()
        {
            return iGeter.GetScore(LastScore);
        }
    }
}
