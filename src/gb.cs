// The string table that the obfuscated code reads as gb.dic(id): each text is worked out
// from the places that use its id. One block of entries for each part of the code.
using System.Collections.Generic;

internal static class gb
{
    static readonly Dictionary<int, string> table = new Dictionary<int, string>
    {
        // QuariRex start clock: acknowledgable packets (property names for PropertyChanged)
        { 34028, "State" }, { 34038, "LineReceived" }, { 33985, "TimestampSent" },

        // evdaro.Communication: TCP, UDP, serial, packets

        // evdaro.Communication.Wpf strings

        // evdaro.NetworkCommunication: TCPServer, TCPClient, UDP
        { 42788, "PONG" },                          // TCPServer2 keep-alive line, answered-for by TCPClient2
        { 42805, "PING" },                          // TCPServerClient2 expects the line TCPClient2 sends
        { 42799, " (" }, { 42807, ")" },            // TCPServerClient.Name: host (port)
        { 42808, "Could not start listening" },     // UDP
        { 42771, "Could not stop listening" },
        { 42983, "Could not resolve host name" },
        { 42944, "Not all bytes sent: " },
        { 42960, "Could not start listening" },     // UDPSocket
        { 42923, "Could not stop listening" },
        { 42943, "Could not resolve host name" },
        { 42904, "Not all bytes sent: " },

        // database: DataAbstraction, DataRow, DataConversions, AsyncDatabase, DatabaseProviders

    };

    public static string dic(int id)
    {
        return table[id];
    }
}
