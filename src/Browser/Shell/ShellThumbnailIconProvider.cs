/*
 * Declares the COM interop types for the shell's IExtractImage thumbnail interface: the interface
 * itself, the SIZE struct it takes, and its flag bits.
 */
using System;
using System.Runtime.InteropServices;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser.Shell
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("BB2E617C-0920-11d1-9A0B-00C04FC2D6C1")]
    interface IExtractImage
    {
    	/// <summary>
    	/// In a ComImport interface the method order is the vtable order, so GetLocation must stay
    	/// before Extract.
    	/// </summary>
    	void GetLocation(
            [Out][MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszPathBuffer,
            int cch,
            ref int pdwPriority,
            ref SIZE prgSize,
            int dwRecClrDepth,
            ref int pdwFlags
        );

    	void Extract(out IntPtr phBmpThumbnail);
    }

    internal struct SIZE
    {
        /// <summary>
        /// Two ints, cx then cy, in the order of the native SIZE layout.
        /// </summary>
        public int cx;
        public int cy;
    }

    [Flags]
    enum EIEIFLAG : int
    {
        IEIFLAG_ASYNC = 0x0001,
        IEIFLAG_CACHE = 0x0002,
        IEIFLAG_ASPECT = 0x0004,
        IEIFLAG_OFFLINE = 0x0008,
        IEIFLAG_GLEAM = 0x0010,
        IEIFLAG_SCREEN = 0x0020,
        IEIFLAG_ORIGSIZE = 0x0040,
        IEIFLAG_NOSTAMP = 0x0080,
        IEIFLAG_NOBORDER = 0x0100,
        IEIFLAG_QUALITY = 0x0200,
    };
}
