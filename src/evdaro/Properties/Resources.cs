namespace evdaro.Properties {
    /// <summary>
    ///   A strongly-typed resource class for Resources.resx beside this file (images; texts of the evdaro libraries).
    /// </summary>
    internal class Resources {
        /// <summary>
        /// Created on the first access to ResourceManager and then kept for the life of the
        /// process. Every text and image lookup below goes through it.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // No lock here, so concurrent first calls can each build a manager. They read the
                // same resources, and the last assignment is the one kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource in this assembly, or every
                    // lookup below fails.
                    resourceMan = new global::System.Resources.ResourceManager("evdaro.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// While null, lookups use the current UI culture. Setting it forces one culture for all
        /// texts and images.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>"powered by" logo (About box)</summary>
        internal static global::System.Drawing.Bitmap dmw => (global::System.Drawing.Bitmap)ResourceManager.GetObject("dmw", Culture);
        
        /// <summary>exclamation image (exception dialog)</summary>
        internal static global::System.Drawing.Bitmap dmz => (global::System.Drawing.Bitmap)ResourceManager.GetObject("dmz", Culture);
        
        /// <summary>Looks up "Error while reading: "</summary>
        internal static string TcpReadError => ResourceManager.GetString("TcpReadError", Culture);
        
        /// <summary>Looks up "Error while resolving the host name: "</summary>
        internal static string TcpCallBackError => ResourceManager.GetString("TcpCallBackError", Culture);
        
        /// <summary>Looks up "Error while sending: "</summary>
        internal static string TcpSendError => ResourceManager.GetString("TcpSendError", Culture);
        
        /// <summary>Looks up "Error while serializing: "</summary>
        internal static string TcpSerializationError => ResourceManager.GetString("TcpSerializationError", Culture);
        
        /// <summary>Looks up "Error after sending: "</summary>
        internal static string TcpSendCallBackError => ResourceManager.GetString("TcpSendCallBackError", Culture);
        
        /// <summary>Looks up "Error on connecting: "</summary>
        internal static string TcpConnectionError => ResourceManager.GetString("TcpConnectionError", Culture);
        
        /// <summary>Looks up "Error on closing: "</summary>
        internal static string TcpConnectionCloseError => ResourceManager.GetString("TcpConnectionCloseError", Culture);
    }
}
