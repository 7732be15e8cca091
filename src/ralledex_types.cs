using System;
using System.Runtime.InteropServices;

namespace ralledex {
    /// <summary>
    /// Order sets the numeric values, so members must not be reordered or inserted mid-list: the
    /// writer's DataType property is read straight from native code.
    /// </summary>
    public enum DataType
    {
        Int8,
        UInt8,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        Flt32,
        Flt64,
        RGB24,
        RGB48,
        Error,
    };

    /// <summary>
    /// The numeric value follows declaration order; Error is the last member.
    /// </summary>
    public enum Unit
    {
        Counts,
        RadianceUser,
        TemperatureUser,
        ObjectSignal,
        RadianceFactory,
        TemperatureFactory,
        RGB24,
        RGB48,
        RedChannel,
        GreenChannel,
        BlueChannel,
        RGBAverage,
        Error,
    };

    /// <summary>
    /// Error follows the four scales and has value 4.
    /// </summary>
    public enum TempType
    {
        Celsius,
        Fahrenheit,
        Kelvin,
        Rankine,
        Error,
    };

    public struct Point {
        public int x;
        public int y;
    }

    /// <summary>
    /// Edges are 32-bit integers ordered left, top, right, bottom.
    /// </summary>
    public struct Rect
    {
        public System.Int32 left;

        public System.Int32 top;

        public System.Int32 right;

        public System.Int32 bottom;
    }

    /// <summary>
    /// Any and All share -1, so a value of -1 prints as either name. Values 0 to 7 are the real
    /// presets and Count equals their number, 8.
    /// </summary>
    public enum Preset {
        SuperframeComplete = -3,
        Superframe = -2,
        Any = -1,
        All = -1,
        ps0 = 0,
        ps1 = 1,
        ps2 = 2,
        ps3 = 3,
        ps4 = 4,
        ps5 = 5,
        ps6 = 6,
        ps7 = 7,
        Count = 8
    };

    /// <summary>
    /// Execute a callback
    /// 
    /// This struct will be marshaled to the corresponding delegate type in the native
    /// code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Delegate {
        
        internal IntPtr obj;
        internal IntPtr stub;
        internal IntPtr funcs;
    }

    /// <summary>
    /// An entry in a directory listing
    /// </summary>
    public struct DirectoryEntry {
        /// <summary>
        /// File name from directory
        /// </summary>
        public String Name;

        /// <summary>
        /// File path
        /// </summary>
        public String Path;

        /// <summary>
        /// Full url to this file
        /// </summary>
        public String Uri;

        /// <summary>
        /// File size in bytes
        /// </summary>
        public Int64 Size;

        /// <summary>
        /// File or directory attributes
        /// </summary>
        public DirectoryEntryAttributes Attributes;

        /// <summary>
        /// File modified time
        /// </summary>
        public DateTime ModifiedTime;

        /// <summary>
        /// Additional properties
        /// </summary>
        public System.Collections.Generic.Dictionary<String, String> Properties;
    }

    /// <summary>
    /// Flags that apply to all directory entry attributes.
    /// </summary>
    [Flags]
    public enum DirectoryEntryAttributes : uint {

        /// <summary>
        /// Entry is a directory
        /// </summary>
        Directory = 0x00000001,

        /// <summary>
        /// Entry is a file
        /// </summary>
        File = 0x00000002,

        /// <summary>
        /// Entry is read-only
        /// </summary>
        ReadOnly = 0x00000004,

        /// <summary>
        /// Entry is hidden
        /// </summary>
        Hidden = 0x00000008,

        /// <summary>
        /// Uses the top bit, apart from the other attributes.
        /// </summary>
        Invalid = 0x80000000,

        /// <summary>
        /// Entry is a video file
        /// </summary>
        Movie = 0x08000000
    };

    /// <summary>
    /// A directory listing
    /// </summary>
    public struct DirectoryListing {

        /// <summary>
        /// The directory that was listed
        /// </summary>
        public String Directory;

        /// <summary>
        /// A list of files and directories within the listed directory
        /// </summary>
        public System.Collections.Generic.List<DirectoryEntry> Entries;
    }
}
