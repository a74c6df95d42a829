namespace SelbeRio.Interface
{
    /// <summary>
    /// The movie the "VideoPlayer" scene plays, the scene that follows it and the one it goes back to.
    /// </summary>
    public class MovieConfig
    {
        public enum MovieType
        {
            NORMAL,
        }

        public static MovieConfig current;

        public string movieName;
        public string nextScene;
        public string previousScene;
        public MovieType type;
        /// <summary>
        /// The player scene's switches, in the order Create takes them.
        /// </summary>
        public bool[] options;

        public static MovieConfig Create(string movieName, string nextScene, string previousScene)
        {
            return Create(movieName, nextScene, previousScene, true, true, false, false, false, MovieType.NORMAL, false);
        }

        public static MovieConfig Create(string movieName, string nextScene, string previousScene, bool option1, bool option2,
            bool option3, bool option4, bool option5, MovieType type, bool option6)
        {
            current = new MovieConfig
            {
                movieName = movieName,
                nextScene = nextScene,
                previousScene = previousScene,
                type = type,
                options = new[] { option1, option2, option3, option4, option5, option6 },
            };
            return current;
        }
    }
}
