/*
 * Wraps a native container from which per-preset frame info, object parameters and source info are
 * fetched. Each fetch returns a new managed wrapper around the native pointer, or null when the
 * native call yields zero. Whether Dispose frees the native container depends on mOwn. Containers
 * allocated here, or adopted with a null owner, are freed. Containers adopted with an owner are
 * only detached.
 */
using System;

namespace ralledex.reduce
{
    public class ReduceObjects
    {
        /// <summary>
        /// Holding this reference keeps the owner reachable by the GC for as long as this wrapper
        /// is alive. Dispose clears it.
        /// </summary>
        private object mOwner;
        /// <summary>
        /// Internal rather than private, so other classes in the assembly can pass this handle to
        /// native calls.
        /// </summary>
        internal System.Runtime.InteropServices.HandleRef mPtr;
        private bool mOwn;

        [System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint = "fnvreduceReduceObjects_Alloc", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr fnvreduceReduceObjects_Alloc();

        [System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint = "fnvreduceReduceObjects_Free", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void fnvreduceReduceObjects_Free(System.Runtime.InteropServices.HandleRef ptr);

        [System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint = "fnvreduceReduceObjects_GetFrameInfo", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr fnvreduceReduceObjects_GetFrameInfo(System.Runtime.InteropServices.HandleRef ptr, System.Byte preset, bool createIfDNE);

        [System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint = "fnvreduceReduceObjects_GetObjectParameters", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr fnvreduceReduceObjects_GetObjectParameters(System.Runtime.InteropServices.HandleRef ptr, bool createIfDNE);

        [System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint = "fnvreduceReduceObjects_GetSourceInfo", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr fnvreduceReduceObjects_GetSourceInfo(System.Runtime.InteropServices.HandleRef ptr, bool createIfDNE);

        /// <summary>
        /// A null owner means no other object answers for this pointer, so this wrapper takes on
        /// freeing it.
        /// </summary>
        internal ReduceObjects(object owner, System.IntPtr ptr)
        {
            mPtr = new System.Runtime.InteropServices.HandleRef(this, ptr);
            mOwner = owner;
            mOwn = mOwner == null;
        }

        public ReduceObjects()
        {
            mPtr = new System.Runtime.InteropServices.HandleRef(this, fnvreduceReduceObjects_Alloc());
            mOwner = null;
            mOwn = true;
        }

        ~ReduceObjects()
        {
            Dispose();
        }

        public virtual void Dispose()
        {
            lock (this)
            {
                if (mPtr.Handle != System.IntPtr.Zero)
                {
                    // Pointers adopted from an owner are only dropped here, never freed. The
                    // handle, ownership flag and owner link are reset in either case, so a second
                    // call does nothing.
                    if (mOwn)
                    {
                        fnvreduceReduceObjects_Free(mPtr);
                    }
                    mPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
                    mOwn = false;
                    mOwner = null;
                }
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// createIfDNE is passed through unchanged, and a zero result becomes null. Each call
        /// builds a new wrapper, so two calls for the same preset yield two distinct managed
        /// objects.
        /// </summary>
        public FrameInfo GetFrameInfo(byte preset, bool createIfDNE = false)
        {
            System.IntPtr cPtr = fnvreduceReduceObjects_GetFrameInfo(mPtr, preset, createIfDNE);
            if (cPtr == System.IntPtr.Zero)
            {
                return null;
            }
            return new FrameInfo(cPtr);
        }

        /// <summary>
        /// Same pattern as GetFrameInfo without a preset: a zero pointer returns null, and any
        /// other pointer is wrapped in a new ObjectParameters.
        /// </summary>
        public ObjectParameters GetObjectParameters(bool createIfDNE = false)
        {
            System.IntPtr cPtr = fnvreduceReduceObjects_GetObjectParameters(mPtr, createIfDNE);
            if (cPtr == System.IntPtr.Zero)
            {
                return null;
            }
            return new ObjectParameters(cPtr);
        }

        /// <summary>
        /// Same pattern again: a zero pointer returns null, and any other pointer is wrapped in a
        /// new SourceInfo.
        /// </summary>
        public SourceInfo GetSourceInfo(bool createIfDNE = false)
        {
            System.IntPtr cPtr = fnvreduceReduceObjects_GetSourceInfo(mPtr, createIfDNE);
            if (cPtr == System.IntPtr.Zero)
            {
                return null;
            }
            return new SourceInfo(cPtr);
        }

    }
}
