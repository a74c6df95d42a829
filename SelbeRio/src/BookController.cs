/*
 * Connects the magazine viewer's clickable page areas to its preview and detail sprites. When
 * VirtualRevista reports a page change, the page's area metadata is loaded and one
 * ClickablePageArea per entry is created and hooked up. Hovering an area shows a preview sprite,
 * leaving hides it, and clicking fills the detail view and stops every area from capturing events.
 * Areas capture again when the detail view closes, or 0.1 s after the content panel closes.
 */
using System;
using SelbeRio.Interface.VirtualRevista;
using SelbeRio.Interface.VirtualRevista.Areas;
using SelbeRio.Interface.VirtualRevista.Areas.Metadata;
using UnityEngine;
using SelbeRio.Interface.Navigation;

public class BookController : MonoBehaviour
{
    private SpriteRenderer _previewRenderer;
    private SpriteRenderer _detailedRenderer;

    [SerializeField]
    private VirtualRevista vRevista;

    private GameObject _previewHolder;
    private GameObject _detailedHolder;
    private GameObject _pageNumberField;

    [SerializeField]
    private DefaultAreaManager _defaultAreaManager;

    private ClickablePageArea[] pageAreas;

    // Start is called before the first frame update
    void Start()
    {
        // Start caches the viewer's holders and renderers before subscribing, because every
        // handler below reads these fields.
        _previewHolder = vRevista.previewFrame;
        _previewRenderer = vRevista.previewImage;
        _detailedHolder = vRevista.detailViewHolder;
        _detailedRenderer = vRevista.detailView;
        // The parent of the page number field is what gets hidden and shown, so everything under
        // that parent goes with it.
        _pageNumberField = vRevista.pageNumberField.transform.parent.gameObject;
        vRevista.PageChanged += PageChanged;
        vRevista.DetailedViewEnabled += DetailedViewClosed;
        vRevista.ContentHandler += HandleContent;
    }

    private void HandleContent(bool isEnabled)
    {
        _pageNumberField.SetActive(!isEnabled);
        if (isEnabled) { SetEventsUnlocked(false); }
        // Invoke finds the method by its name, so renaming ContentClose without changing this
        // string leaves the areas locked after the content closes.
        if (!isEnabled) { Invoke("ContentClose", .1f); }
    }

    void DetailedViewClosed(bool isShown)
    {
        // Only the closing event (false) does work here; the opening side is handled in
        // ShowDetails.
        if (isShown) return;
        _pageNumberField.SetActive(true);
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
    private void ContentClose()
    {
        SetEventsUnlocked(true);
    }
    
    void PageChanged(int pageIndex)
    {
        VirtualRevistAreas pageAreasData = _defaultAreaManager.LoadPageMetadata(pageIndex);

        if (pageAreasData != null)
        {
            Debug.Log("Areas are not null!");
            CreatePageAreas(pageAreasData);
        }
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

    void ShowPreview(string metadata)
    {
        // While the detail view is open, hovering an area closes the detail view and shows no
        // preview on that pass.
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
        // Without an atlas, the sprite is read from Resources under the current scene name in
        // lower case, e.g. scene "BookA" with metadata "img5" loads "booka/img5".
        if (vRevista.useAtlas)
            return vRevista.spriteAtlas.GetSprite(metadata);

        return Resources.Load<Sprite>(Navigator.getInstance().currentScene.ToLower() + "/" + metadata);
    }
}
