// Declares the stand-ins' host-part exports: the calls with which the tests and the example play
// the part of the program that fills what the library reads. The library itself never calls them.
using System;
using System.Runtime.InteropServices;

namespace ralledex.stubs
{
	public static class Host
	{
		[DllImport("ralledex", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern void ralledexStringArray_Append(HandleRef arr, string str);

		[DllImport("ralledex", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern IntPtr ralledexFileSystem_ListDirectory(string directory);

		[DllImport("fnvreduce", CallingConvention=CallingConvention.Cdecl)]
		public static extern void fnvreduceFrameInfo_Set(IntPtr fi, DateTime time, UInt64 frame, byte preset);

		[DllImport("fnvreduce", CallingConvention=CallingConvention.Cdecl)]
		public static extern void fnvreduceFrameInfo_AddEntry(IntPtr fi,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(UTF8Marshaler))] string name,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(UTF8Marshaler))] string value,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(UTF8Marshaler))] string unit,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(UTF8Marshaler))] string type);

		[DllImport("fnvreduce", CallingConvention=CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool fnvreduceSourceInfo_Set(HandleRef si,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(UTF8Marshaler))] string name, byte slot,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(UTF8Marshaler))] string value);

		[DllImport("fnvreduce", CallingConvention=CallingConvention.Cdecl)]
		public static extern void fnvreduceRoiList_Reduce(HandleRef list, int width, int height, double[] data);
	}
}
