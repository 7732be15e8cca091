/*
 * Bridges the ralledex native library to managed code through several groups of helpers. Thin
 * wrappers answer data-type and pixel-type queries. Callbacks let native code obtain pinned
 * managed arrays as typed buffers, and the static constructor registers a string-duplication
 * callback once. Converters copy native directory entries and listings into managed structs and
 * then free the native objects. Delegates handed to native code live in static fields, so the
 * garbage collector keeps them while native code may still call through them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ralledex
{
	public class Util
	{

		/////
		// Typed Data Functions

		[DllImport("ralledex", EntryPoint="ralledexGetDataWidth", CallingConvention=CallingConvention.Cdecl,  CharSet=CharSet.Ansi)]
		public static extern int ralledexGetDataWidth(DataType dt);

		public static int GetDataWidth(DataType dt)
		{
			return ralledexGetDataWidth(dt);
		}

		[DllImport("ralledex", EntryPoint="ralledexGetPixelWidth", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern int ralledexGetPixelWidth(byte[] pt);

		/// <summary>
		/// The Guid crosses as the 16 bytes ToByteArray produces, in that method's byte order, not
		/// as a Guid struct.
		/// </summary>
		public static int GetPixelWidth(Guid pt)
		{
			return ralledexGetPixelWidth(pt.ToByteArray());
		}

		[DllImport("ralledex", EntryPoint="ralledexPixelTypeToDataType", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern DataType ralledexPixelTypeToDataType(byte[] pt);

		public static DataType PixelTypeToDataType(Guid pt)
		{
			return ralledexPixelTypeToDataType(pt.ToByteArray());
		}

		/// <summary>
		/// Native code calls this callback with an element count. It fills data with the buffer
		/// address and obj with a token that the free callback turns back into the pinning handle.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool TypedBufferAllocDelegate(DataType dt, uint size, out IntPtr data, out IntPtr obj);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void TypedBufferFreeDelegate(IntPtr data, IntPtr obj);

		[DllImport("ralledex", EntryPoint="ralledexPInvokeTypedBuffer_Alloc", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern IntPtr ralledexPInvokeTypedBuffer_Alloc(DataType type, uint size, TypedBufferAllocDelegate alloc, TypedBufferFreeDelegate free);

		private static TypedBufferAllocDelegate typedBufferAllocDelegate  = new TypedBufferAllocDelegate(TypedBufferAlloc);
		private static TypedBufferFreeDelegate  typedBufferFreeDelegate   = new TypedBufferFreeDelegate(TypedBufferFree);
		public  static AllocTypedDataDelegate   allocTypedDataDelegate    = new AllocTypedDataDelegate(AllocTypedData);

		/// <summary>
		/// Allocates a managed array matching dt and pins it, so its address stays fixed while
		/// native code uses it. size counts elements, and the RGB types hold three channels per
		/// element. With size 4, RGB24 gives a 12-byte array and RGB48 gives twelve ushorts, which
		/// is 24 bytes.
		/// </summary>
		private static bool TypedBufferAlloc(DataType dt, uint size, out IntPtr data, out IntPtr obj)
		{
			GCHandle pinned;
			switch (dt)
			{
			case DataType.Int8:   pinned = GCHandle.Alloc(new sbyte[size],  GCHandleType.Pinned); break;
			case DataType.UInt8:  pinned = GCHandle.Alloc(new byte[size],   GCHandleType.Pinned); break;
			case DataType.Int16:  pinned = GCHandle.Alloc(new short[size],  GCHandleType.Pinned); break;
			case DataType.UInt16: pinned = GCHandle.Alloc(new ushort[size], GCHandleType.Pinned); break;
			case DataType.Int32:  pinned = GCHandle.Alloc(new int[size],    GCHandleType.Pinned); break;
			case DataType.UInt32: pinned = GCHandle.Alloc(new uint[size],   GCHandleType.Pinned); break;
			case DataType.Int64:  pinned = GCHandle.Alloc(new long[size],   GCHandleType.Pinned); break;
			case DataType.UInt64: pinned = GCHandle.Alloc(new ulong[size],  GCHandleType.Pinned); break;
			case DataType.Flt32:  pinned = GCHandle.Alloc(new float[size],  GCHandleType.Pinned); break;
			case DataType.Flt64:  pinned = GCHandle.Alloc(new double[size], GCHandleType.Pinned); break;
			case DataType.RGB24:  pinned = GCHandle.Alloc(new byte[size * 3],   GCHandleType.Pinned); break;
			case DataType.RGB48:  pinned = GCHandle.Alloc(new ushort[size * 3], GCHandleType.Pinned); break;
			// Any other type returns false with both outputs zeroed, so no handle is created.
			default:
				data = IntPtr.Zero;
				obj = IntPtr.Zero;
				return false;
			}
			// Native code reads and writes through this pinned address. The handle, converted to
			// an IntPtr, is the only way to unpin the array later.
			data = pinned.AddrOfPinnedObject();
			obj = GCHandle.ToIntPtr(pinned);
			return true;
		}

		/// <summary>
		/// Only the handle is needed. Freeing it unpins the array, so data is no longer valid and
		/// the array becomes collectable.
		/// </summary>
		private static void TypedBufferFree(IntPtr data, IntPtr obj)
		{
			GCHandle.FromIntPtr(obj).Free();
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr AllocTypedDataDelegate(DataType type, uint size);

		/// <summary>
		/// Hands the native allocator the type, the size and both callbacks, and returns its IntPtr
		/// unchanged.
		/// </summary>
		public static IntPtr AllocTypedData(DataType type, uint size)
		{
			return ralledexPInvokeTypedBuffer_Alloc(type, size, typedBufferAllocDelegate, typedBufferFreeDelegate);
		}

		/////
		// Misc API

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate string DupStrDelegate(string message);

		[DllImport("ralledex", EntryPoint="ralledexSetDupStrFn", CallingConvention=CallingConvention.Cdecl,  CharSet=CharSet.Ansi)]
		public static extern void ralledexSetDupStrFn(DupStrDelegate dupStr);

		/// <summary>
		/// Returns its argument as is. The interop marshaler converts the returned string into
		/// native memory for the native caller.
		/// </summary>
		private static string DupStr(string str)
		{
			return str;
		}

		private static DupStrDelegate dupStringDelegate = new DupStrDelegate(DupStr);

		/// <summary>
		/// Runs before the first use of any static member of Util and after the field initializers,
		/// so dupStringDelegate already exists when it is registered.
		/// </summary>
		static Util()
		{
			ralledexSetDupStrFn(dupStringDelegate);
		}


		[DllImport("ralledex", EntryPoint="ralledexDateTime_GetDayInYear", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern int ralledexDateTime_GetDayInYear(int Year, int Month, int Day);

		[DllImport("ralledex", EntryPoint="ralledexDateTime_GetDayInMonth", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern void ralledexDateTime_GetDayInMonth(out int Month, out int Day, int Year, int YDay);

		[DllImport("ralledex", EntryPoint="ralledexDateTime_IsLeapYear", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern bool ralledexDateTime_IsLeapYear(int year);

		/////
		// DirectoryEntry

		public static DirectoryEntry MarshalDirectoryEntry(IntPtr ptr, string uriPrefix)
		{
			// Wraps the raw pointer with no managed owner. ptr has to stay valid until the Free
			// call below.
			HandleRef obj = new HandleRef(null, ptr);
			// DirectoryEntry is a value type, so its fields are set on a local copy that is
			// returned by value.
			DirectoryEntry entry = default(DirectoryEntry);
			entry.Name = ralledexFileSystemDirectoryEntry_name(obj);
			entry.Path = ralledexFileSystemDirectoryEntry_path(obj);

			// The native attribute value is cast straight to the managed flags enum, so both sides
			// need the same bit values.
			entry.Attributes = (DirectoryEntryAttributes)ralledexFileSystemDirectoryEntry_attributes(obj);
			entry.Size = ralledexFileSystemDirectoryEntry_size(obj);
			entry.ModifiedTime = ralledexFileSystemDirectoryEntry_modifiedTime(obj);

			// Properties are read by index from 0 to propCount minus 1. With a count of zero the
			// dictionary stays empty, and a repeated name makes Dictionary.Add throw.
			entry.Properties = new Dictionary<string, string>();
			uint propCount = ralledexFileSystemDirectoryEntry_propertyCount(obj);
			for (uint property = 0; property < propCount; property++)
				entry.Properties.Add(ralledexFileSystemDirectoryEntry_propertyName(obj, property),
									 ralledexFileSystemDirectoryEntry_propertyValue(obj, property));

			// paths on UNIX or Mac OS X already start with /, so the prefix has one slash less
			if (uriPrefix == null) {
				// A null uriPrefix picks a default by platform, while any prefix the caller passes
				// is used unchanged.
				if (Environment.OSVersion.Platform == PlatformID.Unix || 
					Environment.OSVersion.Platform == PlatformID.MacOSX)
					uriPrefix = "file://";
				else
					uriPrefix = "file:///";
			}

			entry.Uri = uriPrefix + entry.Path;
	
			// Freed only after every field has been copied out, because each value is read through
			// obj.
			ralledexFileSystemDirectoryEntry_Free(obj);
			return entry;
		}

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_name", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern string ralledexFileSystemDirectoryEntry_name(HandleRef ent);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_path", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern string ralledexFileSystemDirectoryEntry_path(HandleRef ent);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_attributes", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern uint ralledexFileSystemDirectoryEntry_attributes(HandleRef ent);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_size", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern Int64 ralledexFileSystemDirectoryEntry_size(HandleRef ent);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_modifiedTime", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern DateTime ralledexFileSystemDirectoryEntry_modifiedTime(HandleRef ent);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_Free", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern void ralledexFileSystemDirectoryEntry_Free(HandleRef ent);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_propertyCount", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern uint ralledexFileSystemDirectoryEntry_propertyCount(HandleRef ent);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_propertyName", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern string ralledexFileSystemDirectoryEntry_propertyName(HandleRef ent, uint i);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryEntry_propertyValue", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern string ralledexFileSystemDirectoryEntry_propertyValue(HandleRef ent, uint i);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryListing_directory", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern string ralledexFileSystemDirectoryListing_directory(HandleRef list);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryListing_entryCount", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern uint ralledexFileSystemDirectoryListing_entryCount(HandleRef list);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryListing_entry", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern IntPtr ralledexFileSystemDirectoryListing_entry(HandleRef list, uint index);

		[DllImport("ralledex", EntryPoint="ralledexFileSystemDirectoryListing_Free", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern void ralledexFileSystemDirectoryListing_Free(HandleRef list);

		/// <summary>
		/// Copies the directory string and then each entry, using the same uriPrefix for every
		/// entry. Each MarshalDirectoryEntry call frees its own entry, and the listing is freed
		/// last.
		/// </summary>
		public static DirectoryListing MarshalDirectoryListing(IntPtr ptr, string uriPrefix)
		{
			HandleRef obj = new HandleRef(null, ptr);
			// Left uninitialised at first. Assigning both Directory and Entries below is what lets
			// the compiler accept returning it.
			DirectoryListing listing;
			listing.Directory = ralledexFileSystemDirectoryListing_directory(obj);
			listing.Entries = new List<DirectoryEntry>();
			uint entryCount = ralledexFileSystemDirectoryListing_entryCount(obj);
			for (uint entry = 0; entry < entryCount; entry++)			
				listing.Entries.Add(MarshalDirectoryEntry(ralledexFileSystemDirectoryListing_entry(obj, entry), uriPrefix));

			// Runs after the loop, so the listing is still live while its entries are read.
			ralledexFileSystemDirectoryListing_Free(obj);
			return listing;
		}
	}
}
