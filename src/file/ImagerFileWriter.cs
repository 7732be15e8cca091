/*
 * Wraps a native image-file writer from the fnvfile library through P/Invoke, holding its native
 * pointer in mPtr. The public constructor allocates a fresh native writer, while the internal one
 * adopts an existing pointer. Create opens the output with a ReduceObjects handle and flags,
 * PutFrame hands frame bytes to the native writer, and Close and the properties forward straight
 * to the matching native calls. Dispose frees the native object, and the finalizer calls Dispose
 * as a fallback.
 */
using System;
using System.Runtime.InteropServices;

using ralledex.reduce;

namespace ralledex.file {

/// <summary>
/// The return value is marshaled as a one-byte bool so it matches the native callback's signature.
/// </summary>
[return: MarshalAs(UnmanagedType.I1)]
public delegate bool ExtractProgressDelegate(UInt32 pos, UInt32 total, IntPtr param);

/// <summary>
/// Values combine bitwise; Create passes the combined value to native code cast to UInt32.
/// </summary>
[Flags]
public enum ImagerFileFlags {
    None = 0x00,
    SearchForSubframes = 0x02,
    SingleImage = 0x10
}

public class ImagerFileWriter {
    /// <summary>
    /// HandleRef keeps this wrapper reachable until each native call returns; Dispose sets the
    /// handle to zero.
    /// </summary>
    private HandleRef mPtr;
    
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr fnvfileImagerFileWriter_Alloc();
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    public static extern void fnvfileImagerFileWriter_Free(HandleRef ptr);
    
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool fnvfileImagerFileWriter_Create(
        HandleRef ptr,
        [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")] string fname,
        HandleRef objs,
        UInt32 flags);
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool fnvfileImagerFileWriter_PutFrame(HandleRef ptr,
        IntPtr buf,
        UInt64 offset,
        UInt32 size);
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    public static extern void fnvfileImagerFileWriter_Close(HandleRef ptr);
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool fnvfileImagerFileWriter_isOpen(HandleRef ptr);
    
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt16 fnvfileImagerFileWriter_width(HandleRef ptr);
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt16 fnvfileImagerFileWriter_height(HandleRef ptr);
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt32 fnvfileImagerFileWriter_numFrames(HandleRef ptr);
    [DllImport("fnvfile", CallingConvention = CallingConvention.Cdecl)]
    public static extern DataType fnvfileImagerFileWriter_dataType(HandleRef ptr);
    
    internal ImagerFileWriter(IntPtr ptr) {
        mPtr = new HandleRef(this, ptr);
    }
    
    public ImagerFileWriter() {
        mPtr = new HandleRef(this, fnvfileImagerFileWriter_Alloc() );
    }
    
    ~ImagerFileWriter() {
        Dispose();
    }
    /// <summary>
    /// The zero check under the lock makes repeated calls, or the finalizer after an explicit
    /// Dispose, free the native object at most once.
    /// </summary>
    public virtual void Dispose() {
        lock(this) {
            if(mPtr.Handle != IntPtr.Zero) {
                fnvfileImagerFileWriter_Free(mPtr);
                mPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }
    
    public bool Create(string fname, ReduceObjects objs, ImagerFileFlags flags) {
        // Reading objs.mPtr throws NullReferenceException when objs is null.
        return fnvfileImagerFileWriter_Create(mPtr, fname, objs.mPtr, (UInt32)flags);
    }
    
    public bool Create(string fname, ReduceObjects objs) {
        return Create(fname, objs, ImagerFileFlags.None);
    }
    
    /// <summary>
    /// Sends the whole array, starting at offset 0.
    /// </summary>
    public bool PutFrame(byte[] frame) {
        return PutFrame(frame, 0, (UInt32)frame.Length);
    }
    public bool PutFrame(byte[] frame, UInt64 offset, UInt32 size) {
        // Rejects regions past the array's end without calling native code, e.g. length 100,
        // offset 90, size 20 gives 110 > 100 and returns false.
        if(offset + size > (UInt64)frame.Length) {
            return false;
        }
        // Pinning stops the garbage collector from moving the array while native code reads from
        // the base address.
        GCHandle handle = GCHandle.Alloc(frame, GCHandleType.Pinned);
        bool retval = fnvfileImagerFileWriter_PutFrame(mPtr, handle.AddrOfPinnedObject(), offset, size);
        handle.Free();
        return retval;
    }
    
    public void Close() {
        fnvfileImagerFileWriter_Close(mPtr);
    }
    
    /// <summary>
    /// Each property queries the native writer on every read; nothing is cached on the managed
    /// side.
    /// </summary>
    public bool IsOpen {
        get { return fnvfileImagerFileWriter_isOpen(mPtr); }
    }
    public UInt16 Width {
        get { return fnvfileImagerFileWriter_width(mPtr); }
    }
    public UInt16 Height {
        get { return fnvfileImagerFileWriter_height(mPtr); }
    }
    public UInt32 NumFrames {
        get { return fnvfileImagerFileWriter_numFrames(mPtr); }
    }
    public DataType DataType {
        get { return fnvfileImagerFileWriter_dataType(mPtr); }
    }
}

}
