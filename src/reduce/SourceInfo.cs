/*
 * Exposes read-only metadata about an image source held by the native fnvreduce library, through a
 * managed object that wraps a native pointer. The SourceInfo constructor takes a pointer that is
 * already allocated, stores it in a HandleRef and builds one PSInfo for each Preset enumeration
 * slot. Every public property forwards to a Cdecl P/Invoke export, passing that handle; per-preset
 * properties also pass the preset index as a byte. No value is cached, so each property read is a
 * fresh native call. Dispose, or the finalizer if Dispose was never called, frees the native
 * object once and clears the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ralledex.reduce
{
    /// <summary>
    /// Managed owner of one native source-info object. The object is released by Dispose or the
    /// finalizer, so code that also holds the raw pointer must not free it separately.
    /// </summary>
    public class SourceInfo
    {
        /// <summary>
        /// View of one preset slot of the parent SourceInfo. It holds no data of its own: each
        /// property sends the parent's current handle and this slot's index to the matching native
        /// preset export.
        /// </summary>
        public class PSInfo
        {
            /// <summary>
            /// The parent wrapper is kept here rather than a copy of its handle, so every property
            /// reads mInfo.mPtr at the moment of the call and uses whatever handle the parent holds
            /// then.
            /// </summary>
            SourceInfo mInfo;
            /// <summary>
            /// Preset index passed to every native preset call; the parent's constructor loop
            /// assigns 0 through Preset.Count minus one, cast to byte.
            /// </summary>
            byte       mPS;

            /// <summary>
            /// Internal, so only SourceInfo creates these, one per slot, in its constructor.
            /// </summary>
            internal PSInfo(SourceInfo info, byte ps)
            {
                mInfo = info;
                mPS   = ps;
            }
            public bool Available
            {
                // Whether the native side reports this preset slot as available; none of the other
                // getters in this class checks it before making its own call.
                get { return SourceInfo.fnvreduceSourceInfo_presetAvailable(mInfo.mPtr, mPS); }
            }
            public double IntTime
            {
                // Integration time as reported natively; IntTimeValid below is a separate native
                // call, so the value and its flag are read independently.
                get { return SourceInfo.fnvreduceSourceInfo_presetIntTime(mInfo.mPtr, mPS); }
            }
            public bool IntTimeValid
            {
                get { return SourceInfo.fnvreduceSourceInfo_presetIntTimeValid(mInfo.mPtr, mPS); }
            }
            public float FrameRate
            {
                // FrameRate is a float, unlike the double-valued IntTime and temperatures, to
                // match the float return of its native export.
                get { return SourceInfo.fnvreduceSourceInfo_presetFrameRate(mInfo.mPtr, mPS); }
            }
            public bool FrameRateValid
            {
                get { return SourceInfo.fnvreduceSourceInfo_presetFrameRateValid(mInfo.mPtr, mPS); }
            }
            public uint NumFrames
            {
                // Unsigned 32-bit frame count for this preset, read straight from the native
                // export.
                get { return SourceInfo.fnvreduceSourceInfo_presetNumFrames(mInfo.mPtr, mPS); }

            }
            public bool Calibrated
            {
                get { return SourceInfo.fnvreduceSourceInfo_presetCalibrated(mInfo.mPtr, mPS); }
            }
            public double MinTemp
            {
                // MinTemp and MaxTemp come from two separate native calls; neither getter checks
                // Calibrated or Available first.
                get { return SourceInfo.fnvreduceSourceInfo_presetMinTemp(mInfo.mPtr, mPS); }
            }
            public double MaxTemp
            {
                get { return SourceInfo.fnvreduceSourceInfo_presetMaxTemp(mInfo.mPtr, mPS); }
            }
        }
        /// <summary>
        /// HandleRef pairs this wrapper with the native pointer, so the garbage collector keeps the
        /// SourceInfo alive until any native call that receives the handle returns. This matters
        /// because the finalizer frees the native object. Dispose replaces the handle with a zero
        /// one.
        /// </summary>
        internal HandleRef mPtr;
        /// <summary>
        /// One entry per Preset enumeration value, indexed by preset number and filled in the
        /// constructor. The length comes from Preset.Count, not from the NumPresets value the
        /// native side reports. The field is public and writable, so callers can replace entries or
        /// the whole array.
        /// </summary>
        public SourceInfo.PSInfo [] PresetInfo;
        /// <summary>
        /// All imports below bind to exports of the fnvreduce library with the Cdecl convention. No
        /// EntryPoint is given, so each method name must match the exported symbol exactly.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static System.IntPtr   fnvreduceSourceInfo_Alloc();
        /// <summary>
        /// Free releases the native object; in this class only Dispose calls it, and only while the
        /// handle is non-zero.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static void            fnvreduceSourceInfo_Free(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static int             fnvreduceSourceInfo_adBits(HandleRef ptr);
        /// <summary>
        /// String results go through the ralledex.UTF8Marshaler custom marshaler. The return
        /// MarshalAs overrides the default ANSI string conversion that CharSet.Ansi would otherwise
        /// apply.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_camera(HandleRef ptr);        
        /// <summary>
        /// Native bools come back as one byte. UnmanagedType.I1 is needed because the default bool
        /// return marshaling reads a four-byte value, while the native side sets only one byte.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_presetSequencing(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_superframing(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_abated(HandleRef ptr);
        /// <summary>
        /// NumPresets is a byte, the same width as the preset index that the per-preset calls take.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static byte            fnvreduceSourceInfo_numPresets(HandleRef ptr);
        /// <summary>
        /// Per-preset imports take the preset index as a byte after the handle, matching
        /// PSInfo.mPS.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_presetAvailable(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_presetIntTime(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_presetIntTimeValid(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static float           fnvreduceSourceInfo_presetFrameRate(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_presetFrameRateValid(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static uint            fnvreduceSourceInfo_presetNumFrames(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_presetCalibrated(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_presetMinTemp(HandleRef ptr, byte ps);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_presetMaxTemp(HandleRef ptr, byte ps);
        /// <summary>
        /// DataType, Unit, TempType and Rect are returned by value, so their managed definitions
        /// must match the size and layout of the native return types.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static DataType        fnvreduceSourceInfo_dataType(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static ushort          fnvreduceSourceInfo_imageWidth(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static ushort          fnvreduceSourceInfo_imageHeight(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static Rect            fnvreduceSourceInfo_offset(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_interlaced(HandleRef ptr);
        /// <summary>
        /// Guid is returned by value as a 16-byte struct.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static Guid            fnvreduceSourceInfo_pixelType(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static int             fnvreduceSourceInfo_adBitShift(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static Unit            fnvreduceSourceInfo_baseUnit(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static TempType        fnvreduceSourceInfo_baseTempType(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static ushort          fnvreduceSourceInfo_frameWidth(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static ushort          fnvreduceSourceInfo_frameHeight(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static ushort          fnvreduceSourceInfo_packetWidth(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static ushort          fnvreduceSourceInfo_packetHeight(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention= CallingConvention.Cdecl)]
        internal extern static ushort          fnvreduceSourceInfo_numFramesPerPacket(HandleRef ptr);
        /// <summary>
        /// Time and timeValid are separate exports; nothing in this wrapper ties a read of one to a
        /// read of the other.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static DateTime        fnvreduceSourceInfo_time(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_timeValid(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_cameraModel(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_cameraPartNumber(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_cameraSerial(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_lens(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_lensPartNumber(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_lensSerial(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_filter(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_filterPartNumber(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_filterSerial(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_lensFilter(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_lensFilterPartNumber(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_lensFilterSerial(HandleRef ptr);
        /// <summary>
        /// The export is spelled classifacation and is surfaced below as Classification. The method
        /// name is the entry point, so correcting the spelling here would make the symbol lookup
        /// fail unless the native export changes too.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")]
        internal extern static string          fnvreduceSourceInfo_classifacation(HandleRef ptr);
        /// <summary>
        /// Bandpass start, end and validity are three separate native calls, like the field-of-view
        /// and GPS groups that follow.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_bandpassStart(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_bandpassEnd(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_bandpassValid(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_iHFov(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_iVFov(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_fovValid(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal extern static bool            fnvreduceSourceInfo_gpsValid(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_gpsLatitude(HandleRef ptr);
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal extern static double          fnvreduceSourceInfo_gpsLongitude(HandleRef ptr);
        /// <summary>
        /// Takes ownership of a native pointer that is already allocated; Alloc is not called here.
        /// A zero pointer is accepted, and Dispose then skips the free. The loop fills PresetInfo
        /// before any caller can see the object.
        /// </summary>
        internal SourceInfo(System.IntPtr ptr)
        {
            // Passing this as the wrapper keeps the object reachable for the duration of each
            // native call that uses the handle.
            mPtr       = new HandleRef(this, ptr);
            PresetInfo = new SourceInfo.PSInfo[(int)Preset.Count];
            for (int t = 0; t < (int)Preset.Count; t++)
            {
                // The index is cast to byte because the native preset calls take a byte. Each slot
                // keeps a distinct index only while Preset.Count is at most 256.
                PresetInfo[t] = new SourceInfo.PSInfo(this, (byte)t);
            }
        }
        /// <summary>
        /// Fallback when Dispose was never called. Dispose takes a lock and clears the handle, so
        /// this path and an explicit call together free the pointer at most once.
        /// </summary>
        ~SourceInfo()
        {
            Dispose();
        }
        public virtual void Dispose()
        {
            // Locking on this makes the check, the free and the reset one step for Dispose callers
            // on different threads.
            lock (this)
            {
                // A zero handle means the object was already freed or was never set, so a second
                // Dispose skips the native free.
                if (mPtr.Handle != IntPtr.Zero)
                {
                    fnvreduceSourceInfo_Free(mPtr);
                    // Clearing the handle makes later Dispose calls do nothing. Property getters
                    // called after this point still reach native code, passing the zero handle.
                    mPtr = new HandleRef(null, IntPtr.Zero);
                }
                // After an explicit Dispose this removes the pending finalizer run. It is also
                // reached from the finalizer itself, where it has no further effect.
                GC.SuppressFinalize(this);
            }
        }
        
        /// <summary>
        /// Every property below is a direct native call with no caching. Repeated reads in a loop
        /// repeat the P/Invoke, and string properties run the UTF-8 marshaler on every read.
        /// </summary>
        public int      ADBits         { get { return fnvreduceSourceInfo_adBits(mPtr);         } }
        public string   Camera         { get { return fnvreduceSourceInfo_camera(mPtr);         } }
        public bool     PresetSequencing { get { return fnvreduceSourceInfo_presetSequencing(mPtr);  } }
        public bool     Superframing { get { return fnvreduceSourceInfo_superframing(mPtr);  } }
        public bool     Abated { get { return fnvreduceSourceInfo_abated(mPtr);  } }
        /// <summary>
        /// NumPresets is read natively and is independent of PresetInfo.Length, which is fixed by
        /// Preset.Count.
        /// </summary>
        public byte     NumPresets     { get { return fnvreduceSourceInfo_numPresets(mPtr);     } }
        public DataType DataType       { get { return fnvreduceSourceInfo_dataType(mPtr);       } }
        public ushort   ImageWidth     { get { return fnvreduceSourceInfo_imageWidth(mPtr);     } }
        public ushort   ImageHeight    { get { return fnvreduceSourceInfo_imageHeight(mPtr);    } }
        public Rect	    Offset         { get { return fnvreduceSourceInfo_offset(mPtr);         } }
        public bool     Interlaced     { get { return fnvreduceSourceInfo_interlaced(mPtr);     } }
        public Guid     PixelType      { get { return fnvreduceSourceInfo_pixelType(mPtr);      } }
        /// <summary>
        /// ADBitShift and ADBits are separate native values; nothing here derives one from the
        /// other.
        /// </summary>
        public int      ADBitShift     { get { return fnvreduceSourceInfo_adBitShift(mPtr);     } }
        public Unit     BaseUnit       { get { return fnvreduceSourceInfo_baseUnit(mPtr);       } }
        public TempType BaseTempType   { get { return fnvreduceSourceInfo_baseTempType(mPtr);   } }
        /// <summary>
        /// Image, frame and packet dimensions are separate ushort exports, each limited to 0
        /// through 65535; this wrapper does not relate them to one another.
        /// </summary>
        public ushort   FrameWidth     { get { return fnvreduceSourceInfo_frameWidth(mPtr);     } }
        public ushort   FrameHeight    { get { return fnvreduceSourceInfo_frameHeight(mPtr);    } }
        public ushort   PacketWidth    { get { return fnvreduceSourceInfo_packetWidth(mPtr);    } }
        public ushort   PacketHeight   { get { return fnvreduceSourceInfo_packetHeight(mPtr);   } }  
        /// <summary>
        /// NumFramesPerPacket is also read natively, not computed from the packet and frame sizes.
        /// </summary>
        public ushort   NumFramesPerPacket { get { return fnvreduceSourceInfo_numFramesPerPacket(mPtr); } }  
        public DateTime Time		   { get { return fnvreduceSourceInfo_time(mPtr);			} }
        /// <summary>
        /// TimeValid is a separate call, and the Time getter does not consult it.
        /// </summary>
        public bool     TimeValid	   { get { return fnvreduceSourceInfo_timeValid(mPtr);		} }
        public string	CameraModel	   { get { return fnvreduceSourceInfo_cameraModel(mPtr);	} }
        public string	CameraPartNumber { get { return fnvreduceSourceInfo_cameraPartNumber(mPtr); } }
        public string	CameraSerial   { get { return fnvreduceSourceInfo_cameraSerial(mPtr);   } }
        public string	Lens		   { get { return fnvreduceSourceInfo_lens(mPtr);			} }
        public string	LensPartNumber { get { return fnvreduceSourceInfo_lensPartNumber(mPtr); } }
        public string	LensSerial	   { get { return fnvreduceSourceInfo_lensSerial(mPtr);		} }
        public string	Filter		   { get { return fnvreduceSourceInfo_filter(mPtr);			} }
        public string	FilterPartNumber { get { return fnvreduceSourceInfo_filterPartNumber(mPtr); } } 
        public string	FilterSerial   { get { return fnvreduceSourceInfo_filterSerial(mPtr);	} }
        public string	LensFilter     { get { return fnvreduceSourceInfo_lensFilter(mPtr);		} }
        public string	LensFilterPartNumber { get { return fnvreduceSourceInfo_lensFilterPartNumber(mPtr); } }
        public string	LensFilterSerial { get { return fnvreduceSourceInfo_lensFilterSerial(mPtr);	} }
        /// <summary>
        /// Classification reads the export spelled classifacation declared above.
        /// </summary>
        public string	Classification { get { return fnvreduceSourceInfo_classifacation(mPtr);	} }
        public double   BandpassStart  { get { return fnvreduceSourceInfo_bandpassStart(mPtr);	} }
        public double   BandpassEnd    { get { return fnvreduceSourceInfo_bandpassEnd(mPtr);		} }
        public bool     BandpassValid  { get { return fnvreduceSourceInfo_bandpassValid(mPtr);	} }
        /// <summary>
        /// IHFov and IVFov are paired with FovValid, but each is a separate call and neither checks
        /// the flag.
        /// </summary>
        public double   IHFov		   { get { return fnvreduceSourceInfo_iHFov(mPtr);			} }
        public double   IVFov		   { get { return fnvreduceSourceInfo_iVFov(mPtr);			} }
        public bool     FovValid       { get { return fnvreduceSourceInfo_fovValid(mPtr);		} }
        /// <summary>
        /// GpsValid, GpsLatitude and GpsLongitude are three independent native calls; the
        /// coordinate getters do not check GpsValid themselves.
        /// </summary>
        public bool     GpsValid       { get { return fnvreduceSourceInfo_gpsValid(mPtr);		} }
        public double   GpsLatitude    { get { return fnvreduceSourceInfo_gpsLatitude(mPtr);	} }
        public double   GpsLongitude   { get { return fnvreduceSourceInfo_gpsLongitude(mPtr);	} }
    }
}
