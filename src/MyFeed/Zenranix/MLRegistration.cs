using System.Runtime.InteropServices;

namespace MyFeed.Zenranix
{
    /// <summary>
    /// The coclass interface of the writer library's registration object: it carries
    /// IMLRegistration's members, and MLRegistrationClass is the class COM creates for it.
    /// </summary>
    [ComImport]
    [Guid("AF42E4DF-ACA3-44FF-ACA4-2E96E6C12F74")]
    [CoClass(typeof(MLRegistrationClass))]
    internal interface MLRegistration : IMLRegistration
    {
    }
}
