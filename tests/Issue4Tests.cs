using System;
using System.Collections.Generic;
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

public class Issue4Tests
{
    public Issue4Tests() { Host.Reset(); }

    static string Scene => SceneManager.GetActiveScene().name;

    static T Make<T>(Action<T> set = null) where T : Component
    {
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    static void Open(string scene, Action build = null)
    {
        Host.RegisterScene(scene, () => { new GameObject("cam", typeof(Camera)).tag = "MainCamera"; build?.Invoke(); });
        SceneManager.LoadScene(scene);
        Host.Step();
    }

    static void NoExceptions() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));

    static GameObject Book(float x)
    {
        var go = new GameObject("book" + x, typeof(SpriteRenderer), typeof(BoxCollider2D));
        go.transform.position = new Vector3(x, 0, 0);
        go.transform.localScale = Vector3.one * 0.8f;
        new GameObject("overlay").transform.SetParent(go.transform);
        go.transform.GetChild(0).gameObject.SetActive(false);
        var intro = go.AddComponent<DOTweenAnimation>();
        intro.isFrom = true;
        intro.endValueV3 = new Vector3(x, -10, 0);
        intro.duration = 0.4f;
        return go;
    }

    static InterfaceUnitMultidimensionalArray Units()
    {
        var units = new InterfaceUnitMultidimensionalArray(2);
        for (int i = 0; i < 2; i++) units.elements[i] = Make<InterfaceUnit>(u => { u.pos_Y = 3; u.defaultY = -5; });
        return units;
    }

    static Transform At(float x)
    {
        var t = new GameObject("switch").transform;
        t.position = new Vector3(x, 0, 0);
        return t;
    }

    [Fact]
    public void Books_IntroHoverClickSwapsUnitsAndReturnReopensLastBook()
    {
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
        Assert.Equal(-10, b0.transform.position.y, 3);
        Assert.Equal(-9, rising.transform.position.y, 3);
        Assert.False(rising.IsReady);
        Host.Step(5);
        Assert.InRange(b1.transform.position.y, -9.9f, -0.1f);
        Host.Step(40);
        Assert.Equal(new Vector3(4, 0, 0), b1.transform.position);
        Assert.Equal(2, rising.transform.position.y, 3);
        Assert.True(rising.IsReady);

        Host.MouseOver(b0);
        Host.Step();
        Assert.True(b0.transform.GetChild(0).gameObject.activeSelf);
        Host.Click(b1);
        Assert.False(b0.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(b1.transform.GetChild(0).gameObject.activeSelf);
        Host.Step(10);
        Assert.All(ctl.booksUnits[1].elements, u => Assert.Equal(0, u.transform.localPosition.y));
        Assert.All(ctl.booksUnits[0].elements, u => Assert.InRange(u.transform.localPosition.y, -5.2f, -0.5f));
        Assert.InRange(b1.transform.position.x, 0.01f, 3.9f);
        Host.Step(40);
        Assert.Equal(Vector3.zero, b1.transform.position);
        Assert.Equal(Vector3.one, b1.transform.localScale);
        Assert.Equal(new Vector3(6, 0, 0), b0.transform.position);
        Assert.Equal(0.5f, b0.transform.localScale.x, 3);
        Assert.All(ctl.booksUnits[1].elements, u => Assert.Equal(3, u.transform.localPosition.y, 3));
        Assert.All(ctl.booksUnits[0].elements, u => Assert.Equal(-5, u.transform.localPosition.y, 3));

        Open("Books", build);
        Assert.Equal(0, ctl.books[0].transform.position.y);
        Assert.False(ctl.books[0].GetComponent<DOTweenAnimation>().enabled);
        Host.Step(50);
        Assert.Equal(Vector3.zero, ctl.books[1].transform.position);
        Assert.Equal(new Vector3(6, 0, 0), ctl.books[0].transform.position);
        Assert.All(ctl.booksUnits[1].elements, u => Assert.Equal(3, u.transform.localPosition.y, 3));
        NoExceptions();
    }

    [Fact]
    public void LoadingScreen_FadesAroundTheLoadThenDestroysItself()
    {
        Open("A");
        Host.RegisterScene("Interface", () => new GameObject("cam", typeof(Camera)).tag = "MainCamera");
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
        Assert.Equal(0, screen.bg.color.a);
        Host.Step(5);
        Assert.InRange(screen.characters[0].color.a, 0.4f, 0.6f);
        Assert.False(MouseEventProccessor.Instance.captureEvents);
        nav.LoadLevel("A");
        Host.Step(6);
        Assert.Equal("Interface", Scene);
        Assert.True(nav.isLoading);
        Assert.True(screen != null);
        Host.Step(12);
        Assert.True(screen == null);
        Assert.False(nav.isLoading);
        Assert.False(MouseEventProccessor.Instance.captureEvents);
        NoExceptions();

        Host.Reset();
        Open("A");
        Navigator.getInstance().LoadLevel("B");
        Host.Step(2);
        Assert.Equal("B", Scene);
        Assert.False(Navigator.getInstance().isLoading);
    }

    static void Wav(string file, int seconds)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        var w = new BinaryWriter(File.Create(file));
        w.Write("RIFF".ToCharArray()); w.Write(36 + 16000 * seconds); w.Write("WAVEfmt ".ToCharArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(16000 * seconds); w.Write(new byte[16000 * seconds]);
        w.Dispose();
    }

    static Button Btn() => Make<Button>();

    [Fact]
    public void SongPlayer_PlaysPausesSeeksSavesVolumeAndGoesBack()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(dir + "/Cantece/Images/Pozitive");
        File.WriteAllBytes(dir + "/Cantece/Images/Pozitive/song.png", new byte[0]);
        Wav(dir + "/Cantece/Sounds/Pozitive/song.wav", 1);
        Host.ResourceFolders.Add(dir);
        PlayerPrefs.SetFloat("MovieVolume", 0.4f);
        MapaAudioPlayer.isNegativ = false;
        MapaAudioPlayer.songName = "song";
        MapaAudioPlayer p = null;
        Host.RegisterScene("Player", () =>
        {
            new GameObject("cam", typeof(Camera)).tag = "MainCamera";
            Make<EventSystem>();
            p = Make<MapaAudioPlayer>(m =>
            {
                m.songImage = Make<SpriteRenderer>();
                m.playButton = Btn(); m.pauseButton = Btn(); m.stopButton = Btn();
                m.seekBar = Make<Slider>(); m.volume = Make<Slider>();
            });
        });
        Open("Menu");
        Navigator.getInstance().LoadLevel("Player");
        Host.Step(2);
        Assert.Equal("song", p.songImage.sprite.name);
        AudioSource Src() => Object.FindObjectsOfType<AudioSource>().Single();
        Assert.True(Src().isPlaying);
        Assert.Equal(0.4f, Src().volume);
        Assert.Equal(1, p.seekBar.maxValue, 3);

        Host.Step(10);
        Assert.True(Host.ClickUI(p.pauseButton));
        float at = Src().time;
        Host.Step(10);
        Assert.Equal(at, Src().time);
        Assert.True(Host.ClickUI(p.playButton));
        Host.Step(5);
        Assert.Equal(at + 0.1f, Src().time, 3);

        p.volume.value = 0.7f;
        Assert.Equal(0.7f, Src().volume);
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("MovieVolume"));

        Host.ClickUI(p.seekBar);
        Host.SetMouseButton(0, true);
        Host.Step();
        p.seekBar.value = 0.6f;
        Host.Step(3);
        Assert.Equal(0.6f, p.seekBar.value);
        Host.SetMouseButton(0, false);
        Host.Step();
        Assert.InRange(Src().time, 0.6f, 0.63f);

        Assert.True(Host.ClickUI(p.stopButton));
        Host.Step();
        Assert.True(Host.ClickUI(p.playButton));
        Assert.Equal(0, Src().time);
        Assert.Equal(0.7f, Src().volume);
        Host.Step(55);
        Assert.Equal("Menu", Scene);

        MapaAudioPlayer.songName = "missing";
        Navigator.getInstance().LoadLevel("Player");
        Host.Step(5);
        Assert.Equal("Menu", Scene);
        NoExceptions();
    }

    [Fact]
    public void VisualHelpers_FaderBlinkerAndSortingLayers()
    {
        var fader = Make<Fader>(f => f.fadeTime = 0.2f);
        var copy = Make<Fader>();
        Assert.Same(fader, Fader.Instance);
        Assert.True(copy == null);
        var alphas = new List<float>();
        for (int i = 0; i < 20; i++) { Host.Step(); alphas.Add(fader.GetComponent<Renderer>().material.color.a); }
        Assert.True(alphas.Min() < 0.15f && alphas[5] < alphas[2] && alphas[19] > alphas[14] && alphas[19] > 0.8f);
        fader.SetFaderState(Fader.FaderState.INACTIVE);
        Host.Step(10);
        Assert.Equal(0, fader.GetComponent<Renderer>().material.color.a);

        var blinker = Make<Games.Blinker>(b => b.blinkDuration = 0.1f);
        Host.Step(3);
        Assert.Equal(blinker.fullColor, blinker.blinkerRenderer.color);
        blinker.blink = true;
        var seen = new List<bool>();
        for (int i = 0; i < 20; i++) { Host.Step(); seen.Add(blinker.blinkerRenderer.color == blinker.blinkColor); }
        Assert.Equal(new[] { true, true, true, true, true, false, false, false, false, false }, seen.Skip(seen.IndexOf(true)).Take(10));
        blinker.blink = false;
        blinker.hideAfterDisplay = true;
        Host.Step();
        Assert.Equal(Color.clear, blinker.blinkerRenderer.color);

        var setter = Make<SortingLayerSetter>(s => { s.layerName = "top"; s.sortingOrder = 7; });
        var a = Make<SpriteRenderer>();
        var b = Make<SpriteRenderer>();
        a.transform.SetParent(setter.transform);
        b.transform.SetParent(a.transform);
        b.gameObject.SetActive(false);
        setter.setSortingLayer();
        Assert.All(new[] { a, b }, r => { Assert.Equal("top", r.sortingLayerName); Assert.Equal(7, r.sortingOrder); });
        NoExceptions();
    }
}

