/*
 * Runs the example project as a child dotnet process and feeds it the scripted walkthrough on
 * stdin. It then checks that the process exits with code 0, reports the store as not purchased,
 * and prints the expected scene prompts in order.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class ExampleTests
{
    /// <summary>The README's start command with its walk-through, run as a user runs it.</summary>
    [Fact]
    public void WalkThroughReachesTheGameComesBackAndMeetsTheBuyBox()
    {
        string root = Path.GetDirectoryName(LocalServer.Stubs());
        var start = new ProcessStartInfo("dotnet", "run --project example") { WorkingDirectory = root, RedirectStandardInput = true, RedirectStandardOutput = true };
        // With stubs/bin first on PATH, programs the example starts by name are taken from there.
        start.Environment["PATH"] = Path.Combine(root, "stubs", "bin") + ":" + start.Environment["PATH"];
        using var player = Process.Start(start);
        player.StandardInput.Write(File.ReadAllText(Path.Combine(root, "example", "walkthrough.txt")));
        // Closing stdin gives the child end of input after the walkthrough, so it cannot wait for
        // more.
        player.StandardInput.Close();
        string output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();

        Assert.Equal(0, player.ExitCode);
        Assert.Contains("store purchased: False", output);
        string[] path = { "> scene Interface", "> scene Caiet1", "> scene Intro", "> scene caiet1pag4, typed 23", "> scene Caiet1", "> scene Caiet1, buy box open" };
        int at = 0;
        foreach (string step in path)
        {
            // Each search starts where the previous step matched, so the steps must appear in this
            // order.
            at = output.IndexOf(step, at);
            Assert.True(at >= 0, step + " missing in:\n" + output);
        }
    }
}
