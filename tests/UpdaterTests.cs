/*
 * Runs the standalone update flow end to end against a local HTTP server. Each test writes a
 * version file and a setup file into a temporary www folder, points the product's update URL at
 * it, scripts the console answers, then steps the host until the expected outcome appears. The
 * constructor and Dispose bracket every test: they swap HOME and the working directory and clear
 * VersionCheck's static state, so nothing from one test carries into the next. The cases cover a
 * download handed to the updater, declining with and without the seven-day silence, the thread
 * curl events arrive on, each failure's fallback box, and the no-newer-version case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using SelbeRio.Data.Curl;
using SelbeRio.Events;
using SelbeRio.Interface;
using SelbeRio.Interface.Standalone;
using SelbeRio.Visual.Native;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for every test and calls Dispose after it, so these fields are fresh
/// each time. TestSetup turns off parallel runs because HOME, the current directory and static
/// state are shared by the whole process.
/// </summary>
public class UpdaterTests : IDisposable
{
    /// <summary>
    /// Served over HTTP; Serve writes setup.exe and version.txt here.
    /// </summary>
    readonly string www = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// HOME points here during a test, so the downloaded setup lands under home/Downloads and is
    /// removed with the folder.
    /// </summary>
    readonly string home = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Captured before the constructor changes them, so Dispose can restore both.
    /// </summary>
    readonly string oldHome = Environment.GetEnvironmentVariable("HOME"), oldCwd = Environment.CurrentDirectory;
    readonly LocalServer server;

    public UpdaterTests()
    {
        // Host state and the once-per-run version result are cleared first, so no earlier test's
        // answer is reused.
        Host.Reset();
        ForgetVersionCheck();
        // Url reads the port this server ends up on.
        server = new LocalServer("-m http.server --bind 127.0.0.1 {0}", www);
        // Every update check in these tests fetches version.txt from this local server.
        ProductConfig.getInstance().UPDATE_SERVER = Url("version.txt");
        Environment.SetEnvironmentVariable("HOME", home);
        // Tests run from the stub folder; the noupdater case moves to home instead, which yields
        // error 6.
        Environment.CurrentDirectory = LocalServer.Stubs();
    }

    public void Dispose()
    {
        // The server stops before its folder is deleted; then the environment is restored and the
        // version state cleared again, so nothing after this test sees its check.
        server.Dispose();
        Environment.SetEnvironmentVariable("HOME", oldHome);
        Environment.CurrentDirectory = oldCwd;
        Directory.Delete(www, true);
        Directory.Delete(home, true);
        ForgetVersionCheck();
    }

    // VersionCheck asks the server once a run; each test is a new run.
    static void ForgetVersionCheck() => typeof(VersionCheck).GetField("state", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    string Url(string file) => $"http://127.0.0.1:{server.Port}/{file}";
    string Downloads => Path.Combine(home, "Downloads");

    /// <summary>
    /// Writes at most 5,000,000 bytes of seeded random data, then SetLength brings the file to
    /// setupSize. For 3,000,000 the whole file is random; for the 200,000,000 cancel case only the
    /// first 5,000,000 bytes are. The returned array is that prefix, so it equals the file only
    /// when setupSize is at most 5,000,000.
    /// </summary>
    byte[] Serve(string version, long setupSize, string url = null, long? size = null)
    {
        var setup = new byte[Math.Min(setupSize, 5_000_000)];
        new System.Random(1).NextBytes(setup);
        using (var file = File.Create(Path.Combine(www, "setup.exe")))
        {
            file.Write(setup);
            file.SetLength(setupSize);
        }
        // An empty url leaves out the URL line, null points it at setup.exe, and size overrides
        // the advertised SIZE while the file keeps setupSize.
        File.WriteAllText(Path.Combine(www, "version.txt"),
            $"VERSION={version}\n" + (url == "" ? "" : $"URL={url ?? Url("setup.exe")}\n") + $"SIZE={size ?? setupSize}\n");
        return setup;
    }

    /// <summary>
    /// Each call adds a new StandaloneUpdater on its own GameObject.
    /// </summary>
    StandaloneUpdater Updater() => new GameObject("Updater").AddComponent<StandaloneUpdater>();

    [Fact]
    public void NewerVersionIsDownloadedAndHandedToTheUpdater()
    {
        // 3,000,000 is under the 5,000,000 cap, so setup holds the whole served file and can be
        // compared byte for byte.
        byte[] setup = Serve("1.2.0", 3_000_000);
        GameObject closeButton = null, other = null;
        Host.Build(() =>
        {
            new GameObject("Main").AddComponent<MainInterface>();
            closeButton = new GameObject("Quit");
            closeButton.AddComponent<InterfaceCloseButton>();
            other = new GameObject("CloseMenu");
        });
        // The y accepts the download offer; the n is read by the progress bar's cancel check, so
        // the download goes on.
        using var console = new NativeConsole("y\nn\n");
        Host.Step();

        // While the update runs, the mouse filter lets only the close button through; after the
        // quit it is removed again.
        var filter = MouseEventProccessor.Instance.MouseEventFilter;
        Assert.True(filter(closeButton.AddComponent<BoxCollider2D>()));
        Assert.False(filter(other.AddComponent<BoxCollider2D>()));
        var updater = UnityEngine.Object.FindObjectOfType<StandaloneUpdater>();
        bool completed = false;
        updater.OnDownloadComplete += () => completed = true;
        // Steps until the flow asks the host to quit, which happens after the completion box.
        LocalServer.StepUntil(() => Host.QuitRequested);

        Assert.True(completed);
        Assert.Null(MouseEventProccessor.Instance.MouseEventFilter);
        string setupPath = Path.Combine(Downloads, "setup.exe");
        Assert.Equal(setup, File.ReadAllBytes(setupPath));
        string shown = console.Output;
        Assert.Contains("Există o versiune nouă a aplicației.\nDoriți să o descărcați acum?\n[ ] Nu mai întreba timp de 7 zile", shown);
        Assert.Contains("[Progress] Actualizare (total 100)\n[Progress] line 0: Se descarcă actualizarea...\n[Progress] line 2: Timp rămas: se calculează...", shown);
        Assert.Matches(@"\[Progress\] 100%\n\[Progress\] line 2: Timp rămas: \d\d:\d\d:\d\d\n\[Progress\] closed\n" +
            @"\[MessageBox\] Actualizare descărcată\nDescărcarea s-a încheiat.", shown);
        // The updater's log is written later than the quit request, so wait for it; it must be
        // waiting for this test process to exit.
        LocalServer.StepUntil(() => File.Exists(setupPath + ".updater.log"));
        Assert.Contains("waiting for process " + Environment.ProcessId, File.ReadAllText(setupPath + ".updater.log"));
    }

    [Fact]
    public void DeclinedLeavesAllAsItIsAndTheTickedBoxSilencesForSevenDays()
    {
        Serve("2.0", 1000);
        // The first check reads n (no download) and n (box unticked), so nothing is stored; the
        // second reads n and y, which ticks the box.
        using var console = new NativeConsole("n\nn\nn\ny\n");
        var updater = Updater();
        updater.CheckForUpdates(null);
        Assert.False(Directory.Exists(Downloads));
        Assert.False(PlayerPrefs.HasKey("SURPRESS_ID_UPDATE"));
        Assert.Null(MouseEventProccessor.Instance.MouseEventFilter);

        updater.CheckForUpdates(null);
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Expiry is now plus 7 × 86,400 = 604,800 seconds; the lower bound allows for seconds that
        // pass between the write and now.
        Assert.InRange(PlayerPrefs.GetInt("SURPRESS_EXPIRE_UPDATE") - now, 604790, 604800);
        string shown = console.Output;
        // A third check inside the window must neither prompt nor open anything, so the output
        // stays as captured.
        updater.CheckForUpdates(null);
        Host.Step(5);
        Assert.Equal(shown, console.Output);
        Assert.Empty(Host.OpenedUrls);
        Assert.False(Directory.Exists(Downloads));
    }

    [Fact]
    public void DownloadEventsComeOnTheMainThread()
    {
        Serve("1.0.0", 3_000_000);
        // The host steps on this thread; every event must arrive here and not on a download
        // thread.
        int main = Environment.CurrentManagedThreadId;
        var seen = new List<string>();
        var curl = new CurlHelper();
        curl.Init(Url("setup.exe"), new FileInfo(Path.Combine(home, "setup.exe")));
        curl.Progress += (c, p) => seen.Add(Environment.CurrentManagedThreadId == main ? "p" + p : "worker");
        curl.ETAChanged += (c, e) => seen.Add(Environment.CurrentManagedThreadId == main ? "eta" : "worker");
        curl.StateChanged += c => seen.Add(Environment.CurrentManagedThreadId == main ? c.State.ToString() : "worker");
        curl.Download(true);
        // Events arrive only as the host steps, so step until COMPLETED is seen; it must also be
        // the last event.
        LocalServer.StepUntil(() => seen.Contains("COMPLETED"));
        Assert.DoesNotContain("worker", seen);
        Assert.Contains("p100", seen);
        Assert.Equal("COMPLETED", seen.Last());
    }

    // Lines typed while the progress bar shows are read by its cancel check, so after a download
    // error the box meets the end of input: No.
    [Theory]
    [InlineData("invalid", "y\n", "Eroare: Datele versiunii de pe server nu sunt valide. (eroare de actualizare)\n")]
    [InlineData("space", "y\nn\ny\n", "Eroare: Nu există destul spațiu liber pe discul ")]
    [InlineData("cancel", "y\nn\ncancel\ny\n", "Eroare: Descărcarea a fost anulată.\n")]
    [InlineData("missing", "y\nn\n", "Eroare: Descărcarea a eșuat.(2)\n")]
    [InlineData("network", "y\nn\n", "Eroare: Descărcarea a eșuat.(1)\n")]
    [InlineData("noupdater", "y\nn\n", "Eroare: Descărcarea a eșuat.(6)\n")]
    public void FailuresCloseTheBarAndShowTheFallbackBox(string failure, string answers, string error)
    {
        // Each case breaks one thing. invalid drops the URL line, missing points at a file the
        // server lacks, and network points at a free port with no server. space advertises 1L <<
        // 50 bytes, about 1.1e15. cancel serves 200,000,000 bytes so the download is still running
        // when cancel is typed.
        Serve("1.0.1", failure == "cancel" ? 200_000_000 : 1000,
            failure == "invalid" ? "" : failure == "missing" ? Url("nothing.exe")
            : failure == "network" ? $"http://127.0.0.1:{LocalServer.FreePort()}/setup.exe" : null,
            failure == "space" ? 1L << 50 : null);
        if (failure == "noupdater") Environment.CurrentDirectory = home;
        using var console = new NativeConsole(answers);
        Updater().CheckForUpdates(null);
        LocalServer.StepUntil(() => console.Output.Contains("[MessageBox] Actualizare nereușită"));

        string shown = console.Output;
        Assert.Contains(error, shown);
        // The failure box must appear exactly once: splitting on its title leaves a single piece
        // after the first.
        Assert.Single(shown.Split("[MessageBox] Actualizare nereușită").Skip(1));
        Assert.EndsWith("Actualizarea automată nu a reușit. Doriți să deschideți pagina produsului pentru a descărca versiunea nouă?\nYes/No? ", shown);
        // Either the bar never opened or it was also closed.
        Assert.Equal(shown.Contains("[Progress] Actualizare"), shown.Contains("[Progress] closed"));
        Assert.False(NativeProgressBar.Instance.IsShowing);
        Assert.Null(MouseEventProccessor.Instance.MouseEventFilter);
        Assert.False(Host.QuitRequested);
        // An answer list ending in y accepts the fallback box, which opens the product page with a
        // cache_guard query; answers that run out count as No.
        if (answers.EndsWith("y\n"))
            Assert.StartsWith("https://publisher.example/index.php?page=product&ID=1&cache_guard=", Assert.Single(Host.OpenedUrls));
        else
            Assert.Empty(Host.OpenedUrls);
    }

    [Theory]
    [InlineData("1.0.0")]
    [InlineData(null)]
    public void NoNewerVersionShowsNothing(string version)
    {
        // With null no version.txt is served, so the check ends in ERROR; 1.0.0 is not newer, so
        // it ends in UP_TO_DATE. Either way no box reads the y answers.
        if (version != null) Serve(version, 1000);
        using var console = new NativeConsole("y\ny\ny\n");
        Updater().CheckForUpdates(null);
        Host.Step(5);
        Assert.Equal(version == null ? VersionCheckState.ERROR : VersionCheckState.UP_TO_DATE, VersionCheck.State);
        Assert.Equal("", console.Output);
        Assert.Empty(Host.OpenedUrls);
    }
}
