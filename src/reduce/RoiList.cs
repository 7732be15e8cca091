/*
 * Manages a native collection of regions of interest: it either allocates a list handle or adopts
 * one, loads and saves the list by file name, and hands out Roi wrappers for its entries. The
 * indexer and each Add method turn the native pointer returned by fnvreduce into a new Roi object,
 * or into null when the pointer is zero, so every read creates a separate wrapper. The mOwn flag
 * decides whether Dispose frees the native list or only drops the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace ralledex.reduce
{
    //
    // Class ralledex.reduce.RoiList wraps fnvreduce::RoiList
    // Wrapper extends Object
    //
    public class RoiList
    {
        /// <summary>
        /// Creates an empty native list; the public constructor is its only caller.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern System.IntPtr fnvreduceRoiList_Alloc();

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoiList_Free(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoiList_Load(HandleRef ptr, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")] String fname);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool fnvreduceRoiList_Save(HandleRef ptr, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ralledex.UTF8Marshaler")] String fname);

        /// <summary>
        /// A zero return is mapped to null by the indexer.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern System.IntPtr fnvreduceRoiList_at(HandleRef ptr, uint pos);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint fnvreduceRoiList_size(HandleRef ptr);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoiList_Remove(HandleRef ptr, HandleRef roi);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void fnvreduceRoiList_RemoveAll(HandleRef ptr);

        /// <summary>
        /// This import and the three Add imports below return a pointer to the new entry, or zero
        /// if none was added.
        /// </summary>
        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern System.IntPtr fnvreduceRoiList_AddCursor(HandleRef ptr, PointF pt);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern System.IntPtr fnvreduceRoiList_AddRect(HandleRef ptr, RectF r);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern System.IntPtr fnvreduceRoiList_AddLine(HandleRef ptr, PointF start, PointF end);

        [DllImport("fnvreduce", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern System.IntPtr fnvreduceRoiList_AddEllipse(HandleRef ptr, RectF r);

        internal HandleRef mPtr;
        /// <summary>
        /// True when this wrapper must free the native list on Dispose; false for a borrowed list
        /// whose lifetime belongs elsewhere.
        /// </summary>
        internal bool mOwn;


        /// <summary>
        /// Adopts an existing native list; the own flag says whether Dispose should free it.
        /// </summary>
        internal RoiList(System.IntPtr ptr, bool own)
        {
            mPtr = new HandleRef(this, ptr);
            mOwn = own;
        }

        /// <summary>
        /// Allocates a fresh native list and takes ownership of it.
        /// </summary>
        public RoiList()
        {
            mPtr = new HandleRef(this, fnvreduceRoiList_Alloc());
            mOwn = true;
        }

        ~RoiList()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            lock (this) {
                if (mPtr.Handle != System.IntPtr.Zero) {
                    // A non-owned list is left alive natively; only this wrapper's handle is
                    // cleared.
                    if (mOwn) {
                        fnvreduceRoiList_Free(mPtr);
                    }
                    mPtr = new HandleRef(null, System.IntPtr.Zero);
                }
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Returns the native success flag; the file name is passed through the UTF-8 custom
        /// marshaler.
        /// </summary>
        public bool Load(String fname)
        {
            return fnvreduceRoiList_Load(mPtr, fname);
        }

        public bool Save(String fname)
        {
            return fnvreduceRoiList_Save(mPtr, fname);
        }

        /// <summary>
        /// Entry count from the native size call; it takes no extra bookkeeping on the managed
        /// side.
        /// </summary>
        public uint Length
        {
            get {
                return fnvreduceRoiList_size(mPtr);
            }
        }

        /// <summary>
        /// The index is unsigned, so negative values cannot be passed; the native side decides what
        /// an out-of-range index yields, and a zero pointer becomes null.
        /// </summary>
        public Roi this[uint index]
        {
            get {
                System.IntPtr cPtr = fnvreduceRoiList_at(mPtr, index);
                if (cPtr == System.IntPtr.Zero) {
                    return null;
                }

                return new Roi(cPtr);
            }
        }

        /// <summary>
        /// Passes the handle of the given Roi; a null roi throws NullReferenceException before any
        /// native call.
        /// </summary>
        public void Remove(Roi roi)
        {
            fnvreduceRoiList_Remove(mPtr, roi.mPtr);
        }

        public void RemoveAll()
        {
            fnvreduceRoiList_RemoveAll(mPtr);
        }

        /// <summary>
        /// Adds a point region; returns null when the native call yields a zero pointer, otherwise
        /// a new wrapper around the new entry.
        /// </summary>
        public Roi AddCursor(PointF pt)
        {
            System.IntPtr cPtr = fnvreduceRoiList_AddCursor(mPtr, pt);
            if (cPtr == System.IntPtr.Zero) {
                return null;
            }

            return new Roi(cPtr);
        }

        /// <summary>
        /// The rectangle is passed by value as a RectF; a zero pointer gives null.
        /// </summary>
        public Roi AddRect(RectF r)
        {
            System.IntPtr cPtr = fnvreduceRoiList_AddRect(mPtr, r);
            if (cPtr == System.IntPtr.Zero) {
                return null;
            }

            return new Roi(cPtr);
        }

        /// <summary>
        /// Start and end are passed as two separate PointF values.
        /// </summary>
        public Roi AddLine(PointF start, PointF end)
        {
            System.IntPtr cPtr = fnvreduceRoiList_AddLine(mPtr, start, end);
            if (cPtr == System.IntPtr.Zero) {
                return null;
            }

            return new Roi(cPtr);
        }

        /// <summary>
        /// The ellipse is described by its bounding RectF, passed like the one given to AddRect.
        /// </summary>
        public Roi AddEllipse(RectF r)
        {
            System.IntPtr cPtr = fnvreduceRoiList_AddEllipse(mPtr, r);
            if (cPtr == System.IntPtr.Zero) {
                return null;
            }

            return new Roi(cPtr);
        }
    }
}
