/*
 * Declares COM interop types for an external application's automation library. Two enums carry
 * integer codes across COM, and the clients interface provides the Open call that loads a client
 * file.
 */
namespace SyvoFen
{
    /// <summary>
    /// Values cross COM as plain integers, so each must match the server's own numbering;
    /// icTrialBalance = 0 is the component the import handler requests.
    /// </summary>
    public enum CWImportComponents
    {
        icTrialBalance = 0,
        icGeneralLedger = 1,
        icAdjustingJournalEntry = 2,
    }
    /// <summary>
    /// ipASCII = 2 selects the text-file import that MainWindow points at the temp file and layout.
    /// </summary>
    public enum CWImportPackage
    {
        ipNoPackageSelected = 0,
        ipAccountView = 1,
        ipASCII = 2,
        ipProSysEngagement = 3,
        ipXAF = 4,
    }
    [global::System.Reflection.DefaultMemberAttribute("Item")]
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("99B39E7F-CD0C-41D0-B1FA-1C13D8D3501E")]
    public interface ICWClients : global::System.Collections.IEnumerable
    {
        /// <summary>
        /// DispId 2 routes the call to the server's member number 2; FileName goes as a BSTR, while
        /// UserId and Password are optional VARIANTs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        SyvoFen.CWClient Open([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.OptionalAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object UserId, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.OptionalAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Password);
    }
}
