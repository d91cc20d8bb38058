/*
 * Gets a thumbnail bitmap through the Windows shell. The path is parsed into a shell item exposing
 * the image factory interface, and the factory renders an HBITMAP of the requested size. That
 * handle is then copied into a managed Bitmap. Each native resource is released in a finally
 * block, so it is freed even when a step throws.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 用 Windows 外壳取文件的缩略图（外壳能识别的格式，如 HEIC），失败时抛出异常
    /// </summary>
    public static class WindowsThumbnailProvider
    {
        /// <summary>
        /// Interface id of IShellItemImageFactory; it must equal the Guid on the interface declared
        /// below.
        /// </summary>
        private static readonly Guid ShellItemImageFactoryId = new Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b");

        /// <summary>
        /// PreserveSig false turns a failing HRESULT into an exception, for example for a path the
        /// shell cannot parse.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr bindContext, [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static Bitmap GetThumbnail(string fileName, int width, int height, ThumbnailOptions options)
        {
            IShellItemImageFactory factory;
            SHCreateItemFromParsingName(fileName, IntPtr.Zero, ShellItemImageFactoryId, out factory);
            IntPtr hBitmap;
            try
            {
                factory.GetImage(new NativeSize { Width = width, Height = height }, options, out hBitmap);
            }
            finally
            {
                Marshal.ReleaseComObject(factory);
            }
            try
            {
                return Image.FromHbitmap(hBitmap);
            }
            finally
            {
                // FromHbitmap leaves the GDI handle open, so it is deleted here once the managed
                // copy exists.
                DeleteObject(hBitmap);
            }
        }

        [ComImport]
        [Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            void GetImage(NativeSize size, ThumbnailOptions flags, out IntPtr phbm);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeSize
        {
            public int Width;
            public int Height;
        }
    }
}
