// The stand-in player: the host's part of the engine. It builds the scenes of the main path from the
// project's classes, loads "Interface" and runs the commands typed on standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using MathUtil;
using SelbeRio.Interface;
using SelbeRio.Interface.DRM.Common;
using SelbeRio.Interface.UI;
using SelbeRio.Interface.VirtualRevista;
using SelbeRio.Interface.VirtualRevista.Areas;
using SelbeRio.Visual;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        // PlayerPrefs reads this file only on first use and then keeps its values in memory, so
        // the path must be set before anything touches PlayerPrefs. Values saved by an earlier run
        // are read back from it.
        Host.PlayerPrefsFile = Path.Combine(Path.GetTempPath(), "SelbeRio-PlayerPrefs.json");
        ShowStore();
        // Each name must match the string later passed to SceneManager.LoadScene, and caiet1pag4
        // is also the entry BuildCaiet puts in gameScenesList. Caiet1 and Caiet2 share one builder
        // and differ only in bookIndex.
        Host.RegisterScene("Interface", BuildInterface);
        Host.RegisterScene("Caiet1", () => BuildCaiet(1));
        Host.RegisterScene("Caiet2", () => BuildCaiet(2));
        Host.RegisterScene("Intro", BuildIntro);
        Host.RegisterScene("caiet1pag4", BuildGame);
        Host.RegisterScene("Outro", BuildOutro);
        // LoadScene hands the name to Host.Load, and Report then prints the starting state before
        // the first command is read.
        SceneManager.LoadScene("Interface");
        Host.Step();
        Report();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Split with a count of 3 keeps the rest of the line whole in words[2], so "type Code
            // 12 34" types "12 34". An empty line gives one empty word and reports "no active
            // object named ?".
            string[] words = line.Trim().Split(' ', 3);
            // QuitRequested is checked only after a line has been read, so a quit asked for by the
            // game takes effect at the next input line or at end of input.
            if (words[0] == "quit" || Host.QuitRequested) break;
            // For click and type the second word names the object. A Selectable is clicked through
            // Host.ClickUI, which says whether the click took, and anything else through
            // Host.Click. An unknown command on a found object prints nothing before the report.
            GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
            // frames is tested before the null check because its second word is a frame count for
            // int.Parse, not an object name, and the Find result is unused there.
            if (words[0] == "frames") Host.Step(int.Parse(words[1]));
            else if (target == null) Console.WriteLine("no active object named " + (words.Length > 1 ? words[1] : "?"));
            else if (words[0] == "click" && target.GetComponent<Selectable>() is Selectable control) Console.WriteLine(Host.ClickUI(control) ? "clicked" : "not clickable");
            else if (words[0] == "click") Host.Click(target);
            else if (words[0] == "type") Console.WriteLine(Host.Type(target.GetComponent<InputField>(), words.Length > 2 ? words[2] : "") ? "typed" : "not typable");
            // The state line follows every input line, including unknown commands and failed
            // lookups.
            Report();
        }
    }

    static void Report()
    {
        string typed = UnityEngine.Object.FindObjectOfType<MathNumberTyper>() is MathNumberTyper typer ? ", typed " + typer.Value : "";
        string buyBox = UnityEngine.Object.FindObjectOfType<BuyBox>() != null ? ", buy box open" : "";
        Console.WriteLine("> scene " + SceneManager.GetActiveScene().name + typed + buyBox);
    }

    /// <summary>The store the DRM library talks to: it knows the product and answers unpaid.</summary>
    class StoreBackend : DRMBackend
    {
        public override bool ShouldBeUsed => true;
        public override void Initialize(object param = null) { Supported = true; Purchased = false; }
        public override void CleanUp() { }
        /// <summary>
        /// Each query calls the base first and then dispatches at once, so handlers attached before
        /// the query receive the answer within the same call.
        /// </summary>
        public override void QuerySupport() { base.QuerySupport(); DispatchSupport(); }
        public override void QueryPurchaseStatus() { base.QueryPurchaseStatus(); DispatchPurchased(); }
    }

    static void ShowStore()
    {
        var store = new StoreBackend();
        store.Initialize();
        // Handlers are attached after Initialize and before the queries. A query made before
        // subscribing would dispatch to no one and print nothing.
        store.SuportStatusUpdated += (answer, backend) => Console.WriteLine("store supported: " + answer);
        store.PurchaseStatusUpdated += (answer, backend) => Console.WriteLine("store purchased: " + answer);
        store.QuerySupport();
        store.QueryPurchaseStatus();
    }

    /// <summary>
    /// Parenting keeps local values, so x and y are relative to the parent, or world coordinates
    /// when parent is null. z is always 0.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool collider = false)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.AddComponent<SpriteRenderer>();
        // The collider keeps its default 1 by 1 size, so its area follows the scale. Book1, scaled
        // to (2, 3, 1) at x -4, is hit for x from -5 to -3 and y from -1.5 to 1.5.
        if (collider) go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>Sets a private serialized field, as a scene file does.</summary>
    static void SetSerializedField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    static T Ui<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static void BasicScene()
    {
        // The MainCamera tag is what Camera.main looks for. The camera sits at z -10, in front of
        // the objects built at z 0.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    static void BuildInterface()
    {
        BasicScene();
        new GameObject("MainInterface").AddComponent<MainInterface>();
        var controller = new GameObject("Books").AddComponent<InterfaceBookController>();
        controller.books = new GameObject[2];
        controller.switchPositions = new Transform[2];
        controller.booksUnits = new InterfaceUnitMultidimensionalArray[2];
        for (int b = 0; b < 2; b++)
        {
            GameObject book = Make("Book" + (b + 1), null, b == 0 ? -4 : 4, 0, true);
            book.transform.localScale = new Vector3(2, 3, 1);
            Make("Overlay", book.transform).SetActive(false);
            var intro = book.AddComponent<DOTweenAnimation>();
            intro.endValueV3 = new Vector3(book.transform.position.x, -10, 0);
            intro.isFrom = true;
            controller.books[b] = book;
            controller.switchPositions[b] = Make("Switch" + (b + 1), null, b == 0 ? 6 : -6, 2).transform;
            // Each book gets a single unit, stored at index 0 of its array. The unit is built at y
            // -8, the same value given as its defaultY.
            controller.booksUnits[b] = new InterfaceUnitMultidimensionalArray(1);
            GameObject unit = Make("Caiet" + (b + 1), null, 0, -8, true);
            Make("Info", unit.transform).SetActive(false);
            unit.AddComponent<RevistaButon>();
            InterfaceUnit element = unit.AddComponent<InterfaceUnit>();
            element.defaultY = -8;
            element.pos_Y = -3;
            controller.booksUnits[b].elements[0] = element;
        }

        GameObject loading = Make("LoadingScreen");
        var screen = loading.AddComponent<LoadingScreenMapaCls3>();
        screen.bg = loading.GetComponent<SpriteRenderer>();
        screen.characters = new SpriteRenderer[0];
        screen.duration = 0.2f;
        // Registered as a prefab, so Resources.Load("LoadingScreen") asked for a GameObject or
        // Object returns this object before any file is searched.
        Host.RegisterPrefab("LoadingScreen", loading);
    }

    static void BuildCaiet(int bookIndex)
    {
        BasicScene();
        var revista = new GameObject("Revista").AddComponent<VirtualRevista>();
        revista.pageRenderer = revista.gameObject.AddComponent<SpriteRenderer>();
        // There are thirteen pages. Page 0 shows number 0 and page i shows 2i-1 and 2i, so page 1
        // shows 1 and 2 and page 12 shows 23 and 24.
        revista.pages = Enumerable.Range(0, 13).Select(i => new PageDefinition { pageNumbers = i == 0 ? new[] { 0 } : new[] { 2 * i - 1, 2 * i } }).ToArray();
        revista.maxPageToDisplayInDemo = 20;
        revista.pageNumberField = Ui<InputField>("PageNumber", new GameObject("PageNumberPanel").transform);
        revista.content = new GameObject("Contents");
        revista.content.SetActive(false);
        revista.previewFrame = Make("Preview");
        revista.previewImage = revista.previewFrame.GetComponent<SpriteRenderer>();
        revista.previewFrame.SetActive(false);
        // The detail view gets an 8 by 8 collider at z -1. OverlapPointAll sorts by z, so while it
        // is active it comes before any collider at z 0 under the same point.
        revista.detailViewHolder = Make("Detail", null, 0, 0, true);
        revista.detailView = revista.detailViewHolder.GetComponent<SpriteRenderer>();
        revista.detailViewHolder.transform.localScale = new Vector3(8, 8, 1);
        revista.detailViewHolder.transform.position = new Vector3(0, 0, -1);
        revista.detailViewHolder.SetActive(false);

        var box = new GameObject("BuyBox").AddComponent<MapaBuyBox>();
        box.questionPanel = new GameObject("Question");
        box.questionPanel.transform.SetParent(box.transform, false);
        box.enterCodeButton = Ui<Button>("EnterCode", box.questionPanel.transform);
        box.closeButton = Ui<Button>("CloseBuyBox", box.transform);
        box.codePanel = new GameObject("CodePanel");
        box.codePanel.transform.SetParent(box.transform, false);
        box.codeField = Ui<InputField>("Code", box.codePanel.transform);
        box.sendCodeButton = Ui<Button>("SendCode", box.codePanel.transform);
        box.answerText = Ui<Text>("Answer", box.codePanel.transform);
        box.personalComputerToggle = Ui<Toggle>("PersonalComputer", box.transform);
        box.schoolComputerToggle = Ui<Toggle>("SchoolComputer", box.transform);
        box.gameObject.SetActive(false);

        var book = new GameObject("BookManager").AddComponent<BookManager>();
        book.bookIndex = bookIndex;
        book.revista = revista;
        book.buyBox = book.mapBuyBox = box;
        // Both fields are non-public, so they are set by reflection. A mistyped name, or a private
        // field declared in a base class, is not found, and SetValue then throws.
        SetSerializedField(book, "gameScenesList", new List<string> { "caiet1pag4" });
        SetSerializedField(book, "_defaultAreaManager", new GameObject("Areas").AddComponent<DefaultAreaManager>());
        book.gameButtons = new[] { Make("GameLeft", null, -3, -4, true), Make("GameRight", null, 3, -4, true) };
        book.workSheetsButtons = new[] { Make("SheetsLeft", null, -5, -4, true), Make("SheetsRight", null, 5, -4, true) };
        book.specialCaseDocumentaryButtons = new GameObject[0];
        book.documentaryButton = Make("Documentary", null, 0, -4, true);
        book.leftArrow = Make("LeftArrow");
        book._backDarkBg = Make("DarkBackground");
        Make("Back", null, -8, 4, true).AddComponent<RevistaBackButton>();

        var nav = new GameObject("NavKeys").AddComponent<NavKeyController>();
        nav.v_Revista = revista;
        nav.DetailedView = revista.detailViewHolder;
        nav.buyBox = box;
        nav.chapterPages = new[] { 0, 5, 11, 17, 23 };
        nav.chapterKeyButtons = new[] { Ui<Button>("NextChapter"), Ui<Button>("PreviousChapter") };
        nav.navMenuItems = new[] { (RectTransform)nav.chapterKeyButtons[0].transform, (RectTransform)nav.chapterKeyButtons[1].transform };
    }

    static void BuildIntro()
    {
        BasicScene();
        var intro = new GameObject("Intro").AddComponent<Intro>();
        intro.image = intro.gameObject.AddComponent<SpriteRenderer>();
        intro.nextButton = Make("Next", null, 6, -4, true);
        intro.digitalVersion = true;
    }

    static void BuildGame()
    {
        BasicScene();
        var keyboard = new GameObject("Keyboard").AddComponent<MathKeyboard>();
        // Key0 to Key9 sit one unit apart, from x -4.5 to 4.5 under the keyboard at the origin, so
        // their 1-unit colliders touch without overlapping.
        keyboard.numberKeys = Enumerable.Range(0, 10).Select(i => Make("Key" + i, keyboard.transform, -4.5f + i, -4, true)).ToArray();
        keyboard.DeleteKey = Make("Delete", keyboard.transform, 6, -4, true);
        var typer = new GameObject("Typer").AddComponent<MathNumberTyper>();
        typer.keyboard = keyboard;
        typer.digits = new ObjectSequence[2];
        for (int d = 0; d < 2; d++)
        {
            GameObject slot = Make("Digit" + d, null, d, 1);
            // Each slot gets NoValueIndex + 1 children named 0 to NoValueIndex, so every index
            // from 0 through NoValueIndex has a child for ObjectSequence to show.
            for (int child = 0; child <= typer.NoValueIndex; child++) Make(child.ToString(), slot.transform);
            typer.digits[d] = slot.AddComponent<ObjectSequence>();
        }
        typer.Clear();
        var manager = new GameObject("CloseButtons").AddComponent<CloseButtonManager>();
        manager.customCloseButton = Make("Close", null, 8, 4, true).AddComponent<MapaGameCloseButton>();
        manager.customCloseButton.enabled = false;
    }

    static void BuildOutro()
    {
        BasicScene();
        var outro = new GameObject("Outro").AddComponent<Outro>();
        outro.isDigitalVersion = true;
        outro.resultScreen = Make("Result").AddComponent<ObjectSequence>();
        outro.clips = new AudioClip[5];
        for (int i = 0; i < outro.clips.Length; i++)
        {
            Make("Result" + i, outro.resultScreen.transform);
            // There are five result children and five clips. Each clip has 44100 samples at 44100
            // Hz, so its length is 1 second.
            outro.clips[i] = AudioClip.Create("result" + i, 44100, 1, 44100, false);
        }
    }
}
