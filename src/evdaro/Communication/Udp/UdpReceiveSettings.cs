/*
 * Holds the receive-side options that UdpReceive reads: the sender filter, the listening port and
 * whether a line end is appended to each packet. Every setter raises PropertyChanged with the
 * property's name, even when the value is unchanged. The TypeConverter attribute lets a property
 * grid show the object expanded, with ToString as its summary.
 */
namespace evdaro.Communication.Udp {
    using System;
    using System.ComponentModel;
    
    [TypeConverter(typeof(UdpReceiveSettingsConverter))]
    [Serializable()]
    public class UdpReceiveSettings : INotifyPropertyChanged {
        
        /// <summary>
        /// Empty means datagrams from any sender pass the filter in UdpReceive.
        /// </summary>
        private string remoteHostOnly = "";
        
        /// <summary>
        /// Port that Connect binds to unless it is changed.
        /// </summary>
        private int listeningPort = 4444;
        
        private bool appendLineEndOnNewPacket;
        
        public string RemoteHostOnly {
            get {
                return this.remoteHostOnly;
            }
            set {
                this.remoteHostOnly = value;
                this.OnPropertyChanged("RemoteHostOnly");
            }
        }
        
        public int ListeningPort {
            get {
                return this.listeningPort;
            }
            set {
                this.listeningPort = value;
                this.OnPropertyChanged("ListeningPort");
            }
        }
        
        public bool AppendLineEndOnNewPacket {
            get {
                return this.appendLineEndOnNewPacket;
            }
            set {
                this.appendLineEndOnNewPacket = value;
                this.OnPropertyChanged("AppendLineEndOnNewPacket");
            }
        }
        
        public override string ToString() {
            // With the defaults this gives "All,Port 4444". A null or empty host also shows "All".
            return (string.IsNullOrEmpty(this.RemoteHostOnly) ? "All" : this.RemoteHostOnly) + ",Port " + this.ListeningPort.ToString();
        }
        
        public string ToShortString() {
            return this.listeningPort.ToString();
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
