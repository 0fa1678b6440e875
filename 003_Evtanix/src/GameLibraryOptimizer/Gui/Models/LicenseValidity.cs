/*
 * License validity outcomes; Undefined is zero, so a default value reads as Undefined.
 */
namespace Evtanix.GameLibraryOptimizer.Gui.Models {
    enum LicenseValidity {
        Undefined,
        Valid,
        Invalid,
        Expired,
        NotYetActive,
        Revoked,
        VersionNotSupported,
        InvalidBindingKey,
    }
}
