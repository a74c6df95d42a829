/*
 * Covers interface scenes in the Host simulation: the book selector with its tweened intro, hover
 * overlay and swap of unit rows, and the loading screen around Navigator loads. It also covers the
 * song player's controls and saved volume, and small visual helpers. Each test resets Host, builds
 * content in a scene builder, steps frames, checks positions, colours, active flags and the
 * current scene, and finally requires that no logged line starts with Exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using SelbeRio.Events;
using SelbeRio.Interface.Navigation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class InterfaceTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so Host starts fresh for each one.
    /// </summary>
    public InterfaceTests() { Host.Reset(); }

    static string Scene => SceneManager.GetActiveScene().name;

    static T Make<T>(Action<T> set = null) where T : Component
    {
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>
    /// The MainCamera tag lets lookups such as Camera.main find this camera.
    /// </summary>
    static void Cam() => new GameObject("cam", typeof(Camera)).tag = "MainCamera";

    /// <summary>
    /// Unlike the GameTests helper, this returns nothing, so tests capture what the builder makes
    /// in outer variables.
    /// </summary>
    static void Open(string scene, Action build = null)
    {
        Host.RegisterScene(scene, () => { Cam(); build?.Invoke(); });
        SceneManager.LoadScene(scene);
        Host.Step();
    }

    /// <summary>
    /// Exceptions thrown inside Host.Step end up in Host.Logs, so this runs after all steps as the
    /// final check.
    /// </summary>
    static void NoExceptions() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));

    /// <summary>
    /// A book at x with scale 0.8 and a hidden overlay child for hover. Because isFrom is set, its
    /// DOTween animation starts at (x, -10) and moves back to where the book stands over 0.4 s.
    /// </summary>
    static GameObject Book(float x)
    {
        var go = new GameObject("book" + x, typeof(SpriteRenderer), typeof(BoxCollider2D));
        go.transform.position = new Vector3(x, 0, 0);
        go.transform.localScale = Vector3.one * 0.8f;
        new GameObject("overlay").transform.SetParent(go.transform);
        go.transform.GetChild(0).gameObject.SetActive(false);
        var intro = go.AddComponent<DOTweenAnimation>();
        (intro.isFrom, intro.endValueV3, intro.duration) = (true, new Vector3(x, -10, 0), 0.4f);
        return go;
    }

    /// <summary>
    /// Two units per book, each with pos_Y 3 and defaultY -5; the asserts expect shown units to
    /// settle at local y 3 and hidden ones at -5.
    /// </summary>
    static InterfaceUnitMultidimensionalArray Units() => new InterfaceUnitMultidimensionalArray(0)
    {
        elements = new[] { 0, 1 }.Select(_ => Make<InterfaceUnit>(u => { u.pos_Y = 3; u.defaultY = -5; })).ToArray()
    };

    static Transform At(float x)
    {
        var t = new GameObject("switch").transform;
        t.position = new Vector3(x, 0, 0);
        return t;
    }

    [Fact]
    public void Books_IntroHoverClickSwapsUnitsAndReturnReopensLastBook()
    {
        // LastBook is private and static, so it outlives scene loads. It is set to -1 before the
        // first load, and the second load below depends on what the swap leaves there.
        typeof(InterfaceBookController).GetField("LastBook", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        InterfaceBookController ctl = null;
        CapInterfaceElementAnim rising = null;
        Action build = () =>
        {
            ctl = Make<InterfaceBookController>(c => { c.books = new[] { Book(-4), Book(4) }; c.switchPositions = new[] { At(-6), At(6) }; c.booksUnits = new[] { Units(), Units() }; });
            rising = Make<CapInterfaceElementAnim>(e => { e.transform.position = new Vector3(1, 2, 0); e.animDuration = 0.3f; e.animEase = Ease.OutQuad; });
        };
        Open("Books", build);
        GameObject b0 = ctl.books[0], b1 = ctl.books[1];
        // Right after load, the book tweens have just left y -10 and the rising element starts at
        // -9, 11 below its set y of 2, and is not ready yet.
        Assert.InRange(b0.transform.position.y, -10, -9);
        Assert.Equal(-9, rising.transform.position.y, 3);
        Assert.False(rising.IsReady);
        // After 45 frames, both intro tweens (0.4 s and 0.3 s) have ended.
        Host.Step(45);
        Assert.Equal(0, b1.transform.position.y);
        Assert.Equal(2, rising.transform.position.y, 3);
        Assert.True(rising.IsReady);

        Host.MouseOver(b0);
        Host.Step();
        Assert.True(b0.transform.GetChild(0).gameObject.activeSelf);
        // Clicking b1 hides b0's overlay and starts the swap. Ten frames in, book 1's units are
        // passing local y 0 on the way up while book 0's are heading toward -5.
        Host.Click(b1);
        Assert.False(b0.transform.GetChild(0).gameObject.activeSelf);
        Host.Step(10);
        Assert.All(ctl.booksUnits[1].elements, u => Assert.Equal(0, u.transform.localPosition.y));
        Assert.All(ctl.booksUnits[0].elements, u => Assert.InRange(u.transform.localPosition.y, -5.2f, -0.5f));
        Host.Step(40);
        // At the end of the swap, the chosen book is at the origin at full scale and the other is
        // at the switch position at x 6 with half scale.
        Assert.Equal((Vector3.zero, Vector3.one), (b1.transform.position, b1.transform.localScale));
        Assert.Equal((new Vector3(6, 0, 0), 0.5f), (b0.transform.position, b0.transform.localScale.x));
        Assert.All(ctl.booksUnits[1].elements, u => Assert.Equal(3, u.transform.localPosition.y, 3));
        Assert.All(ctl.booksUnits[0].elements, u => Assert.Equal(-5, u.transform.localPosition.y, 3));
        // The other book opened while the swap still runs (b1 is moving, so not by a mouse click): only its units come up.
        Host.Click(b0);
        ctl.OpenBook(b1);
        Host.Step(50);
        Assert.All(ctl.booksUnits[0].elements, u => Assert.Equal(-5, u.transform.localPosition.y, 3));

        // Loading Books again rebuilds everything, but the kept LastBook makes book 1 reopen. Book
        // 0 starts at rest at y 0, and book 1 returns to the origin with its units up.
        Open("Books", build);
        Assert.Equal(0, ctl.books[0].transform.position.y);
        Host.Step(50);
        Assert.Equal(Vector3.zero, ctl.books[1].transform.position);
        Assert.All(ctl.booksUnits[1].elements, u => Assert.Equal(3, u.transform.localPosition.y, 3));
        NoExceptions();
    }

    [Fact]
    public void LoadingScreen_FadesAroundTheLoadThenDestroysItself()
    {
        Open("A");
        // The LoadingScreen prefab has a background and one child character, with a 0.2 s fade;
        // the Navigator load below must bring a copy into the scene.
        Host.RegisterScene("Interface", Cam);
        Host.Build(() => Host.RegisterPrefab("LoadingScreen", Make<LoadingScreenMapaCls3>(s =>
        {
            s.bg = s.gameObject.AddComponent<SpriteRenderer>();
            s.characters = new[] { new GameObject("ch").AddComponent<SpriteRenderer>() };
            s.characters[0].transform.SetParent(s.transform);
            s.duration = 0.2f;
        }).gameObject));
        var nav = Navigator.getInstance();
        nav.LoadLevel("Interface");
        var screen = Object.FindObjectOfType<LoadingScreenMapaCls3>();
        // The fade starts from transparent, and five frames later the character is about half
        // visible; mouse capture stays off throughout.
        Assert.Equal(0, screen.bg.color.a);
        Host.Step(5);
        Assert.InRange(screen.characters[0].color.a, 0.4f, 0.6f);
        Assert.False(MouseEventProccessor.Instance.captureEvents);
        // This second load is issued mid-transition. Six frames later Interface must be active and
        // the navigator still loading; twelve more frames end the load and destroy the screen.
        nav.LoadLevel("A");
        Host.Step(6);
        Assert.Equal("Interface", Scene);
        Assert.True(nav.isLoading);
        Host.Step(12);
        // Unity's overloaded == reports a destroyed object as null even though the C# reference is
        // still set.
        Assert.True(screen == null);
        Assert.False(nav.isLoading);
        Assert.False(MouseEventProccessor.Instance.captureEvents);
        NoExceptions();
    }

    /// <summary>
    /// The RIFF size 16036 is the 36 header bytes after it plus 16000 data bytes. At a byte rate of
    /// 16000 per second, the 16000 zero bytes make one second of silence.
    /// </summary>
    static void Wav(string file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using var w = new BinaryWriter(File.Create(file));
        w.Write("RIFF".ToCharArray()); w.Write(16036); w.Write("WAVEfmt ".ToCharArray());
        w.Write(16); w.Write(0x10001); w.Write(8000); w.Write(16000); w.Write(0x100002); // PCM mono 8 kHz 16-bit
        w.Write("data".ToCharArray()); w.Write(16000); w.Write(new byte[16000]);
    }

    [Fact]
    public void SongPlayer_PlaysPausesSeeksSavesVolumeAndGoesBack()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        // These are the image and sound the player must find for songName "song" with isNegativ
        // false.
        File.WriteAllBytes(Directory.CreateDirectory(dir + "/Cantece/Images/Pozitive").FullName + "/song.png", new byte[0]);
        Wav(dir + "/Cantece/Sounds/Pozitive/song.wav");
        Host.ResourceFolders.Add(dir);
        // The saved MovieVolume of 0.4 must become the source's starting volume.
        PlayerPrefs.SetFloat("MovieVolume", 0.4f);
        (MapaAudioPlayer.isNegativ, MapaAudioPlayer.songName) = (false, "song");
        MapaAudioPlayer p = null;
        Host.RegisterScene("Player", () =>
        {
            Cam();
            Make<EventSystem>();
            p = Make<MapaAudioPlayer>(m =>
            {
                m.songImage = Make<SpriteRenderer>();
                m.playButton = Make<Button>(); m.pauseButton = Make<Button>(); m.stopButton = Make<Button>();
                m.seekBar = Make<Slider>(); m.volume = Make<Slider>();
            });
        });
        // The player is reached through Navigator from Menu, so the test can later check that it
        // returns there.
        Open("Menu");
        Navigator.getInstance().LoadLevel("Player");
        Host.Step(2);
        Assert.Equal("song", p.songImage.sprite.name);
        AudioSource Src() => Object.FindObjectsOfType<AudioSource>().Single();
        Assert.True(Src().isPlaying);
        Assert.Equal(0.4f, Src().volume);

        Host.Step(10);
        // ClickUI returns whether the click reached the button. While paused, the source's time
        // must not move.
        Assert.True(Host.ClickUI(p.pauseButton));
        float at = Src().time;
        Host.Step(10);
        Assert.Equal(at, Src().time);
        Assert.True(Host.ClickUI(p.playButton));
        Host.Step(5);
        // Five Steps after resuming must add 0.1 s of playback, so each Step advances audio by
        // 0.02 s.
        Assert.Equal(at + 0.1f, Src().time, 3);

        // Moving the volume slider must set the source volume and save MovieVolume immediately.
        p.volume.value = 0.7f;
        Assert.Equal(0.7f, Src().volume);
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("MovieVolume"));

        // While the seek bar is held, the value the test sets must not be overwritten by playback
        // progress. On release, the source jumps to 0.6 of the one-second clip.
        Host.ClickUI(p.seekBar);
        Host.SetMouseButton(0, true);
        Host.Step();
        p.seekBar.value = 0.6f;
        Host.Step(3);
        Assert.Equal(0.6f, p.seekBar.value);
        Host.SetMouseButton(0, false);
        Host.Step();
        Assert.InRange(Src().time, 0.6f, 0.63f);

        // Stop followed by play restarts from 0. The 55 frames, 1.1 s at 0.02 s each, outlast the
        // clip, after which the player returns to Menu.
        Assert.True(Host.ClickUI(p.stopButton));
        Host.Step();
        Assert.True(Host.ClickUI(p.playButton));
        Assert.Equal(0, Src().time);
        Host.Step(55);
        Assert.Equal("Menu", Scene);

        // With no files for the song, the load must end back at Menu without logging an exception.
        MapaAudioPlayer.songName = "missing";
        Navigator.getInstance().LoadLevel("Player");
        Host.Step(5);
        Assert.Equal("Menu", Scene);
        NoExceptions();
    }

    [Fact]
    public void VisualHelpers_FaderBlinkerAndSortingLayers()
    {
        // Fader keeps a single instance: the second one must end up destroyed while the first
        // stays Fader.Instance.
        var fader = Make<Fader>(f => f.fadeTime = 0.2f);
        var copy = Make<Fader>();
        Assert.Same(fader, Fader.Instance);
        Assert.True(copy == null);
        // With fadeTime 0.2, alpha must drop below 0.15 by the tenth frame and rise above 0.5 by
        // the twentieth.
        var alphas = Enumerable.Range(0, 20).Select(_ => { Host.Step(); return fader.GetComponent<Renderer>().material.color.a; }).ToList();
        Assert.True(alphas[9] < 0.15f && alphas[5] < alphas[2] && alphas[19] > 0.5f); // down to clear, then back
        // In the INACTIVE state, alpha must sit at 0 after ten frames.
        fader.SetFaderState(Fader.FaderState.INACTIVE);
        Host.Step(10);
        Assert.Equal(0, fader.GetComponent<Renderer>().material.color.a);

        // With blinkDuration 0.1, the renderer must show blinkColor for five frames and then
        // fullColor for five, counted from the first frame it switches.
        var blinker = Make<Games.Blinker>(b => b.blinkDuration = 0.1f);
        Host.Step(3);
        Assert.Equal(blinker.fullColor, blinker.blinkerRenderer.color);
        blinker.blink = true;
        var seen = Enumerable.Range(0, 20).Select(_ => { Host.Step(); return blinker.blinkerRenderer.color == blinker.blinkColor; }).ToList();
        Assert.Equal(new[] { true, true, true, true, true, false, false, false, false, false }, seen.Skip(seen.IndexOf(true)).Take(10));
        (blinker.blink, blinker.hideAfterDisplay) = (false, true);
        Host.Step();
        Assert.Equal(Color.clear, blinker.blinkerRenderer.color);

        var setter = Make<SortingLayerSetter>(s => { s.layerName = "top"; s.sortingOrder = 7; });
        SpriteRenderer a = Make<SpriteRenderer>(), b = Make<SpriteRenderer>();
        a.transform.SetParent(setter.transform);
        b.transform.SetParent(a.transform);
        // b is inactive and nested two levels down, yet setSortingLayer must still set its layer
        // and order.
        b.gameObject.SetActive(false);
        setter.setSortingLayer();
        Assert.All(new[] { a, b }, r => { Assert.Equal("top", r.sortingLayerName); Assert.Equal(7, r.sortingOrder); });
        NoExceptions();
    }
}

