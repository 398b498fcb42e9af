/*
 * Declares an empty sealed class with sequential layout and only a constructor.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public sealed class LayoutMarker
{
	public LayoutMarker()
	{
	}
}
