/*
 * Tests the activation box and the hardware-ID providers against a local activation server and
 * shell scripts that stand in for wmic and PowerShell. Each test instance starts its own server,
 * points the product configuration at it and resets the host and the provider override, and
 * Dispose undoes every process-wide change: PATH, HOME, the working directory, the override and
 * the temp folder. The box tests build the UI in code, press its controls through Host.ClickUI and
 * step the host until the asynchronous answer or request shows up. The provider tests put fake
 * executables on PATH and compare the reported ID with one built from HWHashRep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using SelbeRio.Interface;
using SelbeRio.Interface.DRM.Code.IDProviders;
using SelbeRio.Interface.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ActivationTests : IDisposable
{
    /// <summary>
    /// A new server per test instance, started from a script in the stub folder, so requests from
    /// one test never reach another.
    /// </summary>
    readonly LocalServer server = new LocalServer(LocalServer.Stubs() + "/bin/activation_server.py {0}");
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Saved here because several tests rewrite these process-wide values, and Dispose must restore
    /// them for the tests that run after.
    /// </summary>
    readonly string oldPath = Environment.GetEnvironmentVariable("PATH"), oldHome = Environment.GetEnvironmentVariable("HOME"),
        oldCwd = Environment.CurrentDirectory;
    /// <summary>
    /// Taken on the constructing thread, so the hardware-ID test can check that listeners are
    /// called back on this thread.
    /// </summary>
    readonly int mainThread = Environment.CurrentManagedThreadId;

    public ActivationTests()
    {
        Host.Reset();
        // Clears any provider chosen by an earlier test, so IDProviderFactory.Provider is picked
        // afresh.
        IDProviderFactory.OverwrideProvider(null);
        ProductConfig.getInstance().ACTIVATION_SERVER = $"http://127.0.0.1:{server.Port}/activate";
    }

    public void Dispose()
    {
        server.Dispose();
        Environment.SetEnvironmentVariable("PATH", oldPath);
        Environment.SetEnvironmentVariable("HOME", oldHome);
        Environment.CurrentDirectory = oldCwd;
        // Cleared again so that a provider chosen during this test does not leak into the next
        // one.
        IDProviderFactory.OverwrideProvider(null);
        Directory.Delete(dir, true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// The box is built inside Host.Build and left inactive, so each test must open it with
    /// Activate or SetActive before clicking.
    /// </summary>
    static MapaBuyBox BuildBox()
    {
        MapaBuyBox box = null;
        Host.Build(() =>
        {
            var go = new GameObject("BuyBox");
            box = go.AddComponent<MapaBuyBox>();
            box.questionPanel = Child(go, "Question");
            box.codePanel = Child(go, "Code");
            box.enterCodeButton = Child(box.questionPanel, "EnterCode").AddComponent<Button>();
            box.codeField = Child(box.codePanel, "CodeField").AddComponent<InputField>();
            box.answerText = Child(box.codePanel, "Answer").AddComponent<Text>();
            box.sendCodeButton = Child(box.codePanel, "Send").AddComponent<Button>();
            box.closeButton = Child(go, "Close").AddComponent<Button>();
            box.personalComputerToggle = Child(box.codePanel, "Personal").AddComponent<Toggle>();
            box.schoolComputerToggle = Child(box.codePanel, "School").AddComponent<Toggle>();
            // The personal-computer choice starts selected, so a test that wants the school
            // computer has to switch both toggles.
            box.personalComputerToggle.isOn = true;
            go.SetActive(false);
        });
        return box;
    }

    /// <summary>
    /// Adds a listener, asks for the ID and steps the host until the listener has fired. The
    /// listener stays attached to the provider afterwards.
    /// </summary>
    static string RequestId(IDProviderBase provider)
    {
        string id = null;
        provider.listeners += received => id = received;
        provider.RequestID();
        LocalServer.StepUntil(() => id != null);
        return id;
    }

    /// <summary>
    /// Runs once for each choice. With school true, USE_SECONDARY_FINGERPRINT is "true" and the
    /// next start picks SecondaryIDProvider. With false, it is "false" and the next start does not.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ComputerChoiceIsSavedFingerprintRenewedAndActivationRefused(bool school)
    {
        var box = BuildBox();
        // Seeded with a stale value, so the later check shows the fingerprint was replaced with
        // the current provider's ID.
        PlayerPrefs.SetString("STORED_FINGERPRINT", "OLD");
        box.Activate();
        Host.Step();
        Assert.True(box.codePanel.activeInHierarchy && !box.questionPanel.activeInHierarchy);
        Assert.True(box.personalComputerToggle.gameObject.activeInHierarchy && box.schoolComputerToggle.gameObject.activeInHierarchy);

        box.schoolComputerToggle.isOn = school;
        box.personalComputerToggle.isOn = !school;
        box.codeField.text = "ABCD-1234";
        Assert.True(Host.ClickUI(box.sendCodeButton));
        Assert.Equal(school ? "true" : "false", PlayerPrefs.GetString("USE_SECONDARY_FINGERPRINT"));
        // After sending, both computer-choice toggles are hidden.
        Assert.False(box.personalComputerToggle.gameObject.activeSelf || box.schoolComputerToggle.gameObject.activeSelf);
        LocalServer.StepUntil(() => box.answerText.text != "");

        Assert.Equal("Codul de activare nu este valid.", box.answerText.text);
        Assert.False(MainInterface.ownsGame);
        string id = RequestId(IDProviderFactory.Provider);
        Assert.Equal(id, PlayerPrefs.GetString("STORED_FINGERPRINT"));
        LocalServer.StepUntil(() => server.Output.Count > 0);
        // Exactly one form-encoded request is expected, with the fingerprint escaped as URI data
        // and the code sent as typed.
        Assert.Equal("product=1&code=ABCD-1234&fingerprint=" + Uri.EscapeDataString(id) + "&type=HW_ID", server.Output.Single());

        // The next start.
        new GameObject("DRM").AddComponent<MapaDRMInit>();
        Assert.Equal(school, IDProviderFactory.Provider is SecondaryIDProvider);
        // With the override and the saved choice both removed, the next start has no stored
        // preference and falls back to DefaultIDProvider.
        IDProviderFactory.OverwrideProvider(null);
        PlayerPrefs.DeleteKey("USE_SECONDARY_FINGERPRINT");
        new GameObject("DRM").AddComponent<MapaDRMInit>();
        Assert.IsType<DefaultIDProvider>(IDProviderFactory.Provider);
    }

    [Fact]
    public void QuestionLeadsToTheCodePanelAndCloseRaisesElementClosed()
    {
        var box = BuildBox();
        box.gameObject.SetActive(true);
        box.codePanel.SetActive(false);
        box.questionPanel.SetActive(true);
        var closed = new List<InterfaceCanvasElement>();
        box.ElementClosed += closed.Add;
        Host.Step();

        Assert.True(Host.ClickUI(box.enterCodeButton));
        Assert.True(box.codePanel.activeSelf && !box.questionPanel.activeSelf);
        Assert.True(Host.ClickUI(box.closeButton));
        Assert.False(box.gameObject.activeSelf);
        Assert.Same(box, closed.Single());
    }

    [Fact]
    public void UnreachableActivationServerIsReported()
    {
        // Uses a port with no listener, so the request fails to connect and the box has to report
        // an unreachable server.
        ProductConfig.getInstance().ACTIVATION_SERVER = $"http://127.0.0.1:{LocalServer.FreePort()}/activate";
        var box = BuildBox();
        box.Activate();
        Host.Step();
        Host.ClickUI(box.sendCodeButton);
        LocalServer.StepUntil(() => box.answerText.text != "");
        Assert.Equal("Serverul de activare nu poate fi contactat.", box.answerText.text);
    }

    [Fact]
    public void HardwareIdComesOnceFromPowerShellOnTheMainThread()
    {
        // Puts the stub bin folder first on PATH, so the PowerShell stub found there is run in
        // place of a real one.
        Environment.SetEnvironmentVariable("PATH", LocalServer.Stubs() + "/bin:" + oldPath);
        var provider = new SecondaryIDProvider();
        var got = new List<(string id, int thread)>();
        provider.listeners += id => got.Add((id, Environment.CurrentManagedThreadId));
        provider.RequestID();
        // Two requests come before any step, yet both listeners must get the same ID. A later,
        // separate provider must report that ID too.
        provider.RequestID();
        LocalServer.StepUntil(() => got.Count == 2);

        // The expected form is "PS:" followed by 64 upper-case hex digits.
        Assert.Matches("^PS:[0-9A-F]{64}$", got[0].id);
        Assert.Equal(got[0].id, got[1].id);
        Assert.All(got, g => Assert.Equal(mainThread, g.thread));
        Assert.Equal(got[0].id, RequestId(new SecondaryIDProvider()));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("edu_disable_wmic")]
    [InlineData("edu_disable_wmic.txt")]
    public void WmicIsUsedUnlessDisabledAndPowerShellSectionsFillTheSixArrays(string disableFile)
    {
        // wmic prints a header (the last argument) and "W"; PowerShell prints fixed sections.
        Directory.CreateDirectory(dir + "/bin");
        Directory.CreateDirectory(dir + "/Documents");
        // On Unix the backslash is part of the file name, so this makes a single file in dir,
        // found by a relative path once the working directory is set to dir.
        Script(dir + "/wbem\\wmic.exe", "for a; do last=$a; done; printf '%s\\nW\\n' \"$last\"");
        // Every run appends a line to powershell.exe.log, so the test can count runs. A
        // Get-Command probe prints True, and any other call prints six sections split by
        // ___.___.___.
        Script(dir + "/bin/powershell.exe", "echo run >> \"$0.log\"; case \"$*\" in *Get-Command*) echo True;; *) printf " +
            "'CPU A\\n___.___.___\\nS1\\nS2\\n___.___.___\\nGPU\\n___.___.___\\n8\\n16\\n___.___.___\\nU\\n___.___.___\\nM1\\n';; esac");
        Environment.SetEnvironmentVariable("PATH", dir + "/bin:" + oldPath);
        // HOME is pointed at dir so the Documents lookup for the disable file resolves inside the
        // temp folder.
        Environment.SetEnvironmentVariable("HOME", dir);
        Environment.CurrentDirectory = dir;
        if (disableFile != null) File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), disableFile), "");

        var provider = new SecondaryIDProvider();
        provider.RequestID();
        string id = RequestId(provider);

        string[] w = { "W" };
        // With wmic enabled, every field is the single "W" from the wmic stub. With it disabled,
        // the sections fill the fields in order: CPU A; S1,S2; GPU; 8,16; U; M1.
        var expected = disableFile == null
            ? new HWHashRep { CPUName = w, DiskSerial = w, GPUName = w, RAMCapacity = w, UUID = w, MacAddress = w }.ToString(true, false)
            : new HWHashRep { CPUName = new[] { "CPU A" }, DiskSerial = new[] { "S1", "S2" }, GPUName = new[] { "GPU" },
                RAMCapacity = new[] { "8", "16" }, UUID = new[] { "U" }, MacAddress = new[] { "M1" } }.ToString(true, true);
        Assert.Equal(expected, id);
        // Two runs are logged when wmic is disabled and none when it is used, even though the ID
        // was requested twice.
        Assert.Equal(disableFile == null ? 0 : 2, File.Exists(dir + "/bin/powershell.exe.log") ? File.ReadAllLines(dir + "/bin/powershell.exe.log").Length : 0);
    }

    [Fact]
    public void WithoutPowerShellTheListenerGetsInvalidId()
    {
        // PATH holds only the empty temp folder, so no PowerShell can be found and the listener
        // must get INVALID_ID.
        Environment.SetEnvironmentVariable("PATH", dir);
        Environment.CurrentDirectory = dir;
        Assert.Equal(IDProviderBase.INVALID_ID, RequestId(new SecondaryIDProvider()));
    }

    static void Script(string path, string body)
    {
        File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
        // The binary 111 101 101 is mode 0755: owner read, write and execute, and read and execute
        // for group and others.
        File.SetUnixFileMode(path, (UnixFileMode)0b111_101_101);
    }
}
