using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ralledex
{

/// <summary>
/// Carries strings across the native boundary as NUL-terminated UTF-8. Managed strings go native in
/// Marshal.AllocHGlobal memory; native strings, the ones the libraries return included, are read
/// and then freed with Marshal.FreeHGlobal. null and IntPtr.Zero map to each other.
/// </summary>
public class UTF8Marshaler : ICustomMarshaler
{
	private static UTF8Marshaler instance = new UTF8Marshaler();

	public static ICustomMarshaler GetInstance(string cookie)
	{
		return instance;
	}

	public IntPtr MarshalManagedToNative(object managedObj)
	{
		if (managedObj == null)
			return IntPtr.Zero;
		byte[] bytes = Encoding.UTF8.GetBytes((string)managedObj);
		IntPtr ptr = Marshal.AllocHGlobal(bytes.Length + 1);
		Marshal.Copy(bytes, 0, ptr, bytes.Length);
		Marshal.WriteByte(ptr, bytes.Length, 0);
		return ptr;
	}

	public object MarshalNativeToManaged(IntPtr pNativeData)
	{
		return Marshal.PtrToStringUTF8(pNativeData);
	}

	public void CleanUpNativeData(IntPtr pNativeData)
	{
		if (pNativeData != IntPtr.Zero)
			Marshal.FreeHGlobal(pNativeData);
	}

	public void CleanUpManagedData(object managedObj)
	{
	}

	public int GetNativeDataSize()
	{
		return -1;
	}
}


}
