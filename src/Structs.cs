/*
 * Two plain data structs: a pair of native pointers with their lengths, and a rectangle's position
 * and size.
 */
using System;

public struct NativeBufferInfo
{
    public IntPtr pointerA;
    public IntPtr pointerB;
    public uint lengthA;
    public uint lengthB;
    public IntPtr reserved;
}

internal struct ScreenBounds
{
    internal int left;
    internal int top;
    internal int width;
    internal int height;
}
