namespace ralledex.reduce
{
    /// <summary>
    /// Wraps the native object parameters held by a ReduceObjects container. It only holds the
    /// pointer that ReduceObjects hands it.
    /// </summary>
    public class ObjectParameters
    {
        internal System.Runtime.InteropServices.HandleRef mPtr;

        internal ObjectParameters(System.IntPtr ptr)
        {
            mPtr = new System.Runtime.InteropServices.HandleRef(this, ptr);
        }
    }
}
