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
	}
}
