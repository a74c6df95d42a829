/*
 * Drives a chapter selection screen. Start activates the capitol chosen by
 * ActionList.currentChapterIndex, sorts its child Elements into game and lesson lists, and hooks
 * mouse handlers to them and to the back and play buttons. Assigning ActiveELement moves the
 * indicator over the chosen element. SelectActive picks the first element from the chapter's
 * current action and can step past non-visual actions. Play, or a double click, either processes a
 * documentary action directly or stores the element's names and loads the Intro level.
 */
using System.Collections.Generic;
using UnityEngine;
using SelbeRio.Interface.CapitolInterface;
using SelbeRio.Interface.InterfacePlayList;
using SelbeRio.Interface.Navigation;
using SelbeRio.Events;
using SelbeRio.Sound;

namespace Interface
{
    public class CapitolInterface_Clasa2 : MonoBehaviour
    {
        //UI
        public GameObject backButton;
        public Indicator indicator;
        public GameObject playButton;

        /// <summary>
        /// Indexed by ActionList.currentChapterIndex; only direct children that carry an Element
        /// become selectable.
        /// </summary>
        public GameObject[] capitols;

        private Element _activeElement;

        /// <summary>
        /// Controls if an element should be skipped if it was a none visual action element.
        /// </summary>
        public bool skipNoneVisual = false;

        /// <summary>
        /// Values must be non-null, since the setter calls JumpTo, which reads the element's
        /// transform.
        /// </summary>
        public Element ActiveELement
        {
            get { return _activeElement; }
            set
            {
                _activeElement = value;
                JumpTo();
            }
        }

        // Use this for initialization
        void Start()
        {
            GameObject active;
            // Index -1 is accepted only when running in the editor, where the first capitol is
            // shown.
            if (ActionList.currentChapterIndex == -1 && Application.isEditor)
            {
                active = capitols[0];
            }
            else
            {
                active = capitols[ActionList.currentChapterIndex];
            }
            active.SetActive(true);

            #region elements
            foreach (Transform child in active.transform)
            {
                Element element = child.gameObject.GetComponent<Element>();

                if (element != null)
                {
                    if (element.type == CapElementType.GAME)
                    {
                        gameElements.Add(element);
                    }
                    else
                    {
                        lessonElements.Add(element);
                    }

                    // Double clicks are enabled so that doElementClick can start play on
                    // DOUBLE_CLICK.
                    MouseEventSystem mouseController = element.gameObject.GetOrAddComponent<MouseEventSystem>();
                    mouseController.hasDoubleClick = true;
                    mouseController.MouseEvent += doElementClick;
                }
            }
            #endregion

            SoundManager.getInstance().addSounds(capitolInterfaceSounds, SoundManager.getInstance().getLayerByName("VOICE"));
            // Must run after the element lists are filled, because SelectActive matches against
            // them.
            SelectActive();

            #region buttonHandling
            var backController = backButton.GetOrAddComponent<MouseEventSystem>();
            backController.MouseEvent += handleGoBack;

            var playController = playButton.GetOrAddComponent<MouseEventSystem>();
            playController.MouseEvent += handlePlay;
            #endregion

        }

        private void SelectActive()
        {
            // Falls back to the action just before currentIndex when there is no current action.
            var selected = ActionList.currentChapter.CurrentAction;
            if (selected == null)
            {
                selected = ActionList.currentChapter.getActionAt(ActionList.currentChapter.currentIndex - 1);
            }

            if (selected == null)
            {
                // With no action at all, the first lesson element is chosen, which requires at
                // least one lesson element.
                ActiveELement = lessonElements[0];
                return;
            }

            if (selected.subType == ActionSubType.NON_VISUAL && skipNoneVisual)
            {
                var done = false;
                // Advances with NextAction and re-reads the action before currentIndex until a
                // visual one appears; if NextAction returns false, the method returns with no
                // selection.
                while (selected.subType == ActionSubType.NON_VISUAL && !done)
                {
                    done = !ActionList.currentChapter.NextAction();
                    if (!done)
                        selected = ActionList.currentChapter.getActionAt(ActionList.currentChapter.currentIndex - 1);
                    else
                        return;
                }
            }

            // Lesson elements are checked before game elements, so a name that matches both
            // selects the lesson.
            foreach (var el in lessonElements)
            {
                if (el.isSameElementMetadata(selected.parseName()))
                {
                    ActiveELement = el;
                    return;
                }
            }

            foreach (var el in gameElements)
            {
                if (el.isSameElementMetadata(selected.parseName()))
                {
                    ActiveELement = el;
                    return;
                }
            }
        }

        private void handleGoBack(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
                Navigator.getInstance().LoadLevel("Interface");
        }

        /// <summary>
        /// Overide for specialized chapter
        /// </summary>
        /// <param name="target"></param>
        /// <param name="type"></param>
        protected virtual void handlePlay(GameObject target, MouseEventType type)
        {
            // Nothing is marked when the non-visual skip ended the chapter or no element matched.
            if (type == MouseEventType.CLICK && ActiveELement != null)
            {
                // Documentary play, go fullscreen.
                if (ActiveELement.name.Contains("doc"))
                {
                    ActionList.currentChapter.setCurrentActionFromElement(ActiveELement);
                    ActionList.currentChapter.ProccessAction(false);
                }
                else
                {
                    ActionList.currentChapter.setCurrentActionFromElement(ActiveELement);

                    // Derives the intro image name by replacement: "cap1game2" becomes "c1game2",
                    // then "c1i2".
                    CapitolInterface_Data.imageName = ActiveELement.name.Replace("cap", "c").Replace("game", "i");
                    CapitolInterface_Data.fullName = ActiveELement.name;
                    PlayerPrefs.SetString("Intro", CapitolInterface_Data.imageName);
                    PlayerPrefs.SetString("Game", CapitolInterface_Data.fullName);
                    Navigator.getInstance().LoadLevel("Intro");
                }
            }
        }

        /// <summary>
        /// A click only selects the element. A double click is forwarded to handlePlay as CLICK so
        /// that its type check passes, and it plays whatever ActiveELement currently holds.
        /// </summary>
        private void doElementClick(GameObject targetObject, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                ActiveELement = targetObject.GetComponent<Element>();
            }

            if (type == MouseEventType.DOUBLE_CLICK)
                handlePlay(targetObject, MouseEventType.CLICK);  
        }

        private void JumpTo()
        {
            // Only x and y are copied, so the indicator's z becomes 0.
            var jump = new Vector3(ActiveELement.transform.position.x, ActiveELement.transform.position.y);
            indicator.gameObject.transform.position = jump;
            indicator.UpdateIndicator(ActiveELement);
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Filled once in Start and read by SelectActive.
        /// </summary>
        private List<Element> lessonElements = new List<Element>();
        private List<Element> gameElements = new List<Element>();

        public AudioClip[] capitolInterfaceSounds;
    }
}
