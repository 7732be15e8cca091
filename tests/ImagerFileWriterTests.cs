/*
 * Tests ImagerFileWriter on a 3 by 2 UInt16 image, whose frames are 12 bytes each. Written frames
 * follow a 24-byte header that holds the frame count at byte 20. The writer refuses frames of the
 * wrong size, slices past the array's end, a container without SourceInfo and a second frame in
 * single-image mode.
 */
using System;
using System.IO;
using ralledex;
using ralledex.file;
using ralledex.reduce;
using ralledex.stubs;
using Xunit;

namespace ralledex.tests
{
    public class ImagerFileWriterTests
    {
        // a ReduceObjects whose SourceInfo describes a 3 by 2 UInt16 image
        static ReduceObjects SmallImage()
        {
            ReduceObjects objs = new ReduceObjects();
            SourceInfo info = objs.GetSourceInfo(true);
            Host.fnvreduceSourceInfo_Set(info.mPtr, "imageWidth", 0, "3");
            Host.fnvreduceSourceInfo_Set(info.mPtr, "imageHeight", 0, "2");
            Host.fnvreduceSourceInfo_Set(info.mPtr, "dataType", 0, ((int)DataType.UInt16).ToString());
            return objs;
        }

        static string TempPath(string name)
        {
            // A new temporary folder per call keeps each test's files apart.
            return Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        }

        [Fact]
        public void WriterPutsFramesFromOneArrayAndCountsThem()
        {
            string file = TempPath("image.dat");
            // Two 12-byte frames are taken from this one array, at offsets 0 and 12.
            byte[] frames = new byte[24];
            for (int i = 0; i < frames.Length; i++)
                frames[i] = (byte)(i + 1);
            ImagerFileWriter writer = new ImagerFileWriter();

            Assert.True(writer.Create(file, SmallImage()));
            Assert.True(writer.IsOpen);
            Assert.True(writer.PutFrame(frames, 0, 12));
            Assert.True(writer.PutFrame(frames, 12, 12));
            writer.Close();

            Assert.False(writer.IsOpen);
            Assert.Equal((3, 2, 2u, DataType.UInt16), (writer.Width, writer.Height, writer.NumFrames, writer.DataType));
            byte[] written = File.ReadAllBytes(file);
            Assert.Equal(24 + frames.Length, written.Length);
            Assert.Equal(2, BitConverter.ToInt32(written, 20));
            Assert.Equal(frames, written[24..]);
            writer.Dispose();
        }

        [Fact]
        public void WriterRefusesWhatDoesNotFitTheImage()
        {
            ImagerFileWriter writer = new ImagerFileWriter();
            // Before Create, the writer reports no size and DataType.Error.
            Assert.Equal((0, 0, DataType.Error), (writer.Width, writer.Height, writer.DataType));
            // Create needs the image size and type from a SourceInfo, and an empty container has
            // none.
            Assert.False(writer.Create(TempPath("none.dat"), new ReduceObjects()));
            Assert.False(writer.IsOpen);

            Assert.True(writer.Create(TempPath("single.dat"), SmallImage(), ImagerFileFlags.SingleImage));
            byte[] frame = new byte[12];
            Assert.False(writer.PutFrame(new byte[10]));
            // Offset 4 plus 12 bytes runs past the end of the 12-byte array.
            Assert.False(writer.PutFrame(frame, 4, 12));
            Assert.True(writer.PutFrame(frame));
            // SingleImage allows one frame, so the second is refused and the count stays 1.
            Assert.False(writer.PutFrame(frame));
            Assert.Equal(1u, writer.NumFrames);
            writer.Dispose();
        }
    }
}
