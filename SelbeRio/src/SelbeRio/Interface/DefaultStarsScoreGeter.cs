namespace SelbeRio.Interface
{
    /// <summary>
    /// The score is the percentage itself.
    /// </summary>
    public class DefaultStarsScoreGeter : IStarsScoreGeter
    {
        public int GetScore(int lastScore)
        {
            return lastScore;
        }
    }
}
