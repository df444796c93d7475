// Stand-in for the PInvoke.Kernel32 package, which the registry does not serve: only the members that
// eKYCLibraryService uses, handed on to System.Runtime.InteropServices.NativeLibrary so that they work
// on Windows and on Linux.
using System;
using System.Runtime.InteropServices;

namespace PInvoke
{
    public static class Kernel32
    {
        /// <summary>
        /// A loaded native library; releasing it frees the library.
        /// </summary>
        public class SafeLibraryHandle : SafeHandle
        {
            public SafeLibraryHandle(IntPtr handle) : base(IntPtr.Zero, true)
            {
                SetHandle(handle);
            }

            public override bool IsInvalid => handle == IntPtr.Zero;

            protected override bool ReleaseHandle()
            {
                NativeLibrary.Free(handle);
                return true;
            }
        }

        /// <summary>
        /// Loads the library by name, looking beside this assembly first, then where the system looks.
        /// Gives null when it can't be loaded.
        /// </summary>
        public static SafeLibraryHandle LoadLibrary(string lpFileName)
        {
            return NativeLibrary.TryLoad(lpFileName, typeof(Kernel32).Assembly, null, out var handle)
                ? new SafeLibraryHandle(handle)
                : null;
        }

        /// <summary>
        /// The address of an exported function, or IntPtr.Zero when the library has none of that name.
        /// </summary>
        public static IntPtr GetProcAddress(SafeLibraryHandle hModule, string procName)
        {
            return NativeLibrary.TryGetExport(hModule.DangerousGetHandle(), procName, out var address)
                ? address
                : IntPtr.Zero;
        }
    }
}
