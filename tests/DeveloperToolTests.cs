// D1 frame capture.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DeveloperToolTests : GameTest
{
    [Fact]
    public void CToggleCapturesOnePngPerFrameIntoTheFirstFreeNumberedFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(dir, "shot"));
        Build<captureScript>("Capture", c => c.folder = Path.Combine(dir, "shot"));
        EngineHost.Frame();

        EngineHost.PressKey("c");
        EngineHost.Frame();
        EngineHost.ReleaseKey("c");
        EngineHost.Run(0.05f);
        Assert.Equal(10, Time.captureFramerate);
        EngineHost.PressKey("c");
        EngineHost.Frame();
        EngineHost.Frame();

        Assert.Equal(0, Time.captureFramerate);
        Assert.Equal(4, Directory.GetFiles(Path.Combine(dir, "shot1"), "*.png").Length);
        Assert.False(Directory.Exists(Path.Combine(dir, "shot2")));
        Directory.Delete(dir, true);
    }
}
