/*
 * Toggles a SpriteRenderer between fullColor and blinkColor on a coroutine while blink is set,
 * waiting blinkDuration seconds between toggles. OnEnable resets the color to fullColor and starts
 * the coroutine once per enable cycle, stopping any earlier one first. OnDisable arms that
 * restart, and OnDestroy ends the loop. When hideAfterDisplay is set and blink is off, Update
 * makes the sprite fully transparent every frame.
 */
using UnityEngine;
using System.Collections;

namespace Games
{

    /// <summary>
    /// A simple blinker class used to blink / fade a text or sprite in a set time interval.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class Blinker : MonoBehaviour
    {
        #region settableVariables
        public Color fullColor = Color.white;
        public Color blinkColor = new Color(1f, 1f, 1f, 0.8f);
        public bool blink;
        public float blinkDuration = 0.3f;
        public bool hideAfterDisplay;

        public SpriteRenderer blinkerRenderer;
        #endregion

        #region privateVariables
        private Coroutine mainRoutine;

        /// <summary>
        /// Loop condition for DoBlinkLogic; only OnDestroy clears it.
        /// </summary>
        private bool blinkerActive = true;

        /// <summary>
        /// Starts true so the first OnEnable launches the coroutine; OnDisable sets it again so the
        /// next enable restarts the loop.
        /// </summary>
        private bool needsReactivation = true;
        #endregion

        #region unityFunctions
        // Use this for initialization
        void Start()
        {
            if (blinkerRenderer == null)
            {
                blinkerRenderer = GetComponent<SpriteRenderer>();
            }
        }

        #endregion
        
        #region logic
        private IEnumerator DoBlinkLogic()
        {
            while (blinkerActive)
            {
                if (blink)
                {
                    // Any color other than fullColor switches to fullColor, so the toggle recovers
                    // when something else has changed the color.
                    if (blinkerRenderer.color == fullColor)
                    {
                        blinkerRenderer.color = blinkColor;
                    }
                    else
                    {
                        blinkerRenderer.color = fullColor;
                    }
                    yield return new WaitForSeconds(blinkDuration);
                }
                else
                {
                    // With blink off, the coroutine idles one frame at a time, so blinking resumes
                    // as soon as the flag is set.
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        public void Update()
        {
            if (hideAfterDisplay && !blink)
            {
                if (blinkerRenderer != null)
                {
                    blinkerRenderer.color = Color.clear;
                }
            }
        }
        #endregion

        #region Boilerplate
        private void OnEnable()
        {
            // OnEnable runs before Start in Unity, so the renderer is also looked up here before
            // it is used.
            if (blinkerRenderer == null)
            {
                blinkerRenderer = GetComponent<SpriteRenderer>();
            }

            if (needsReactivation)
            {
                needsReactivation = false;
                if (mainRoutine != null)
                {
                    StopCoroutine(mainRoutine);
                }

                // Each enable starts from the unblinked color.
                blinkerRenderer.color = fullColor;
                mainRoutine = StartCoroutine(DoBlinkLogic());
            }
        }

        private void OnDisable()
        {
            needsReactivation = true;
        }

        private void OnDestroy()
        {
            blinkerActive = false;
            StopCoroutine(mainRoutine);
        }
        #endregion
    }
}
