using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Also runs in the editor, so ticking _updateContent in the Inspector rebuilds the labels outside
/// Play mode.
/// </summary>
[ExecuteInEditMode]
public class TextContentBuilder : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button[] _chapterButtons;
    [TextArea(3, 50)]
    public string tocLines;

    [SerializeField] private float lineHeght = 65f;
    [SerializeField] private float chapterLineHeight = 100f;
    [SerializeField]
    private bool _updateContent = false;

    [SerializeField]
    private float rightPadding = 6; // pixeli "oxigen" la margine



    /// <summary>
    /// Needs a trailing number, optionally preceded by two or more dots. E.g. "Intro ..... 12"
    /// gives left "Intro" and num "12". The lazy left group leaves the dots to the separator group.
    /// </summary>
    private static readonly Regex TocPattern =
               new Regex(@"^(?<left>.*?)(?:\s*\.{2,}\s*)?(?<num>\d+)\s*$",
               RegexOptions.Compiled);

    private string[] GetLines()
    {
        if (string.IsNullOrEmpty(tocLines)) return System.Array.Empty<string>();
        // Blank lines are dropped, so button i gets the i-th non-empty line.
        return tocLines.Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    private void Update()
    {
        // One-shot trigger: the flag is reset first so the rebuild runs once per tick.
        if(_updateContent) 
        {
            _updateContent = false;
            UpdateContent();
        }
    }

    private void UpdateContent()
    {

        var lines = GetLines();
        // Stops at the shorter of the two lists; surplus lines or buttons are left untouched.
        for (int i = 0; i < lines.Length && i < _chapterButtons.Length; i++)
        {
            string line = lines[i];
            var button = _chapterButtons[i];
            var txt = button.GetComponentInChildren<Text>();
            if (!txt) continue;

            // Lines starting with "Unitatea", in any case, become chapter rows: bold, size 80 and
            // chapterLineHeight tall.
            bool isChapter = line.StartsWith("Unitatea", System.StringComparison.OrdinalIgnoreCase);

            // Capitole în bold
            txt.fontStyle = isChapter ? FontStyle.Bold : FontStyle.Normal;
            txt.fontSize = isChapter ? 80 : 50;
            var layout = button.GetComponent<RectTransform>();
            layout.sizeDelta = new Vector2(layout.sizeDelta.x, isChapter ? chapterLineHeight : lineHeght);

            // 1) Parse pattern "... [.........] <număr>"
            string left, right;
            var m = TocPattern.Match(line);
            if (m.Success)
            {
                left = m.Groups["left"].Value.TrimEnd();
                right = m.Groups["num"].Value;
            }
            else
            {
                // 2) Fallback: splitează pe ultimul grup de spații
                var parts = line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                // The last space-separated token must parse as an integer to be used as the page
                // number.
                if (parts.Length > 0 && int.TryParse(parts[parts.Length - 1], out _))
                {
                    right = parts[parts.Length - 1];
                    // Finds the number's last occurrence, which is the trailing token; the text
                    // before it, minus trailing dots and blanks, is the title.
                    int numberIdx = line.LastIndexOf(right, System.StringComparison.Ordinal);
                    left = numberIdx >= 0 ? line.Substring(0, numberIdx).TrimEnd('.', ' ', '\t') : line;
                }
                else
                {
                    txt.text = line; // fără număr la final – afișează normal
                    continue;
                }
            }

            // 3) Forțează doar o singură reconstrucție de layout pentru acuratețe pe acest text
            Canvas.ForceUpdateCanvases();

            // 4) Construiește linia
            txt.text = BuildLeaderLine(txt, left, right, rightPadding);

            // opțional: păstrează indexul capitolului în buton
            if (int.TryParse(right, out int chapterPage))
            {
                // The page number is also stored on the button's ContentButton when it has one.
                var cb = button.GetComponent<ContentButton>();
                if (cb) cb.chapterPageIndex = chapterPage;
            }
        }

    }



    /// <summary>
    /// Construiește "left + punctine + spațiu + right" astfel încât lățimea TOTALĂ ≈ lățimea disponibilă,
    /// fără să lase liber 1–2 caractere la coadă.
    /// </summary>
    private static string BuildLeaderLine(Text text, string left, string right, float rightPadding)
    {
        var rt = text.rectTransform;
        // Keeps rightPadding free at the right edge; clamped to zero for rects narrower than the
        // padding.
        float maxWidth = Mathf.Max(0f, rt.rect.width - rightPadding);

        // funcție: măsoară înălțimea pentru un string la lățimea rămasă
        float HeightOf(string s)
        {
            // Measured at a fixed width with unlimited height, so wrapping onto another row shows
            // up as a height change.
            var settings = text.GetGenerationSettings(new Vector2(maxWidth, float.PositiveInfinity));
            // NU fa next frame gen. Măsoară direct:
            return text.cachedTextGeneratorForLayout.GetPreferredHeight(s, settings) / text.pixelsPerUnit;
        }

        // rightChunk = un spațiu + numărul
        string rightChunk = " " + right;

        // măsoară rândul minim (left + rightChunk) ca ținte
        float targetHeight = HeightOf(left + rightChunk);

        // acumulează puncte până se simte că mai adaugă al (n+1)-lea → exact un rând → înălțime creșterea
        // ideea: avansezi ATÂT CÂT MAI IEȘE FIT ÎN ACEEAȘI LINIE; când depășește un rând, te oprești.
        string leaders = "";
        // If no dot fits, the result is the title, a space and the number with no leaders.
        string bestCandidate = left + leaders + rightChunk;

        // Caps the dots at 400 so the loop ends even if the height never changes.
        const int hardLimit = 400; // safety
        for (int i = 0; i < hardLimit; i++)
        {
            // Adds one dot per pass and keeps the last candidate whose height still equals the
            // single-row height. E.g. if the 37th dot wraps, 36 dots are returned.
            string triedCandidate = left + leaders + "." + rightChunk; // încercăm un punct în plus
            float h = HeightOf(triedCandidate);

            // toleranță fină pentru erori de rotunjire (în "line height")
            if (!Mathf.Approximately(h, targetHeight))
                break;

            leaders += ".";
            bestCandidate = triedCandidate;
        }

        return bestCandidate;
    }
}
