namespace SelbeRio.Interface
{
    /// <summary>
    /// Turns the stored percentage of good answers into the score shown.
    /// </summary>
    public interface IStarsScoreGeter
    {
        int GetScore(int lastScore);
    }
}
