/*
 * Drives the chapter jump buttons and the sliding navigation menu of the magazine viewer. Each
 * change of the page number field recomputes which chapter start the next and back buttons load
 * from chapterPages, which must be in ascending order. A click loads that page and writes it back
 * into the field, which runs the recomputation again. The menu slides down while the detail view
 * is open, and navigation is blocked for as long as it stays open.
 */
using DG.Tweening;
using SelbeRio.Interface;
using SelbeRio.Interface.Navigation;
using SelbeRio.Interface.UI;
using SelbeRio.Interface.VirtualRevista;
using SelbeRio.Interface.VirtualRevista.Areas;
using UnityEngine;
using UnityEngine.UI;

public class NavKeyController : MonoBehaviour
{
    public RectTransform[] navMenuItems;
    public GameObject DetailedView;
    public int[] chapterPages;
    public VirtualRevista v_Revista;
    public Button[] chapterKeyButtons;
    public BuyBox buyBox;

    public int currentPageIndex;
    public int currentChapterIndex;
    public int nextChapterIndex;
    public int prevChapterIndex;
    public bool canNavigate = true;

    public bool hasChapters = true;
    private void Start()
    {

        if (hasChapters)
        {
            foreach (Button ch_button in chapterKeyButtons)
            {
                // Button 0 acts as next and button 1 as back, because OpenChapterPage tells them
                // apart by index.
                ch_button.onClick.AddListener(() => OpenChapterPage(ch_button));
            }

            chapterKeyButtons[1].interactable = false;

            v_Revista.pageNumberField.onValueChanged.AddListener(pageGanged);

            nextChapterIndex = 0;
            prevChapterIndex = 0;
        }
        v_Revista.DetailedViewEnabled += V_Revista_DetailedViewEnabled;
        // Called once with false so the menu starts in its shown position.
        V_Revista_DetailedViewEnabled(false);
    }

    private void V_Revista_DetailedViewEnabled(bool enabled)
    {
        foreach(var item in navMenuItems)
        {
            // Running tweens are killed first so that quick toggles do not fight over the
            // position.
            item.DOKill();
            item.DOAnchorPosY(enabled ? -100 : 0, .25f).SetEase(Ease.InSine);
        }
    }

    void pageGanged(string pageNr)
    {
        // Empty or negative text counts as page 0, while text that is not a number makes int.Parse
        // throw.
        if (string.IsNullOrEmpty(pageNr) || int.Parse(pageNr) < 0)
        {
            pageNr = "0";
        }

        if (hasChapters)
        {
            currentPageIndex = int.Parse(pageNr);

            chapterKeyButtons[1].interactable = canGoBack();
            chapterKeyButtons[0].interactable = canGoNext();

            // Takes the first chapter whose start is at or after the page; past the last start
            // nothing matches and the previous value stays. Example with chapterPages {1, 10, 20}:
            // page 5 gives current 1, next 1 and back 0, while page 10 gives next 2 and back 0.
            for (int i = 0; i < chapterPages.Length; i++)
            {
                if (chapterPages[i] >= currentPageIndex)
                {
                    currentChapterIndex = i;
                    break;
                }
            }
            if(currentChapterIndex < 0)
            {
                currentChapterIndex = 0;
            }
            // Next is the first chapter starting after the page.
            nextChapterIndex = chapterPages[currentChapterIndex] > currentPageIndex ? currentChapterIndex : currentChapterIndex + 1;


            // After the last chapter start, back goes to the last chapter.
            if (currentPageIndex > chapterPages[chapterPages.Length - 1])
            {
                prevChapterIndex = chapterPages.Length - 1;
            }
            else
                prevChapterIndex = (currentChapterIndex == 0) ? currentChapterIndex : currentChapterIndex - 1;

            // Page 0 points both buttons at the first chapter.
            if (currentPageIndex == 0)
            {
                nextChapterIndex = 0;
                prevChapterIndex = 0;
            }
        }
    }

    bool canGoNext()
    {
        return currentPageIndex < chapterPages[chapterPages.Length - 1];
    }

    bool canGoBack()
    {
        return currentPageIndex > chapterPages[0];
    }

    void OpenChapterPage(Button ch_button)
    {
        if (!canNavigate) return;

        bool isNextButton = System.Array.IndexOf(chapterKeyButtons, ch_button) == 0;

        if (isNextButton)
        {
            if (!MainInterface.ownsGame)
            {
                // In the demo, next opens the buy box instead of loading when the field's page or
                // nextChapterIndex reaches maxPageToDisplayInDemo.
                if (int.Parse(v_Revista.pageNumberField.text) >= v_Revista.maxPageToDisplayInDemo || nextChapterIndex >= v_Revista.maxPageToDisplayInDemo)
                {
                    buyBox.gameObject.SetActive(true);
                    buyBox.codePanel.SetActive(false);
                    buyBox.questionPanel.SetActive(true);

                    return;
                }

                buyBox.gameObject.SetActive(false);

            }
        }


        // Both indices are clamped into the array before they are used.
        if (prevChapterIndex < 0)
        {
            prevChapterIndex = 0;
        }
        if (nextChapterIndex > chapterPages.Length - 1)
        {
            nextChapterIndex = chapterPages.Length - 1;
        }

        v_Revista.LoadPage(chapterPages[isNextButton ? nextChapterIndex : prevChapterIndex]);
        // Setting the text fires onValueChanged, so pageGanged recomputes the indices for the new
        // page.
        v_Revista.pageNumberField.text = chapterPages[isNextButton ? nextChapterIndex : prevChapterIndex].ToString();
    }

    private void Update()
    {
        // Checked every frame, so the flag follows the detail view without needing an event.
        canNavigate = !DetailedView.activeSelf;
        v_Revista.pageNumberField.interactable = (canNavigate);
    }
}
