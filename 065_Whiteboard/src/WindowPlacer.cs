/*
 * Saves a window's placement to the registry and restores it again through the Win32
 * GetWindowPlacement and SetWindowPlacement calls. The private structs mirror the native
 * WINDOWPLACEMENT layout, so the numbers go straight to and from user32. SaveSettings writes each
 * field as a string value under a fixed subkey. LoadSettings parses those values back, or uses
 * built-in defaults when no root key is given. On a process whose name starts with "Student", it
 * moves the window to sit just inside the main window. Both methods close the root key the caller
 * passes in.
 */
#region

using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;

#endregion

namespace Whiteboard {
  public class WindowPlacer {
    /// <summary>
    /// Compared against the stored showCmd on load so that a restore-to-maximized value can be
    /// turned into a normal show.
    /// </summary>
    const Int32 WPF_RESTORETOMAXIMIZED = 2;

    /// <summary>
    /// RECT structure required by WINDOWPLACEMENT structure
    /// Since System.Drawing.Rectangle represents a .NET Framework required structure as opposed
    ///   to WINDOWPLACEMENT structure required by Windows OS, SetWindowPlacement() win32 fn. fails
    /// So we use this Rectangle as member of WINDOWPLACEMENT
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct RECT {
      /// <summary>
      /// Explicit 4-byte offsets keep the native Left, Top, Right, Bottom order, which differs from
      /// Rectangle's X, Y, Width, Height.
      /// </summary>
      [FieldOffset(0)]
      public Int32 Left;

      [FieldOffset(4)]
      public Int32 Top;

      [FieldOffset(8)]
      public Int32 Right;

      [FieldOffset(12)]
      public Int32 Bottom;
    }

    private struct POINT {
      public Int32 X;
      public Int32 Y;
    }

    /// <summary>
    /// WINDOWSPLACEMENT structure
    /// required when using the Win32 fn SetWindowPlacement() to show window with settings restored
    /// </summary>
    private struct WINDOWPLACEMENT {
      /// <summary>
      /// Must be set with Marshal.SizeOf before either Win32 call, as both methods do.
      /// </summary>
      public Int32 length;   //Length of this structure
      public Int32 flags;
      public Int32 showCmd;
      public POINT minPosition;
      public POINT maxPosition;
      public RECT normalPosition;
    }

    private const Int32 SW_SHOWNORMAL = 1;

    private const Int32 SW_SHOWMAXIMIZED = 3;

    [DllImport("user32.dll")]
    static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT wndP);

    [DllImport("user32.dll")]
    static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT wndP);

    [DllImport("user32.dll")]
    static extern bool GetWindowRect(IntPtr hWnd, out Rectangle lpRect);

    private bool ShowWindowNormal = true;

    public WindowPlacer() {
    }

    public int SaveSettings(IntPtr Handle, RegistryKey RegKey) {
      int retVal = 0;

      WINDOWPLACEMENT wp;
      wp = new WINDOWPLACEMENT();
      // Sets the size the native call checks.
      wp.length = Marshal.SizeOf(wp);

      GetWindowPlacement(Handle, ref wp);

      RegistryKey Key = null;
      bool exists = false;

      try {
        // The key is opened writable so an existing key can be overwritten; if it is missing, it
        // is created instead.
        Key = RegKey.OpenSubKey("SOFTWARE\\Pridelio\\Shared Components\\Whiteboard", true);

        if (Key != null)
          exists = true;
        else
          Key = RegKey.CreateSubKey("SOFTWARE\\Pridelio\\Shared Components\\Whiteboard");

        if (exists || Key != null) {
          // Every field is stored as a decimal string, which LoadSettings parses back with
          // Int32.Parse.
          Key.SetValue("flags", wp.flags.ToString());
          Key.SetValue("showCmd", wp.showCmd.ToString());
          Key.SetValue("minX", wp.minPosition.X.ToString());
          Key.SetValue("minY", wp.minPosition.Y.ToString());
          Key.SetValue("maxX", wp.maxPosition.X.ToString());
          Key.SetValue("maxY", wp.maxPosition.Y.ToString());
          Key.SetValue("normLeft", wp.normalPosition.Left.ToString());
          Key.SetValue("normRight", wp.normalPosition.Right.ToString());
          Key.SetValue("normTop", wp.normalPosition.Top.ToString());
          Key.SetValue("normBottom", wp.normalPosition.Bottom.ToString());
        }
        else
          retVal = -1;
      } catch (Exception) {
        retVal = -1;
      } finally {
        // Closes the caller's RegKey too, so the caller cannot use that key object again after
        // this call.
        if (Key != null)
          Key.Close();
        if (RegKey != null)
          RegKey.Close();
      }
      return retVal;
    }

    public int LoadSettings(IntPtr Handle, RegistryKey RegKey) {
      int retVal = 0;
      RegistryKey Key = null;

      try {
        WINDOWPLACEMENT wp;
        wp = new WINDOWPLACEMENT();
        wp.length = Marshal.SizeOf(wp);

        // A null root key means there is no saved state, so the fixed default placement further
        // down is used.
        if (RegKey != null) {
          Key = RegKey.OpenSubKey("SOFTWARE\\Pridelio\\Shared Components\\Whiteboard", false);

          // If the subkey is missing, -1 is returned and the window is left as it is.
          if (Key != null) {
            // A missing value makes GetValue return null, and ToString then throws. The catch
            // returns -1, and the window is left unchanged.
            wp.flags = Int32.Parse(Key.GetValue("flags").ToString());
            wp.showCmd = Int32.Parse(Key.GetValue("showCmd").ToString());
            if (wp.showCmd == WPF_RESTORETOMAXIMIZED && ShowWindowNormal)
              wp.showCmd = SW_SHOWNORMAL;
            wp.minPosition.X = Int32.Parse(Key.GetValue("minX").ToString());
            wp.minPosition.Y = Int32.Parse(Key.GetValue("minY").ToString());
            wp.maxPosition.X = Int32.Parse(Key.GetValue("maxX").ToString());
            wp.maxPosition.Y = Int32.Parse(Key.GetValue("maxY").ToString());
            wp.normalPosition.Left = Int32.Parse(Key.GetValue("normLeft").ToString());
            wp.normalPosition.Right = Int32.Parse(Key.GetValue("normRight").ToString());
            wp.normalPosition.Top = Int32.Parse(Key.GetValue("normTop").ToString());
            wp.normalPosition.Bottom = Int32.Parse(Key.GetValue("normBottom").ToString());
            Process p = Process.GetCurrentProcess();
            // Student processes ignore the saved origin and place the window 30 pixels right of
            // and below the main window's top-left corner, keeping the saved size. For example,
            // with the main window at (100,50) and saved normLeft 200, normRight 900, the result
            // is Left 130 and Right 830.
            if (p.ProcessName.StartsWith("Student", StringComparison.InvariantCultureIgnoreCase)) {
              Rectangle r = new Rectangle();
              GetWindowRect(p.MainWindowHandle, out r);
              wp.normalPosition.Left = r.Left + 30;
              wp.normalPosition.Top = r.Top + 30;
              wp.normalPosition.Right = wp.normalPosition.Left + Int32.Parse(Key.GetValue("normRight").ToString()) -
                                        Int32.Parse(Key.GetValue("normLeft").ToString());
              wp.normalPosition.Bottom = wp.normalPosition.Top + Int32.Parse(Key.GetValue("normBottom").ToString()) -
                                         Int32.Parse(Key.GetValue("normTop").ToString());
            }
          }
          else {
            retVal = -1;
          }
        }
        else {
          // Default normal rectangle: 926 pixels wide (1106 − 180) and 681 pixels high (725 − 44),
          // shown normally.
          wp.flags = 0;
          wp.showCmd = SW_SHOWNORMAL;
          wp.minPosition.X = 0;
          wp.minPosition.Y = 0;
          wp.maxPosition.X = 0;
          wp.maxPosition.Y = 0;
          wp.normalPosition.Left = 180;
          wp.normalPosition.Right = 1106;
          wp.normalPosition.Top = 44;
          wp.normalPosition.Bottom = 725;
        }

        if (retVal == 0)
          SetWindowPlacement(Handle, ref wp);
      } catch (Exception) {
        retVal = -1;
      } finally {
        if (Key != null)
          Key.Close();
        if (RegKey != null)
          RegKey.Close();
      }
      return retVal;
    }
  }
}
