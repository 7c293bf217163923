using System;
using System.Windows.Forms;

namespace HYCodeBase.WinForm
{
    /// <summary>
    /// Wraps a native window handle (the Revit main window) as the owner of modeless forms.
    /// </summary>
    public class WindowHandle : IWin32Window
    {
        private readonly IntPtr m_handle;

        public WindowHandle(IntPtr handle)
        {
            m_handle = handle;
        }

        public IntPtr Handle
        {
            get { return m_handle; }
        }
    }
}
