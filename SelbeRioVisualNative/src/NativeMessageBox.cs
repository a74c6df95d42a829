using System.Text;
using System.Runtime.InteropServices;
using System;

namespace SelbeRio.Visual.Native
{
    public class NativeMessageBox
    {
        private const int GW_HWNDNEXT = 2;

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int MessageBox(IntPtr hWnd, String text, String caption, int options);

        /// <summary>
        /// Shows native Windows Yes/No dialog in the Main thread
        /// </summary>
        /// <returns>True if user confirmed</returns>
        public static bool ShowYesNoDialog(string message, string title)
        {
            // MessageBox returns 6 when Yes is pressed; closing the box any other way counts as
            // No.
            return MessageBox(FindUnityWindow(), message, title, (0x00000004)) == 6 /*IDYES*/;
        }

        /// <summary>
        /// Shows native Windows Info Box dialog in the Main thread
        /// </summary>
        public static void ShowInfoDialog(string message, string title)
        {
            // The return value is ignored because an OK-only box has a single outcome.
            MessageBox(FindUnityWindow(), message, title, (0x00000000 /*MB_OK*/));
        }
        
        /// <summary>
        /// Shows native Windows Error Box dialog in the Main thread
        /// </summary>
        public static void ShowErrorDialog(string message, string title)
        {
            // Flags are OR-ed: 0x0 selects the OK button and 0x10 adds the error icon.
            MessageBox(FindUnityWindow(), message, title, 0x00000000 | 0x00000010 /*MB_OK | MB_ICONERROR*/);
        }

        /// <summary>
        /// Finds the window handle for the Unity application
        /// </summary>
        private static IntPtr FindUnityWindow()
        {
            IntPtr windowHandle = IntPtr.Zero;
            // Only windows of this process qualify, so a second running Unity app is never picked
            // as owner.
            uint processId = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;

            // Find the first top-level window
            windowHandle = FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, null);
            while (windowHandle != IntPtr.Zero)
            {
                // Get the process ID of the window
                GetWindowThreadProcessId(windowHandle, out uint windowProcessId);

                // If the process ID matches the current process, we've found the Unity window
                if (windowProcessId == processId)
                {
                    // Get the class name of the window
                    StringBuilder className = new StringBuilder(256);
                    // Capacity is passed as the buffer length so a long class name is truncated
                    // instead of overrunning the buffer.
                    GetClassName(windowHandle, className, className.Capacity);

                    // Check if the class name matches "UnityWndClass"
                    if (className.ToString() == "UnityWndClass")
                        return windowHandle;
                }

                // Get the next window
                windowHandle = GetWindow(windowHandle, GW_HWNDNEXT);
            }

            // If no Unity window was found, fall back to IntPtr.Zero
            // to show dialog on the Default window
            return IntPtr.Zero;
        }
    }
}
