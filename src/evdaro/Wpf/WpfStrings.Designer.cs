// Strongly typed access to the evdaro.Wpf string resources (WpfStrings.resx, embedded as evdaro.Wpf.Strings),
// with the members that the program reads: WindowPosition, the About dialog and the evdaro.Localization attributes.
namespace evdaro.Wpf {
    
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("evdaro.Wpf.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        /// <summary>"About {0}", {0} = application name.</summary>
        public static string About {
            get { return ResourceManager.GetString("About", resourceCulture); }
        }
        
        public static string Disabled {
            get { return ResourceManager.GetString("Disabled", resourceCulture); }
        }
        
        public static string Enabled {
            get { return ResourceManager.GetString("Enabled", resourceCulture); }
        }
    }
}
