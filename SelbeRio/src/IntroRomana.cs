/*
 * Shows a series of intro images that can be paged through, then starts a game. On Start it wires
 * the three buttons, loads the base sprite named by the Intro preference and its numbered
 * follow-ups, and shows the first one. Update hides an arrow at either end of the series. Continue
 * loads the scene named by the Game preference.
 */
using System.Collections.Generic;
using System.Resources;
using SelbeRio.Events;
using SelbeRio.Interface.Navigation;
using UnityEngine;

public class IntroRomana : MonoBehaviour {
    
    [SerializeField] private SpriteRenderer introRenderer;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject leftButton;
    [SerializeField] private GameObject rightButton;

    [SerializeField] private Sprite[] introSprites;
    private int introSpriteIndex = 0;
    
    void Start() { 
        continueButton.AddComponent<MouseEventSystem>().MouseEvent += OnContinue;
        leftButton.AddComponent<MouseEventSystem>().MouseEvent += OnLeft;
        rightButton.AddComponent<MouseEventSystem>().MouseEvent += OnRight;
        
        introSprites = LoadSprites();
        
        LoadIntro();
    }

    void Update() {
        if (introSprites.Length == 0) {
            return;
        }
        
        // The arrows show only with two or more pages: with three pages, index 0 shows only the
        // right arrow and index 2 only the left.
        leftButton.gameObject.SetActive(introSpriteIndex > 0 && introSprites.Length > 1);
        rightButton.gameObject.SetActive(introSpriteIndex < introSprites.Length - 1 && introSprites.Length > 1);
    }

    private void OnRight(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            introSpriteIndex++;
            // Clamp keeps the index on the last page if a click arrives before Update hides the
            // arrow.
            introSpriteIndex = Mathf.Clamp(introSpriteIndex, 0, introSprites.Length - 1);
            introRenderer.sprite = introSprites[introSpriteIndex];
        }
    }

    private void OnLeft(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            introSpriteIndex--;
            introSpriteIndex = Mathf.Clamp(introSpriteIndex, 0, introSprites.Length - 1);
            introRenderer.sprite = introSprites[introSpriteIndex];
        }
    }

    private void OnContinue(GameObject target, MouseEventType type) {
        if (type == MouseEventType.CLICK) {
            Navigator.getInstance().LoadLevel(PlayerPrefs.GetString("Game", "cap1game1"));
        }
    }

    private Sprite[] LoadSprites() {
        List<Sprite> sprites = new List<Sprite>();
        // Defaults apply when no preference was saved.
        string introSpriteName = PlayerPrefs.GetString("Intro", "c1i1");
        Sprite firstSprite = Resources.Load<Sprite>("Intro/" + introSpriteName);
        // A missing base sprite is skipped, but its numbered follow-ups are still tried.
        if (firstSprite != null) {
            sprites.Add(firstSprite);
        }

        // Loads name_1, name_2 and so on until one is missing, so a gap ends the series; c1i1,
        // c1i1_1 and c1i1_2 give three pages.
        int index = 1;
        while (true) {
            string spriteName = $"{introSpriteName}_{index}";
            Sprite sprite = Resources.Load<Sprite>("Intro/" + spriteName);
            if (sprite == null) {
                break;
            }
            
            sprites.Add(sprite);
            index++;
        }
        
        return sprites.ToArray();
    }

    private void LoadIntro() {
        // With no sprites, the renderer keeps the sprite set in the scene.
        if (introSprites.Length == 0) {
            return;
        }
        introRenderer.sprite = introSprites[0];
    }
    
}
