/*
 * Drives one book page by page in the magazine viewer. Start hooks up the game, worksheet and
 * documentary buttons and the viewer's events, then reopens the page kept in Clasa3_DataHolder.
 * Each page change rebuilds the clickable areas, may show the demo buy box, and sets which buttons
 * are visible by matching names built from bookIndex and the page number against the configured
 * lists and the TextAssets in Resources. A button click records the book and page in
 * Clasa3_DataHolder and leaves for the video player or the game intro, or opens a worksheet folder
 * in Explorer; hover preview and detail view work as in BookController.
 */
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DG.Tweening;
using SelbeRio.Events;
using SelbeRio.Interface;
using SelbeRio.Interface.Navigation;
using SelbeRio.Interface.UI;
using SelbeRio.Interface.VirtualRevista;
using SelbeRio.Interface.VirtualRevista.Areas;
using SelbeRio.Interface.VirtualRevista.Areas.Metadata;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class BookManager : MonoBehaviour
{
    /// <summary>
    /// Forms the book part of every name built here, e.g. 2 gives "caiet2pag…" and "Caiet 2/pag.
    /// …".
    /// </summary>
    public int bookIndex = 1;

    /// <summary>
    /// Entries are matched exactly against "caiet{bookIndex}pag{page}"; a page whose name is listed
    /// gets a visible game button.
    /// </summary>
    [SerializeField] private List<string> gameScenesList = new List<string>();
    /// <summary>
    /// Entries are matched exactly against "Caiet {bookIndex}/pag. {page}" to decide which
    /// worksheet buttons are shown.
    /// </summary>
    [SerializeField] private List<string> fiseList = new List<string>();
    public MapaBuyBox mapBuyBox;
    public BuyBox buyBox;
    [Header("Book references")]
    public VirtualRevista revista;

    public GameObject documentaryButton;
    /// <summary>
    /// The index in this array is a page offset: button 0 belongs to the current page and button 1
    /// to the next page. workSheetsButtons follows the same rule.
    /// </summary>
    public GameObject[] gameButtons;
    public GameObject[] workSheetsButtons;

    /// <summary>
    /// Shown instead of documentaryButton on book 1 page 12 and on pages 58 and 72 of any other
    /// book; the clicked button's GameObject name is used as the documentary name.
    /// </summary>
    public GameObject[] specialCaseDocumentaryButtons;
    public GameObject leftArrow;
    public GameObject _backDarkBg;

    [SerializeField]
    private DefaultAreaManager _defaultAreaManager;

    private ClickablePageArea[] pageAreas;

    [Header("Settings")]
    [SerializeField]
    private bool _hasMediaAndGames;

    private static string currentGameString = "";
    public float contentInitY;
    /// <summary>
    /// The page of book 1 that shows the special documentary buttons.
    /// </summary>
    private const int specialCasePageIndex = 12;

    void Start()
    {
        foreach (GameObject game in gameButtons)
        {
            // GetOrAddComponent adds a MouseEventSystem where the object has none, so the buttons
            // need no setup beyond being assigned.
            game.GetOrAddComponent<MouseEventSystem>().MouseEvent += OpenGame;
        }
        foreach (GameObject ws in workSheetsButtons)
        {
            ws.GetOrAddComponent<MouseEventSystem>().MouseEvent += OpenWorkSheets;
        }
        foreach (GameObject docu in specialCaseDocumentaryButtons)
        {
            docu.GetOrAddComponent<MouseEventSystem>().MouseEvent += OpenDocumentary;
        }

        // Only this button is null-checked; every entry of the three arrays above must be
        // assigned.
        if (documentaryButton != null)
        {
            documentaryButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += OpenDocumentary;
        }

        _previewHolder = revista.previewFrame;
        _previewRenderer = revista.previewImage;
        _detailedHolder = revista.detailViewHolder;
        _detailedRenderer = revista.detailView;
        _pageNumberField = revista.pageNumberField.transform.parent.gameObject;
        revista.PageChanged += PageChanged;
        revista.DetailedViewEnabled += DetailedViewClosed;
        revista.ContentHandler += HandleContent;

        StartCoroutine(LoadLastViewedPage());
    }

    private void HandleContent(bool status)
    {
        // While content is shown, the left arrow and page number field are hidden and the areas
        // stop capturing. Closing restores them and re-enables capturing 0.1 s later through
        // Invoke, which depends on the method name "ContentClose".
        leftArrow.SetActive(!status);
        _pageNumberField.SetActive(!status);
        if (status) SetEventsUnlocked(false);
        if (!status) Invoke("ContentClose", 0.1f);
    }

    void LateUpdate()
    {
        // The dark background stays on only while both the content panel and the detail view are
        // active; the next LateUpdate after either one closes switches it off.
        bool isContentOpen = revista.content.activeSelf;
        bool isDetailOpen = revista.detailView.gameObject.activeSelf;
        bool isDarkBgOpen = _backDarkBg.activeSelf;

        if (!isContentOpen && isDarkBgOpen)
        {
            _backDarkBg.SetActive(false);
            return;
        }

        if (!isDetailOpen && isDarkBgOpen)
        {
            _backDarkBg.SetActive(false);
        }
    }

    private void ContentClose()
    {
        SetEventsUnlocked(true);
    }

    void SetEventsUnlocked(bool enabled)
    {
        if (pageAreas == null) return;
        if (pageAreas.Length > 0)
        {
            foreach (ClickablePageArea area in pageAreas)
            {
                area.CaptureEvents = enabled;
            }
        }
    }

    void DetailedViewClosed(bool status)
    {
        // Only the closing event matters here; the opening side is handled in ShowDetails.
        if (status) return;
        _pageNumberField.SetActive(true);
        SetEventsUnlocked(true);
    }

    void CreatePageAreas(VirtualRevistAreas data)
    {
        pageAreas = _defaultAreaManager.CreatePageAreas(data);
        foreach (ClickablePageArea area in pageAreas)
        {
            area.OnAreaClick += ShowDetails;
            area.OnAreaOver += ShowPreview;
            area.OnAreaExit += OnAreaMouseExit;
        }
    }

    void OnAreaMouseExit()
    {
        _previewHolder.SetActive(false);
    }

    private SpriteRenderer _previewRenderer;
    private SpriteRenderer _detailedRenderer;
    private GameObject _previewHolder;
    private GameObject _detailedHolder;
    private GameObject _pageNumberField;

    void ShowPreview(string metadata)
    {
        // Hovering while the detail view is open closes the detail view and shows no preview that
        // time.
        if (_detailedHolder.activeSelf)
        {
            _detailedHolder.SetActive(false);
            return;
        }

        _previewHolder.SetActive(true);
        _previewRenderer.sprite = GetSpriteByName(metadata);
    }

    void ShowDetails(string metadata)
    {
        // Every area stops capturing while the detail view is up; DetailedViewClosed and
        // BuyBoxClosed turn capturing back on.
        foreach (ClickablePageArea area in pageAreas)
        {
            area.CaptureEvents = false;
            area.ShowOverlay(false);
        }

        _pageNumberField.SetActive(false);
        _previewHolder.SetActive(false);
        _detailedHolder.SetActive(true);
        _detailedRenderer.sprite = GetSpriteByName(metadata);
    }

    private Sprite GetSpriteByName(string metadata)
    {
        // Without an atlas the sprite path is "<active scene in lower case>/<metadata>", e.g.
        // scene "BookA" with "img5" loads "booka/img5".
        if (revista.useAtlas)
            return revista.spriteAtlas.GetSprite(metadata);

        return Resources.Load<Sprite>(Navigator.getInstance().currentScene.ToLower() + "/" + metadata);
    }

    /// <summary>
    /// Looks for TextAssets named after the current page and the next one, e.g. book 2 page 10
    /// checks "caiet2pag10" and "caiet2pag11". The result holds the names found, with the current
    /// page first: two, one or none.
    /// </summary>
    private string[] GetPageDocumentaries(int pageNumber)
    {
        string pageResourceName1 = $"caiet{bookIndex}pag{pageNumber}";
        string pageResourceName2 = $"caiet{bookIndex}pag{pageNumber + 1}";
        TextAsset pageResource1 = Resources.Load<TextAsset>(pageResourceName1);
        TextAsset pageResource2 = Resources.Load<TextAsset>(pageResourceName2);
        List<string> foundResources = new List<string>();

        if (pageResource1 != null && pageResource2 != null)
        {
            foundResources.Add(pageResource1.name);
            foundResources.Add(pageResource2.name);
            Debug.Log("Loaded resources for pages: " + pageResource1.name + " and " + pageResource2.name);
        }
        else if (pageResource1 != null)
        {
            foundResources.Add(pageResource1.name);
            Debug.Log($"Found resource on page {pageNumber}: {pageResource1.name}");
        }
        else if (pageResource2 != null)
        {
            foundResources.Add(pageResource2.name);
            Debug.Log($"Found resource on page {pageNumber + 1}: {pageResource2.name}");
        }
        else
        {
            Debug.Log("Failed to load resources for both pages.");
        }

        return foundResources.ToArray();
    }

    private void OpenDocumentary(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            // Clicks that arrive during a scene load are ignored, so a second load is not started.
            if (Navigator.getInstance().isLoading)
            {
                return;
            }

            // Book and page are stored so that LoadLastViewedPage can reopen this page when the
            // book scene is entered again.
            Clasa3_DataHolder.lastBookIndex = bookIndex;
            Clasa3_DataHolder.lastSavedPage = revista.CurrentPageNumber;

            string documentaryName;
            if (bookIndex == 1)
            {
                if (revista.CurrentPageNumber == specialCasePageIndex)
                {
                    // IndexOf finds which special button was clicked, and that button's name then
                    // names the video file.
                    int index = System.Array.IndexOf(specialCaseDocumentaryButtons, target);
                    documentaryName = specialCaseDocumentaryButtons[index].name;
                }
                else
                {
                    // When both pages have a resource, entry 0 is the current page's.
                    documentaryName = GetPageDocumentaries(revista.CurrentPageNumber)[0];
                }
            }
            else
            {
                if (revista.CurrentPageNumber == 58 || revista.CurrentPageNumber == 72)
                {
                    int index = System.Array.IndexOf(specialCaseDocumentaryButtons, target);
                    documentaryName = specialCaseDocumentaryButtons[index].name;
                }
                else
                {
                    documentaryName = GetPageDocumentaries(revista.CurrentPageNumber)[0];
                }
                
            }

            Debug.Log("Loading documentary: " + documentaryName);

            // ".mp4" is appended to the name, and the active scene name is passed as both scene
            // arguments of MovieConfig.Create.
            MovieConfig.Create(documentaryName + ".mp4", SceneManager.GetActiveScene().name, SceneManager.GetActiveScene().name);
            Navigator.getInstance().LoadLevel("VideoPlayer");
        }
    }

    private void PageChanged(int pageNumber)
    {
        // The page's areas are loaded first, so that the demo prompt below locks them.
        LoadPageAreas();

        // The buy box appears from two pages before the demo limit: with maxPageToDisplayInDemo at
        // 20, it shows on page 18 and every page after.
        if (!MainInterface.ownsGame && revista.CurrentPageNumber >= (revista.maxPageToDisplayInDemo - 2))
        {
            SetEventsUnlocked(false);
            buyBox.gameObject.SetActive(true);
            buyBox.codePanel.SetActive(false);
            buyBox.questionPanel.SetActive(true);
            mapBuyBox.personalComputerToggle.gameObject.SetActive(true);
            mapBuyBox.schoolComputerToggle.gameObject.SetActive(true);
            // Removed first, so repeated page changes keep one handler.
            buyBox.ElementClosed -= BuyBoxClosed;
            buyBox.ElementClosed += BuyBoxClosed;
        }

        for (int i = 0; i < gameButtons.Length; i++)
        {
            // Example: book 1 on page 6 checks "caiet1pag6" for button 0 and "caiet1pag7" for
            // button 1.
            string currentSceneString = $"caiet{bookIndex}pag{revista.CurrentPageNumber + i}";
            gameButtons[i].SetActive(gameScenesList.Contains(currentSceneString));
            }

        GetPageDocumentaries(revista.CurrentPageNumber);

        for (int i = 0; i < workSheetsButtons.Length; i++)
        {
            // Example: book 1 on page 6 checks "Caiet 1/pag. 6" for button 0 and "Caiet 1/pag. 7"
            // for button 1.
            string currentDirFiseString = $"Caiet {bookIndex}" + $"/pag. {revista.CurrentPageNumber + i}";
            bool hasFise = fiseList.Contains(currentDirFiseString);
            workSheetsButtons[i].SetActive(hasFise);
        }

        // Book 2 shows the special documentary buttons on pages 58 and 72, as book 1 does on page 12.
        if (bookIndex == 1 || revista.CurrentPageNumber == 58 || revista.CurrentPageNumber == 72)
        {
            // This line is reached only for book 1 or on page 58 or 72, so for any book other than
            // 1 the test is true here, and for book 1 it holds only on page 12.
            if (bookIndex != 1 || revista.CurrentPageNumber == specialCasePageIndex)
            {
                // Activăm toate butoanele documentar pentru pagina 12
                foreach (GameObject specialButton in specialCaseDocumentaryButtons)
                {
                    specialButton.SetActive(true);
                }

                // Dezactivăm butonul documentar standard
                documentaryButton.SetActive(false);
            }
            else
            {
                // Pentru toate celelalte pagini
                // Primește documentarele pentru pagina curentă
                string[] pageResources = GetPageDocumentaries(revista.CurrentPageNumber);

                // Actualizază vizibilitatea butonului documentar standard
                bool documentaryButtonState = pageResources.Length > 0 && !pageResources[0].Equals("");
                // The standard button shows only when a TextAsset was found for this page or the
                // next one.
                documentaryButton.SetActive(documentaryButtonState);

                // Dezactivează toate butoanele din array specialCaseDocumentaryButtons
                foreach (GameObject specialButton in specialCaseDocumentaryButtons)
                {
                    specialButton.SetActive(false);
                }
            }
        }
        else
        {
            // Primește documentarele pentru pagina curentă
            string[] pageResources = GetPageDocumentaries(revista.CurrentPageNumber);

            // Actualizază vizibilitatea butonului documentar standard
            bool documentaryButtonState = pageResources.Length > 0 && !pageResources[0].Equals("");
            documentaryButton.SetActive(documentaryButtonState);

            // Dezactivează toate butoanele din array specialCaseDocumentaryButtons
            foreach (GameObject specialButton in specialCaseDocumentaryButtons)
            {
                specialButton.SetActive(false);
            }
        }
    }

    private void BuyBoxClosed(InterfaceCanvasElement closedElement)
    {
        // Closing the buy box also closes the detail view and lets the areas capture again,
        // undoing the lock set in PageChanged.
        _detailedHolder.SetActive(false);
        SetEventsUnlocked(true);
    }
    bool FoundFiseForPage(int pageIndex)
    {
        // The folder is looked up next to the project rather than inside it: Application.dataPath
        // with "/Assets" removed, then "/Fise/Caiet {bookIndex}/pag. {pageIndex}".
        return Directory.Exists(Application.dataPath.Replace("/Assets", "") + "/Fise/" + $"Caiet {bookIndex}" + $"/pag. {pageIndex}");
    }

    void LoadPageAreas()
    {
        _pageNumberField.SetActive(true);
        // Pages without metadata keep the previous pageAreas array, whose areas the manager has removed.
        VirtualRevistAreas pageAreasData = _defaultAreaManager.LoadPageMetadata(revista.CurrentPageNumber);

        if (pageAreasData != null)
        {
            CreatePageAreas(pageAreasData);
            return;
        }

        Debug.Log("Areas are null!");
    }

    IEnumerator LoadLastViewedPage()
    {
        // Waiting for the end of the first frame lets the Start methods run in that frame finish
        // before the page is loaded.
        yield return new WaitForEndOfFrame();

        // The field text is set before LoadPage; after ResetData the page loaded here is 0.
        revista.pageNumberField.text = Clasa3_DataHolder.lastSavedPage.ToString();
        revista.LoadPage(Clasa3_DataHolder.lastSavedPage);
    }
    void OpenWorkSheets(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (Navigator.getInstance().isLoading)
            {
                return;
            }

            // Index 0 opens the current page's folder, and any other index opens the next page's
            // folder.
            int index = System.Array.IndexOf(workSheetsButtons, target);

            string fiseDir = "Fise/";
            string dirPath1 = fiseDir + $"Caiet {bookIndex}" + $"/pag. {revista.CurrentPageNumber}";
            string dirPath2 = fiseDir + $"Caiet {bookIndex}" + $"/pag. {revista.CurrentPageNumber + 1}";

            // Path.GetFullPath resolves the relative "Fise/…" path against the process's current
            // directory.
            string dirPath = Path.GetFullPath(index == 0 ? dirPath1 : dirPath2);
            // Explorer is started with the folder path, and the returned Process is only disposed,
            // so the game does not wait for it.
            Process.Start("explorer.exe", dirPath)?.Dispose();
        }
    }
    void OpenGame(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (Navigator.getInstance().isLoading)
            {
                return;
            }

            int index = System.Array.IndexOf(gameButtons, target);

            // Example: button 1 on book 2 page 30 sets the game name "caiet2pag31".
            string game = $"caiet{bookIndex}" + $"pag{revista.CurrentPageNumber + index}";
            SaveBookData(target, game);
            Navigator.getInstance().LoadLevel("Intro");
        }
    }

    void SaveBookData(GameObject target, string game)
    {
        Clasa3_DataHolder.lastBookIndex = bookIndex;
        Clasa3_DataHolder.lastSavedPage = revista.CurrentPageNumber;
        Clasa3_DataHolder.gameName = game;
        // introImageIndex is always set to 1 when leaving for a game.
        Clasa3_DataHolder.introImageIndex = 1;
        Clasa3_DataHolder.lastSceneName = SceneManager.GetActiveScene().name;
    }
}

/// <summary>
/// Holds book navigation state in static fields, so it outlives scene loads while the game runs.
/// BookManager writes it before leaving a book and reads lastSavedPage in Start.
/// </summary>
public class Clasa3_DataHolder
{
    public static string lastSceneName;
    public static int lastBookIndex;
    public static int lastSavedPage;
    public static int introImageIndex;
    public static string gameName;

    /// <summary>
    /// Resets to no book (-1) and page 0.
    /// </summary>
    public static void ResetData()
    {
        lastSceneName = "";
        lastBookIndex = -1;
        lastSavedPage = 0;
        introImageIndex = 0;
        gameName = "";
    }
}
