// The string table that the obfuscated code reads as gb.dic(id): each text is worked out
// from the places that use its id. One block of entries for each part of the code.
using System.Collections.Generic;

internal static class gb
{
    static readonly Dictionary<int, string> table = new Dictionary<int, string>
    {
        // evdaro.Communication: TCP, UDP, serial, packets

        // evdaro.Communication.Wpf strings

        // evdaro.NetworkCommunication: TCPServer, TCPClient, UDP

        // database: DataAbstraction, DataRow, DataConversions, AsyncDatabase, DatabaseProviders

    };

    public static string dic(int id)
    {
        return table[id];
    }
}
