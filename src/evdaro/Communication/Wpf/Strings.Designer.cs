namespace evdaro.Communication.Wpf {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(gb.dic(54884), typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AppendLineEnds {
            get {
                return ResourceManager.GetString(gb.dic(54856), resourceCulture);
            }
        }
        
        public static string Baudrate {
            get {
                return ResourceManager.GetString(gb.dic(54873), resourceCulture);
            }
        }
        
        public static string BroadcastAllNicsSeperately {
            get {
                return ResourceManager.GetString(gb.dic(54816), resourceCulture);
            }
        }
        
        public static string BroadcastClient {
            get {
                return ResourceManager.GetString(gb.dic(54845), resourceCulture);
            }
        }
        
        public static string BroadcastClientSettings {
            get {
                return ResourceManager.GetString(gb.dic(54797), resourceCulture);
            }
        }
        
        public static string BroadcastServer {
            get {
                return ResourceManager.GetString(gb.dic(55013), resourceCulture);
            }
        }
        
        public static string BroadcastServerSettings {
            get {
                return ResourceManager.GetString(gb.dic(55029), resourceCulture);
            }
        }
        
        public static string BroadcastSettings {
            get {
                return ResourceManager.GetString(gb.dic(54989), resourceCulture);
            }
        }
        
        public static string Connect {
            get {
                return ResourceManager.GetString(gb.dic(54947), resourceCulture);
            }
        }
        
        public static string Databits {
            get {
                return ResourceManager.GetString(gb.dic(54955), resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString(gb.dic(54962), resourceCulture);
            }
        }
        
        public static string DeviceType {
            get {
                return ResourceManager.GetString(gb.dic(54974), resourceCulture);
            }
        }
        
        public static string Disconnect {
            get {
                return ResourceManager.GetString(gb.dic(54923), resourceCulture);
            }
        }
        
        public static string Enabled {
            get {
                return ResourceManager.GetString(gb.dic(54928), resourceCulture);
            }
        }
        
        public static string Encoding {
            get {
                return ResourceManager.GetString(gb.dic(54936), resourceCulture);
            }
        }
        
        public static string EnhancedSettings {
            get {
                return ResourceManager.GetString(gb.dic(54631), resourceCulture);
            }
        }
        
        public static string Even {
            get {
                return ResourceManager.GetString(gb.dic(54646), resourceCulture);
            }
        }
        
        public static string GeneralSettings {
            get {
                return ResourceManager.GetString(gb.dic(54649), resourceCulture);
            }
        }
        
        public static string KeepAliveFailureInterval {
            get {
                return ResourceManager.GetString(gb.dic(54601), resourceCulture);
            }
        }
        
        public static string KeepAliveInterval {
            get {
                return ResourceManager.GetString(gb.dic(54560), resourceCulture);
            }
        }
        
        public static string Layer {
            get {
                return ResourceManager.GetString(gb.dic(54582), resourceCulture);
            }
        }
        
        public static string LineBeginDelimiter {
            get {
                return ResourceManager.GetString(gb.dic(54584), resourceCulture);
            }
        }
        
        public static string LineEndDelimiter {
            get {
                return ResourceManager.GetString(gb.dic(54541), resourceCulture);
            }
        }
        
        public static string LocalPort {
            get {
                return ResourceManager.GetString(gb.dic(54556), resourceCulture);
            }
        }
        
        public static string Mark {
            get {
                return ResourceManager.GetString(gb.dic(54762), resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString(gb.dic(54765), resourceCulture);
            }
        }
        
        public static string Odd {
            get {
                return ResourceManager.GetString(gb.dic(54768), resourceCulture);
            }
        }
        
        public static string One {
            get {
                return ResourceManager.GetString(gb.dic(54772), resourceCulture);
            }
        }
        
        public static string OnePointFive {
            get {
                return ResourceManager.GetString(gb.dic(54776), resourceCulture);
            }
        }
        
        public static string OtherSettings {
            get {
                return ResourceManager.GetString(gb.dic(54731), resourceCulture);
            }
        }
        
        public static string Parity {
            get {
                return ResourceManager.GetString(gb.dic(54741), resourceCulture);
            }
        }
        
        public static string Port {
            get {
                return ResourceManager.GetString(gb.dic(54750), resourceCulture);
            }
        }
        
        public static string RemoteHost {
            get {
                return ResourceManager.GetString(gb.dic(54689), resourceCulture);
            }
        }
        
        public static string RemoteHostOnly {
            get {
                return ResourceManager.GetString(gb.dic(54702), resourceCulture);
            }
        }
        
        public static string RemotePort {
            get {
                return ResourceManager.GetString(gb.dic(54719), resourceCulture);
            }
        }
        
        public static string RequestToSend {
            get {
                return ResourceManager.GetString(gb.dic(54660), resourceCulture);
            }
        }
        
        public static string RequestToSendXOnXOff {
            get {
                return ResourceManager.GetString(gb.dic(54678), resourceCulture);
            }
        }
        
        public static string Serial {
            get {
                return ResourceManager.GetString(gb.dic(54377), resourceCulture);
            }
        }
        
        public static string SerializationMode {
            get {
                return ResourceManager.GetString(gb.dic(54386), resourceCulture);
            }
        }
        
        public static string SerialSettings {
            get {
                return ResourceManager.GetString(gb.dic(54336), resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString(gb.dic(54353), resourceCulture);
            }
        }
        
        public static string Space {
            get {
                return ResourceManager.GetString(gb.dic(54360), resourceCulture);
            }
        }
        
        public static string Startbits {
            get {
                return ResourceManager.GetString(gb.dic(54306), resourceCulture);
            }
        }
        
        public static string Stopbits {
            get {
                return ResourceManager.GetString(gb.dic(54312), resourceCulture);
            }
        }
        
        public static string TcpClient {
            get {
                return ResourceManager.GetString(gb.dic(54327), resourceCulture);
            }
        }
        
        public static string TcpClientSettings {
            get {
                return ResourceManager.GetString(gb.dic(54333), resourceCulture);
            }
        }
        
        public static string TcpServer {
            get {
                return ResourceManager.GetString(gb.dic(54291), resourceCulture);
            }
        }
        
        public static string TcpServerSettings {
            get {
                return ResourceManager.GetString(gb.dic(54297), resourceCulture);
            }
        }
        
        public static string TcpSettings {
            get {
                return ResourceManager.GetString(gb.dic(54511), resourceCulture);
            }
        }
        
        public static string Two {
            get {
                return ResourceManager.GetString(gb.dic(54523), resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString(gb.dic(54527), resourceCulture);
            }
        }
        
        public static string UdpReceiver {
            get {
                return ResourceManager.GetString(gb.dic(54466), resourceCulture);
            }
        }
        
        public static string UdpReceiveSettings {
            get {
                return ResourceManager.GetString(gb.dic(54478), resourceCulture);
            }
        }
        
        public static string UdpSender {
            get {
                return ResourceManager.GetString(gb.dic(54435), resourceCulture);
            }
        }
        
        public static string UdpSendSettings {
            get {
                return ResourceManager.GetString(gb.dic(54441), resourceCulture);
            }
        }
        
        public static string UdpSettings {
            get {
                return ResourceManager.GetString(gb.dic(54457), resourceCulture);
            }
        }
        
        public static string UseHardwareHandshakeWhenNone {
            get {
                return ResourceManager.GetString(gb.dic(54405), resourceCulture);
            }
        }
        
        public static string UseHardwareHandshakeWhenNoneDescription {
            get {
                return ResourceManager.GetString(gb.dic(60256), resourceCulture);
            }
        }
        
        public static string UseStreamSerialization {
            get {
                return ResourceManager.GetString(gb.dic(60232), resourceCulture);
            }
        }

        public static string XOnXOff {
            get {
                return ResourceManager.GetString(gb.dic(60193), resourceCulture);
            }
        }
    }
}
