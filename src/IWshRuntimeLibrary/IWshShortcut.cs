/*
 * Declares the COM dispatch interface of a Windows Script Host shortcut, embedded as a
 * type-identifier copy instead of referencing an interop assembly. Each property and Save is bound
 * to the COM object through its DispId, with strings marshalled as BSTR. A caller sets target,
 * working folder, icon and description on a shortcut object obtained elsewhere, then calls Save to
 * write it.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The Guid identifies the COM interface, and TypeIdentifier lets this local copy be treated as
    /// equivalent to other declarations of that type.
    /// </summary>
    [ComImport]
    [DefaultMember("FullName")]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [TypeIdentifier]
    public interface IWshShortcut
    {
        /// <summary>
        /// FullName is read-only and is the default member; DispId 0 is the COM default property.
        /// </summary>
        [DispId(0)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(0)] get; }

        [DispId(1001)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(1001)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1001)] [param: MarshalAs(UnmanagedType.BStr)] [param: In] set; }

        [DispId(1003)]
        string IconLocation { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(1003)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1003)] [param: MarshalAs(UnmanagedType.BStr)] [param: In] set; }

        [DispId(1005)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(1005)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1005)] [param: MarshalAs(UnmanagedType.BStr)] [param: In] set; }

        [DispId(1007)]
        string WorkingDirectory { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(1007)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1007)] [param: MarshalAs(UnmanagedType.BStr)] [param: In] set; }

        /// <summary>
        /// Property assignments take effect on disk only once Save runs.
        /// </summary>
        [DispId(2001)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();
    }
}
