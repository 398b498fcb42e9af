/*
 * Declares a COM interop interface and the coclass that implements it, so managed code can create
 * the registered COM object and call its two methods. The DispId numbers on the class match those
 * on the interface, because late-bound calls dispatch by those numbers. The runtime supplies the
 * extern method bodies.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MyFeed.Zenranix
{
    [ComImport]
    [Guid("AF42E4DF-ACA3-44FF-ACA4-2E96E6C12F74")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    internal interface IMLRegistration
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743808)]
        void SetRegistrationInfo([MarshalAs(UnmanagedType.BStr)] string sRegistrationName, [MarshalAs(UnmanagedType.BStr)] string sRegistrationKey);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743809)]
        void DisplayAboutDlg();
    }

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("9CCFD6AB-4913-48CF-BA8F-A82AFD870122")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class MLRegistrationClass : IMLRegistration, MLRegistration
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743809)]
        public virtual extern void DisplayAboutDlg();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743808)]
        public virtual extern void SetRegistrationInfo([MarshalAs(UnmanagedType.BStr)] string sRegistrationName, [MarshalAs(UnmanagedType.BStr)] string sRegistrationKey);
    }
}
