/*
 * Tests the chapter screens by registering scene builders with Host, loading scenes through
 * SceneManager and clicking objects through Host.Click. Each test starts from a reset host, with a
 * temp resource folder that holds the playlist for chapter two. The chapter screen is rebuilt by
 * BuildChapterScreen on every load, so the screen and chapters fields always point at the latest
 * visit. The assertions read the active scene and static state left behind by the screens:
 * MovieConfig.current, CapitolInterface_Data and ActionList.currentChapter.
 */
using System.IO;
using System.Reflection;
using SelbeRio.Interface;
using SelbeRio.Interface.CapitolInterface;
using SelbeRio.Interface.InterfacePlayList;
using SelbeRio.Interface.Navigation;
using SelbeRio.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Chapter screens: the chapter chosen in the menu drives CapitolInterface_Clasa2, IntroRomana and the Mapa screen.</summary>
public class ChapterScreenTests
{
    /// <summary>
    /// Registered with Host as a resource folder, so the playlist and intro images written here are
    /// found like project resources.
    /// </summary>
    readonly string res = Directory.CreateTempSubdirectory("chapters").FullName;
    Clasa2CapitolInterface screen;
    GameObject[] chapters;
    /// <summary>
    /// Copied into the screen at build time, so a test has to set it before loading the scene.
    /// </summary>
    bool skipNoneVisual;

    public ChapterScreenTests()
    {
        Host.Reset();
        Host.ResourceFolders.Add(res);
        Directory.CreateDirectory(Path.Combine(res, "PlayList"));
        Directory.CreateDirectory(Path.Combine(res, "Intro"));
        // Going by the assertions below, currentIndex counts these five actions from 1 (cap2doc1
        // is 1, cap2game2 is 5), and 0 means no action yet.
        File.WriteAllText(Path.Combine(res, "PlayList", "cap2.txt"),
            "VISUAL cap2doc1.mp4\nNON_VISUAL cap2song1\nVISUAL cap2game1\nNON_VISUAL cap2song2\nVISUAL cap2game2\n");
        Host.RegisterScene("Interface_Capitol", BuildChapterScreen);
        // Index 1 selects the second chapter, so Capitol2 (chapters[1]) is the one expected to be
        // shown.
        ActionList.currentChapterIndex = 1;
    }

    /// <summary>
    /// Places the object at x with a BoxCollider2D. Under a parent, the position is local, because
    /// SetParent is told not to keep the world position.
    /// </summary>
    static GameObject Box(string name, float x, GameObject parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, 0, 0);
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>
    /// The MainCamera tag is what Camera.main looks for.
    /// </summary>
    static void AddCamera() => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

    /// <summary>
    /// Only the documentary and the two games get Element objects. Neither song has one, which is
    /// why the non-visual actions have nothing to mark.
    /// </summary>
    void BuildChapterScreen()
    {
        AddCamera();
        chapters = new[] { new GameObject("Capitol1"), new GameObject("Capitol2") };
        foreach (var chapter in chapters) chapter.SetActive(false);
        Box("cap2doc1", -3, chapters[1]).AddComponent<Element>();
        Box("cap2game1", 0, chapters[1]).AddComponent<Element>().type = CapElementType.GAME;
        Box("cap2game2", 3, chapters[1]).AddComponent<Element>().type = CapElementType.GAME;
        screen = new GameObject("CapitolInterface").AddComponent<Clasa2CapitolInterface>();
        screen.capitols = chapters;
        screen.capitolInterfaceSounds = new AudioClip[0];
        screen.indicator = new GameObject("Indicator").AddComponent<Indicator>();
        screen.backButton = Box("Back", -6);
        screen.playButton = Box("Play", 6);
        screen.skipNoneVisual = skipNoneVisual;
    }

    /// <summary>
    /// Steps the host twice after the load, so the new scene's objects have run before the test
    /// asserts.
    /// </summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Step(2);
    }

    static GameObject Find(string name) => GameObject.Find(name);

    [Fact]
    public void ChapterScreen_ShowsChosenChapter_PlaysDocumentaryAndGame_AndGoesBack()
    {
        // An empty builder is enough to make VideoPlayer a scene that can be loaded.
        Host.RegisterScene("VideoPlayer", () => { });
        Load("Interface_Capitol");
        Assert.True(chapters[1].activeSelf);
        Assert.False(chapters[0].activeSelf);
        Assert.Equal(Find("cap2doc1").transform.position, screen.indicator.transform.position);

        // A double click plays the documentary through the chapter's action.
        Host.Click(Find("cap2doc1"));
        Host.Click(Find("cap2doc1"));
        Host.Step(3);
        Assert.Equal("VideoPlayer", SceneManager.GetActiveScene().name);
        Assert.Equal("cap2doc1.mp4", MovieConfig.current.movieName);
        Assert.Equal("Interface_Capitol", MovieConfig.current.nextScene);

        // Back from the video the indicator is on the played documentary; a click selects, play starts the game.
        Navigator.getInstance().LoadLevel("Interface_Capitol");
        Host.Step(3);
        Assert.Equal(Find("cap2doc1").transform.position, screen.indicator.transform.position);
        Host.Click(Find("cap2game2"));
        Assert.Equal(Find("cap2game2").GetComponent<Element>(), screen.indicator.element);
        Host.Click(screen.playButton);
        Host.Step(3);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        // Chapter two, game two gives "c2i2", just as Joc12 in chapter two gives "c2i12" in the
        // Mapa test.
        Assert.Equal("c2i2", CapitolInterface_Data.imageName);
        Assert.Equal("cap2game2", CapitolInterface_Data.fullName);
        // Starting cap2game2 makes it current, and it is the fifth action in the playlist.
        Assert.Equal(5, ActionList.currentChapter.currentIndex);

        Load("Interface_Capitol");
        Host.Click(screen.backButton);
        Host.Step(3);
        Assert.Equal("Interface", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(2, true, "cap2game1")]  // a non-visual action is skipped to the next visual one
    [InlineData(4, true, "cap2game2")]  // ... also when that one is the last
    [InlineData(0, false, "cap2doc1")]  // no action yet: the first lesson
    public void ChapterScreen_IndicatorFollowsCurrentAction(int index, bool skip, string expected)
    {
        // Set before Load, since BuildChapterScreen copies it into the screen.
        skipNoneVisual = skip;
        ActionList.currentChapter.currentIndex = index;
        Load("Interface_Capitol");
        Assert.Equal(Find(expected).transform.position, screen.indicator.transform.position);
    }

    [Fact]
    public void ChapterScreen_PlayWithNoElementMarkedStaysOnTheScreen()
    {
        ActionList.currentChapter.currentIndex = 2; // cap2song1, which no element shows
        Load("Interface_Capitol");
        Host.Click(screen.playButton);
        Host.Step(3);
        Assert.Equal("Interface_Capitol", SceneManager.GetActiveScene().name);
        // Besides staying on the screen, pressing Play must not log any exception.
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ChapterScreen_KeepsTheMarkOnEveryVisit()
    {
        skipNoneVisual = true;
        ActionList.currentChapter.NextAction(); // cap2doc1, the first action, is current
        // Three loads in a row, to show the indicator is placed the same way on every visit, not
        // only on the first.
        for (int visit = 0; visit < 3; visit++)
        {
            Load("Interface_Capitol");
            Assert.Equal(Find("cap2doc1").transform.position, screen.indicator.transform.position);
        }
    }

    [Fact]
    public void Intro_PagesThroughTheChosenGamesIntro_AndStartsIt()
    {
        // The files only need to exist; they are empty. _3 is missing on purpose, so paging stops
        // at _2.
        foreach (var page in new[] { "c2i1", "c2i1_1", "c2i1_2", "c2i1_4" })
            File.WriteAllBytes(Path.Combine(res, "Intro", page + ".png"), new byte[0]);
        SpriteRenderer intro = null;
        GameObject left = null, right = null, next = null;
        Host.RegisterScene("Intro", () =>
        {
            AddCamera();
            var script = new GameObject("Intro").AddComponent<IntroRomana>();
            intro = new GameObject("Image").AddComponent<SpriteRenderer>();
            left = Box("Left", -5);
            right = Box("Right", 5);
            next = Box("Continue", 0);
            next.transform.position = new Vector3(0, 3, 0);
            // The scene's serialized fields.
            foreach (var (field, value) in new (string, object)[] { ("introRenderer", intro), ("leftButton", left), ("rightButton", right), ("continueButton", next) })
                typeof(IntroRomana).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(script, value);
        });
        Load("Interface_Capitol");
        Host.Click(Find("cap2game1"));
        Host.Click(screen.playButton);
        Host.Step(3);

        Assert.Equal("c2i1", intro.sprite.name);
        // On the first page the left button is hidden. After two clicks to the right, the last
        // page in the sequence hides the right button instead.
        Assert.False(left.activeSelf);
        Host.Click(right);
        Host.Click(right);
        Assert.Equal("c2i1_2", intro.sprite.name); // _4 is past the gap at _3
        Assert.True(left.activeSelf);
        Assert.False(right.activeSelf);
        Host.Click(left);
        Assert.Equal("c2i1_1", intro.sprite.name);
        // Continue loads the scene named after the chosen element, cap2game1.
        Host.Click(next);
        Host.Step(3);
        Assert.Equal("cap2game1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MapaChapterScreen_AddsVoices_GameButtonPlaysItsMovie_BackGoesToInterface()
    {
        Host.RegisterScene("Mapa", () =>
        {
            AddCamera();
            chapters = new[] { new GameObject("Capitol1"), new GameObject("Capitol2") };
            foreach (var chapter in chapters) chapter.SetActive(false);
            // The game button is Joc12 inside Capitol2. Its number 12 reappears in the movie name
            // and the next scene checked below.
            Box("Joc12", 0, chapters[1]).AddComponent<GameButtonMapa>();
            var mapa = new GameObject("Mapa").AddComponent<MapaCapitolInterface>();
            mapa.capitols = chapters;
            // One voice clip, so the VOICE layer should end up holding exactly one sound.
            mapa.capitolInterfaceSounds = new[] { AudioClip.Create("voice", 100, 1, 100, false) };
            mapa.backButton = Box("Back", -6);
        });
        Load("Mapa");
        Assert.True(chapters[1].activeSelf);
        Assert.Single(SoundManager.getInstance().getLayerByName("VOICE").sounds);

        Host.Click(Find("Joc12"));
        Host.Step(3);
        Assert.Equal("VideoPlayer", SceneManager.GetActiveScene().name);
        Assert.Equal("c2i12.mp4", MovieConfig.current.movieName);
        Assert.Equal("cap2game12", MovieConfig.current.nextScene);
        // The movie returns to the chapter screen, not to Mapa.
        Assert.Equal("Interface_Capitol", MovieConfig.current.previousScene);

        Load("Mapa");
        Host.Click(Find("Back"));
        Host.Step(3);
        Assert.Equal("Interface", SceneManager.GetActiveScene().name);
    }
}
