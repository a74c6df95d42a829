using System.IO;

namespace SelbeRio.Interface.InterfacePlayList
{
    /// <summary>
    /// One step of a chapter: a movie ("cap1doc1.mp4") or an element's name ("cap1game1").
    /// </summary>
    public class PlayListAction
    {
        public string name;
        public ActionSubType subType;

        /// <summary>
        /// The name without its extension, as the chapter screen names its elements.
        /// </summary>
        public string parseName()
        {
            return Path.GetFileNameWithoutExtension(name);
        }
    }
}
