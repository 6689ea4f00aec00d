using System;
using System.Reflection;
using Xunit;

public class ErrorCodeTests
{
    static short Convert(int winError, int registry)
    {
        MethodInfo m = Type.GetType("Module1, Module1").GetMethod("TOConvAPIErrorToOpenError", BindingFlags.Static | BindingFlags.NonPublic);
        return (short)m.Invoke(null, new object[] { winError, registry });
    }

    [Fact]
    public void WindowsErrorsBecomeOpenErrors()
    {
        Assert.Equal(0, Convert(0, 0));
        Assert.Equal(-160, Convert(2, 1));
        Assert.Equal(-1, Convert(2, 0));
        Assert.Equal(-110, Convert(10061, 0));
        Assert.Equal(-300, Convert(12345, 0));
    }
}
