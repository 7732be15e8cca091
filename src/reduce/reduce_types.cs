using System.Runtime.InteropServices;

using ralledex;

namespace ralledex.reduce {
    /// <summary>
    /// Values from Square on are pinned explicitly, so Square stays 9 even though MeasurementCursor
    /// before it is 8; Image is 100, well above the rest.
    /// </summary>
    public enum RoiType
    {
        /// <summary>
        /// rectangle
        /// </summary>
        Rect = 0,
        Ellipse,
        Line,
        Cursor,
        MultiLine,
        Polygon,
        Freehand,
        Isotherm,
        MeasurementCursor,
        Square = 9,
        Circle = 10,
        Crosshair = 11,
        Image = 100 ///< Image cursor
    };

    /// <summary>
    /// A floating-point point in the form (x, y)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PointF {
        public double x;
        public double y;
    }

    /// <summary>
    /// A floating-point rectangle in the form (top, left, bottom, right)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RectF {
        public double top;
        public double left;
        public double bottom;
        public double right;
    }
}
