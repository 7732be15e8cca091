/*
 * Tests StringArray by appending through the Host call and reading back Length, the indexer and
 * ToArray, including a non-ASCII string. An index past the end reads null, and a second Dispose
 * must not fail.
 */
using ralledex;
using ralledex.stubs;
using Xunit;

namespace ralledex.tests
{
	public class StringArrayTests
	{
		[Fact]
		public void StringArrayReadsTheNativeList()
		{
			StringArray array = new StringArray();
			Assert.Equal(0u, array.Length);
			Host.ralledexStringArray_Append(array.mPtr, "first");
			Host.ralledexStringArray_Append(array.mPtr, "zweite Größe");

			Assert.Equal(2u, array.Length);
			Assert.Equal("zweite Größe", array[1]);
			Assert.Equal(new[] { "first", "zweite Größe" }, array.ToArray());
			array.Dispose();
		}

		[Fact]
		public void StringArrayIndexPastTheEndIsNullAndDisposeRunsOnce()
		{
			StringArray array = new StringArray();
			Host.ralledexStringArray_Append(array.mPtr, "only");

			Assert.Null(array[1]);
			array.Dispose();
			array.Dispose();
		}
	}
}
