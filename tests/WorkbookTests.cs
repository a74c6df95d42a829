/*
 * Drives a workbook scene built in code through reading pages, previewing areas, opening
 * worksheets, documentaries and games, demo limits, chapter navigation and the table of contents.
 * Each test first sets the fields that shape the book: demo limit, book index, page starts and
 * controller-only mode. Open then loads the Caiet1 scene, whose registered builder BuildBook
 * creates the reader, area manager, contents, buy box, book manager and key navigation and wires
 * them together. The constructor writes area layouts and image files to a temporary resource
 * folder. Tests act through host clicks, mouse moves and typed page numbers, stepping frames
 * between actions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.Book;
using SelbeRio.Interface;
using SelbeRio.Interface.VirtualRevista;
using SelbeRio.Interface.VirtualRevista.Areas;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WorkbookTests
{
    /// <summary>
    /// Added to the host's resource folders; Write places area files and images under it.
    /// </summary>
    readonly string res = Directory.CreateTempSubdirectory("workbook").FullName;
    VirtualRevista rv;
    NavKeyController nav;
    MapaBuyBox buy;
    Button[] toc;
    /// <summary>
    /// These are read only when BuildBook runs, so a test must change them before Open.
    /// </summary>
    int demoLimit = 40, bookIndex = 1;
    /// <summary>
    /// Each start p becomes a page holding p and p + 1, so the default book has 10-11, 12-13,
    /// 18-19, 20-21 and 30-31.
    /// </summary>
    int[] pageStarts = { 10, 12, 18, 20, 30 };
    /// <summary>
    /// When true the scene gets only a BookController, with no buy box, book manager or key
    /// navigation.
    /// </summary>
    bool controllerOnly;

    public WorkbookTests()
    {
        Host.Reset();
        Host.ResourceFolders.Add(res);
        // Page 10 gets areas a1 and a2 and page 18 gets b1; the PNG files named after them exist
        // but are empty.
        Write("Areas1/10.txt", "-4 -2 2 2 a1\n1 -2 2 2 a2\n");
        Write("Areas1/18.txt", "-4 -2 2 2 b1\n");
        Write("caiet1pag18.txt", "");
        Write("caiet1/a1.png", "");
        Write("caiet1/a2.png", "");
        Host.RegisterScene("Caiet1", BuildBook);
        // This value is static and shared across tests, so each test resets the page the book
        // reopens on to 10.
        Clasa3_DataHolder.lastSavedPage = 10;
    }

    void Write(string file, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(res, file)));
        File.WriteAllText(Path.Combine(res, file), text);
    }

    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // With worldPositionStays false and a null parent, the object stays at the scene root.
        go.transform.SetParent(parent?.transform, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Placed at z = -1 with a square 2D collider, so pointer actions in the tests can reach it.
    /// </summary>
    static GameObject Box(string name, float x, float y, float size = 1)
    {
        var go = Go(name);
        go.transform.position = new Vector3(x, y, -1);
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        return go;
    }

    // The scene's serialized private fields.
    static void Set(object target, params (string, object)[] fields)
    {
        // Each name is looked up as a non-public instance field on the runtime type of target, not
        // on a declared base type.
        foreach (var (name, value) in fields) target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>
    /// Registered as the Caiet1 scene, so it runs on every LoadScene and reads the test's fields at
    /// that moment.
    /// </summary>
    void BuildBook()
    {
        Add<Camera>("Main Camera").tag = "MainCamera";
        rv = Add<VirtualRevista>("Revista");
        // Sprite sizes follow the start page, so each page's sprite is distinct; Reading checks
        // that pages[0].page is the one shown.
        rv.pages = pageStarts.Select(p => new PageDefinition { pageNumbers = new[] { p, p + 1 }, page = Sprite.Create(new Rect(0, 0, p, p)) }).ToArray();
        rv.pageRenderer = Add<SpriteRenderer>("Page");
        rv.pageNumberField = Go("Field", Go("FieldHolder")).AddComponent<InputField>();
        // Contents and preview start hidden; tests show the contents to check that areas lock.
        rv.content = Go("Content", null, false);
        rv.previewFrame = Go("Preview", null, false);
        rv.previewImage = rv.previewFrame.AddComponent<SpriteRenderer>();
        rv.detailViewHolder = Box("Detail", 0, 0, 20);
        rv.detailViewHolder.SetActive(false);
        rv.detailView = rv.detailViewHolder.AddComponent<SpriteRenderer>();
        rv.maxPageToDisplayInDemo = demoLimit;
        var areas = Add<DefaultAreaManager>("Areas");
        areas.areasFolder = "Areas1";

        // Three contents lines, each a Button with a 400 × 65 Text child, for TextContentBuilder
        // to fill from tocLines.
        toc = new[] { 0, 1, 2 }.Select(i => Go("Line" + i, rv.content).AddComponent<RectTransform>().gameObject.AddComponent<Button>()).ToArray();
        foreach (var line in toc)
        {
            line.gameObject.AddComponent<ContentButton>();
            Add<Text>("Text", line.gameObject).rectTransform.sizeDelta = new Vector2(400, 65);
        }
        var builder = rv.content.AddComponent<TextContentBuilder>();
        // Four lines give three labels: ContentsLabels expects the blank line to produce no
        // button.
        builder.tocLines = "Unitatea 1 ..... 10\n\nLectia 1 ..... 12\nCuprins";
        Set(builder, ("_chapterButtons", toc), ("_updateContent", true));

        // Controller-only mode stops here, so buy, nav and the book buttons stay null.
        if (controllerOnly)
        {
            Set(Add<BookController>("Book"), ("vRevista", rv), ("_defaultAreaManager", areas));
            return;
        }
        buy = Add<MapaBuyBox>("BuyBox", null, false);
        buy.codePanel = Go("Code", buy.gameObject);
        buy.questionPanel = Go("Question", buy.gameObject, false);
        buy.personalComputerToggle = Add<Toggle>("Personal", buy.gameObject, false);
        buy.schoolComputerToggle = Add<Toggle>("School", buy.gameObject, false);
        buy.closeButton = Add<Button>("Close", buy.gameObject);

        var book = Add<BookManager>("Book");
        book.revista = rv;
        book.buyBox = book.mapBuyBox = buy;
        Set(book, ("gameScenesList", new List<string> { "caiet1pag11", "caiet1pag19" }), ("fiseList", new List<string> { "Caiet 1/pag. 10" }), ("_defaultAreaManager", areas));
        // The buttons sit along y = 4 at distinct x, so their colliders never overlap.
        book.gameButtons = new[] { Box("Game0", -6, 4), Box("Game1", -4, 4) };
        book.workSheetsButtons = new[] { Box("Fise0", -2, 4), Box("Fise1", 0, 4) };
        book.documentaryButton = Box("Doc", 2, 4);
        book.bookIndex = bookIndex;
        // On book 2's page 58 these are shown in place of Doc.
        book.specialCaseDocumentaryButtons = new[] { Box("cap58doc1", 4, 4), Box("cap58doc2", 6, 4) };
        book.leftArrow = Go("LeftArrow");
        book._backDarkBg = Go("DarkBg");

        nav = Add<NavKeyController>("Nav");
        nav.v_Revista = rv;
        nav.DetailedView = rv.detailViewHolder;
        // Chapter starts that the key buttons move between; chapterKeyButtons[0] moves forward (10
        // to 18) and [1] moves back.
        nav.chapterPages = new[] { 10, 18, 30 };
        nav.chapterKeyButtons = new[] { Add<Button>("Next"), Add<Button>("Prev") };
        nav.navMenuItems = new[] { Add<RectTransform>("Menu") };
        nav.buyBox = buy;
    }

    void Open()
    {
        SceneManager.LoadScene("Caiet1");
        // Gives the scene's start-up two frames before the test inspects it.
        Host.Step(2);
    }

    void Type(string page)
    {
        rv.pageNumberField.text = page;
        // Setting text does not raise onEndEdit, so it is invoked by hand, as when a user finishes
        // typing.
        rv.pageNumberField.onEndEdit.Invoke(page);
        Host.Step();
    }

    static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// Areas count as locked when none of them captures events, which also holds when the page has
    /// no areas.
    /// </summary>
    static bool Locked() => UnityEngine.Object.FindObjectsOfType<ClickablePageArea>().All(a => !a.CaptureEvents);
    static string Scene() => SceneManager.GetActiveScene().name;
    bool Click(int navButton) => Host.ClickUI(nav.chapterKeyButtons[navButton]);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Reading(bool controllerOnly)
    {
        this.controllerOnly = controllerOnly;
        Open();
        // 11 belongs to the 10-11 page, so CurrentPageNumber stays 10.
        if (controllerOnly) Type("11");
        Assert.Equal((10, rv.pages[0].page), (rv.CurrentPageNumber, rv.pageRenderer.sprite));
        if (!controllerOnly)
            Assert.Equal(new[] { false, true, true, false, false }, new[] { "Game0", "Game1", "Fise0", "Fise1", "Doc" }.Select(n => Find(n) != null));

        Host.MouseOver(Find("a2"));
        Host.Step();
        Assert.Equal((true, "a2"), (rv.previewFrame.activeSelf, rv.previewImage.sprite.name));
        Host.Click(Find("a1"));
        // A click hides the preview and opens the detail view with that area's image.
        Assert.Equal((false, true, "a1"), (rv.previewFrame.activeSelf, rv.detailViewHolder.activeSelf, rv.detailView.sprite.name));
        Host.Step(3);
        // Once the detail view is open the areas lock; clicking the view closes it and unlocks
        // them.
        Assert.True(Locked());
        Host.Click(rv.detailViewHolder);
        Host.Step();
        Assert.False(rv.detailViewHolder.activeSelf || Locked());

        // Showing the contents locks the areas, and the lock outlasts hiding them: still on after
        // one step, off after six more.
        rv.content.SetActive(true);
        Host.Step();
        Assert.True(Locked());
        rv.content.SetActive(false);
        Host.Step();
        Assert.True(Locked());
        Host.Step(6);
        Assert.False(Locked());
    }

    [Fact]
    public void Opening_WorksheetDocumentaryGame()
    {
        string opened = Path.Combine(res, "opened"), path = Environment.GetEnvironmentVariable("PATH");
        // A shell script named explorer.exe, put first on PATH below, records its arguments in the
        // opened file.
        Write("bin/explorer.exe", "#!/bin/sh\necho \"$@\" > '" + opened + "'\n");
        if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(Path.Combine(res, "bin/explorer.exe"), (UnixFileMode)0x1ED);
        Environment.SetEnvironmentVariable("PATH", res + "/bin:" + path);
        Open();
        Host.Click(Find("Fise0"));
        // The script runs in its own process, so poll up to 100 × 50 ms = 5 s for its file.
        for (int i = 0; i < 100 && !File.Exists(opened); i++) Thread.Sleep(50);
        // PATH is restored before the assert, so a failing assert leaves it unchanged.
        Environment.SetEnvironmentVariable("PATH", path);
        // Fise0 on page 10 opens Fise/ plus the first fiseList entry, resolved against the working
        // directory.
        Assert.Equal(Path.GetFullPath("Fise/Caiet 1/pag. 10"), File.ReadAllText(opened).Trim());

        Type("18");
        Host.Click(Find("Doc"));
        Host.Step(3);
        // Page 18's documentary plays in the VideoPlayer scene, with Caiet1 as the scene to return
        // to.
        Assert.Equal(("VideoPlayer", "caiet1pag18.mp4", "Caiet1"), (Scene(), MovieConfig.current.movieName, MovieConfig.current.nextScene));

        Open();
        Host.Click(Find("Game1"));
        Host.Step(3);
        Assert.Equal(("Intro", "caiet1pag19", 18, "Caiet1"), (Scene(), Clasa3_DataHolder.gameName, Clasa3_DataHolder.lastSavedPage, Clasa3_DataHolder.lastSceneName));
    }

    [Fact]
    public void PageWithoutAreas_KeepsNoneOfThePreviousPage()
    {
        Open();
        // The screen point of a2 on page 10 is kept; page 12 has no area file, so hovering there
        // must not preview a2.
        Vector3 a2 = Camera.main.WorldToScreenPoint(Find("a2").transform.position);
        Type("12");
        Host.MousePosition = a2;
        Host.Step();
        Assert.False(rv.previewFrame.activeSelf);
    }

    [Fact]
    public void DemoPrompt_LocksTheAreasOfThePageItOpensOn()
    {
        demoLimit = 20;
        Clasa3_DataHolder.lastSavedPage = 18;
        Open();
        Host.MouseOver(Find("b1"));
        Host.Step();
        Assert.True(buy.gameObject.activeSelf);
        Assert.False(rv.previewFrame.activeSelf);
    }

    [Fact]
    public void Book2SpecialPage_EachButtonOpensItsDocumentary()
    {
        (bookIndex, demoLimit, pageStarts) = (2, 80, new[] { 56, 58 });
        Open();
        Type("58");
        // Page 58 of book 2 shows the cap58 buttons instead of Doc, and each one opens its own
        // video.
        Assert.Equal((true, false), (Find("cap58doc1") != null, Find("Doc") != null));
        Host.Click(Find("cap58doc2"));
        Host.Step(3);
        Assert.Equal(("VideoPlayer", "cap58doc2.mp4"), (Scene(), MovieConfig.current.movieName));
    }

    [Fact]
    public void DemoLimit()
    {
        demoLimit = 20;
        Open();
        Type("18");
        Assert.True(buy.gameObject.activeSelf && buy.questionPanel.activeSelf && buy.personalComputerToggle.gameObject.activeSelf && Locked());
        Assert.False(buy.codePanel.activeSelf);
        Host.ClickUI(buy.closeButton);
        Assert.False(buy.gameObject.activeSelf || Locked());

        Type("30");
        // 30 is over the limit of 20, so the book stops at the 20-21 page.
        Assert.Equal(20, rv.CurrentPageNumber);
        Type("20");
        Host.ClickUI(buy.closeButton);
        // Next from 20 would reach chapter 30, past the limit, so it prompts again and the page
        // stays 20.
        Assert.True(Click(0));
        Assert.True(buy.gameObject.activeSelf);
        Assert.Equal(20, rv.CurrentPageNumber);
    }

    [Fact]
    public void ChapterNavigation()
    {
        Open();
        // Prev is disabled on the first chapter start.
        Assert.False(nav.chapterKeyButtons[1].interactable);
        Click(0);
        Assert.Equal(18, rv.CurrentPageNumber);
        Click(1);
        // Back on 10, Prev can't be clicked again.
        Assert.False(rv.CurrentPageNumber != 10 || Click(1));
        Type("14");
        Assert.Equal(18, rv.CurrentPageNumber); // between definitions: the next one
        Type("12");
        Click(0);
        Assert.Equal(18, rv.CurrentPageNumber); // inside the first chapter: the second is next
        Click(0);
        Assert.Equal(30, rv.CurrentPageNumber);

        rv.detailViewHolder.SetActive(true);
        Host.Step(20);
        // While the detail view is open, the menu moves to y = -100 over the 20 frames and the
        // page field is locked. Prev still clicks but leaves the page at 30.
        Assert.Equal(-100, nav.navMenuItems[0].anchoredPosition.y, 3);
        Assert.False(rv.pageNumberField.interactable);
        Assert.True(Click(1));
        Assert.Equal(30, rv.CurrentPageNumber);
        rv.detailViewHolder.SetActive(false);
        Host.Step(20);
        Assert.Equal(0, nav.navMenuItems[0].anchoredPosition.y, 3);
        Type("10");
        Type("31");
        Click(1);
        Assert.Equal(30, rv.CurrentPageNumber); // back from past the last chapter start: the last chapter
    }

    [Fact]
    public void ContentsLabels()
    {
        Open();
        rv.content.SetActive(true);
        Host.Step(2);
        var texts = toc.Select(b => b.GetComponentInChildren<Text>()).ToArray();
        Assert.Matches(@"^Unitatea 1\.+ 10$", texts[0].text);
        Assert.Equal((FontStyle.Bold, 80, 100f), (texts[0].fontStyle, texts[0].fontSize, toc[0].GetComponent<RectTransform>().sizeDelta.y));
        // 50 px type is 25 px a character: 15 fit in 400 - 6 padding.
        Assert.Equal(("Lectia 1.... 12", FontStyle.Normal, "Cuprins"), (texts[1].text, texts[1].fontStyle, texts[2].text));

        // Choosing a contents line jumps to its page, shows the number in the field and hides the
        // contents.
        Host.ClickUI(toc[1]);
        Host.Step();
        Assert.Equal((12, "12", false), (rv.CurrentPageNumber, rv.pageNumberField.text, rv.content.activeSelf));
    }

    [Fact]
    public void BookData()
    {
        Open();
        // A page definition prints as its first and last number and compares with ints by that
        // range, so 9 < 10-11 < 12.
        Assert.Equal("10-11", rv.pages[0].ToString());
        Assert.True(9 < rv.pages[0] && 12 > rv.pages[0]);
        Type("99");
        Assert.Equal(30, rv.CurrentPageNumber); // past the demo limit (40): the last definition

        // Empty or null game names and an empty worksheet list count as absent, and so do the
        // unset arrays of a new definition.
        var none = new ChapterDefinition { games = new[] { "", null }, workSheets = new string[0] };
        Assert.False(none.hasGame || none.hasWorksheets || none.hasDocumentary || new ChapterDefinition().hasGame);
        var all = new ChapterDefinition { games = new[] { "", "caiet1pag11" }, workSheets = new[] { "x" }, documentaryName = "d" };
        Assert.True(all.hasGame && all.hasWorksheets && all.hasDocumentary);
    }
}
