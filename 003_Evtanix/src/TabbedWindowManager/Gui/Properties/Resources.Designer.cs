namespace Evtanix.TabbedWindowManager.Gui.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Evtanix.TabbedWindowManager.Gui.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   The window pickers' cursor (.cur file).
        /// </summary>
        internal static byte[] Crosshair {
            get {
                return ((byte[])(ResourceManager.GetObject("Crosshair", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Public key (DER X.509) that verifies licences.
        /// </summary>
        internal static byte[] PublicKey {
            get {
                return ((byte[])(ResourceManager.GetObject("PublicKey", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Second public key (DER X.509) that verifies licences.
        /// </summary>
        internal static byte[] PublicKey2 {
            get {
                return ((byte[])(ResourceManager.GetObject("PublicKey2", resourceCulture)));
            }
        }
    }
}
