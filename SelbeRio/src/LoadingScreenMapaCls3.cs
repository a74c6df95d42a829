/*
 * Covers a scene change with sprites that fade in and out and survive the load. startFadeIn blocks
 * mouse events and tweens every sprite to opaque white, firing FadeDone with 1 when the background
 * tween ends. startFadeOut waits for the given load to finish, tweens back to transparent, fires
 * FadeDone with 0, restores mouse capture outside the "Interface" scene and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using SelbeRio.Events;
using SelbeRio.Interface;
using SelbeRio.Interface.Navigation;

public class LoadingScreenMapaCls3 : MonoBehaviour,ILoadingScreen
{
    public SpriteRenderer bg;
    public SpriteRenderer[] characters;
    public GameObject animObject;
    public float duration = 0.5f;
    private void Awake()
    {
        
        // Every sprite starts fully transparent, so the fade in begins from nothing.
        Color tempColor = Color.white;
        tempColor.a = 0.0f;
        foreach (SpriteRenderer character in characters)
        {

            character.color = tempColor;
        }
        bg.color = tempColor;
        if (animObject != null)
        {
            animObject.GetComponent<SpriteRenderer>().color = tempColor;
        }
        // The object is kept across scene loads because it must stay on screen while the next
        // scene loads; it destroys itself after the fade out.
        DontDestroyOnLoad(this.gameObject);

    }
    public float getDuration()
    {
        return this.duration;
    }
    public event UnityAction<ILoadingScreen, int> FadeDone;
    public void startFadeIn()
    {
        if (MouseEventProccessor.Instance != null)
        {
            MouseEventProccessor.Instance.captureEvents = false;
        }
        SetColor(Color.white);

        
    }
    
    public void startFadeOut(AsyncOperation op)
    {
        StartCoroutine(FadeOut(op));
    }
    IEnumerator FadeOut(AsyncOperation currentOp)
    {
        // Polls once per frame until the load reports that it is done.
        while(!currentOp.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        Color tempColor = Color.white;
        tempColor.a = 0.0f;
        SetColor(tempColor);
    }
    void SetColor(Color color)
    {
        foreach (SpriteRenderer character in characters)
        {

            character.DOColor(color, duration).SetEase(Ease.Linear);
        }
         if (animObject != null)
        {
            animObject.GetComponent<SpriteRenderer>().DOColor(color, duration).SetEase(Ease.Linear);
        }
        // Exactly white takes the fade-in branch; any other color is treated as the fade out.
        if(color==Color.white)
        {
            // Only the background tween carries the callback; the other tweens share its duration
            // and ease.
            bg.DOColor(color, duration).SetEase(Ease.Linear).OnComplete(()=> {
                if(FadeDone!=null)
                {
                    FadeDone.Invoke(this, 1);
                }
            });
        }
        else
        {
            bg.DOColor(color, duration).SetEase(Ease.Linear).OnComplete(()=> {
                if(MouseEventProccessor.Instance!=null)
                {
                    // In the "Interface" scene, mouse capture stays off after the fade out.
                    if(SceneManager.GetActiveScene().name!="Interface")
                    MouseEventProccessor.Instance.captureEvents = true;
                }
                if(FadeDone!=null)
                {
                    FadeDone.Invoke(this, 0);
                }
                Destroy(this.gameObject);
            });
        }
        
    }
    public void forceVisible(bool visible)
    {

        // Snaps colors at once with no tween, covering this object and its active children.
        SpriteRenderer[] renderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        if (visible)
        {
            foreach (SpriteRenderer rend in renderers)
            {
                rend.color = Color.white;
            }
        }
        else
        {
            Color tempColor = Color.white;
            tempColor.a = 0.0f;
            foreach (SpriteRenderer rend in renderers)
            {
                rend.color = tempColor;
            }
        }
    }
    public void Update()
    {
        // Follows the main camera in x and y with z fixed at 0, so the screen stays in view
        // wherever the camera moves.
        this.transform.position=new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,0);
    }

    public void ShowLoadingText()
    {
    }
}
