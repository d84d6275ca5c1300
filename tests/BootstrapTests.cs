using System;
using Xunit;

// Only members that touch no WPF type: Mono, which runs these tests, has no WPF.
public class BootstrapTests
{
    [Fact]
    public void ProcessInvertsFirstThenScalesBelowFullBrightness()
    {
        Assert.Equal(27, Bootstrap.Process(200, true, 0.5f));
        Assert.Equal(200, Bootstrap.Process(200, false, 1.0f));
        Assert.Equal(100, Bootstrap.Process(200, false, 0.5f));
    }

    [Fact]
    public void ResolveHandlerLeavesUnreferencedAssembliesToTheRuntime()
    {
        ResolveEventArgs args = new ResolveEventArgs("Unreferenced.Library, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
        Assert.Null(Bootstrap.MyResolveEventHandler(null, args));
        // A load by simple name carries no comma.
        Assert.Null(Bootstrap.MyResolveEventHandler(null, new ResolveEventArgs("Unreferenced.Library")));
    }
}
