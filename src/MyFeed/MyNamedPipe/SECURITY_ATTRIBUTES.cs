using System;
using System.Runtime.InteropServices;

namespace MyFeed.MyNamedPipe
{
    /// <summary>
    ///Structure that represents the SECURITY_ATTRIBUTES structure from the Win32 API.
    /// Used when calling the CreateNamedPipe function.
    ///From the MSDN Library:
    ///The lpSecurityDescriptor member of the structure specifies a SECURITY_DESCRIPTOR 
    ///for the object and controls whether the handle can be inherited.
    ///If lpSecurityDescriptor is NULL, the named pipe gets a default security descriptor.
    ///The security descriptor is for the named pipe and is not related to the security 
    ///information specified by CreatePipe for anonymous pipes. 
    ///If FALSE, the handle cannot be inherited.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SECURITY_ATTRIBUTES
    {
        /// <summary>
        /// Specifies the size, in bytes, of this structure. Set this value to the size of the SECURITY_ATTRIBUTES structure.
        /// </summary>
        public int nLength;
        /// <summary>
        /// Pointer to a SECURITY_DESCRIPTOR structure that controls access to the object.
        /// </summary>
        public IntPtr lpSecurityDescriptor;
        /// <summary>
        /// Specifies a Boolean value that determines whether the returned handle is inherited when a new process is created. 
        /// </summary>
        public bool bInheritHandle;
    }

    /// <summary> 
    /// The SECURITY_DESCRIPTOR structure contains the security information 
    /// associated with an object. Applications use this structure to set and 
    /// query an object’s security status
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
        public struct SECURITY_DESCRIPTOR
        {
            /// <summary>
            /// Field order and types mirror the native layout, and sequential marshalling depends
            /// on them. The pointer fields make the struct size differ between 32-bit and 64-bit
            /// processes.
            /// </summary>
            private Byte revision;
            private Byte size;
            private UInt16 control;
            private IntPtr owner;
            private IntPtr group;
            private IntPtr sacl;
            private IntPtr dacl;
        }
}
