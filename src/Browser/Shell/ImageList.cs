using System;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser.Shell
{
	/// <summary>
	/// Bit values for combining icon states; Normal is 0 and so adds nothing when OR'd.
	/// </summary>
	[Flags]
	public enum ShellIconStateConstants
	{
		ShellIconStateNormal = 0,
		ShellIconStateLinkOverlay = 0x00008000,
		ShellIconStateSelected = 0x00010000,
		ShellIconStateOpen = 0x00000002,
		ShellIconAddOverlays = 0x00000020,
	}

	/// <summary>
	/// LargeIcons and SmallIcons take the implicit values 0 and 1.
	/// </summary>
	public enum SysImageListSize
	{
		LargeIcons,
		SmallIcons,
		ExtraLargeIcons = 0x0002,
		Jumbo = 0x0004,
	}

	/// <summary>
	/// Draw flags combined with OR; ILD_NORMAL is 0.
	/// </summary>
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

	/// <summary>
	/// State flags combined with OR; ILS_NORMAL is 0.
	/// </summary>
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
