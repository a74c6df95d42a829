/// <summary>
/// Holds one static score, LastScore, which starts at -1.
/// </summary>
public class Clasa2ScoreHolder {

    public static int LastScore = -1;
}
