// Stand-in for the plug-in's UI library, which is not rebuilt here. It shows no window and keeps no
// state: each member writes one line naming the call and its arguments, so a host can see what
// the bridge forwarded.
using System;
using System.Windows.Media.Imaging;

namespace OctaneUI
{
    public enum SaveFileType
    {
    }

    public struct NetRenderStatus
    {
    }

    public struct NetDaemonInfo
    {
    }

    public static class OctaneUIManager
    {
        public static void Activate()
        {
            Console.WriteLine("Activate()");
        }

        public static void OpenRenderWindow()
        {
            Console.WriteLine("OpenRenderWindow()");
        }

        public static void OpenRenderSettings()
        {
            Console.WriteLine("OpenRenderSettings()");
        }

        public static void ReloadRenderTarget()
        {
            Console.WriteLine("ReloadRenderTarget()");
        }

        public static void NewImageAvailable()
        {
            Console.WriteLine("NewImageAvailable()");
        }

        public static void RenderFailure()
        {
            Console.WriteLine("RenderFailure()");
        }

        public static void SetTime(int tick, int totalTicks, int ticksPerFrame)
        {
            Console.WriteLine("SetTime({0}, {1}, {2})", tick, totalTicks, ticksPerFrame);
        }

        public static void SetAutoFocus(bool enabled)
        {
            Console.WriteLine("SetAutoFocus({0})", enabled);
        }

        public static void UpdateCameraList()
        {
            Console.WriteLine("UpdateCameraList()");
        }

        public static void LoadAnimationSettings(SaveFileType fileType, string filePrefix, string imageDirectory, bool cameraMotionBlur, bool objectMotionBlur)
        {
            Console.WriteLine("LoadAnimationSettings({0}, \"{1}\", \"{2}\", {3}, {4})", (int)fileType, filePrefix, imageDirectory, cameraMotionBlur, objectMotionBlur);
        }

        // The bridge's own default.
        public static bool HighResTrees()
        {
            Console.WriteLine("HighResTrees()");
            return true;
        }

        public static void ChangesPending(bool isSetTime)
        {
            Console.WriteLine("ChangesPending({0})", isSetTime);
        }

        public static void DetachMaterial(int liveId)
        {
            Console.WriteLine("DetachMaterial({0})", liveId);
        }

        public static void UpdateMapBackdrop(BitmapSource image, bool tiled, bool seamless, int tileX, int tileY, bool flipX, bool flipY, short rotate90)
        {
            Console.WriteLine("UpdateMapBackdrop({0}x{1}, {2}, {3}, {4}, {5}, {6}, {7}, {8})", image.PixelWidth, image.PixelHeight, tiled, seamless, tileX, tileY, flipX, flipY, rotate90);
        }

        public static void StatusUpdate(NetRenderStatus status)
        {
            Console.WriteLine("StatusUpdate()");
        }

        public static void DaemonUpdate(NetDaemonInfo[] daemonInfo)
        {
            Console.WriteLine("DaemonUpdate({0} daemons)", daemonInfo.Length);
        }
    }

    public static class MeshUtilities
    {
        // Leaves changed as it came.
        public static void UpdateMesh(IntPtr mesh, IntPtr _object, IntPtr node, ref bool changed)
        {
            Console.WriteLine("UpdateMesh({0}, {1}, {2})", mesh, _object, node);
        }
    }
}
