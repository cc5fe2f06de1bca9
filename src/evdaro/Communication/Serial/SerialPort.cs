/*
 * Wraps a System.IO.Ports serial port configured from a CommunicationSettings object and moves
 * bytes in both directions on two background threads. Connect opens the port and starts two
 * threads: a polling read thread that raises BytesReceived for each chunk, and a write thread that
 * drains the transmitBuffer queue filled by Send. SendSynchronous instead writes on the caller's
 * thread. Disconnect closes the port and aborts both threads, and the read thread calls it itself
 * once it finds the port closed. Errors are reported through DebugOccured rather than thrown, and
 * modem line changes are deduplicated into PinChanged.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;
using System.IO.Ports;
using evdaro.Communication.Wpf;
using System.Threading;
using evdaro.NetworkCommunication;

namespace evdaro.Communication.Serial
{
    public class SerialPort
    {
        #region Fields

        /// <summary>
        /// The underlying library port, created once in the constructor and reused by every Connect
        /// and Disconnect.
        /// </summary>
        private System.IO.Ports.SerialPort port
        {
            get;  
            set;
        }

        /// <summary>
        /// Passed to every event raiser here except OnPinChanged.
        /// </summary>
        protected ISynchronizeInvoke synchronizationObject;

        /// <summary>
        /// Created by Connect only after a successful open and aborted by Disconnect, so both stay
        /// null until the first successful Connect.
        /// </summary>
        private Thread readThread;
        private Thread writeThread;

        /// <summary>
        /// Kept for the text encoding that SendSynchronous uses when it reports sent bytes.
        /// </summary>
        private CommunicationSettings settings
        {
            get;
            set;
        }

        /// <summary>
        /// Pending outgoing chunks in FIFO order; Send enqueues and Writethread dequeues, and both
        /// lock the queue itself while doing so.
        /// </summary>
        private Queue<byte[]> transmitBuffer = new Queue<byte[]>();

        #endregion

        #region Constructors

        /// <summary>
        /// Copies the settings onto the port and writes corrections back into
        /// settings.SerialSettings, so the caller's object changes: an empty port name,
        /// out-of-range data bits and zero stop bits are replaced. The port is not opened here.
        /// </summary>
        public SerialPort(ISynchronizeInvoke synchronizationObject, CommunicationSettings settings)
        {
            this.synchronizationObject = synchronizationObject;
            this.settings = settings;
            port = new System.IO.Ports.SerialPort();
            // An empty name is replaced with the gb.dic(60402) text, both in the settings and on
            // the port.
            if (settings.SerialSettings.Port == "")
            {
                settings.SerialSettings.Port = gb.dic(60402);
            }
            port.PortName = settings.SerialSettings.Port;
            port.BaudRate = settings.SerialSettings.Baudrate;
            port.Handshake = settings.SerialSettings.Handshake;

            // Hardware Handshake bidirektional
            if (port.Handshake == Handshake.None)
            {
                // With no handshake protocol, RTS and DTR are both driven by the single
                // UseHardwareHandshakeWhenNone flag; other handshake modes leave them untouched
                // here.
                port.RtsEnable = settings.SerialSettings.UseHardwareHandshakeWhenNone;
                port.DtrEnable = settings.SerialSettings.UseHardwareHandshakeWhenNone;
            }

            // Clamps to the range 5 to 8 and stores the result back, e.g. 9 becomes 8 and 4
            // becomes 5.
            if(settings.SerialSettings.Databits < 5)
            {
                settings.SerialSettings.Databits = 5;
            }
            else if(settings.SerialSettings.Databits > 8)
            {
                settings.SerialSettings.Databits = 8;
            }
            port.DataBits = settings.SerialSettings.Databits;

            port.Parity = settings.SerialSettings.Parity;

            // StopBits value 0 is None; it is swapped for One so the port is never given None.
            if (settings.SerialSettings.Stopbits == 0)
            {
                settings.SerialSettings.Stopbits = StopBits.One;
            }
            port.StopBits = settings.SerialSettings.Stopbits;

            // A write that blocks longer than 500 ms throws TimeoutException, which Writethread
            // reports through its general catch and SendSynchronous swallows.
            port.WriteTimeout = 500;

            // Subscribed once per instance so every line notification passes through the
            // deduplication in Port_PinChanged.
            port.PinChanged += Port_PinChanged;

        }
        #endregion

        #region Events
        /// <summary>
        /// This event is raised whenever the connection state changes
        /// </summary>
        public event EventHandler<PortConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// This event is raised whenever some bytes are received
        /// </summary>
        public event EventHandler<BytesReceivedEventArgs> BytesReceived;

        /// <summary>
        /// This event is raised whenever a line is sent
        /// </summary>
        public event EventHandler<LineSentEventArgs> LineSent;

        /// <summary>
        /// This event is raised whenever some debug info is provided
        /// </summary>
        public event EventHandler<DebugOccuredEventArgs> DebugOccured;

        /// <summary>
        /// This event is raised whenever an object is being deserialized
        /// </summary>
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

        #endregion

        #region Event Handling

        /// <summary>
        /// Synchronously raises the ConnectionStateChanged event
        /// </summary>
        /// <param name="connectionState">The new connectionstate</param>
        protected void OnConnectionStateChanged(enumConnectionState connectionState)
        {
            // Carries only the new state; Connect and Disconnect both raise it after reading
            // port.IsOpen, so a failed open reports Disconnected.
            Assorted.Events.OnEvent<PortConnectionStateChangedEventArgs>(ConnectionStateChanged, this, new PortConnectionStateChangedEventArgs() { ConnectionState = connectionState }, synchronizationObject);
        }

        /// <summary>
        /// Raises the OnLineSent raises the LineSent event
        /// </summary>
        /// <param name="line">The line that was sent</param>
        protected void OnLineSent(string line)
        {
            // Only SendSynchronous calls this; bytes queued through Send are written without
            // raising LineSent.
            Assorted.Events.OnEvent<LineSentEventArgs>(LineSent, this, new LineSentEventArgs() { Line = line }, synchronizationObject);
        }

        /// <summary>
        /// Raises the OnBytesReceived raises the BytesReceived event
        /// </summary>
        /// <param name="bytes">The bytes that were received</param>
        protected void OnBytesReceived(byte[] bytes)
        {
            // Readthread allocates a fresh array for each chunk and passes it here, so no later
            // read overwrites an array a handler holds.
            Assorted.Events.OnEvent<BytesReceivedEventArgs>(BytesReceived, this, new BytesReceivedEventArgs() { Bytes = bytes }, synchronizationObject);
        }

        /// <summary>
        /// Raises the OnDebugOccured event
        /// </summary>
        /// <param name="debug">The debug info</param>
        protected void OnDebugOccured(string debug)
        {
            Assorted.Events.OnEvent<DebugOccuredEventArgs>(DebugOccured, this, new DebugOccuredEventArgs() { Message = debug }, synchronizationObject);
        }

        /// <summary>
        /// Raises the OnObjectReceived event
        /// </summary>
        /// <param name="obj">The received object</param>
        protected void OnObjectReceived(object obj)
        {
            Assorted.Events.OnEvent<ObjectReceivedEventArgs>(ObjectReceived, this, new ObjectReceivedEventArgs() { Object = obj }, synchronizationObject);
        }
        #endregion

        #region Read Thread

        /// <summary>
        /// This method is executed by a dedicated receive thread
        /// </summary>
        private void Readthread()
        {
            // Runs until a ThreadAbortException breaks it; any other exception is reported and the
            // outer loop goes back to polling.
            while (true)
            {
                try
                {
                    // Polls instead of blocking: it reads exactly BytesToRead bytes when data is
                    // waiting and otherwise sleeps 1 ms. For example, with 12 bytes pending a
                    // 12-byte array is read and raised as one chunk.
                    while (port.IsOpen)
                    {
                        if (port.BytesToRead > 0)
                        {
                            byte[] buffer = new byte[port.BytesToRead];
                            port.Read(buffer, 0, buffer.Length);
                            OnBytesReceived(buffer);
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                    }

                    // Reached once the port is found closed; Disconnect then closes it and reports
                    // the new state.
                    Disconnect();

                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (InvalidOperationException x)
                {
                    // Reporting is wrapped so that an exception from a handler cannot end the read
                    // loop.
                    try
                    {
                        // An InvalidOperationException whose message contains the gb.dic(60404)
                        // text is dropped silently; any other is reported with the gb.dic(60361)
                        // prefix.
                        if (!x.Message.Contains(gb.dic(60404)))
                        {
                            OnDebugOccured(gb.dic(60361) + x.Message);
                        }
                    }
                    catch
                    {
                    }
                }
                catch (Exception x)
                {
                    // Same guard as above, so a failing handler leaves the loop running.
                    try
                    {
                        OnDebugOccured(gb.dic(60361) + x.Message);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Send bytes through the serial port
        /// </summary>
        /// <param name="bytes">The bytes to send</param>
        public void Send(byte[] bytes)
        {
            // Only queues the chunk; Writethread writes it later on its own thread, and nothing is
            // written until Connect has started that thread.
            lock (transmitBuffer)
            {
                transmitBuffer.Enqueue(bytes);
            }       
        }

        /// <summary>
        /// Writes on the caller's thread, then raises LineSent with the bytes decoded by
        /// settings.encodingParsed. Every exception, such as a timeout or a closed port, is
        /// swallowed, so the caller gets no sign of failure and LineSent is skipped.
        /// </summary>
        public void SendSynchronous(byte[] bytes)
        {
            try
            {   
                port.Write(bytes, 0, bytes.Length);
                OnLineSent(settings.encodingParsed.GetString(bytes));
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Write Thread

        /// <summary>
        /// This method is executed by a dedicated transmit thread
        /// </summary>
        private void Writethread()
        {
            // Takes at most one chunk per pass and sleeps 1 ms after each pass, so a queue of
            // three chunks needs at least three passes.
            while (true)
            {
                try
                {
                    if (transmitBuffer.Count > 0)
                    {
                        byte[] bytes;
                        // The dequeue holds the lock so it cannot interleave with Send's Enqueue.
                        lock (transmitBuffer)
                        {
                            bytes = transmitBuffer.Dequeue();
                        }
                        // A chunk whose write throws has already left the queue and is not written
                        // again.
                        port.Write(bytes, 0, bytes.Length);
                    }

                    Thread.Sleep(1);

                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (SerializationException x)
                {
                    OnDebugOccured(gb.dic(60379) + x.Message + gb.dic(60337) + x.GetType().Name + gb.dic(60342));
                }
                catch (IOException x)
                {
                    OnDebugOccured(gb.dic(60340) + x.Message + gb.dic(60337) + x.GetType().Name + gb.dic(60342));
                }
                catch (InvalidOperationException)
                {

                }
                catch (Exception x)
                {
                    // Any other failure, such as the write timeout set in the constructor, is
                    // reported with its type name and message, and the loop continues.
                    OnDebugOccured(gb.dic(60293) + x.GetType().Name + gb.dic(60306) + x.Message + gb.dic(60337) + x.GetType().Name + gb.dic(60342));
                }
            }
        }
        #endregion

        #region Connection

        /// <summary>
        /// Connect serial port
        /// </summary>
        public void Connect()
        {
            try
            {
                // Open failures, such as a missing or busy port, land in the catch below and are
                // reported rather than thrown.
                port.Open();

                // The threads start only after a successful open; as background threads they do
                // not keep the process alive.
                if (port.IsOpen)
                {
                    readThread = new Thread(new ThreadStart(Readthread));
                    readThread.IsBackground = true;
                    readThread.Name = port.PortName + gb.dic(60310);
                    readThread.Start();
                                                            
                    writeThread = new Thread(new ThreadStart(Writethread));
                    writeThread.IsBackground = true;
                    writeThread.Name = port.PortName + gb.dic(60007);
                    writeThread.Start();
                }
            }
            catch (Exception x)
            {
                OnDebugOccured(gb.dic(60019) + x.Message);
            }

            // Raised whether or not the open succeeded, with the state read back from the port.
            OnConnectionStateChanged(port.IsOpen ? enumConnectionState.Connected : enumConnectionState.Disconnected);
        }

        /// <summary>
        /// Disconnect serial port
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // A close error is reported, and the method still goes on to report the state and
                // stop the threads.
                port.Close();
            }
            catch (Exception x)
            {
                OnDebugOccured(gb.dic(60025) + x.Message);
            }

            OnConnectionStateChanged(port.IsOpen ? enumConnectionState.Connected : enumConnectionState.Disconnected);

            try
            {
                // Null-conditional because Connect may never have opened the port and created the
                // threads.
                readThread?.Abort();
                writeThread?.Abort();
            }
            catch (Exception x)
            {
                OnDebugOccured(gb.dic(59991) + x.Message);
            }
        }
        #endregion

        #region Misc Methods

        /// <summary>
        /// Returns the available serial ports
        /// </summary>
        /// <returns>A list with the available serial ports</returns>
        public static string[] AvailablePorts
        {
            get
            {
                // The names come from the library on every call, so the result reflects the ports
                // present now; PortConverter offers them as choices.
                return System.IO.Ports.SerialPort.GetPortNames();
            }
        }

        /// <summary>
        /// Returns valid baudrates
        /// </summary>
        /// <returns>A list with valid baudrates</returns>
        public static int[] ValidBaudrates
        {
            get
            {
#pragma warning disable IDE0028, CA1861 // Vereinfachen, Konstanten aufteilen
                // The same five rates that BaudrateConverter offers in the property grid.
                return new int[] { 2400, 4800, 9600, 19200, 38400 };
#pragma warning restore IDE0028, CA1861 // Vereinfachen, Konstanten aufteilen
            }
        }

        /// <summary>
        /// Returns valid data bits
        /// </summary>
        /// <returns>A list with valid data bits</returns>
        public static int[] ValidDatabits
        {
            get
            {
                return new int[] { 5, 6, 7, 8, 9 };
            }
        }
        #endregion

        #region "PinChanged"

        public event EventHandler<SerialPinChangedEventArgs> PinChanged;

        private void Port_PinChanged(object sender, System.IO.Ports.SerialPinChangedEventArgs e)
        {

            // Each branch reads the live line level and raises PinChanged only when it differs
            // from the last level seen, so repeated notifications at the same level are dropped;
            // ring and break changes are ignored.
            if (e.EventType == SerialPinChange.DsrChanged)
            {
                bool state = port.DsrHolding;
                if (state != lastDSRState)
                {
                    lastDSRState = state;
                    OnPinChanged(SerialPins.DatasetReady, state);
                }
            }
            else if (e.EventType == SerialPinChange.CtsChanged)
            {
                bool state = port.CtsHolding;
                if (state != lastCTSState)
                {
                    lastCTSState = state;
                    OnPinChanged(SerialPins.ClearToSend, state);
                }
            }
            else if (e.EventType == SerialPinChange.CDChanged)
            {
                bool state = port.CDHolding;
                if (state != lastCDState)
                {
                    lastCDState = state;
                    OnPinChanged(SerialPins.CarrierDetected, state);
                }
            }
        }

        /// <summary>
        /// All three start false, so a line that reads false at its first notification raises
        /// nothing. For example, a first DSR read of true raises DatasetReady true, and a later
        /// read of true raises nothing.
        /// </summary>
        private bool lastDSRState = false;
        private bool lastCTSState = false;
        private bool lastCDState = false;

        private void OnPinChanged(SerialPins pin, bool isSet)
        {
            // Unlike the other raisers, this one passes no synchronizationObject.
            Assorted.Events.OnEvent<SerialPinChangedEventArgs>(PinChanged, this, new SerialPinChangedEventArgs(pin, isSet));
        }

        /// <summary>
        /// Only DataTerminalReady is applied, by setting DtrEnable; any other pin is ignored.
        /// </summary>
        internal void SetPin(SerialPins pin, bool value)
        {
            if (pin == SerialPins.DataTerminalReady)
            {
                port.DtrEnable = value;
            }
        }
        #endregion
    }
}
