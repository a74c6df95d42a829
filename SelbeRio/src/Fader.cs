/*
 * Pulses a SpriteRenderer's alpha and keeps a single instance in the scene. While the state is
 * ACTIVE, Update starts Fade whenever no fade is running, so the sprite swings between its
 * starting color and a transparent copy, one direction per fadeTime. INACTIVE stops the fade and
 * holds the sprite transparent.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
public class Fader : MonoBehaviour
{
    public enum FaderState { ACTIVE, INACTIVE }

    public float fadeTime = 1.0f;
    Color solidColor;
    Color fadedColor;
    bool fading = false;
    bool faded = false;
    Renderer myRenderer;

    [SerializeField]
    [ReadOnly]
    private FaderState currentState;

    public FaderState CurrentState
    {
        get
        {
            return currentState;
        }
    }
    public static Fader Instance { private set; get; }

    private void Awake()
    {
        // A later copy destroys its whole GameObject, so the first instance stays as Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        myRenderer = GetComponent<Renderer>();
        solidColor = myRenderer.material.color;
        fadedColor = new Color(solidColor.r, solidColor.g, solidColor.b, 0.0f);
    }

    void Update()
    {
        // Stopping here does not reset faded, so the next ACTIVE period starts from whichever end
        // the last finished fade reached.
        if (currentState == FaderState.INACTIVE)
        {
            StopAllCoroutines();
            fading = false;
            myRenderer.material.color = fadedColor;
        }
        else if (!fading)
            StartCoroutine(Fade());
        return;
    }

    IEnumerator Fade()
    {
        fading = true;
        Color fromColor = faded ? fadedColor : solidColor;
        Color toColor = faded ? solidColor : fadedColor;
        // With fadeTime 0 or less the loop body never runs, and each frame just flips faded.
        for (float t = 0.0f; t < fadeTime; t += Time.deltaTime)
        {
            myRenderer.material.color = Color.Lerp(fromColor, toColor, t / fadeTime);
            yield return null;
        }
        fading = false;
        faded = !faded;
    }

    public void SetPosition(Transform targetPos)
    {
        transform.position = targetPos.position;
    }

    public void SetFaderState(FaderState state)
    {
        currentState = state;
    }
}
