using System;
using System.Runtime.InteropServices;
using OctaneUI;

/// <summary>
/// Plays the host application's part: initializes the bridge, then calls each entry point once
/// on input it makes itself.
/// </summary>
class Host
{
    static unsafe void Main()
    {
        Bootstrap.Initialize();
        Bootstrap.Activate();
        Bootstrap.OpenRenderWindow();
        Bootstrap.OpenSettings();
        Bootstrap.SetTime(480, 4800, 160);
        Bootstrap.SetAutoFocus(true);

        // The host hands over zero-terminated ANSI strings.
        IntPtr filePrefix = Marshal.StringToHGlobalAnsi("frame_");
        IntPtr imageDirectory = Marshal.StringToHGlobalAnsi("renders");
        try
        {
            Bootstrap.LoadAnimationSettings(1, (sbyte*)filePrefix, (sbyte*)imageDirectory, true, false);
        }
        finally
        {
            Marshal.FreeHGlobal(filePrefix);
            Marshal.FreeHGlobal(imageDirectory);
        }

        Bootstrap.UpdateCameraList();
        bool changed = false;
        Bootstrap.UpdateMesh(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref changed);
        Console.WriteLine("changed: {0}", changed);
        Bootstrap.ChangesPending(false);
        Console.WriteLine("high-res trees: {0}", Bootstrap.HighResTrees());
        Bootstrap.DetachMaterial(7);

        // One 2x2 image, first as separate planes with no alpha, then as interleaved BGRA.
        byte[] r = { 255, 0, 0, 255 };
        byte[] g = { 0, 255, 0, 255 };
        byte[] b = { 0, 0, 255, 255 };
        byte[] bgra = { 0, 0, 255, 255, 0, 255, 0, 255, 255, 0, 0, 255, 255, 255, 255, 255 };
        fixed (byte* pr = r, pg = g, pb = b, pbgra = bgra)
        {
            Bootstrap.UpdateMapBackdrop(pr, pg, pb, null, 4, 2, 2, false, false, 1, 1, false, 1.0f, false, false, 0);
            Bootstrap.UpdateMapBackdrop(pbgra, 16, 2, 2, true, true, 2, 2, true, 0.5f, true, false, 1);
        }

        Bootstrap.StatusUpdate(new NetRenderStatus());
        Bootstrap.DaemonUpdate(new NetDaemonInfo[2]);
        Bootstrap.NewImageAvailable();
        Bootstrap.RenderFailure();
        Bootstrap.ReloadRenderTarget();
    }
}
