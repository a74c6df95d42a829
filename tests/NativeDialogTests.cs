/*
 * Tests the native message box, task dialog and progress bar against a redirected console.
 * NativeConsole swaps descriptors 0 and 1 for temp files, so answers come from one file and
 * everything shown lands in another. The dialogs must print the title above the text and read y/n
 * answers line by line. A task dialog must remember a ticked box per key for the given number of
 * seconds, and the progress bar must print [Progress] lines only while shown.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using SelbeRio.Visual.Native;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Points this process's stdin at a file of typed answers and its stdout at a file, as the native dialogs see them.
/// </summary>
public sealed class NativeConsole : IDisposable
{
    /// <summary>
    /// Redirecting at the descriptor level reaches any code that reads fd 0 or writes fd 1, not
    /// only the .NET Console streams.
    /// </summary>
    [DllImport("libc")] static extern int open(string path, int flags);
    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int fd, int fd2);
    [DllImport("libc")] static extern int close(int fd);

    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Field initializers run before the constructor body, so these copies hold the real stdin and
    /// stdout; Dispose restores and closes them.
    /// </summary>
    readonly int savedIn = dup(0), savedOut = dup(1);

    public NativeConsole(string input = "")
    {
        // Console keeps a duplicate of the stdout it first meets; bind it to the real one.
        Console.Out.Flush();
        File.WriteAllText(dir + "/in", input);
        File.WriteAllText(dir + "/out", "");
        Redirect(dir + "/in", 0);
        Redirect(dir + "/out", 1);
    }

    static void Redirect(string path, int fd)
    {
        // O_RDONLY is 0 and O_WRONLY 1, the same numbers as stdin and stdout.
        int f = open(path, fd);
        // After dup2, fd refers to the file, so the temporary descriptor can be closed.
        dup2(f, fd);
        close(f);
    }

    /// <summary>Answers typed after the dialogs started.</summary>
    public void Type(string input) => File.AppendAllText(dir + "/in", input);

    /// <summary>
    /// Rereads the whole file on each call; tests compare it with an earlier read by length to see
    /// only new output.
    /// </summary>
    public string Output => File.ReadAllText(dir + "/out");

    /// <summary>
    /// The saved descriptors are put back before the directory is deleted, so later output does not
    /// go to a removed file.
    /// </summary>
    public void Dispose()
    {
        dup2(savedIn, 0);
        dup2(savedOut, 1);
        close(savedIn);
        close(savedOut);
        Directory.Delete(dir, true);
    }
}

public class NativeDialogTests
{
    public NativeDialogTests() => Host.Reset();

    [Theory]
    [InlineData("y\n", true)]
    [InlineData("n\n", false)]
    [InlineData("", false)]
    public void YesNoDialogIsTrueOnlyForYes(string answer, bool expected)
    {
        // Empty input counts as no: end of input makes the dialog false.
        using var console = new NativeConsole(answer);
        Assert.Equal(expected, NativeMessageBox.ShowYesNoDialog("Update now?", "Update"));
        Assert.Contains("Update\nUpdate now?", console.Output);
    }

    [Fact]
    public void InfoAndErrorDialogsShowTextAndTitleWithoutTakingAnAnswer()
    {
        // Info and error dialogs read no input, so the y left in the file still answers the later
        // yes/no question.
        using var console = new NativeConsole("y\n");
        NativeMessageBox.ShowInfoDialog("Download complete", "Done");
        NativeMessageBox.ShowErrorDialog("Disk full", "Error");

        Assert.Contains("Done\nDownload complete", console.Output);
        Assert.Contains("Error\nDisk full", console.Output);
        Assert.True(NativeMessageBox.ShowYesNoDialog("Still there?", "Q"));
    }

    [Fact]
    public void TaskDialogAnswersAndRemembersATickedBox()
    {
        // Each shown task dialog reads two lines, the answer and then the tick: y,n gives true and
        // unticked, and n,y gives false and ticked.
        using var console = new NativeConsole("y\nn\nn\ny\n");
        Assert.True(NativeTaskDialog.ShowTaskDialog("UPD", 3600, "Title", "Instruction", "Content", "Ignore", out bool ticked));
        Assert.False(ticked);
        Assert.Contains("Title\nInstruction\nContent\n[ ] Ignore", console.Output);

        Assert.False(NativeTaskDialog.ShowTaskDialog("UPD", 3600, "Title", "I", "C", "Ignore", out ticked));
        Assert.True(ticked);

        // While UPD's box is ticked, the next UPD call returns the remembered no and prints no
        // dialog.
        string shown = console.Output;
        Assert.False(NativeTaskDialog.ShowTaskDialog("UPD", 3600, "Title", "I", "C", "Ignore", out ticked));
        Assert.True(ticked);
        Assert.DoesNotContain("[TaskDialog]", console.Output.Substring(shown.Length));

        // Another key is not covered by UPD's tick; with the input used up, it answers no and
        // leaves the box unticked.
        Assert.False(NativeTaskDialog.ShowTaskDialog("OTHER", 3600, "Other", "I", "C", "Ignore", out ticked));
        Assert.False(ticked);
    }

    [Fact]
    public void TickedBoxLapsesAfterExpireAfterUnlessNegative()
    {
        // SOON (0 s) and NEVER (-1) are each answered n,y and so ticked with a no. After more than
        // a second, SOON must ask again and read y,n, while NEVER answers from memory.
        using var console = new NativeConsole("n\ny\nn\ny\n");
        NativeTaskDialog.ShowTaskDialog("SOON", 0, "Soon", "I", "C", "Ignore", out _);
        NativeTaskDialog.ShowTaskDialog("NEVER", -1, "Never", "I", "C", "Ignore", out _);
        Thread.Sleep(1100);
        // The appended answers are still read, because the redirected stdin reads from this same
        // file.
        console.Type("y\nn\n");

        Assert.True(NativeTaskDialog.ShowTaskDialog("SOON", 0, "Soon", "I", "C", "Ignore", out bool ticked));
        Assert.False(ticked);
        Assert.False(NativeTaskDialog.ShowTaskDialog("NEVER", -1, "Never", "I", "C", "Ignore", out ticked));
        Assert.True(ticked);
    }

    [Fact]
    public void ProgressBarReachesTheDialogOnlyWhileShowing()
    {
        using var console = new NativeConsole();
        // The instance must survive a scene load.
        var bar = NativeProgressBar.Instance;
        SceneManager.LoadScene("Other");
        Host.Step();
        Assert.Same(bar, NativeProgressBar.Instance);

        // Calls before Show print nothing. The second Show is ignored, so the total stays 200 and
        // 40 of 200 prints 20%.
        bar.UpdateProgress(1);
        bar.SetText("early");
        bar.Show("Downloading", 200);
        bar.Show("Second", 10);
        bar.UpdateProgress(40);
        bar.SetText("ETA 5 s", 3);
        Assert.Throws<ArgumentOutOfRangeException>(() => bar.SetText("x", 4));
        Assert.Throws<ArgumentOutOfRangeException>(() => bar.SetText("x", -1));
        // After Close, progress and a second Close print nothing, so "closed" appears once.
        bar.Close();
        bar.UpdateProgress(100);
        bar.Close();

        Assert.Equal("[Progress] Downloading (total 200)\n[Progress] 20%\n[Progress] line 3: ETA 5 s\n[Progress] closed\n",
            console.Output);
        Assert.False(bar.IsShowing);
    }

    [Fact]
    public void UserCancelRaisesOnCancelFromTheMonitor()
    {
        using var console = new NativeConsole();
        var bar = NativeProgressBar.Instance;
        int cancels = 0;
        bar.OnCancel += () => cancels++;
        // Two Steps with no input raise nothing. The later line does not cancel; the cancel line
        // must raise OnCancel on the next Step, even after a scene load.
        bar.Show("Downloading", 100);
        Host.Step(2);
        Assert.Equal(0, cancels);
        SceneManager.LoadScene("Other");
        console.Type("later\ncancel\n");
        Host.Step();
        Assert.True(cancels > 0);

        // After Close and a new Show, the earlier cancel must not fire again.
        bar.Close();
        cancels = 0;
        bar.Show("Again", 100);
        Host.Step(2);
        Assert.Equal(0, cancels);
    }

    [Fact]
    public void QuittingClosesTheProgressDialog()
    {
        using var console = new NativeConsole();
        var bar = NativeProgressBar.Instance;
        bar.Show("Downloading", 100);
        // Quitting followed by one Step must close the dialog and end the output with the closed
        // line.
        Application.Quit();
        Host.Step();
        Assert.False(bar.IsShowing);
        Assert.EndsWith("[Progress] closed\n", console.Output);
    }
}
