/*
 * COM interface for a Teamplan collection of ribbon groups, bound by GUID, giving a count, indexed
 * access, enumeration and creation of groups.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Teamplan {
    [Guid("A57A0000-0201-0025-B2C5-00C0DF438041")]
    [CompilerGenerated]
    [DefaultMember("Item")]
    [TypeIdentifier]
    [ComImport()]
    public interface IRibbonGroups : IEnumerable {
        /// <summary>
        /// The number of groups is read through dispatch member 498.
        /// </summary>
        [DispId(498)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(498)] get; }
        /// <summary>
        /// DispId 0 makes this the default member, so index syntax reaches it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        RibbonGroup Item([In] int index);
        /// <summary>
        /// This is the standard enumerator slot, marshaled to IEnumerator so foreach can walk the
        /// groups.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// The position is an optional VARIANT, and passing Count places the new group after the
        /// existing ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1073741825)]
        RibbonGroup Add([Optional, In, MarshalAs(UnmanagedType.Struct)] object position);
    }
}
