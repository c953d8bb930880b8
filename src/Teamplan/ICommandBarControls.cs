/*
 * COM interface for a Teamplan collection of command bar controls, bound by its GUID so calls go
 * straight to the host object's dispatch members.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Teamplan {
    [Guid("A57A0000-0201-0023-B2C5-00C0DF438041")]
    [CompilerGenerated]
    [DefaultMember("Item")]
    [TypeIdentifier]
    [ComImport()]
    public interface ICommandBarControls : IEnumerable {
        /// <summary>
        /// DispId 0 makes Item the default member, so the collection can be indexed directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        CommandBarControl Item([In] int index);
        /// <summary>
        /// DispId -4 is the standard COM enumerator slot, and the marshaler wraps it so foreach
        /// works.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// The optional position is sent as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1073741827)]
        CommandBarControl AddMacroButton([In] ppMacroButtonType macrotype, [In, MarshalAs(UnmanagedType.BStr)] string macrocommand, [Optional, In, MarshalAs(UnmanagedType.Struct)] object position);
    }
}
