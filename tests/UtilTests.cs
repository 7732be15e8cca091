/*
 * Tests the Util helpers: data and pixel widths, the native record AllocTypedData builds around a
 * pinned managed array, and the calendar helpers on real and impossible days. It also tests
 * MarshalDirectoryListing on a folder holding a file, a subfolder and a read-only dot file.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ralledex;
using ralledex.stubs;
using Xunit;

namespace ralledex.tests
{
	public class UtilTests
	{
		[Fact]
		public void DataWidthsFollowTheDataType()
		{
			// There is one width in bytes per DataType, in the order Enum.GetValues returns them.
			Assert.Equal(new[] { 1, 1, 2, 2, 4, 4, 8, 8, 4, 8, 3, 6, 0 },
				Enum.GetValues<DataType>().Select(Util.GetDataWidth).ToArray());
		}

		[Fact]
		public void UnknownPixelTypeHasNoWidthAndNoDataType()
		{
			Guid unknown = Guid.NewGuid();
			Assert.Equal(0, Util.GetPixelWidth(unknown));
			Assert.Equal(DataType.Error, Util.PixelTypeToDataType(unknown));
		}

		[Fact]
		public void TypedDataIsBackedByAPinnedManagedArray()
		{
			IntPtr buffer = Util.AllocTypedData(DataType.RGB24, 10);
			Assert.NotEqual(IntPtr.Zero, buffer);
			// the native record: type, size, data, obj, free
			Assert.Equal((int)DataType.RGB24, Marshal.ReadInt32(buffer, 0));
			// The size field holds the element count, 10, while the array holds 10 * 3 = 30 bytes.
			Assert.Equal(10, Marshal.ReadInt32(buffer, 4));
			// These offsets take pointers to be 8 bytes wide.
			IntPtr data = Marshal.ReadIntPtr(buffer, 8);
			GCHandle pinned = GCHandle.FromIntPtr(Marshal.ReadIntPtr(buffer, 16));
			byte[] storage = Assert.IsType<byte[]>(pinned.Target);
			Assert.Equal(30, storage.Length);
			Assert.Equal(pinned.AddrOfPinnedObject(), data);
			// A byte written through the record's data pointer shows up in the array, so both
			// refer to the same memory.
			Marshal.WriteByte(data, 29, 7);
			Assert.Equal(7, storage[29]);
			// The handle is freed here so the array is no longer pinned.
			pinned.Free();
		}

		[Fact]
		public void TypedDataOfAnUnknownTypeIsNotAllocated()
		{
			Assert.Equal(IntPtr.Zero, Util.AllocTypedData(DataType.Error, 10));
		}

		[Fact]
		public void CalendarHelpersFollowTheGregorianCalendar()
		{
			// In a leap year, month 3, day 1 is day 31 + 29 + 1 = 61 of the year; in other years
			// it is day 60.
			Assert.Equal(61, Util.ralledexDateTime_GetDayInYear(2024, 3, 1));
			Assert.Equal(60, Util.ralledexDateTime_GetDayInYear(2023, 3, 1));
			Assert.Equal(365, Util.ralledexDateTime_GetDayInYear(2023, 12, 31));
			// Day 60 maps back to month 2, day 29 in a leap year, and to month 3, day 1 otherwise.
			Util.ralledexDateTime_GetDayInMonth(out int month, out int day, 2024, 60);
			Assert.Equal((2, 29), (month, day));
			Util.ralledexDateTime_GetDayInMonth(out month, out day, 2023, 60);
			Assert.Equal((3, 1), (month, day));
			// Years divisible by 100 are leap years only when they are also divisible by 400.
			Assert.True(Util.ralledexDateTime_IsLeapYear(2000));
			Assert.False(Util.ralledexDateTime_IsLeapYear(1900));
			Assert.True(Util.ralledexDateTime_IsLeapYear(2024));
			Assert.False(Util.ralledexDateTime_IsLeapYear(2023));
		}

		[Fact]
		public void CalendarHelpersRejectDaysThatDoNotExist()
		{
			// A day or month that does not exist gives -1.
			Assert.Equal(-1, Util.ralledexDateTime_GetDayInYear(2023, 2, 29));
			Assert.Equal(-1, Util.ralledexDateTime_GetDayInYear(2023, 13, 1));
			Assert.Equal(-1, Util.ralledexDateTime_GetDayInYear(2023, 4, 0));
			// Day 366 of a common year, and day 0, both give month and day 0.
			Util.ralledexDateTime_GetDayInMonth(out int month, out int day, 2023, 366);
			Assert.Equal((0, 0), (month, day));
			Util.ralledexDateTime_GetDayInMonth(out month, out day, 2024, 0);
			Assert.Equal((0, 0), (month, day));
		}

		[Fact]
		public void DirectoryListingIsMarshalledEntryByEntry()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(dir, "b.txt"), "12345");
			Directory.CreateDirectory(Path.Combine(dir, "a"));
			string hidden = Path.Combine(dir, ".h");
			File.WriteAllText(hidden, "");
			// SetUnixFileMode needs a Unix platform; mode 444 makes the file read-only, and the
			// test expects the leading dot to mark it hidden.
			File.SetUnixFileMode(hidden, UnixFileMode.UserRead | UnixFileMode.GroupRead | UnixFileMode.OtherRead);

			DirectoryListing listing = Util.MarshalDirectoryListing(Host.ralledexFileSystem_ListDirectory(dir), null);

			Assert.Equal(dir, listing.Directory);
			// Entries come back sorted by name.
			Assert.Equal(new[] { ".h", "a", "b.txt" }, listing.Entries.Select(e => e.Name).ToArray());
			DirectoryEntry h = listing.Entries[0], a = listing.Entries[1], b = listing.Entries[2];
			Assert.Equal(DirectoryEntryAttributes.File | DirectoryEntryAttributes.ReadOnly | DirectoryEntryAttributes.Hidden, h.Attributes);
			Assert.Equal("444", h.Properties["mode"]);
			Assert.Equal(DirectoryEntryAttributes.Directory, a.Attributes);
			// Folders report a size of 0.
			Assert.Equal(0, a.Size);
			Assert.Equal(DirectoryEntryAttributes.File, b.Attributes);
			Assert.Equal(5, b.Size);
			Assert.Equal(dir + "/b.txt", b.Path);
			Assert.Equal("file://" + dir + "/b.txt", b.Uri);
			Assert.True(Math.Abs((b.ModifiedTime - File.GetLastWriteTimeUtc(b.Path)).TotalSeconds) < 1);
		}

		[Fact]
		public void DirectoryEntryUriTakesTheGivenPrefix()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(dir, "f"), "");

			DirectoryListing listing = Util.MarshalDirectoryListing(Host.ralledexFileSystem_ListDirectory(dir), "remote:");

			Assert.Equal("remote:" + dir + "/f", Assert.Single(listing.Entries).Uri);
		}
	}
}
