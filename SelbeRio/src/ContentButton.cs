using SelbeRio.Interface.VirtualRevista;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A contents line; TextContentBuilder stores its page, a click opens that page and closes the contents.
/// </summary>
public class ContentButton : MonoBehaviour
{
    public int chapterPageIndex;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OpenPage);
    }

    private void OpenPage()
    {
        VirtualRevista revista = FindObjectOfType<VirtualRevista>();
        revista.pageNumberField.text = chapterPageIndex.ToString();
        revista.LoadPage(chapterPageIndex);
        revista.content.SetActive(false);
    }
}
