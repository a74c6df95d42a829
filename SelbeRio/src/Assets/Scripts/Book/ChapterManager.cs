/*
 * Serializable data holders for book chapters: BookChapterManager carries a page range and an
 * index, while ChapterDefinition lists a chapter's intro sprites, games, worksheets and
 * documentary, and derives availability flags from those fields.
 */
using SelbeRio.GameUtil;
using UnityEngine;

namespace Assets.Scripts.Book
{
    [System.Serializable]
    public class BookChapterManager
    {
        public int pageStartFrom;
        public int pageEndTo;
        public int pageIndex;
    }
    
    [System.Serializable]
    public class ChapterDefinition
    {
        [SerializeField]
        public int pageIndex;
        public int[] introSpriteIndex;
        public string[] games;
        public string[] workSheets;
        public string documentaryName;

        /// <summary>
        /// True only when documentaryName is neither null nor the empty string.
        /// </summary>
        public bool hasDocumentary
        {
            get { return !string.IsNullOrEmpty(documentaryName); }
        }

        /// <summary>
        /// hasGame and hasWorksheets report true only if at least one entry is non-empty, so an
        /// array holding only empty strings counts as absent.
        /// </summary>
        public bool hasGame
        {
            get { return checkArray(ref games); }
        }

        public bool hasWorksheets
        {
            get { return checkArray(ref workSheets); }
        }

        /// <summary>
        /// false if array is empty or all elements are empty
        /// </summary>
        private bool checkArray(ref string[] array)
        {
            if (array == null) return false;
            if (array.Length == 0) return false;

            // Returns on the first non-null, non-empty element: {"", null, "g1"} gives true, while
            // {"", null} falls through to false.
            foreach (string value in array)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    return true;
                }
            }

            return false;
        }
        
    }
}
