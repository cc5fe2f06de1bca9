/*
 * Holds the editable serial line parameters and raises PropertyChanged as each one is set; the
 * defaults are COM1, 38400 baud, 8 data bits and one stop bit. Attributes hook it into a property
 * grid: SerialSettingsConverter makes it expandable and displays it through ToString, while
 * PortConverter and BaudrateConverter supply dropdown choices. The int index properties expose the
 * three enums as plain numbers for binding.
 */
using System;
using System.IO.Ports;
using System.ComponentModel;
using evdaro.Communication.Wpf;

namespace evdaro.Communication.Serial
{
    [Serializable()]
    [TypeConverter(typeof(SerialSettingsConverter))]
    public class SerialSettings : INotifyPropertyChanged
    {
        [TypeConverter(typeof(PortConverter))]
        [LocalizedDisplayName("Port")]
        public string Port
        {
            get { return port; }
            set
            {
                this.port = value;
                // Raises only an empty-named PropertyChanged, unlike the other setters, which pass
                // their own names.
                OnPropertyChanged("");
            }
        }

        private string port = "COM1";


        [TypeConverter(typeof(BaudrateConverter))]
        [LocalizedDisplayName("Baudrate")]
        public int Baudrate
        {
            get { return baudrate; }
            set
            {
                baudrate = value;
                OnPropertyChanged("Baudrate");
                // Raises twice: once with its own name, then with an empty name as Port does.
                OnPropertyChanged("");
            }
        }

        private int baudrate = 38400;


        [LocalizedDisplayName("Handshake")]
        public Handshake Handshake
        {
            get
            {
                return handshake;
            }
            set
            {
                handshake = value;
                OnPropertyChanged("Handshake");
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at the enum's 0 value, Handshake.None.
        /// </summary>
        private Handshake handshake;


        [Browsable(false)]
        public int HandshakeIndex
        {
            // Casts without a range check; for example, HandshakeIndex = 2 sets
            // Handshake.RequestToSend, and an undefined number is stored as it is.
            get { return (int)Handshake; }
            set { Handshake = (Handshake)value; }
        }

        #region "UseHardwareHandshakeWhenNone"
        [LocalizedDisplayName("UseHardwareHandshakeWhenNone")]
        [LocalizedDescription("UseHardwareHandshakeWhenNone")]
        public bool UseHardwareHandshakeWhenNone { get; set; } = true;
        #endregion

        #region Databits

        [LocalizedDisplayName("Databits")]
        public int Databits
        {
            get
            {
                return databits;
            }
            set
            {
                // Clamps to the range 5 to 8 before storing and raising PropertyChanged, e.g. 9 is
                // stored as 8 and 3 as 5.
                if (value < 5)
                {
                    value = 5;
                }
                else if (value > 8)
                    value = 8;
                databits = value;
                OnPropertyChanged("Databits");
            }
        }

        private int databits = 8;
        #endregion

        [LocalizedDisplayName("Parity")]
        public Parity Parity
        {
            get
            {
                return parity;
            }
            set
            {
                parity = value;
                OnPropertyChanged("Parity");
            }
        }

        /// <summary>
        /// Has no initializer, so it defaults to 0, Parity.None.
        /// </summary>
        private Parity parity;


        [Browsable(false)]
        public int ParityIndex
        {
            // The same unchecked cast, e.g. 2 gives Parity.Even.
            get { return (int)Parity; }
            set { Parity = (Parity)value; }
        }

        [LocalizedDisplayName("Stopbits")]
        public StopBits Stopbits
        {
            get
            {
                return stopbits;
            }
            set
            {
                stopbits = value;
                OnPropertyChanged("Stopbits");
            }
        }

        /// <summary>
        /// StopBits.None (0) can still be set here; SerialPort replaces it with One when it builds
        /// the port.
        /// </summary>
        private StopBits stopbits = StopBits.One;


        [Browsable(false)]
        public int StopbitsIndex
        {
            get { return (int)Stopbits; }
            set { Stopbits = (StopBits)value; }
        }


        public override string ToString()
        {
            // Comma-joined summary that SerialSettingsConverter uses for display; with the
            // defaults it reads COM1,38400,None,8,None,One.
            return Port + "," + Baudrate.ToString() + "," + Handshake.ToString() + "," + Databits.ToString() + "," + Parity.ToString() + "," + Stopbits.ToString();
        }

        public string ToShortString()
        {
            return Port;
        }

        #region Event handling

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Lets a property grid offer the port names present on the system while still accepting a
    /// typed name.
    /// </summary>
    public class PortConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            //true means show a combobox
            return true;
        }
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Queries the system port names on every call rather than caching them.
            return new StandardValuesCollection(SerialPort.AvailablePorts);
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            //true will limit to list. false will show the list, but allow free-form entry 
            return false;
        }
    }
}
