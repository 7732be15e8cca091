/*
 * Wraps one native frame-info object from the fnvreduce library behind a handle and forwards each
 * property and lookup to an exported C function. The public constructor allocates the native
 * object, and the internal constructor adopts a pointer that already exists. Dispose, or the
 * finalizer if Dispose was never called, frees it once and then zeroes the handle. Entries are
 * read by position or by name, and a name lookup resolves to an index and then reuses the
 * positional path. Strings cross the boundary through the UTF8Marshaler custom marshaler in both
 * directions.
 */
using System;

namespace ralledex.reduce {
	public class FrameInfo {
		/// <summary>
		/// The HandleRef keeps this wrapper reachable by the GC until each native call that
		/// receives it returns, so the finalizer cannot free the object while a call is running. It
		/// holds IntPtr.Zero after Dispose.
		/// </summary>
		private System.Runtime.InteropServices.HandleRef mPtr;

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_Alloc", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern System.IntPtr fnvreduceFrameInfo_Alloc();

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_Free", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern void fnvreduceFrameInfo_Free(System.Runtime.InteropServices.HandleRef ptr);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_time", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern System.DateTime fnvreduceFrameInfo_time(System.Runtime.InteropServices.HandleRef ptr);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_frame", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern System.UInt64 fnvreduceFrameInfo_frame(System.Runtime.InteropServices.HandleRef ptr);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_preset", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern System.Byte fnvreduceFrameInfo_preset(System.Runtime.InteropServices.HandleRef ptr);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_numEntries", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern System.UInt32 fnvreduceFrameInfo_numEntries(System.Runtime.InteropServices.HandleRef ptr);

		/// <summary>
		/// Get hands this result straight to GetAt, so any index at or past numEntries is reported
		/// there as a missing entry rather than read.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetIndex", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern System.UInt32 fnvreduceFrameInfo_GetIndex(System.Runtime.InteropServices.HandleRef ptr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")] string name);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetNameAt", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")]
		public static extern string fnvreduceFrameInfo_GetNameAt(System.Runtime.InteropServices.HandleRef ptr, System.UInt32 pos);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetValue", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")]
		public static extern string fnvreduceFrameInfo_GetValue(System.Runtime.InteropServices.HandleRef ptr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")] string name);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetValueAt", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")]
		public static extern string fnvreduceFrameInfo_GetValueAt(System.Runtime.InteropServices.HandleRef ptr, System.UInt32 pos);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetUnit", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")]
		public static extern string fnvreduceFrameInfo_GetUnit(System.Runtime.InteropServices.HandleRef ptr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")] string name);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetUnitAt", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")]
		public static extern string fnvreduceFrameInfo_GetUnitAt(System.Runtime.InteropServices.HandleRef ptr, System.UInt32 pos);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetType", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")]
		public static extern string fnvreduceFrameInfo_GetType(System.Runtime.InteropServices.HandleRef ptr, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")] string name);

		[System.Runtime.InteropServices.DllImport("fnvreduce", EntryPoint="fnvreduceFrameInfo_GetTypeAt", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="ralledex.UTF8Marshaler")]
		public static extern string fnvreduceFrameInfo_GetTypeAt(System.Runtime.InteropServices.HandleRef ptr, System.UInt32 pos);

		/// <summary>
		/// Adopts the given pointer without allocating; Dispose later passes it to
		/// fnvreduceFrameInfo_Free exactly as it does for one allocated here.
		/// </summary>
		internal FrameInfo(System.IntPtr ptr) {
			mPtr = new System.Runtime.InteropServices.HandleRef(this, ptr);
		}

		public FrameInfo() {
			mPtr = new System.Runtime.InteropServices.HandleRef(this, fnvreduceFrameInfo_Alloc());
		}

		/// <summary>
		/// Runs only when Dispose was not called, because Dispose suppresses finalization.
		/// </summary>
		~FrameInfo() {
			Dispose();
		}

		/// <summary>
		/// The lock serialises concurrent Dispose calls, and the zero check turns every call after
		/// the first into a no-op, so the native free happens at most once per wrapper.
		/// </summary>
		public virtual void Dispose() {
			lock (this) {
				if (mPtr.Handle != System.IntPtr.Zero) {
					fnvreduceFrameInfo_Free(mPtr);
					// Replacing the handle with a zero one is what makes a second Dispose, or the
					// finalizer, skip the free.
					mPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
				}
				System.GC.SuppressFinalize(this);
			}
		}

		public System.DateTime time {
			get {
				return fnvreduceFrameInfo_time(mPtr);
			}
		}

		public System.UInt64 frame {
			get {
				return fnvreduceFrameInfo_frame(mPtr);
			}
		}

		public System.Byte preset {
			get {
				return fnvreduceFrameInfo_preset(mPtr);
			}
		}

		/// <summary>
		/// Costs six native calls: the name is resolved to an index, then GetAt queries NumEntries
		/// and reads all four strings by position.
		/// </summary>
		public Entry Get(string name) {
			return this.GetAt(fnvreduceFrameInfo_GetIndex(mPtr, name));
		}

		/// <summary>
		/// NumEntries is read fresh on every call. With 3 entries, i = 2 reads name, value, unit
		/// and type. i = 3 returns exists = false and leaves the four strings null, their struct
		/// defaults.
		/// </summary>
		public Entry GetAt(uint i) {
			Entry entry = new Entry ();

			// Guards the positional reads below so they are only issued for indices the native
			// side reports as present.
			if (i >= this.NumEntries) {
				entry.exists = false;
			} else {
				entry.exists = true;
				entry.name = this.GetNameAt(i);
				entry.value = this.GetValueAt(i);
				entry.unit = this.GetUnitAt(i);
				entry.type = this.GetTypeAt(i);
			}

			return entry;
		}

		/// <summary>
		/// Goes to native code directly by name, with no index check. What comes back for an
		/// unknown name is decided natively and is not marked the way Entry.exists marks it.
		/// </summary>
		public string GetValue(string name) {
			return fnvreduceFrameInfo_GetValue(mPtr, name);
		}

		public string GetValueAt(uint i) {
			return fnvreduceFrameInfo_GetValueAt(mPtr, i);
		}

		public string GetUnit(string name) {
			return fnvreduceFrameInfo_GetUnit(mPtr, name);
		}

		public string GetUnitAt(uint i) {
			return fnvreduceFrameInfo_GetUnitAt(mPtr, i);
		}

		public string GetNameAt(uint i) {
			return fnvreduceFrameInfo_GetNameAt(mPtr, i);
		}

		/// <summary>
		/// Overloads rather than replaces object.GetType(), so the parameterless call still returns
		/// the CLR type of this wrapper.
		/// </summary>
		public string GetType(string name) {
			return fnvreduceFrameInfo_GetType(mPtr, name);
		}

		public string GetTypeAt(uint i) {
			return fnvreduceFrameInfo_GetTypeAt(mPtr, i);
		}

		/// <summary>
		/// Not cached: every read is a native call, so a loop bounded by NumEntries queries it on
		/// each test.
		/// </summary>
		public System.UInt32 NumEntries {
			get {
				return fnvreduceFrameInfo_numEntries(mPtr);
			}
		}

		/// <summary>
		/// A snapshot whose strings are copied when GetAt runs. When exists is false, name, value,
		/// unit and type are all null.
		/// </summary>
		public struct Entry {
			public string name;
			public string value;
			public string unit;
			public string type;
			public bool exists;
		}

	}
}
