using System;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// Values are single bits, so options combine with bitwise OR, for example BiggerSizeOk |
    /// InCacheOnly gives 0x11.
    /// </summary>
    [Flags]
    public enum ThumbnailOptions
    {
        None = 0x0,
        BiggerSizeOk = 0x1,
        InMemoryOnly = 0x2,
        IconOnly = 0x4,
        ThumbnailOnly = 0x8,
        InCacheOnly = 0x10,
        Win8CropToSquare = 0x20,
        Win8WideThumbnails = 0x40,
        Win8IconBackground = 0x80,
        Win8ScaleUp = 0x100,
        /// <summary>
        /// 0, the same as None: the image is shrunk to fit the requested size.
        /// </summary>
        ResizeToFit = 0x0
    }
}
