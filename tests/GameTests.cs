/*
 * Drives the game scripts inside the Host scene simulation. Each test resets Host, builds
 * GameObjects by hand, loads a registered scene and steps frames, then checks scores, scene
 * changes, sounds and mouse handling. The helpers build components, clickable boxes,
 * ObjectSequence parents with numbered children, silent named clips and a press-release cycle.
 * Scene contents are registered as a builder that runs on load, so a test can get back an object
 * created inside the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MathUtil;
using SelbeRio.Events;
using SelbeRio.GameUtil;
using SelbeRio.Interface;
using SelbeRio.Sound;
using SelbeRio.Visual;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using PR = MathUtil.SimpleCalc.ParseResult;

public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this resets Host before each one.
    /// </summary>
    public GameTests() { Host.Reset(); }

    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Creates a GameObject named after the component type, adds the component, then applies the
    /// optional setter before returning it.
    /// </summary>
    static T Make<T>(Action<T> set = null) where T : Component
    {
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>
    /// The SpriteRenderer and BoxCollider2D make the box a target for Host.Click and
    /// Host.MouseOver, placed on the z = 0 plane.
    /// </summary>
    static GameObject Box(string name, float x, float y = 0)
    {
        var go = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D));
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Adds children named c0 to c(n-1) under the sequence, then sets the shown index. The digit
    /// sequences below use Seq(11, 10): eleven children with index 10 selected.
    /// </summary>
    static ObjectSequence Seq(int children, int shown = 0) => Make<ObjectSequence>(s =>
    {
        for (int i = 0; i < children; i++) new GameObject("c" + i).transform.SetParent(s.transform);
        s.setCurrentChildIndex(shown);
    });

    /// <summary>
    /// 4410 samples at 44100 Hz make each mono clip a tenth of a second long; the name is what
    /// Playing reports.
    /// </summary>
    static AudioClip[] Clips(params string[] names) => names.Select(n => AudioClip.Create(n, 4410, 1, 44100, false)).ToArray();

    /// <summary>
    /// Last with a predicate throws when no source is playing, so a silent scene fails the calling
    /// assert instead of returning null.
    /// </summary>
    static string Playing() => Object.FindObjectsOfType<AudioSource>().Last(s => s.isPlaying).clip.name;

    /// <summary>
    /// Registers the builder (a camera tagged MainCamera plus the caller's objects), loads the
    /// scene and steps once before returning what the builder made. The result stays default if the
    /// builder never ran.
    /// </summary>
    static T Open<T>(string scene, Func<T> build)
    {
        T made = default;
        Host.RegisterScene(scene, () => { new GameObject("cam", typeof(Camera)).tag = "MainCamera"; made = build(); });
        SceneManager.LoadScene(scene);
        Host.Step();
        return made;
    }

    /// <summary>
    /// A full click at the current mouse position: button 0 is held down for one Step, then
    /// released for one Step.
    /// </summary>
    static void Press() { Host.SetMouseButton(0, true); Host.Step(); Host.SetMouseButton(0, false); Host.Step(); }

    [Theory]
    [InlineData(1, 7, 0)]
    [InlineData(1, 6, 50)]
    [InlineData(3, 6, 75)]
    [InlineData(5, 6, 100)]
    public void Clasa2Game_ScoresFirstAnswersAndGoesToOutro(int good, int total, int score)
    {
        var game = Make<Games.Clasa2MainGameScript<int>>();
        // Only the first answer to each question counts, and a second one is refused. The first
        // answer is correct for the first `good` questions, and IsUniqueBadAnswer(7) must match
        // that.
        for (int q = 0; q < total; q++)
        {
            game.RegisterQuestion(true);
            Assert.True(game.RegisterAnswer(q < good, 7));
            Assert.False(game.RegisterAnswer(true, 1));
            Assert.Equal(q < good, game.IsUniqueBadAnswer(7));
        }
        // No Step follows die, so storing LastScore and switching to Outro must happen during the
        // call.
        game.die();
        Assert.Equal(score, Clasa2ScoreHolder.LastScore);
        Assert.Equal("Outro", Scene);
    }

    [Fact]
    public void StarsAndCustomGames_DieStoresResultStopsSoundsAndGoesToOutroOnce()
    {
        int outros = 0;
        Host.RegisterScene("Outro", () => outros++);
        var stars = Make<StarsMainGameScript<int>>();
        // The second argument is q > 0, true for q = 1, 2 and 3, so three of four answers count
        // and the stored score is 75.
        for (int q = 0; q < 4; q++) { stars.RegisterQuestion(); stars.RegisterAnswer(q, q > 0); }
        stars.die(0);
        Host.Step(2);
        Assert.Equal(75, StarsScoreHelper.GetScore());
        // A sound is started before the custom game dies, so the DoesNotContain check shows that
        // die stops it.
        SoundManager.getInstance().addSound(Clips("a")[0]).Play();
        var game = Make<CustomGameScript>();
        game.die(2);
        // The second die on the same game is ignored: GameResult stays 2, and this game adds only
        // one Outro load, for two in total with the stars game.
        game.die(0);
        Assert.Equal(2, Outro.GameResult);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
        Assert.Equal(2, outros);
    }

    [Theory]
    [InlineData(true, "caiet1pag4")]
    [InlineData(false, "cap1game2")]
    public void Intro_ShowsItsImageAndClickGoesOn(bool digital, string next)
    {
        // An empty Intros/caiet1pag4.png in a temp resource folder must become the intro's sprite,
        // chosen by Clasa3_DataHolder.gameName.
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllBytes(Directory.CreateDirectory(dir + "/Intros").FullName + "/caiet1pag4.png", new byte[0]);
        Host.ResourceFolders.Add(dir);
        Clasa3_DataHolder.gameName = "caiet1pag4";
        CapitolInterface_Data.fullName = "cap1game2";
        // digitalVersion picks the next scene: true goes to the gameName scene, false to
        // CapitolInterface_Data.fullName.
        var intro = Open("Intro", () => Make<Intro>(i =>
        {
            i.image = Make<SpriteRenderer>();
            i.nextButton = Box("next", 2);
            i.digitalVersion = digital;
        }));
        Assert.Equal("caiet1pag4", intro.image.sprite.name);
        Host.Click(intro.nextButton);
        Assert.Equal(next, Scene);
    }

    [Theory]
    [InlineData(true, "Caiet1")]
    [InlineData(false, "Interface_Capitol")]
    public void Outros_ShowResultPlayItsClipAndLeaveOnClick(bool digital, string next)
    {
        Outro.GameResult = 1;
        Clasa3_DataHolder.lastSceneName = "Caiet1";
        var outro = Open("Outro", () => Make<Outro>(o => { o.resultScreen = Seq(3); o.clips = Clips("c0", "c1", "c2"); o.isDigitalVersion = digital; }));
        // With GameResult 1, only child 1 of the three result screens is active and clip c1 plays.
        Assert.Equal(new[] { 1 }, Enumerable.Range(0, 3).Where(i => outro.resultScreen.transform.GetChild(i).gameObject.activeSelf));
        Assert.Equal("c1", Playing());
        Press();
        Assert.Equal(next, Scene);

        // Dying with 1 or 0 sets the result OutroRomana reads; it plays the clip at that index and
        // in both cases leaves for Interface_Capitol.
        Make<CustomRomanaGameScript>().die(digital ? 1 : 0);
        Open("Outro", () => Make<OutroRomana>(o => { o.resultScreen = Seq(2); o.clips = Clips("r0", "r1"); }));
        Assert.Equal(digital ? "r1" : "r0", Playing());
        Press();
        Assert.Equal("Interface_Capitol", Scene);

        OutroScreen.GameResult = digital ? 2 : 0;
        // With lastBookIndex 2 the OutroScreen leaves for Caiet2 in both cases; result 2 draws
        // from goodClips and 0 from badClips.
        Clasa3_DataHolder.lastBookIndex = 2;
        Open("Outro", () => Make<OutroScreen>(o => { o.resultScreen = Seq(3); o.goodClips = Clips("good1", "good2"); o.badClips = Clips("bad1", "bad2"); }));
        Assert.StartsWith(digital ? "good" : "bad", Playing());
        Press();
        Assert.Equal("Caiet2", Scene);
    }

    [Fact]
    public void MathKeyboard_TypesDeletesAndTyperReadsTheNumber()
    {
        var t = Open("Math", () => Make<MathNumberTyper>(typer =>
        {
            typer.keyboard = Make<MathKeyboard>(kb =>
            {
                // The ten keys sit 1.5 apart from x = -7 to 6.5, and delete sits above them at y =
                // 3, so no two boxes overlap.
                kb.numberKeys = Enumerable.Range(0, 10).Select(i => Box("k" + i, i * 1.5f - 7)).ToArray();
                kb.DeleteKey = Box("del", 0, 3);
            });
            typer.digits = new[] { Seq(11, 10), Seq(11, 10), Seq(11, 10) };
        }));
        foreach (var key in new[] { 2, 3 }) Host.Click(t.keyboard.numberKeys[key]);
        Assert.Equal(23, t.Value);
        // Delete drops the last typed digit, turning 23 into 2, and 9 then gives 29.
        Host.Click(t.keyboard.DeleteKey);
        Host.Click(t.keyboard.numberKeys[9]);
        Assert.Equal(29, t.Value);
        // Setting the middle sequence to index 10 and the last to 4 must read as 204, so index 10
        // between digits counts as a zero.
        t.digits[1].setCurrentChildIndex(10);
        t.digits[2].setCurrentChildIndex(4);
        Assert.Equal(204, t.Value);
    }

    [Theory]
    [InlineData("12-5=7", PR.SUCCES)]
    [InlineData("6:3=2", PR.SUCCES)]
    [InlineData("12a5=7", PR.INVALID_CHAR)]
    [InlineData("1+2-3=0", PR.TO_MANY_OPERATIONS)]
    [InlineData("12+5", PR.NO_EQUAL)]
    [InlineData("12+=5", PR.EMPTY_TERM)]
    [InlineData("5=2+3", PR.EMPTY_TERM)]
    [InlineData("99999999999+1=2", PR.INVALID_TERM)]
    [InlineData("2+2=5", PR.WRONG_RESULT)]
    [InlineData("7:2=3", PR.CALC_CREATE_FAILD)]
    public void SimpleCalc_FromStringReportsEachResult(string text, PR expected)
    {
        Assert.Equal(expected, SimpleCalc.FromString(text, out var calc));
        // Only a successful parse produces a calc, and its text is the input with ':' shown as
        // '/'. On every failure calc stays null, hence the null-conditional.
        Assert.Equal(expected == PR.SUCCES ? text.Replace(':', '/') : null, calc?.ToString());
    }

    [Fact]
    public void Generator_RefusesBadConfigsKeepsRulesAndNeverRepeats()
    {
        var gen = Make<SimpleCalcGenerator>(g =>
        {
            g.firstTermRange = g.secondTermRange = new NumberRange { min = 1, max = 9 };
            g.resultRange = new NumberRange { min = 10, max = 18 };
            g.canHaveTrecere = false;
            g.mustHaveTrecere = true;
        });
        // Requiring trecere while forbidding it still configures, but then no calc can be produced
        // and GenerateCalc returns null.
        gen.Configure();
        Assert.Null(gen.GenerateCalc());
        gen.canHaveTrecere = true;
        gen.Configure();
        var seen = new HashSet<string>();
        // 25 sums of 1..9 reach 10 when a+b and b+a count once.
        for (int i = 0; i < 25; i++)
        {
            var c = gen.GenerateCalc();
            Assert.InRange(c.getResult(), 10, 18);
            Assert.True(c.HasTrecere(out _));
            // Storing the smaller term first makes a+b and b+a the same key, so Add returning
            // false would mean a repeat.
            Assert.True(seen.Add(Math.Min(c.FirstTerm, c.SecondTerm) + "+" + Math.Max(c.FirstTerm, c.SecondTerm)));
        }
        // Once all 25 pairs are used up, the generator has nothing new and returns null.
        Assert.Null(gen.GenerateCalc());
        SimpleCalc.FromString("52-7=45", out var borrow);
        Assert.True(borrow.HasTrecere(out bool[] spots) && !spots[0] && spots[1]);
        // The output is random, so the check runs 20 times: with arguments 0, 0, 5 it must always
        // be exactly 1 and 2 in some order.
        for (int i = 0; i < 20; i++)
            Assert.Equal(new[] { 1, 2 }, SimpleCalcGenerator.GenerateCloseNumbers(0, 0, 5).OrderBy(n => n));
    }

    [Fact]
    public void MenuButtons_HoverInfoAndGoWhereTheySay()
    {
        var btn = Open("Interface", () =>
        {
            var b = Box("Caiet1", 0);
            new GameObject("panel").transform.SetParent(b.transform);
            b.transform.GetChild(0).gameObject.SetActive(false);
            Make<ScalingBar>().transform.SetParent(b.transform);
            b.AddComponent<RevistaButon>().hasInfo = true;
            return b;
        });
        var panel = btn.transform.GetChild(0).gameObject;
        var bar = btn.GetComponentInChildren<ScalingBar>().transform;
        // Thirty frames of hover show the info panel and grow the ScalingBar to scale 1; thirty
        // frames with the mouse moved away hide the panel and shrink the bar to 0.
        Host.MouseOver(btn);
        Host.Step(30);
        Assert.True(panel.activeSelf);
        Assert.Equal(1f, bar.localScale.x, 3);
        Host.MousePosition = Vector3.zero;
        Host.Step(30);
        Assert.False(panel.activeSelf);
        Assert.Equal(0f, bar.localScale.x, 3);
        // The button's GameObject is named Caiet1, and that is the scene the click must open.
        Host.Click(btn);
        Assert.Equal("Caiet1", Scene);

        // The back button returns to Interface and sets lastBookIndex to -1.
        Host.Click(Open("Caiet2", () => Box("back", 0).AddComponent<RevistaBackButton>().gameObject));
        Assert.Equal("Interface", Scene);
        Assert.Equal(-1, Clasa3_DataHolder.lastBookIndex);

        Clasa3_DataHolder.lastSceneName = "Caiet3";
        var close = Open("game", () =>
        {
            // The close button is disabled and only handed to CloseButtonManager, yet clicking it
            // must still load lastSceneName.
            var c = Box("close", 0).AddComponent<MapaGameCloseButton>();
            c.enabled = false;
            Make<CloseButtonManager>().customCloseButton = c;
            return c;
        });
        Host.Click(close.gameObject);
        Assert.Equal("Caiet3", Scene);
    }

    [Fact]
    public void MapaButton_StartsTheTeacherToolByItsWindowsPathThenQuits()
    {
        string cwd = Directory.GetCurrentDirectory();
        string work = Directory.CreateTempSubdirectory().FullName + "/w";
        // On Unix a backslash is an ordinary filename character, so this names one file in the
        // temp folder next to w, not inside it. That is the path produced by joining the working
        // directory w with a backslash-separated tail.
        string tool = work + "\\Mapa\\EDUTeacherUtil.exe";
        Directory.CreateDirectory(work + "\\Mapa\\");
        File.WriteAllText(tool, "#!/bin/sh\n");
        // The execute bit and a shell line let the process start succeed on an otherwise empty
        // script.
        File.SetUnixFileMode(tool, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        Directory.CreateDirectory(work);
        // The working directory is process-wide, so the finally block restores it even when the
        // click or an assert throws.
        Directory.SetCurrentDirectory(work);
        try
        {
            Host.Click(Open("Interface", () => Box("mapa", 0).AddComponent<MapaButton>().gameObject));
            // After starting the tool, the button asks the application to quit.
            Assert.True(Host.QuitRequested);
        }
        finally { Directory.SetCurrentDirectory(cwd); }
    }

    [Fact]
    public void MouseEvents_ClickNeedsSameObjectDoubleClickFilterAndCaptureOff()
    {
        var seen = new List<string>();
        // a at x = -2 accepts double clicks; b at x = 2 does not.
        var a = Open("S", () => Box("a", -2)).AddComponent<MouseEventSystem>();
        var b = Box("b", 2).AddComponent<MouseEventSystem>();
        a.hasDoubleClick = true;
        a.MouseEvent += (g, t) => seen.Add(g.name + t);
        b.MouseEvent += (g, t) => seen.Add(g.name + t);
        Host.Step();
        // Two clicks on a give CLICK, CLICK and DOUBLE_CLICK, because the second click still
        // reports a plain CLICK; the two clicks on b give only CLICKs.
        foreach (var go in new[] { a, a, b, b }) Host.Click(go.gameObject);
        Host.MouseOver(a.gameObject);
        // The button goes down over a and comes up over b, and nothing may be reported, because a
        // click needs press and release on the same object.
        Host.SetMouseButton(0, true);
        Host.Step();
        Host.MouseOver(b.gameObject);
        Press(); // released over another object
        // The filter passes only b's events, which adds the third bCLICK. With capture off
        // afterwards, the last click on a is dropped.
        MouseEventProccessor.Instance.MouseEventFilter = t => t == b;
        Host.Click(a.gameObject);
        Host.Click(b.gameObject);
        MouseEventProccessor.Instance.MouseEventFilter = null;
        MouseEventProccessor.Instance.captureEvents = false;
        Host.Click(a.gameObject);
        Assert.Equal(new[] { "aCLICK", "aCLICK", "aDOUBLE_CLICK", "bCLICK", "bCLICK", "bCLICK" }, seen);
    }
}
