using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Logger;

namespace ScreenTransfer
{
    /// <summary>
    /// Mouse and keyboard events of the remote control (laid out as the system's INPUT records)
    /// and their injection on the machine that sends its screen.
    /// </summary>
    public class Input
    {
        public const int INPUT_MOUSE = 0;
        public const int INPUT_KEYBOARD = 1;

        public const int MOUSEEVENTF_MOVE = 0x0001;
        public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const int MOUSEEVENTF_LEFTUP = 0x0004;
        public const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
        public const int MOUSEEVENTF_RIGHTUP = 0x0010;
        public const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
        public const int MOUSEEVENTF_MIDDLEUP = 0x0040;
        public const int MOUSEEVENTF_XDOWN = 0x0080;
        public const int MOUSEEVENTF_XUP = 0x0100;
        public const int MOUSEEVENTF_WHEEL = 0x0800;
        public const int MOUSEEVENTF_ABSOLUTE = 0x8000;

        public const int KEYEVENTF_KEYUP = 0x0002;

        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEINPUT
        {
            public int dx;
            public int dy;
            public int mouseData;
            public int dwFlags;
            public int time;
            public int dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct KEYBDINPUT
        {
            public ushort wVk;
            public ushort wScan;
            public int dwFlags;
            public int time;
            public int dwExtraInfo;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct INPUT
        {
            [FieldOffset(0)] public int type;
            [FieldOffset(4)] public MOUSEINPUT mi;
            [FieldOffset(4)] public KEYBDINPUT ki;
        }

        // The display's input is injected through the X test extension; the pointer moves through Cursor.Position.
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr aName);
        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr aDisplay);
        [DllImport("libX11.so.6")]
        private static extern byte XKeysymToKeycode(IntPtr aDisplay, IntPtr aKeysym);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeButtonEvent(IntPtr aDisplay, uint aButton, bool aPress, IntPtr aDelay);
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeKeyEvent(IntPtr aDisplay, uint aKeycode, bool aPress, IntPtr aDelay);

        private static IntPtr mDisplay = IntPtr.Zero;
        private static List<int> mPressedButtons = new List<int>();
        private static List<int> mPressedKeys = new List<int>();

        /// <summary>
        /// Injects the events; mouse positions are screen coordinates.
        /// </summary>
        public static void SendInput(INPUT[] aInputs)
        {
            lock (mPressedKeys)
            {
                foreach (INPUT inp in aInputs)
                {
                    if (inp.type == INPUT_MOUSE)
                    {
                        System.Windows.Forms.Cursor.Position = new Point(inp.mi.dx, inp.mi.dy);
                        int flags = inp.mi.dwFlags;
                        int x = inp.mi.mouseData == 2 ? 9 : 8;
                        if ((flags & MOUSEEVENTF_LEFTDOWN) != 0) Button(1, true);
                        if ((flags & MOUSEEVENTF_LEFTUP) != 0) Button(1, false);
                        if ((flags & MOUSEEVENTF_RIGHTDOWN) != 0) Button(3, true);
                        if ((flags & MOUSEEVENTF_RIGHTUP) != 0) Button(3, false);
                        if ((flags & MOUSEEVENTF_MIDDLEDOWN) != 0) Button(2, true);
                        if ((flags & MOUSEEVENTF_MIDDLEUP) != 0) Button(2, false);
                        if ((flags & MOUSEEVENTF_XDOWN) != 0) Button(x, true);
                        if ((flags & MOUSEEVENTF_XUP) != 0) Button(x, false);
                        if ((flags & MOUSEEVENTF_WHEEL) != 0)
                        {
                            Button(inp.mi.mouseData > 0 ? 4 : 5, true);
                            Button(inp.mi.mouseData > 0 ? 4 : 5, false);
                        }
                    }
                    else if (inp.type == INPUT_KEYBOARD)
                    {
                        Key(inp.ki.wVk, (inp.ki.dwFlags & KEYEVENTF_KEYUP) == 0);
                    }
                }
                Flush();
            }
        }

        /// <summary>
        /// Releases all buttons and keys still held down (the viewer lost focus).
        /// </summary>
        public static void ReleaseAll()
        {
            lock (mPressedKeys)
            {
                foreach (int b in mPressedButtons.ToArray()) Button(b, false);
                foreach (int k in mPressedKeys.ToArray()) Key(k, false);
                Flush();
            }
        }

        private static bool Open()
        {
            try
            {
                if (mDisplay == IntPtr.Zero) mDisplay = XOpenDisplay(IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogWarning(LC.Screen_Server, "No input injection: " + ex.Message);
            }
            return mDisplay != IntPtr.Zero;
        }

        private static void Button(int aButton, bool aPress)
        {
            mPressedButtons.Remove(aButton);
            if (aPress) mPressedButtons.Add(aButton);
            try
            {
                if (Open()) XTestFakeButtonEvent(mDisplay, (uint)aButton, aPress, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogWarning(LC.Screen_Server, "Button not injected: " + ex.Message);
            }
        }

        private static void Key(int aVk, bool aPress)
        {
            mPressedKeys.Remove(aVk);
            if (aPress) mPressedKeys.Add(aVk);
            try
            {
                if (Open()) XTestFakeKeyEvent(mDisplay, XKeysymToKeycode(mDisplay, (IntPtr)Keysym(aVk)), aPress, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogWarning(LC.Screen_Server, "Key not injected: " + ex.Message);
            }
        }

        private static void Flush()
        {
            if (mDisplay != IntPtr.Zero) XFlush(mDisplay);
        }

        // Virtual key code to X keysym
        private static int Keysym(int aVk)
        {
            if (aVk >= 'A' && aVk <= 'Z') return aVk + 32;
            if ((aVk >= '0' && aVk <= '9') || aVk == ' ') return aVk;
            if (aVk >= 0x70 && aVk <= 0x7B) return 0xFFBE + aVk - 0x70;   // F1..F12
            if (aVk >= 0x21 && aVk <= 0x28) return new int[] { 0xFF55, 0xFF56, 0xFF57, 0xFF50, 0xFF51, 0xFF52, 0xFF53, 0xFF54 }[aVk - 0x21];
            switch (aVk)
            {
                case 0x08: return 0xFF08;   // back
                case 0x09: return 0xFF09;   // tab
                case 0x0D: return 0xFF0D;   // return
                case 0x10: return 0xFFE1;   // shift
                case 0x11: return 0xFFE3;   // control
                case 0x12: return 0xFFE9;   // alt
                case 0x1B: return 0xFF1B;   // escape
                case 0x2D: return 0xFF63;   // insert
                case 0x2E: return 0xFFFF;   // delete
                default: return aVk;
            }
        }
    }
}
