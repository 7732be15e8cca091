/*
 * Tests ReduceObjects and the FrameInfo, ObjectParameters and SourceInfo it hands out. Each object
 * exists only after a request with create set to true, and frame infos are kept per preset. Values
 * written natively through Host calls are read back through the managed properties, including
 * UTF-8 text, duplicate entry names and fields that were never set.
 */
using System;
using System.Runtime.InteropServices;
using ralledex;
using ralledex.reduce;
using ralledex.stubs;
using Xunit;

namespace ralledex.tests
{
    public class ReduceObjectsTests
    {
        [Fact]
        public void ContainerCreatesOnRequestAndHandsOutTheHeldObject()
        {
            ReduceObjects objs = new ReduceObjects();
            Assert.Null(objs.GetFrameInfo(3));
            Assert.Null(objs.GetObjectParameters());
            Assert.Null(objs.GetSourceInfo());

            // Asking with true creates the frame info for preset 3 only, so preset 4 still reads
            // null.
            Assert.Equal(3, objs.GetFrameInfo(3, true).preset);
            Assert.NotNull(objs.GetFrameInfo(3));
            Assert.Null(objs.GetFrameInfo(4));
            ObjectParameters parameters = objs.GetObjectParameters(true);
            // Both calls give the same native handle, so the container keeps one object and hands
            // it out again.
            Assert.Equal(parameters.mPtr.Handle, objs.GetObjectParameters().mPtr.Handle);
            SourceInfo first = objs.GetSourceInfo(true);
            Assert.True(Host.fnvreduceSourceInfo_Set(first.mPtr, "camera", 0, "IR-1"));
            // Disposing one wrapper, and later the container, leaves the object readable through
            // the second wrapper.
            first.Dispose();
            SourceInfo second = objs.GetSourceInfo();
            Assert.Equal("IR-1", second.Camera);
            objs.Dispose();
            Assert.Equal("IR-1", second.Camera);
            second.Dispose();
        }

        [Fact]
        public void FrameInfoReadsTimeFramePresetAndEntries()
        {
            ReduceObjects objs = new ReduceObjects();
            // The raw pointer is taken because the Host setters take an IntPtr. It is released
            // after filling, while the container keeps the object for GetFrameInfo below.
            IntPtr raw = ReduceObjects.fnvreduceReduceObjects_GetFrameInfo(objs.mPtr, 2, true);
            DateTime time = new DateTime(2026, 3, 4, 5, 6, 7);
            Host.fnvreduceFrameInfo_Set(raw, time, 42, 2);
            // Non-ASCII text checks the UTF-8 round trip through UTF8Marshaler.
            Host.fnvreduceFrameInfo_AddEntry(raw, "Temperatur Ø", "21,5 °", "°C", "double");
            Host.fnvreduceFrameInfo_AddEntry(raw, "gain", "1", "", "int");
            // A second entry named gain replaces the first one's value instead of adding an entry,
            // so NumEntries is 2 and gain stays at index 1 with the value 2.
            Host.fnvreduceFrameInfo_AddEntry(raw, "gain", "2", "", "int");
            FrameInfo.fnvreduceFrameInfo_Free(new HandleRef(null, raw));

            FrameInfo info = objs.GetFrameInfo(2);

            Assert.Equal(time, info.time);
            Assert.Equal(42ul, info.frame);
            Assert.Equal(2, info.preset);
            Assert.Equal(2u, info.NumEntries);
            FrameInfo.Entry entry = info.Get("Temperatur Ø");
            Assert.True(entry.exists);
            Assert.Equal(("Temperatur Ø", "21,5 °", "°C", "double"), (entry.name, entry.value, entry.unit, entry.type));
            Assert.Equal("gain", info.GetNameAt(1));
            Assert.Equal("2", info.GetValue("gain"));
            Assert.Equal("2", info.GetValueAt(1));
            Assert.Equal("°C", info.GetUnit("Temperatur Ø"));
            Assert.Equal("", info.GetUnitAt(1));
            Assert.Equal("int", info.GetType("gain"));
            Assert.Equal("double", info.GetTypeAt(0));
        }

        [Fact]
        public void FrameInfoUnknownNameOrIndexGivesNothing()
        {
            // A frame info that was never set reads a fixed default time and has no entries.
            FrameInfo info = new ReduceObjects().GetFrameInfo(0, true);

            Assert.Equal(new DateTime(1899, 12, 30), info.time);
            FrameInfo.Entry entry = info.Get("missing");
            Assert.False(entry.exists);
            // A missing name gives an Entry with exists false and null fields, and a missing index
            // gives null.
            Assert.Null(entry.name);
            Assert.Null(info.GetValue("missing"));
            Assert.Null(info.GetNameAt(0));
        }

        [Fact]
        public void SourceInfoReadsItsFieldsAndPresetSlots()
        {
            SourceInfo info = new ReduceObjects().GetSourceInfo(true);
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "camera", 0, "Kamera Ä-7"));
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "imageWidth", 0, "320"));
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "imageHeight", 0, "240"));
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "dataType", 0, ((int)DataType.UInt16).ToString()));
            // Offset goes in as left, top, right and bottom, separated by commas.
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "offset", 0, "1,2,321,242"));
            // The key is spelled classifacation, and it fills the Classification property.
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "classifacation", 0, "none"));
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "gpsLatitude", 0, "48.5"));
            // Preset fields take the preset slot, here 5, in place of slot 0, and PresetInfo is
            // read by the same index.
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "presetAvailable", 5, "true"));
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "presetFrameRate", 5, "59.5"));
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "presetNumFrames", 5, "1000"));
            Assert.True(Host.fnvreduceSourceInfo_Set(info.mPtr, "presetMaxTemp", 5, "350.25"));

            Assert.Equal("Kamera Ä-7", info.Camera);
            Assert.Equal((320, 240), ((int)info.ImageWidth, (int)info.ImageHeight));
            Assert.Equal(DataType.UInt16, info.DataType);
            // PixelType is a Guid that maps back to UInt16 and to a width of 2 bytes.
            Assert.Equal(DataType.UInt16, Util.PixelTypeToDataType(info.PixelType));
            Assert.Equal(2, Util.GetPixelWidth(info.PixelType));
            Assert.Equal((1, 2, 321, 242), (info.Offset.left, info.Offset.top, info.Offset.right, info.Offset.bottom));
            Assert.Equal("none", info.Classification);
            Assert.Equal(48.5, info.GpsLatitude);
            SourceInfo.PSInfo preset = info.PresetInfo[5];
            Assert.True(preset.Available);
            Assert.Equal(59.5f, preset.FrameRate);
            Assert.Equal(1000u, preset.NumFrames);
            Assert.Equal(350.25, preset.MaxTemp);
        }

        [Fact]
        public void SourceInfoFieldsReadEmptyOrErrorUntilSet()
        {
            SourceInfo info = new ReduceObjects().GetSourceInfo(true);

            // Unset fields read Error for the enums, an empty string for text, 0 for numbers and
            // false for flags.
            Assert.Equal(DataType.Error, info.DataType);
            Assert.Equal(Unit.Error, info.BaseUnit);
            Assert.Equal(TempType.Error, info.BaseTempType);
            Assert.Equal("", info.Lens);
            Assert.False(info.GpsValid);
            Assert.Equal(0, info.ImageWidth);
            Assert.False(info.PresetInfo[7].Available);
            Assert.Equal(DataType.Error, Util.PixelTypeToDataType(info.PixelType));
        }
    }
}
