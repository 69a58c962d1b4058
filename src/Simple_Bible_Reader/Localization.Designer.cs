namespace Simple_Bible_Reader {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Localization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Localization() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Simple_Bible_Reader.Localization", typeof(Localization).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the plugin help text.
        /// </summary>
        internal static string MainPage_PluginHelpText {
            get {
                return ResourceManager.GetString("MainPage_PluginHelpText");
            }
        }
    }
}
