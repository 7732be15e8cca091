/*
 * Writes two frames of an 8 by 6 UInt16 image to OUTDIR, reduces the first frame over a rectangle,
 * an ellipse and a line, prints their statistics, saves the regions as text and lists the folder.
 * ImagerFileWriter.Create reads the image size and type from the SourceInfo filled just before it,
 * so those Set calls must come first.
 */
using System;
using System.IO;
using ralledex;
using ralledex.file;
using ralledex.reduce;
using ralledex.stubs;

namespace ralledex.example
{
    /// <summary>
    /// Plays the host: describes a small UInt16 image, writes two frames of it, reduces the first
    /// over three regions, saves the regions beside the image and lists the folder.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Used both to describe the image to the native side and to size the pixel array, so the
        /// two always agree.
        /// </summary>
        const int Width = 8, Height = 6;

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: example OUTDIR");
                return 2;
            }
            string dir = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(dir);

            ReduceObjects objs = new ReduceObjects();
            SourceInfo info = objs.GetSourceInfo(true);
            Host.fnvreduceSourceInfo_Set(info.mPtr, "imageWidth", 0, Width.ToString());
            Host.fnvreduceSourceInfo_Set(info.mPtr, "imageHeight", 0, Height.ToString());
            // The data type goes over as the enum's integer value, written as a string.
            Host.fnvreduceSourceInfo_Set(info.mPtr, "dataType", 0, ((int)DataType.UInt16).ToString());

            // two frames, one after the other: pixel (x, y) of frame k holds 100 * k + 10 * y + x
            ushort[] pixels = new ushort[2 * Width * Height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = (ushort)(100 * (i / (Width * Height)) + 10 * (i / Width % Height) + i % Width);
            byte[] frames = new byte[pixels.Length * sizeof(ushort)];
            Buffer.BlockCopy(pixels, 0, frames, 0, frames.Length);

            ImagerFileWriter writer = new ImagerFileWriter();
            if (!writer.Create(Path.Combine(dir, "frames.img"), objs))
            {
                Console.Error.WriteLine("cannot create " + Path.Combine(dir, "frames.img"));
                return 1;
            }
            // 8 * 6 pixels * 2 bytes per UInt16 = 96 bytes, so the second frame starts at byte 96
            // of the same array.
            uint frameSize = (uint)(Width * Height * Util.GetDataWidth(info.DataType));
            writer.PutFrame(frames, 0, frameSize);
            writer.PutFrame(frames, frameSize, frameSize);
            writer.Close();
            Console.WriteLine("frames.img: {0} frames of {1}x{2} {3}", writer.NumFrames, writer.Width, writer.Height, writer.DataType);

            RoiList regions = new RoiList();
            regions.AddRect(new RectF { left = 1, top = 1, right = 4, bottom = 3 });
            regions.AddEllipse(new RectF { left = 2, top = 0, right = 8, bottom = 6 });
            regions.AddLine(new PointF { x = 0.5, y = 5.5 }, new PointF { x = 7.5, y = 0.5 });
            // Only the first 48 pixels are taken, as doubles, which is what Reduce takes.
            double[] first = Array.ConvertAll(pixels[..(Width * Height)], p => (double)p);
            Host.fnvreduceRoiList_Reduce(regions.mPtr, Width, Height, first);
            for (uint i = 0; i < regions.Length; i++)
            {
                Roi roi = regions[i];
                Console.WriteLine("{0}: {1} pixels, mean {2:0.###}, min {3}, max {4}", roi.Name, roi.NumPixels, roi.Mean, roi.MinValue, roi.MaxValue);
            }
            regions.Save(Path.Combine(dir, "regions.txt"));

            DirectoryListing listing = Util.MarshalDirectoryListing(Host.ralledexFileSystem_ListDirectory(dir), null);
            Console.WriteLine(listing.Directory + ":");
            foreach (DirectoryEntry entry in listing.Entries)
                Console.WriteLine("  {0,-12} {1,6} bytes  {2:yyyy-MM-dd HH:mm:ss} UTC  {3}", entry.Name, entry.Size, entry.ModifiedTime, entry.Uri);
            return 0;
        }
    }
}
