// Stand-in for the outside PAL1131G.Objects.Managed renderer DLL, written from what ObleDex calls.
// The structs ObjectsAPI builds by reflection and copies to unmanaged memory.

using System;
using System.Runtime.InteropServices;

namespace PAL1131G.Objects.Managed
{
    /// <summary>Value range of an element, passed as a pointer.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CPRange
    {
        public float Min;
        public float Max;
    }

    /// <summary>
    /// A picture of Width*Height palette indices, row-major, in an unmanaged buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CPBitmap
    {
        public ushort Width;
        public ushort Height;
        public IntPtr Pixels;
    }
}
