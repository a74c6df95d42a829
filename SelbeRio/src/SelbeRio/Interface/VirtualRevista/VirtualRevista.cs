using System;
using SelbeRio.Events;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace SelbeRio.Interface.VirtualRevista
{
    /// <summary>
    /// The page viewer: shows the page definition holding a page (pages sorted ascending) and reports when
    /// the page changes and when the detail view or the contents panel open or close.
    /// </summary>
    public class VirtualRevista : MonoBehaviour
    {
        public PageDefinition[] pages;
        public SpriteRenderer pageRenderer;
        public InputField pageNumberField;
        public GameObject content;
        /// <summary>
        /// Without a licence no later page is shown.
        /// </summary>
        public int maxPageToDisplayInDemo;

        public GameObject previewFrame;
        public SpriteRenderer previewImage;
        public GameObject detailViewHolder;
        public SpriteRenderer detailView;

        public bool useAtlas;
        public SpriteAtlas spriteAtlas;

        public event Action<int> PageChanged;
        public event Action<bool> DetailedViewEnabled;
        public event Action<bool> ContentHandler;

        /// <summary>
        /// The first page of the shown definition.
        /// </summary>
        public int CurrentPageNumber { get; private set; }

        private bool detailShown;
        private bool contentShown;

        void Start()
        {
            detailShown = detailViewHolder.activeSelf;
            contentShown = content.activeSelf;
            pageNumberField.onEndEdit.AddListener(OnPageTyped);
            // A click on the detail view closes it.
            detailViewHolder.GetOrAddComponent<MouseEventSystem>().MouseEvent += (target, type) =>
            {
                if (type == MouseEventType.CLICK)
                {
                    detailViewHolder.SetActive(false);
                }
            };
        }

        void Update()
        {
            if (detailViewHolder.activeSelf != detailShown)
            {
                detailShown = !detailShown;
                DetailedViewEnabled?.Invoke(detailShown);
            }
            if (content.activeSelf != contentShown)
            {
                contentShown = !contentShown;
                ContentHandler?.Invoke(contentShown);
            }
        }

        /// <summary>
        /// Shows the definition holding pageNumber, or the next one after it, or the last.
        /// </summary>
        public void LoadPage(int pageNumber)
        {
            if (!MainInterface.ownsGame && pageNumber > maxPageToDisplayInDemo)
            {
                pageNumber = maxPageToDisplayInDemo;
            }
            PageDefinition definition = Array.Find(pages, p => p.pageNumbers[p.pageNumbers.Length - 1] >= pageNumber) ?? pages[pages.Length - 1];
            CurrentPageNumber = definition.pageNumbers[0];
            pageRenderer.sprite = definition.page;
            PageChanged?.Invoke(CurrentPageNumber);
        }

        private void OnPageTyped(string text)
        {
            int pageNumber;
            if (int.TryParse(text, out pageNumber))
            {
                LoadPage(pageNumber);
            }
        }
    }
}
