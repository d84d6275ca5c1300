/*
 * Exposes static entry points that forward host calls to OctaneUIManager and MeshUtilities.
 * Initialize registers an assembly resolver that loads referenced assemblies from this assembly's
 * directory, then sets _initialized. Most later methods check that flag and do nothing until it is
 * set. Activate, OpenRenderWindow, OpenSettings, ReloadRenderTarget, NewImageAvailable and
 * RenderFailure do not check it. Several forwarders catch any exception and show it in a message
 * box instead of rethrowing. The two UpdateMapBackdrop overloads turn raw pixel memory into a
 * Bgra32 BitmapSource before passing it on.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using OctaneUI;
using System.Windows;
using System.Windows.Media;
using System.Reflection;

class Bootstrap
{
    /// <summary>
    /// Set only after the resolver is hooked and _assemblyPath is recorded, and it is never
    /// cleared.
    /// </summary>
    private static bool _initialized = false;
    private static string _assemblyPath;

    // The resolve event handler.
    public static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
    {
        string assemblyPath = "";
        // Only names this assembly references are resolved; any other request returns null and is
        // left to the runtime's normal failure.
        AssemblyName[] assemblies = Assembly.GetExecutingAssembly().GetReferencedAssemblies();
        for (int i = 0; i < assemblies.Length; i++)
        {
            AssemblyName assembly = assemblies[i];
            // Compares only the simple name before the first comma, so any version, culture or
            // token of a referenced assembly resolves to the same file. A requested name may have
            // no comma (a load by simple name), so it is split rather than cut at IndexOf.
            if (assembly.FullName.Substring(0, assembly.FullName.IndexOf(",")) ==
                args.Name.Split(',')[0])
            {
                // For example, a request for "OctaneUI, Version=..." maps to the directory of this
                // assembly plus "\OctaneUI.dll".
                assemblyPath = _assemblyPath + "\\" + args.Name.Split(',')[0] + ".dll";
                break;
            }
        }
        if (string.IsNullOrEmpty(assemblyPath))
        {
            return null;
        }
        else
        {
            // The file must exist at that path, or LoadFrom throws from inside the resolve event.
            return Assembly.LoadFrom(assemblyPath);
        }
    }

    public static void Initialize()
    {
        if (!Bootstrap._initialized)
        {
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += MyResolveEventHandler;
                // Referenced assemblies are expected in the same folder as this assembly's own
                // file.
                _assemblyPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                Bootstrap._initialized = true;
            }
            catch (Exception e)
            {
                // If setup throws, _initialized stays false, so the gated methods remain no-ops
                // and a later Initialize call runs the setup again.
                MessageBox.Show(e.ToString());
            }
        }
    }

    /// <summary>
    /// Not gated on _initialized, so it reaches OctaneUIManager even before Initialize has run.
    /// </summary>
    public static void Activate()
    {
        try
        {
            OctaneUIManager.Activate();
        }
        catch (Exception e)
        {
            MessageBox.Show(e.ToString());
        }
    }

    public static void OpenRenderWindow()
    {
        try
        {
            OctaneUIManager.OpenRenderWindow();
        }
        catch (Exception e)
        {
            MessageBox.Show(e.ToString());
        }
    }

    public static void OpenSettings()
    {
        try
        {
            OctaneUIManager.OpenRenderSettings();
        }
        catch (Exception e)
        {
            MessageBox.Show(e.ToString());
        }
    }

    public static void ReloadRenderTarget()
    {
        try
        {
            OctaneUIManager.ReloadRenderTarget();            
        }
        catch (Exception e)
        {
            MessageBox.Show(e.ToString());
        }
    }
    public static void NewImageAvailable()
    {
        try
        {
            OctaneUIManager.NewImageAvailable();
        }
        catch (Exception e)
        {
            MessageBox.Show(e.ToString());
        }
    }

    public static void RenderFailure()
    {
        try
        {
            OctaneUIManager.RenderFailure();
        }
        catch (Exception e)
        {
            MessageBox.Show(e.ToString());
        }
    }

    public static void SetTime(int tick, int totalTicks, int ticksPerFrame)
    {
        if (Bootstrap._initialized)
        {
            try
            {
                OctaneUIManager.SetTime(tick, totalTicks, ticksPerFrame);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
    }

    public static void SetAutoFocus([MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        if (Bootstrap._initialized)
        {
            try
            {
                OctaneUIManager.SetAutoFocus(enabled);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
    }

    /// <summary>
    /// Has no try/catch, unlike the methods above, so exceptions from MeshUtilities reach the
    /// caller.
    /// </summary>
    public static void UpdateMesh(IntPtr mesh, IntPtr _object, IntPtr node, ref bool changed)
    {
        if (Bootstrap._initialized)
        {
            MeshUtilities.UpdateMesh(mesh, _object, node, ref changed);
        }
    }

    public static void UpdateCameraList()
    {
        if (Bootstrap._initialized)
        {
            OctaneUIManager.UpdateCameraList();
        }
    }

    /// <summary>
    /// Each sbyte pointer is read as a null-terminated byte string, and fileType is cast to
    /// SaveFileType without a range check.
    /// </summary>
    public unsafe static void LoadAnimationSettings(UInt32 fileType, sbyte* filePrefix, sbyte* imageDirectory, [MarshalAs(UnmanagedType.U1)] bool cameraMotionBlur, [MarshalAs(UnmanagedType.U1)] bool objectMotionBlur)
    {
        if (Bootstrap._initialized)
        {
            OctaneUIManager.LoadAnimationSettings((SaveFileType)fileType, new string(filePrefix), new string(imageDirectory), cameraMotionBlur, objectMotionBlur);
        }
    }

    /// <summary>
    /// Returns true when not initialized, so callers get high-resolution trees by default.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool HighResTrees()
    {
        bool result = true;
        if (Bootstrap._initialized)
        {
            result = OctaneUIManager.HighResTrees();
        }
        return result;
    }

    public static void ChangesPending([MarshalAs(UnmanagedType.U1)] bool isSetTime)
    {
        if (Bootstrap._initialized)
        {
            OctaneUIManager.ChangesPending(isSetTime);
        }
    }

    public static void DetachMaterial(int liveId)
    {
        if (Bootstrap._initialized)
        {
            OctaneUIManager.DetachMaterial(liveId);
        }
    }

    /// <summary>
    /// Inversion happens before scaling. For example, 200 inverts to 55, and a brightness of 0.5
    /// gives 27.5, which truncates to 27. A brightness of 1 or more leaves the value unchanged.
    /// </summary>
    public static byte Process(byte value, [MarshalAs(UnmanagedType.U1)] bool invert, float brightness)
    {
        if (invert)
        {
            value = (byte)~value;
        }
        if (brightness < 1.0f)
        {
            value = (byte)((uint)((double)value * brightness) & 255);
        }
        return value;
    }

    /// <summary>
    /// Takes separate r, g, b and a planes of size bytes each and interleaves them into 4-byte BGRA
    /// pixels. If a is null, every alpha byte is 255. Alpha is copied without inversion or
    /// brightness.
    /// </summary>
    public unsafe static void UpdateMapBackdrop(byte* r, byte* g, byte* b, byte* a, uint size, int width, int height,
                                  [MarshalAs(UnmanagedType.U1)] bool tiled,
                                  [MarshalAs(UnmanagedType.U1)] bool seamless,
                                  int tileX,
                                  int tileY,
                                  [MarshalAs(UnmanagedType.U1)] bool invert,
                                  float brightness,
                                  [MarshalAs(UnmanagedType.U1)] bool flipX,
                                  [MarshalAs(UnmanagedType.U1)] bool flipY,
                                  short rotate90)
    {
        if (Bootstrap._initialized)
        {
            uint numberOfBytes = size << 2;
            byte[] buffer = new byte[numberOfBytes];
            int index = 0;
            if (numberOfBytes > 0u)
            {
                // The loop count works out to size; for example, size 3 gives 12 bytes, and (11 >>
                // 2) + 1 = 3 iterations.
                for (int loop = (int)(((numberOfBytes - 1u) >> 2) + 1); loop > 0; --loop, index += 4)
                {
                    buffer[index] = Process(*b++, invert, brightness);
                    buffer[index + 1] = Process(*g++, invert, brightness);
                    buffer[index + 2] = Process(*r++, invert, brightness);
                    buffer[index + 3] = a != null ? *a++ : (byte)255;
                }
            }
            // The stride is width * 4 bytes, so BitmapSource.Create needs the buffer to hold at
            // least width * height pixels.
            OctaneUIManager.UpdateMapBackdrop(BitmapSource.Create(width, height, 96.0, 96.0, PixelFormats.Bgra32, null, buffer, width << 2), tiled, seamless, tileX, tileY, flipX, flipY, rotate90);
        }
    }

    /// <summary>
    /// Takes an already interleaved BGRA buffer, where size counts bytes at four per pixel. The
    /// colour bytes pass through Process, and the fourth byte of each pixel is copied unchanged.
    /// </summary>
    public unsafe static void UpdateMapBackdrop(byte* bgraBuff, uint size, int width, int height,
                                      [MarshalAs(UnmanagedType.U1)] bool tiled,
                                      [MarshalAs(UnmanagedType.U1)] bool seamless,
                                      int tileX,
                                      int tileY,
                                      [MarshalAs(UnmanagedType.U1)] bool invert,
                                      float brightness,
                                      [MarshalAs(UnmanagedType.U1)] bool flipX,
                                      [MarshalAs(UnmanagedType.U1)] bool flipY,
                                      short rotate90)
    {
        if (Bootstrap._initialized)
        {
            byte[] buffer = new byte[size];
            int index = 0;
            if (size > 0u)
            {
                // Runs once per 4-byte group; for example, size 12 gives (11 >> 2) + 1 = 3 pixels.
                for (int loop = (int)(((size - 1u) >> 2) + 1); loop > 0; --loop, index += 4)
                {
                    buffer[index + 0] = Process(*bgraBuff++, invert, brightness);
                    buffer[index + 1] = Process(*bgraBuff++, invert, brightness);
                    buffer[index + 2] = Process(*bgraBuff++, invert, brightness);
                    buffer[index + 3] = *bgraBuff++;
                }
            }
            OctaneUIManager.UpdateMapBackdrop(BitmapSource.Create(width, height, 96.0, 96.0, PixelFormats.Bgra32, null, buffer, width << 2), tiled, seamless, tileX, tileY, flipX, flipY, rotate90);
        }
    }

    public static void StatusUpdate(NetRenderStatus status)
    {
        if (Bootstrap._initialized)
        {
            OctaneUIManager.StatusUpdate(status);
        }
    }

    /// <summary>
    /// The array is forwarded as given, with no copy or check.
    /// </summary>
    public static void DaemonUpdate(NetDaemonInfo[] daemonInfo)
    {
        if (Bootstrap._initialized)
        {
            OctaneUIManager.DaemonUpdate(daemonInfo);
        }
    }

}
