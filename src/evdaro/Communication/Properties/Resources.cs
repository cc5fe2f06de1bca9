namespace evdaro.Communication.Properties {
    /// <summary>
    ///   A strongly-typed resource class for Resources.resx beside this file (images of the communication dialogs).
    /// </summary>
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on first access and reused by every later lookup.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("evdaro.Communication.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Left null, lookups use the current UI culture.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>"add" button image (CommunicationSettingsCollection)</summary>
        internal static global::System.Drawing.Bitmap Add => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Add", Culture);
        
        /// <summary>"remove" button image (CommunicationSettingsCollection)</summary>
        internal static global::System.Drawing.Bitmap Remove => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Remove", Culture);
    }
}
