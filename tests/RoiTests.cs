/*
 * Tests RoiList and Roi: adding, naming, indexing and removing regions, saving and loading them as
 * text, per-region settings, the statistics a reduction fills in, and the SVG and PBM exports.
 * Reductions run over a 6 by 4 frame whose pixel (x, y) holds 6y + x, so each expected value can
 * be summed by hand. A region whose list was never reduced, or that lies outside the frame, reads
 * zero.
 */
using System;
using System.IO;
using System.Linq;
using ralledex;
using ralledex.reduce;
using ralledex.stubs;
using Xunit;

namespace ralledex.tests
{
    public class RoiTests
    {
        static RectF Box(double left, double top, double right, double bottom)
        {
            return new RectF { left = left, top = top, right = right, bottom = bottom };
        }

        static PointF At(double x, double y)
        {
            return new PointF { x = x, y = y };
        }

        // a 6 by 4 frame whose pixel (x, y) holds y * 6 + x
        static void ReduceOverFrame(RoiList list)
        {
            // Enumerable.Range lays the values out row by row, so index y * 6 + x holds the value
            // y * 6 + x.
            Host.fnvreduceRoiList_Reduce(list.mPtr, 6, 4, Enumerable.Range(0, 24).Select(v => (double)v).ToArray());
        }

        static string TempPath(string name)
        {
            return Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        }

        [Fact]
        public void RegionListAddsIndexesAndRemoves()
        {
            RoiList list = new RoiList();
            Roi cursor = list.AddCursor(At(1, 1));
            list.AddRect(Box(0, 0, 2, 2));
            list.AddEllipse(Box(0, 0, 4, 2));
            list.AddLine(At(0, 0), At(3, 1));

            Assert.Equal(4u, list.Length);
            Assert.Equal(new[] { RoiType.Cursor, RoiType.Rect, RoiType.Ellipse, RoiType.Line },
                Enumerable.Range(0, 4).Select(i => list[(uint)i].Type).ToArray());
            // Each name is the type plus the region's 1-based position at the time it was added.
            Assert.Equal(new[] { "Cursor 1", "Rect 2", "Ellipse 3", "Line 4" },
                Enumerable.Range(0, 4).Select(i => list[(uint)i].Name).ToArray());
            Assert.Null(list[4]);

            // Removing the second region shifts the later ones down by one index.
            list.Remove(list[1]);
            Assert.Equal(3u, list.Length);
            Assert.Equal(RoiType.Ellipse, list[1].Type);
            list.RemoveAll();
            Assert.Equal(0u, list.Length);
            // The cursor's wrapper still reads its name after RemoveAll.
            Assert.Equal("Cursor 1", cursor.Name);
            cursor.Dispose();
            list.Dispose();
        }

        [Fact]
        public void RegionListFileKeepsTypesGeometrySettingsAndNames()
        {
            string file = TempPath("regions.txt");
            RoiList list = new RoiList();
            Roi rect = list.AddRect(Box(1, 1, 4, 3));
            rect.Emissivity = 0.95;
            rect.Distance = 2.5;
            rect.UseEmissivity = true;
            list.AddLine(At(0.5, 0.5), At(5.5, 2.5)).UseDistance = true;
            Assert.True(list.Save(file));
            // The name is edited in the file to hold spaces and non-ASCII letters, and it loads
            // back whole.
            File.WriteAllText(file, File.ReadAllText(file).Replace("Line 2", "Linie Größe 2"));

            RoiList loaded = new RoiList();
            // The cursor added before Load is gone afterwards, so Load replaces the list rather
            // than adding to it.
            loaded.AddCursor(At(0, 0));
            Assert.True(loaded.Load(file));

            Assert.Equal(2u, loaded.Length);
            Roi r = loaded[0], l = loaded[1];
            // Box (1, 1, 4, 3) gives an area of 3 * 2 = 6 and a center of ((1 + 4) / 2, (1 + 3) /
            // 2) = (2.5, 2).
            Assert.Equal((RoiType.Rect, "Rect 1", 6.0), (r.Type, r.Name, r.Area));
            Assert.Equal((2.5, 2.0), (r.CenterPosition.x, r.CenterPosition.y));
            Assert.Equal((0.95, 2.5, true, false), (r.Emissivity, r.Distance, r.UseEmissivity, r.UseDistance));
            // The length is the distance between the end points: sqrt(5² + 2²) = sqrt(29).
            Assert.Equal((RoiType.Line, "Linie Größe 2", Math.Sqrt(29)), (l.Type, l.Name, l.Length));
            Assert.Equal((1.0, 0.0, false, true), (l.Emissivity, l.Distance, l.UseEmissivity, l.UseDistance));
        }

        [Fact]
        public void RegionListLoadFailureLeavesTheListAsItWas()
        {
            string file = TempPath("bad.txt");
            // A good Rect line is followed by an unknown type, so the whole load fails.
            File.WriteAllText(file, "Rect 1 1 3 4 1 0 0 0 fine\nTriangle 1 2 3\n");
            RoiList list = new RoiList();
            list.AddCursor(At(2, 2));

            Assert.False(list.Load(file));
            Assert.False(list.Load(TempPath("missing.txt")));
            // A missing file and a folder fail too, and none of the three attempts changes the
            // list.
            Assert.False(list.Load(Path.GetDirectoryName(file)));
            Assert.Equal(1u, list.Length);
            Assert.Equal(RoiType.Cursor, list[0].Type);
        }

        [Fact]
        public void RegionSettingsAreReadBack()
        {
            Roi roi = new RoiList().AddEllipse(Box(0, 0, 2, 2));
            // New regions start with emissivity 1, distance 0 and both flags off.
            Assert.Equal((1.0, 0.0, false, false), (roi.Emissivity, roi.Distance, roi.UseEmissivity, roi.UseDistance));

            roi.Emissivity = 0.5;
            roi.Distance = 12;
            roi.UseEmissivity = true;
            roi.UseDistance = true;

            Assert.Equal((0.5, 12.0, true, true), (roi.Emissivity, roi.Distance, roi.UseEmissivity, roi.UseDistance));
        }

        [Fact]
        public void RegionMeasurementsComeFromTheReducedFrame()
        {
            RoiList list = new RoiList();
            Roi rect = list.AddRect(Box(1, 1, 4, 3));
            Roi ellipse = list.AddEllipse(Box(0, 0, 6, 4));
            Roi line = list.AddLine(At(0.5, 0.5), At(5.5, 2.5));

            ReduceOverFrame(list);

            // pixels 7, 8, 9, 13, 14, 15
            Assert.Equal((6u, 6.0, 66.0, 11.0), (rect.NumPixels, rect.PixelArea, rect.Sum, rect.Mean));
            // The deviations from 11 are -4, -3, -2, 2, 3 and 4, and their squares sum to 58;
            // sqrt(58 / 6) = 3.109, so the deviation divides by the pixel count.
            Assert.Equal(3.1091263510296048, rect.StandardDeviation, 12);
            Assert.Equal((7.0, 1, 1), (rect.MinValue, rect.MinPosition.x, rect.MinPosition.y));
            Assert.Equal((15.0, 3, 2), (rect.MaxValue, rect.MaxPosition.x, rect.MaxPosition.y));
            // The center (2.5, 2.0) falls in pixel (2, 2), whose value is 2 * 6 + 2 = 14.
            Assert.Equal((14.0, 2.5, 2.0), (rect.CenterValue, rect.CenterPosition.x, rect.CenterPosition.y));
            Assert.Equal((true, 6.0, false, 0.0), (rect.AreaValid, rect.Area, rect.LengthValid, rect.Length));

            // rows 1-4, 6-11, 12-17, 19-22
            Assert.Equal((20u, 230.0, 11.5), (ellipse.NumPixels, ellipse.Sum, ellipse.Mean));
            Assert.Equal(6.328506932918696, ellipse.StandardDeviation, 12);
            Assert.Equal((1.0, 1, 0, 22.0, 4, 3), (ellipse.MinValue, ellipse.MinPosition.x, ellipse.MinPosition.y,
                ellipse.MaxValue, ellipse.MaxPosition.x, ellipse.MaxPosition.y));
            Assert.Equal(15.0, ellipse.CenterValue);
            // The area comes from the geometry, pi * 3 * 2, not from the 20 covered pixels.
            Assert.Equal((true, 6 * Math.PI), (ellipse.AreaValid, ellipse.Area));

            // pixels (0,0) (1,0) (1,1) (2,1) (3,1) (4,1) (4,2) (5,2)
            Assert.Equal((8u, 68.0, 8.5), (line.NumPixels, line.Sum, line.Mean));
            Assert.Equal(5.722761571129799, line.StandardDeviation, 12);
            // The center (3, 1.5) lies in pixel (3, 1), whose value is 9.
            Assert.Equal((0.0, 17.0, 9.0), (line.MinValue, line.MaxValue, line.CenterValue));
            Assert.Equal((3.0, 1.5), (line.CenterPosition.x, line.CenterPosition.y));
            Assert.Equal((false, 0.0, true, Math.Sqrt(29)), (line.AreaValid, line.Area, line.LengthValid, line.Length));
        }

        [Fact]
        public void LineThroughPixelCornersHoldsOnlyThePixelsItCrosses()
        {
            RoiList list = new RoiList();
            // The diagonal passes through pixel corners and takes only (0,0), (1,1), (2,2) and
            // (3,3): 0 + 7 + 14 + 21 = 42.
            Roi line = list.AddLine(At(0.5, 0.5), At(3.5, 3.5));
            // (4.9, 2.1) lies in pixel (4, 2), whose value is 16.
            Roi cursor = list.AddCursor(At(4.9, 2.1));
            // A line along the boundary y = 2 takes row 2, pixels 12 to 17 with x = 5 included,
            // which sum to 87.
            Roi gridLine = list.AddLine(At(0, 2), At(5, 2));

            ReduceOverFrame(list);

            Assert.Equal((4u, 42.0), (line.NumPixels, line.Sum));
            Assert.Equal((6u, 87.0), (gridLine.NumPixels, gridLine.Sum));
            Assert.Equal((1u, 16.0, 16.0), (cursor.NumPixels, cursor.CenterValue, cursor.Mean));
        }

        [Fact]
        public void RegionMeasurementsReadZeroWithoutPixelsInTheFrame()
        {
            RoiList list = new RoiList();
            Roi outside = list.AddRect(Box(10, 10, 12, 12));
            // This region's list is never reduced.
            Roi unreduced = new RoiList().AddRect(Box(0, 0, 2, 2));

            ReduceOverFrame(list);

            foreach (Roi roi in new[] { outside, unreduced })
            {
                // With no pixels, the mean and the deviation read 0 as well.
                Assert.Equal((0u, 0.0, 0.0, 0.0), (roi.NumPixels, roi.PixelArea, roi.Sum, roi.Mean));
                Assert.Equal((0.0, 0.0, 0.0, 0.0), (roi.StandardDeviation, roi.MinValue, roi.MaxValue, roi.CenterValue));
            }
        }

        [Fact]
        public void RegionExportsDrawTheRegion()
        {
            RoiList list = new RoiList();
            Roi rect = list.AddRect(Box(1, 1, 4, 3));
            Roi cursor = new RoiList().AddCursor(At(2.5, 1.5));
            ReduceOverFrame(list);
            string svg = TempPath("rect.svg"), pbm = TempPath("rect.pbm"), cursorSvg = TempPath("cursor.svg");

            Assert.True(rect.ExportSvg(svg));
            Assert.True(rect.ExportBitmask(pbm));
            Assert.True(cursor.ExportSvg(cursorSvg));

            string text = File.ReadAllText(svg);
            // The SVG takes the size of the reduced frame.
            Assert.Contains("width=\"6\" height=\"4\"", text);
            Assert.Contains("<rect x=\"1\" y=\"1\" width=\"3\" height=\"2\"", text);
            Assert.Contains("<title>Rect 1</title>", text);
            // Rows 1 and 2, columns 1 to 3 are set: the same six pixels the reduction covered.
            Assert.Equal(new[] { "P1", "6 4", "0 0 0 0 0 0", "0 1 1 1 0 0", "0 1 1 1 0 0", "0 0 0 0 0 0" },
                File.ReadAllLines(pbm));
            text = File.ReadAllText(cursorSvg);
            Assert.Contains("width=\"3\" height=\"2\"", text);
            Assert.Contains("<circle cx=\"2.5\" cy=\"1.5\"", text);
        }

        [Fact]
        public void RegionExportsFailWhereTheFileCannotBeWritten()
        {
            Roi roi = new RoiList().AddRect(Box(0, 0, 2, 2));
            // The folder named by a new Guid does not exist, so both exports return false.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out");

            Assert.False(roi.ExportSvg(path));
            Assert.False(roi.ExportBitmask(path));
        }
    }
}
