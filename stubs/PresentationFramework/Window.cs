// Plain stand-in for WPF's PresentationFramework (WPF does not run here and is not rebuilt): a
// window with its state, and the helper that sets its owner.
namespace System.Windows
{
    public enum WindowState { Normal = 0, Maximized = 2 }

    public class Window
    {
        public WindowState WindowState { get; set; }
    }
}

namespace System.Windows.Interop
{
    public class WindowInteropHelper
    {
        public WindowInteropHelper(Window window) { }

        public IntPtr Owner { get; set; }
    }
}
