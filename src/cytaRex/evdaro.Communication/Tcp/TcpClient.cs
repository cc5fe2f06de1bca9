using System;
using System.ComponentModel;
using System.Globalization;
using System.Net.Sockets;
using System.Windows.Forms;
using evdaro.Assorted;
using evdaro.Properties;

namespace evdaro.Communication.Tcp
{
    #region TcpClientSettings class
    /// <summary>
    /// TCP Client Settings.
    /// this class is nested into the CommunicationSettings,
    /// which hold common settings between client and server.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TcpClientSettingsConverter))]
    public class TcpClientSettings : INotifyPropertyChanged
    {
        #region Properties (persistent)


        /// <summary>
        /// Host name/address
        /// </summary>
        private string remoteHost = "";
        [Wpf.LocalizedDisplayName("RemoteHost")]
        public string RemoteHost
        {
            get
            {
                return remoteHost;
            }
            set
            {
                remoteHost = GetHostFromFuzzyHost(value);
                this.OnPropertyChanged("RemoteHost");
            }
        }

        /// <summary>
        /// TCP Remote port
        /// </summary>
        private int remotePort = 4445;
        [Wpf.LocalizedDisplayName("RemotePort")]
        public int RemotePort
        {
            get
            {
                return remotePort;
            }
            set
            {
                remotePort = value;
                this.OnPropertyChanged("RemotePort");
            }
        }

        [Description("Default 5000")]
        [Wpf.LocalizedDisplayName("KeepAliveInterval")]
        // How long to wait before keepalive starts to send in ms (if active)
        public ulong KeepAliveInterval { get; set; }

        [Description("Default 2000")]
        [Wpf.LocalizedDisplayName("KeepAliveFailureInterval")]
        // How long to wait before keepalive sends again in ms
        public ulong KeepAliveFailureInterval { get; set; }

        #endregion Properties (persistent)

        #region constructors

		public TcpClientSettings()
		{
            this.KeepAliveInterval = 5000;
            this.KeepAliveFailureInterval = 2000;
        }
        #endregion constructors

        #region ToString and ToShortString functions
        public override string ToString()
        {
            return (this.RemoteHost!="" ? remoteHost+", " : "")+ "Port " + this.remotePort;
        }


        public virtual string ToShortString()
        {
            return remoteHost + ":" + this.remotePort.ToString();
        }

        /// <summary>
        /// Fuzzyhosts like 100001 or 19216801 are converted to 10.0.0.1 and 192.168.0.1;
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetHostFromFuzzyHost(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            if (value.Length > 4 && value.StartsWith("1000"))
            {
                value = "10.0.0." + value.Substring(4, value.Length - 4);
            }
            if (value.Length > 7 && value.StartsWith("1921680"))
            {
                value = "192.168.0." + value.Substring(7, value.Length - 7);
            }
            return value;
        }


        #endregion ToString and ToShortString functions

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
    }

    /// <summary>
    /// Display in the PropertyGrid in a nice way
    /// </summary>
    public class TcpClientSettingsConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(TcpClientSettings))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is TcpClientSettings)
            {
                return ((TcpClientSettings)value).ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }
    }

    #endregion

}
