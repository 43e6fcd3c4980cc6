/*
 * Declares the Office document-property COM types under their Office identities, so a workbook's
 * custom properties can be read, typed and created through early-bound calls. A DocumentProperties
 * collection looks up or adds DocumentProperty items, and each item exposes a name, a value and an
 * MsoDocProperties type code. The TypeIdentifier attributes let the runtime treat these
 * declarations as the same types as Office's own, so objects handed over by Excel can be cast to
 * them.
 */
namespace Microsoft.Office.Core {


// ** MsoDocProperties Enumeration
[global::System.Runtime.InteropServices.TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoDocProperties")]
public enum MsoDocProperties {
    /// <summary>
    /// These numbers are the codes Office uses for each property kind and cross COM as plain
    /// integers, so changing one would give a property the wrong type.
    /// </summary>
    msoPropertyTypeNumber = 1,
    msoPropertyTypeBoolean = 2,
    msoPropertyTypeDate = 3,
    msoPropertyTypeString = 4,
    msoPropertyTypeFloat = 5,
}


// ** DocumentProperties Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("2DF8D04D-5BFA-101B-BDE5-00AA0044DE52")]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface DocumentProperties : global::System.Collections.IEnumerable {
    /// <summary>
    /// The indexer is published as Item with dispatch ID 0, the collection's default member, and
    /// its index travels as a VARIANT, so a caller may pass a property name or a position.
    /// </summary>
    [global::System.Runtime.CompilerServices.IndexerName("Item")]
    Microsoft.Office.Core.DocumentProperty this[[global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Index] {
        [global::System.Runtime.InteropServices.DispId(0)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
    }

    /// <summary>
    /// Add creates a property on the document; Type takes an MsoDocProperties value, and Type and
    /// Value are optional VARIANTs, so an omitted one can be passed as Type.Missing.
    /// </summary>
    [global::System.Runtime.InteropServices.DispId(3)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.Office.Core.DocumentProperty Add([global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [global::System.Runtime.InteropServices.In()] bool LinkToContent, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Type, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Value);
}


// ** DocumentProperty Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("2DF8D04E-5BFA-101B-BDE5-00AA0044DE52")]
[global::System.Reflection.DefaultMemberAttribute("Value")]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface DocumentProperty {
    /// <summary>
    /// DocumentProperty has no InterfaceType attribute, so it defaults to a dual interface and the
    /// order of its members decides the slots the runtime calls.
    /// </summary>
    void Delete();

    string Name {
        // LCIDConversion(0) makes the runtime insert the calling thread's locale ID as the first
        // argument of the unmanaged call, so callers never supply it.
        [global::System.Runtime.InteropServices.LCIDConversion(0)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
        [global::System.Runtime.InteropServices.LCIDConversion(0)]
        [param: global::System.Runtime.InteropServices.In()]
        [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
                set;
    }

    object Value {
        [global::System.Runtime.InteropServices.LCIDConversion(0)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
                get;
        [global::System.Runtime.InteropServices.LCIDConversion(0)]
        [param: global::System.Runtime.InteropServices.In()]
        [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
                set;
    }

    /// <summary>
    /// Type reports which MsoDocProperties code the stored value carries, and setting it goes
    /// through the same locale-passing call.
    /// </summary>
    MsoDocProperties Type {
        [global::System.Runtime.InteropServices.LCIDConversion(0)]
                get;
        [global::System.Runtime.InteropServices.LCIDConversion(0)]
        [param: global::System.Runtime.InteropServices.In()]
                set;
    }
}

}
