/*
 * Wraps a native list of strings behind a handle that is allocated in the constructor and released
 * once, by Dispose or by the finalizer. Length and the indexer each call into the native library,
 * and ToArray copies every element into a managed array.
 */
using System;
using System.Runtime.InteropServices;

namespace ralledex
{

public class StringArray
{

	[DllImport("ralledex", EntryPoint="ralledexStringArray_Alloc", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
	public static extern IntPtr ralledexStringArray_Alloc();

	[DllImport("ralledex", EntryPoint="ralledexStringArray_size", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
	public static extern uint ralledexStringArray_size(HandleRef ptr);

	[DllImport("ralledex", EntryPoint="ralledexStringArray_at", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
	public static extern string ralledexStringArray_at(HandleRef ptr, uint i);

	[DllImport("ralledex", EntryPoint="ralledexStringArray_Free", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
	public static extern void ralledexStringArray_Free(HandleRef ptr);

	/// <summary>
	/// Pairs the native pointer with this wrapper so the wrapper stays reachable during each native
	/// call. It is zeroed once the native list has been freed.
	/// </summary>
	internal HandleRef mPtr;

	public StringArray()
	{
		mPtr = new HandleRef(this, ralledexStringArray_Alloc());
	}

	~StringArray()
	{
		Dispose();
	}

	public virtual void Dispose()
	{

		lock (this)
		{

			// The zero check, together with resetting the handle below, makes a second Dispose or
			// a later finalizer run skip the native free.
			if (mPtr.Handle != IntPtr.Zero)
			{
				ralledexStringArray_Free(mPtr);
				mPtr = new HandleRef(null, IntPtr.Zero);
			}
			GC.SuppressFinalize(this);

		} // unlock

	}

	public string this[uint index]
	{
		get
		{
			return ralledexStringArray_at(mPtr, index);
		}
	}

	public uint Length
	{
		get
		{
			return ralledexStringArray_size(mPtr);
		}
	}

	public string[] ToArray()
	{
		string[] res = new string[Length];
		for (uint i = 0; i < res.Length; ++i)
			res[i] = this[i];
		return res;
	}
}


}
