using System;
using System.Collections.Generic;
using SelbeRio.Interface.CapitolInterface;
using SelbeRio.Interface.Navigation;
using UnityEngine;

namespace SelbeRio.Interface.InterfacePlayList
{
    /// <summary>
    /// A chapter's actions from the Resources "PlayList/cap&lt;chapter&gt;" file, one "&lt;subType&gt; &lt;name&gt;" a line.
    /// </summary>
    public class ActionList
    {
        private static int chapterIndex = -1;
        private static ActionList chapter;

        /// <summary>
        /// The chapter chosen in the main menu, -1 for none; choosing one starts its actions anew.
        /// </summary>
        public static int currentChapterIndex
        {
            get { return chapterIndex; }
            set
            {
                chapterIndex = value;
                chapter = null;
            }
        }

        /// <summary>
        /// The chosen chapter's actions, kept across scenes; with none chosen, the first chapter's.
        /// </summary>
        public static ActionList currentChapter
        {
            get
            {
                if (chapter == null)
                {
                    chapter = new ActionList(Mathf.Max(chapterIndex, 0) + 1);
                }
                return chapter;
            }
        }

        /// <summary>
        /// One past the current action: 0 before any, so the current action sits at currentIndex - 1.
        /// </summary>
        public int currentIndex;
        private readonly List<PlayListAction> actions = new List<PlayListAction>();

        private ActionList(int chapterNumber)
        {
            TextAsset data = Resources.Load<TextAsset>("PlayList/cap" + chapterNumber);
            if (data == null)
            {
                return;
            }
            foreach (string line in data.text.Split('\n'))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    actions.Add(new PlayListAction { subType = (ActionSubType)Enum.Parse(typeof(ActionSubType), parts[0]), name = parts[1] });
                }
            }
        }

        public PlayListAction CurrentAction
        {
            get { return getActionAt(currentIndex - 1); }
        }

        /// <summary>
        /// Null outside the list.
        /// </summary>
        public PlayListAction getActionAt(int index)
        {
            return index >= 0 && index < actions.Count ? actions[index] : null;
        }

        /// <summary>
        /// Moves on to the next action, which becomes CurrentAction; false past the last one.
        /// </summary>
        public bool NextAction()
        {
            if (currentIndex >= actions.Count)
            {
                return false;
            }
            currentIndex++;
            return true;
        }

        public void setCurrentActionFromElement(Element element)
        {
            int index = actions.FindIndex(action => element.isSameElementMetadata(action.parseName()));
            if (index >= 0)
            {
                currentIndex = index + 1;
            }
        }

        /// <summary>
        /// Plays the current action if it is a movie, in the "VideoPlayer" scene, which then returns to the
        /// chapter screen; with advance the chapter moves on to the next action.
        /// </summary>
        public void ProccessAction(bool advance)
        {
            PlayListAction action = CurrentAction;
            if (action == null || !action.name.EndsWith(".mp4"))
            {
                return;
            }
            if (advance)
            {
                NextAction();
            }
            MovieConfig.Create(action.name, "Interface_Capitol", "Interface_Capitol");
            Navigator.getInstance().LoadLevel("VideoPlayer");
        }
    }
}
