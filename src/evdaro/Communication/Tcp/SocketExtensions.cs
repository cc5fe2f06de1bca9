using System;
using System.Net.Sockets;

namespace evdaro.Communication.Tcp
{
    public static class SocketExtensions
    {
        private static int intBytes = sizeof(int);
        private static int bitsInByte = 8;

        public static void SetKeepAlive(this Socket socket)
        {
            socket.SetKeepAlive(1000, 250);
        }

        public static void SetKeepAlive(this Socket socket, ulong time, ulong interval)
        {
            // Zero for either value leaves the socket unchanged rather than turning keepalive off.
            if (time == 0 || interval == 0)
                return;

            // Smaller values are raised to these floors.
            if (time < 1000)
                time = 1000;

            if (interval < 250)
                interval = 250;

            try
            {
                //Array that will hold the settings that we will feed into the
                //underlying socket
                ulong[] vals = new ulong[]
                {
                    //Turn keepalive on
                    time == 0 || interval == 0 ? 0UL : 1UL,

                    //Amount of time without activity before sending a
                    //keepalive message
                    time,

                    //Keep-alive message interval
                    interval
                };

                //Create a bytearray to hold the keepalive settings
                byte[] inOptionValues = new byte[3 * intBytes];
                //Pack the byte array:
                //Iterate through the settings
                for (int i = 0; i < vals.Length; i++)
                {
                    // Each value fills its own 4-byte slot little-endian, keeping only the low 32
                    // bits; 1000 (0x3E8) becomes E8 03 00 00, and values above uint.MaxValue lose
                    // their high bits.
                    inOptionValues[i * intBytes + 3] =
                        (byte)(((vals[i] >> ((intBytes - 1) * bitsInByte)) & 0xff)
                            );
                    inOptionValues[i * intBytes + 2] =
                        (byte)(((vals[i] >> ((intBytes - 2) * bitsInByte)) & 0xff)
                            );
                    inOptionValues[i * intBytes + 1] =
                        (byte)(((vals[i] >> ((intBytes - 3) * bitsInByte)) & 0xff)
                            );
                    inOptionValues[i * intBytes + 0] =
                        (byte)(((vals[i] >> ((intBytes - 4) * bitsInByte)) & 0xff)
                            );
                }
                //Create bytearray to hold the return value
                byte[] outOptionValues = BitConverter.GetBytes(0);

                //Set the keepalive settings on the underlying Socket
                socket.SetSocketOption(
                    SocketOptionLevel.Socket,
                    SocketOptionName.KeepAlive,
                    true);
                // KeepAliveValues takes three 32-bit fields in this order: on/off flag, idle time,
                // probe interval, both in milliseconds.
                socket.IOControl(
                    IOControlCode.KeepAliveValues,
                    inOptionValues,
                    outOptionValues);
            }
            catch (SocketException e)
            {
                // Only SocketException is caught, and the caller is not told of the failure.
                Console.WriteLine(">> Failed to control keepalive option on stream. Error code: {0}, {1}", e.ErrorCode, e);
            }
        }
    }
}
