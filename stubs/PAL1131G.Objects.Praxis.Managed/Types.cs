// Stand-in for the outside PAL1131G.Objects.Praxis.Managed renderer DLL, written from what ObleDex
// calls. The structs of the Praxis library's complex parameters; ObjectsAPI finds them by full
// name, sets their fields by reflection and copies them one after another into unmanaged memory.

using System.Runtime.InteropServices;

namespace PAL1131G.Objects.Praxis.Managed
{
    /// <summary>One state of a Button or Multiple Status: its text and palette colour.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CPState
    {
        public string Text;
        public byte Color;
    }

    /// <summary>Limits of a Process Value, and the text colour outside them.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CPLimits
    {
        public float Low;
        public float High;
        public byte Color;
    }
}
