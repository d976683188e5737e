/*
 * Gives a borderless WPF window the desktop window manager's shadow. It turns on DWM rendering of
 * the window's non-client area, then extends the frame one pixel into the client area.
 * DropShadowToWindow tries this at once. If the window has no Win32 handle yet, it tries once more
 * when SourceInitialized fires.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Gives a borderless window (the splash screen) the drop shadow of the desktop window manager.
    /// Where DWM is missing (composition off, not Windows) the window stays as it is.
    /// </summary>
    public static class DwmDropShadow
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Margins
        {
            public int Left, Right, Top, Bottom;
        }

        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins pMarInset);

        private const int DWMWA_NCRENDERING_POLICY = 2;
        private const int DWMNCRP_ENABLED = 2;

        public static void DropShadowToWindow(Window window)
        {
            if (!DropShadow(window))
            {
                // Subscribed only when the first attempt returned false. The result of this retry
                // is ignored, so a second failure leaves the window without a shadow.
                window.SourceInitialized += (sender, e) => DropShadow(window);
            }
        }

        private static bool DropShadow(Window window)
        {
            try
            {
                var handle = new WindowInteropHelper(window).Handle;
                // Before SourceInitialized a WPF window has no Win32 handle, so returning false
                // here is what sets up the retry.
                if (handle == IntPtr.Zero)
                {
                    return false;
                }
                int policy = DWMNCRP_ENABLED;
                // A nonzero HRESULT means DWM refused the policy, and the frame is then left
                // untouched. The size 4 is the byte size of the int passed by ref.
                if (DwmSetWindowAttribute(handle, DWMWA_NCRENDERING_POLICY, ref policy, 4) != 0)
                {
                    return false;
                }
                // Only the bottom edge is extended, by one pixel; the other three sides stay at
                // zero.
                var margins = new Margins { Left = 0, Right = 0, Top = 0, Bottom = 1 };
                return DwmExtendFrameIntoClientArea(handle, ref margins) == 0;
            }
            catch (DllNotFoundException)
            {
                // Returning true when dwmapi.dll or its entry point is missing stops
                // DropShadowToWindow from subscribing a retry that would fail the same way.
                return true;
            }
            catch (EntryPointNotFoundException)
            {
                return true;
            }
        }
    }
}
