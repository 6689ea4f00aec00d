using System;
using System.IO;
using Xunit;

public class LogFileTests
{
    class Owner { }

    [Fact]
    public void LinesLandInTheClassFileWhichRotatesWhenFull()
    {
        string folder = Path.Combine(Path.GetTempPath(), "logfiles-" + Guid.NewGuid().ToString("N"));
        Logging.OutputPath = folder;
        Logging.MaxLogLines = 2;
        Owner owner = new Owner();
        Log.Open(owner, "Owner", false);
        Assert.True(Log.WriteLine(owner, "first"));
        Log.WriteLine(owner, "second");
        Log.WriteLine(owner, "third");
        Log.Close(owner);

        Assert.Contains("third", File.ReadAllText(Path.Combine(folder, "Owner.log")));
        string old = File.ReadAllText(Path.Combine(folder, "Old_Owner.log"));
        Assert.Contains("first", old);
        Assert.Contains("second", old);
        Assert.False(Log.WriteLine(owner, "after close"));
    }
}
