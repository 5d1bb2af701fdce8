/*
 * Defines flag values for shell icons and image lists, and wraps one of the shell's system image
 * lists, fetched from shell32 by size. With that wrapper, an icon at a system image index can be
 * read out as a bitmap.
 */
using System;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser.Shell
{
	[Flags]
	public enum ShellIconStateConstants
	{
		ShellIconStateNormal = 0,
		ShellIconStateLinkOverlay = 0x00008000,
		ShellIconStateSelected = 0x00010000,
		ShellIconStateOpen = 0x00000002,
		ShellIconAddOverlays = 0x00000020,
	}

	public enum SysImageListSize
	{
		LargeIcons,
		SmallIcons,
		/// <summary>
		/// LargeIcons and SmallIcons are 0 and 1. The cast value is what SHGetImageList receives to
		/// pick the list.
		/// </summary>
		ExtraLargeIcons = 0x0002,
		Jumbo = 0x0004,
	}

	[Flags]
	public enum ImageListDrawItemConstants
	{
		ILD_NORMAL = 0x00000000,
		ILD_TRANSPARENT = 0x00000001,
		ILD_BLEND25 = 0x00000002,
		ILD_SELECTED = 0x00000004,
		ILD_MASK = 0x00000010,
		ILD_IMAGE = 0x00000020,
		ILD_ROP = 0x00000040,
		ILD_PRESERVEALPHA = 0x00001000,
		ILD_SCALE = 0x00002000,
		ILD_DPISCALE = 0x00004000,
	}

	[Flags]
	public enum ImageListDrawStateConstants
	{
		ILS_NORMAL = 0x00000000,
		ILS_GLOW = 0x00000001,
		ILS_SHADOW = 0x00000002,
		ILS_SATURATE = 0x00000004,
		ILS_ALPHA = 0x00000008,
	}
}

namespace Mars.quariVia.PhotoProcessor.Gui.Browser.Shell
{
	using System.Drawing;
	using System.Runtime.InteropServices;

	/// <summary>
	/// One of the shell's system image lists, whose icons go by system image index. It needs the
	/// Windows shell: elsewhere making it throws.
	/// </summary>
	public class SystemImageList
	{
		private static readonly Guid IID_IImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");

		/// <summary>
		/// Created on the first read of JumboImageList and reused on every later read.
		/// </summary>
		private static SystemImageList jumboImageList;

		private readonly IntPtr handle;

		private SystemImageList(SysImageListSize size)
		{
			var iid = IID_IImageList;
			// A failing HRESULT becomes an exception here, so a constructed instance holds the
			// handle that SHGetImageList returned.
			Marshal.ThrowExceptionForHR(SHGetImageList((int)size, ref iid, out handle));
		}

		public static SystemImageList JumboImageList
		{
			// Only the jumbo size is reachable from outside, because the constructor is private.
			get { return jumboImageList ?? (jumboImageList = new SystemImageList(SysImageListSize.Jumbo)); }
		}

		public Bitmap Icon(int index)
		{
			// The icon is drawn out of the list with ILD_TRANSPARENT. The Icon wrapper is disposed
			// once ToBitmap has copied it, so the caller gets a Bitmap of its own.
			using (var icon = System.Drawing.Icon.FromHandle(ImageList_GetIcon(handle, index, (int)ImageListDrawItemConstants.ILD_TRANSPARENT)))
			{
				return icon.ToBitmap();
			}
		}

		/// <summary>
		/// The IImageList that it gives is also the list's HIMAGELIST.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "#727")]
		private static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

		[DllImport("comctl32.dll")]
		private static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);
	}
}
