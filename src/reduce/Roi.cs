/*
 * Exposes a native region-of-interest object from the fnvreduce library to .NET through one
 * P/Invoke import per operation and a thin property or method that forwards the stored handle.
 * Every call passes mPtr as a HandleRef, which keeps this wrapper reachable while the native call
 * runs. Getters query the native side on each read and cache nothing, so statistics such as Mean
 * or NumPixels reflect whatever the native object holds at that moment, including changes made
 * through the setters. The only constructor takes a native pointer, and Dispose or the finalizer
 * releases it through fnvreduceRoi_Free.
 */
using System;
using System.Runtime.InteropServices;

namespace ralledex.reduce
{
    //
    // Class ralledex.reduce.Roi wraps fnvreduce::Roi which is a Region of Interest
    // Wrapper extends Object
    //
    public class Roi
    {
        /// <summary>
        /// Releases the native object; Dispose calls it once per wrapper at most, because the
        /// handle is zeroed right after under the same lock.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoi_Free(HandleRef ptr);

        /// <summary>
        /// The returned native string is converted by the custom marshaler ralledex.UTF8Marshaler
        /// rather than by the Ansi charset declared on the import.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal static extern String fnvreduceRoi_name(HandleRef ptr);

        /// <summary>
        /// I1 makes the return value a single byte, matching a one-byte native bool; without it the
        /// default four-byte BOOL marshaling would read bytes the native side did not set.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoi_ExportSvg(HandleRef ptr, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")] String fname);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoi_ExportBitmask(HandleRef ptr, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")] String fname);

        /// <summary>
        /// The enum comes back by value, so the values and underlying size of RoiType have to line
        /// up with the native enumeration.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern RoiType fnvreduceRoi_type(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_emissivity(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoi_setEmissivity(HandleRef ptr, double value);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_distance(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoi_setDistance(HandleRef ptr, double value);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoi_useEmissivity(HandleRef ptr);

        /// <summary>
        /// The bool argument is also marshaled as I1, so exactly one byte is passed; the same holds
        /// for setUseDistance below.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoi_setUseEmissivity(HandleRef ptr, [MarshalAs(UnmanagedType.I1)] bool value);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoi_useDistance(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoi_setUseDistance(HandleRef ptr, [MarshalAs(UnmanagedType.I1)] bool value);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_mean(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_sum(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_standardDeviation(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_minValue(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_maxValue(HandleRef ptr);

        /// <summary>
        /// The pixel count comes back as an unsigned 32-bit value, so it can never be negative.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint fnvreduceRoi_numPixels(HandleRef ptr);

        /// <summary>
        /// Point is returned by value, so its field layout must match the native struct that
        /// fnvreduce returns.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Point fnvreduceRoi_minPosition(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Point fnvreduceRoi_maxPosition(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_centerValue(HandleRef ptr);

        /// <summary>
        /// The center is returned as a PointF, unlike the min and max positions, which use Point.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PointF fnvreduceRoi_centerPosition(HandleRef ptr);

        /// <summary>
        /// Area and Length each have a companion validity flag; the wrappers below return the
        /// numeric value without checking the flag, so callers test AreaValid or LengthValid
        /// themselves.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoi_areaValid(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_pixelArea(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_area(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoi_lengthValid(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern double fnvreduceRoi_length(HandleRef ptr);

        /// <summary>
        /// Handle to the native object; it holds a zero pointer once Dispose has run.
        /// </summary>
        internal HandleRef mPtr;


        /// <summary>
        /// Pairing the pointer with this wrapper in a HandleRef stops the garbage collector from
        /// finalizing the wrapper, and so freeing the native object, while a native call that uses
        /// it is still running.
        /// </summary>
        internal Roi(System.IntPtr ptr)
        {
            mPtr = new HandleRef(this, ptr);
        }

        /// <summary>
        /// Frees the native object if the wrapper is collected without an explicit Dispose.
        /// </summary>
        ~Roi()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            // The lock makes a check, free and reset run as one step, so two concurrent Dispose
            // calls cannot both reach fnvreduceRoi_Free.
            lock (this) {
                // A zero handle means the object was already released, which makes a repeated
                // Dispose a no-op.
                if (mPtr.Handle != System.IntPtr.Zero) {
                    fnvreduceRoi_Free(mPtr);
                    mPtr = new HandleRef(null, System.IntPtr.Zero);
                }
                // Runs even when the handle was already zero, so the finalizer is skipped after
                // any explicit Dispose.
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Each read marshals a new string from native memory.
        /// </summary>
        public String Name
        {
            get {
                return fnvreduceRoi_name(mPtr);
            }
        }

        /// <summary>
        /// Returns the native success flag for writing the file; nothing else is reported on
        /// failure.
        /// </summary>
        public bool ExportSvg(String fname)
        {
            return fnvreduceRoi_ExportSvg(mPtr, fname);
        }

        public bool ExportBitmask(String fname)
        {
            return fnvreduceRoi_ExportBitmask(mPtr, fname);
        }

        public RoiType Type
        {
            get {
                return fnvreduceRoi_type(mPtr);
            }
        }

        /// <summary>
        /// The setter writes straight into the native object; whether the value is applied depends
        /// on the separate UseEmissivity flag stored natively.
        /// </summary>
        public double Emissivity
        {
            get {
                return fnvreduceRoi_emissivity(mPtr);
            }
            set {
                 fnvreduceRoi_setEmissivity(mPtr, value);
            }
        }

        /// <summary>
        /// Works like Emissivity, paired with the UseDistance flag.
        /// </summary>
        public double Distance
        {
            get {
                return fnvreduceRoi_distance(mPtr);
            }
            set {
                 fnvreduceRoi_setDistance(mPtr, value);
            }
        }

        public bool UseEmissivity
        {
            get {
                return fnvreduceRoi_useEmissivity(mPtr);
            }
            set {
                 fnvreduceRoi_setUseEmissivity(mPtr, value);
            }
        }

        public bool UseDistance
        {
            get {
                return fnvreduceRoi_useDistance(mPtr);
            }
            set {
                 fnvreduceRoi_setUseDistance(mPtr, value);
            }
        }

        /// <summary>
        /// Mean, Sum, StandardDeviation, MinValue and MaxValue are each recomputed or fetched
        /// natively on every read.
        /// </summary>
        public double Mean
        {
            get {
                return fnvreduceRoi_mean(mPtr);
            }
        }

        public double Sum
        {
            get {
                return fnvreduceRoi_sum(mPtr);
            }
        }

        public double StandardDeviation
        {
            get {
                return fnvreduceRoi_standardDeviation(mPtr);
            }
        }

        public double MinValue
        {
            get {
                return fnvreduceRoi_minValue(mPtr);
            }
        }

        public double MaxValue
        {
            get {
                return fnvreduceRoi_maxValue(mPtr);
            }
        }

        /// <summary>
        /// Number of pixels covered by the region.
        /// </summary>
        public uint NumPixels
        {
            get {
                return fnvreduceRoi_numPixels(mPtr);
            }
        }

        public Point MinPosition
        {
            get {
                return fnvreduceRoi_minPosition(mPtr);
            }
        }

        public Point MaxPosition
        {
            get {
                return fnvreduceRoi_maxPosition(mPtr);
            }
        }

        public double CenterValue
        {
            get {
                return fnvreduceRoi_centerValue(mPtr);
            }
        }

        public PointF CenterPosition
        {
            get {
                return fnvreduceRoi_centerPosition(mPtr);
            }
        }

        /// <summary>
        /// Reports whether Area holds a usable value for this region.
        /// </summary>
        public bool AreaValid
        {
            get {
                return fnvreduceRoi_areaValid(mPtr);
            }
        }

        public double PixelArea
        {
            get {
                return fnvreduceRoi_pixelArea(mPtr);
            }
        }

        public double Area
        {
            get {
                return fnvreduceRoi_area(mPtr);
            }
        }

        public bool LengthValid
        {
            get {
                return fnvreduceRoi_lengthValid(mPtr);
            }
        }

        /// <summary>
        /// Length of the region as reported natively; unrelated to RoiList.Length, which counts
        /// entries.
        /// </summary>
        public double Length
        {
            get {
                return fnvreduceRoi_length(mPtr);
            }
        }
    }
}
