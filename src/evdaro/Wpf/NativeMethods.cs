/*
 * Exposes the gdi32 DeleteObject call, which frees a GDI handle and returns nonzero on success.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace evdaro.Wpf
{
    public static class NativeMethods
    {
        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        public static extern int DeleteObject(IntPtr hObject);
    }
}
