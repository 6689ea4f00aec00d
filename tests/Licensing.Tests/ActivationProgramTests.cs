using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class ActivationProgramTests
{
    [Fact]
    public void DeactivateAllRunsTheUninstallationAndExits()
    {
        string programData = Path.Combine(Path.GetTempPath(), "licensing-program-" + Guid.NewGuid().ToString("N"));
        ProcessStartInfo start = new ProcessStartInfo("mono", "Activation.exe DEACTIVATE_ALL 6.0.0.0,7.0.0.0");
        start.WorkingDirectory = Path.GetDirectoryName(typeof(Activation.ActivationForm).Assembly.Location);
        start.UseShellExecute = false;
        start.EnvironmentVariables["ProgramData"] = programData;
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process program = Process.Start(start))
        {
            bool exited = program.WaitForExit(30000);
            if (!exited) program.Kill();
            Assert.True(exited, "the program did not exit");
            Assert.Equal(0, program.ExitCode);
        }
        Assert.True(Directory.Exists(Path.Combine(programData, "PRIDELIO", "Activation", "Licenses")));
    }
}
