using System.Runtime.InteropServices;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    /// <summary>
    /// The array header the native least-squares library takes: data, its size per dimension,
    /// the allocated count, the number of dimensions and whether the library frees the data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct emxArray_real_T
    {
        public nint data;
        public nint size;
        public int allocatedSize;
        public int numDimensions;
        [MarshalAs(UnmanagedType.U1)]
        public bool canFreeData;
    }
}
