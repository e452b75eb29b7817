/*
 * Declares the managed interface to a native bootloader library, with imports for program, erase,
 * verify and abort, and the callbacks those calls use. Callers fill a sequential struct with four
 * Cdecl delegates and a maximum transfer size, then pass it by reference with a file path, key
 * bytes and a progress callback. Each import returns an int code that
 * CyBootLoaderUtils.GetErrorMessage can turn into text.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Tools.BootLoaderHost
{
    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Local
    // ReSharper disable UnusedMember.Global
    // ReSharper disable UnusedAutoPropertyAccessor.Global
    internal static class NativeMethods
    {
        /// <summary>
        /// All four imports name this library, so it must be loadable by the standard DLL search
        /// when the first import is called.
        /// </summary>
        private const string BOOTLOADER_UTILS = "cybootloaderutils.dll";
               
        /// <summary>
        /// Sequential layout keeps the field order as written here, and each delegate field is
        /// marshalled as a function pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CyBtldr_CommunicationsData
        {
            /// <summary>
            /// These delegates must stay referenced by managed code for as long as native code may
            /// still call them.
            /// </summary>
            public OpenConnection OpenConnection;
            public CloseConnection CloseConnection;
            public ReadData ReadData;
            public WriteData WriteData;
            public UInt32 MaxTransferSize;

            public static bool operator==(CyBtldr_CommunicationsData a, CyBtldr_CommunicationsData b)
            {
                // Delegate equality compares target and method, so two delegates built separately
                // for the same method still compare equal.
                return (a.OpenConnection == b.OpenConnection) && 
                        (a.CloseConnection == b.CloseConnection) && 
                        (a.ReadData == b.ReadData) && 
                        (a.WriteData == b.WriteData) && 
                        (a.MaxTransferSize == b.MaxTransferSize);
            }

            public static bool operator!=(CyBtldr_CommunicationsData a, CyBtldr_CommunicationsData b)
            {
                return !(a == b);
            }

            public override bool Equals(object obj)
            {
                // This unboxing cast throws InvalidCastException for any other type and
                // NullReferenceException for null, rather than returning false.
                CyBtldr_CommunicationsData a = (CyBtldr_CommunicationsData)obj;
                return (this == a);
            }

            public override int GetHashCode()
            {
                // Members that are equal under == give equal hashes, because delegate hashing
                // follows delegate equality.
                return OpenConnection.GetHashCode() ^ 
                    CloseConnection.GetHashCode() ^ 
                    ReadData.GetHashCode() ^ 
                    WriteData.GetHashCode() ^ 
                    MaxTransferSize.GetHashCode();
            }
        }
        
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int OpenConnection();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int CloseConnection();

        /// <summary>
        /// The buffer is unmanaged memory of size bytes, not a managed array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int ReadData(IntPtr buffer, int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int WriteData(IntPtr buffer, int size);

        /// <summary>
        /// Receives the array ID and row number of each row as the native side reports progress.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void CyBtldr_ProgressUpdate(byte arrayID, ushort rowNum);
                
        /// <summary>
        /// With best-fit mapping off and ThrowOnUnmappableChar set, a path with characters that
        /// cannot be mapped to ANSI throws instead of being silently altered.
        /// </summary>
        [DllImport(BOOTLOADER_UTILS, EntryPoint="CyBtldr_Program", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return:MarshalAs(UnmanagedType.I4)]
        internal static extern int CyBtldr_Program([MarshalAs(UnmanagedType.LPStr)]String file, [MarshalAs(UnmanagedType.LPArray)]Byte[] key, byte appId, ref CyBtldr_CommunicationsData comm, CyBtldr_ProgressUpdate update);

        [DllImport(BOOTLOADER_UTILS, EntryPoint="CyBtldr_Erase", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return:MarshalAs(UnmanagedType.I4)]
        internal static extern int CyBtldr_Erase([MarshalAs(UnmanagedType.LPStr)]String file, [MarshalAs(UnmanagedType.LPArray)]Byte[] key, ref CyBtldr_CommunicationsData comm, CyBtldr_ProgressUpdate update);

        [DllImport(BOOTLOADER_UTILS, EntryPoint="CyBtldr_Verify", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return:MarshalAs(UnmanagedType.I4)]
        internal static extern int CyBtldr_Verify([MarshalAs(UnmanagedType.LPStr)]String file, [MarshalAs(UnmanagedType.LPArray)]Byte[] key, ref CyBtldr_CommunicationsData comm, CyBtldr_ProgressUpdate update);

        [DllImport(BOOTLOADER_UTILS, EntryPoint="CyBtldr_Abort")]
        [return:MarshalAs(UnmanagedType.I4)]
        internal static extern int CyBtldr_Abort();
    }
        // ReSharper restore UnusedAutoPropertyAccessor.Global
    // ReSharper restore UnusedMember.Global
    // ReSharper restore UnusedMember.Local
    // ReSharper restore InconsistentNaming
}
