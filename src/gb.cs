// The string table that the code reads as gb.dic(id). One block of entries for each part of the code.
using System.Collections.Generic;

/// <summary>
/// The string table is read by number through dic. Several ids hold the same text, such as " ("
/// under 60337 and 42799. Each id is a separate key, so changing one entry's text affects only
/// callers of that id.
/// </summary>
internal static class gb
{
    /// <summary>
    /// This is filled by a collection initializer, which calls Add. A repeated id throws
    /// ArgumentException while the class initializes, and every later gb.dic call then fails with
    /// TypeInitializationException. A new entry needs an id that is not already in use.
    /// </summary>
    static readonly Dictionary<int, string> table = new Dictionary<int, string>
    {
        // QuariRex start clock: acknowledgable packets (property names for PropertyChanged)
        { 34028, "State" }, { 34038, "LineReceived" }, { 33985, "TimestampSent" },

        // evdaro.Communication: TCP, UDP, serial, packets
        { 60201, "Error on receiving: " },          // UdpReceive: receive, connect, close errors (as UdpSend words them)
        { 60160, "Error on Connecting: " },
        { 60174, "Error during closing: " },
        { 60402, "COM1" },                          // SerialPort: default port name
        { 60404, "The port is closed." },           // read error of a closed port: not reported
        { 60361, "Error while reading: " },
        { 60379, "Serialization error while writing: " }, { 60340, "I/O error while writing: " },
        { 60293, "Error while writing, " }, { 60306, ": " }, { 60337, " (" }, { 60342, ")" },
        { 60310, " read" }, { 60007, " write" },   // thread names: port name + ...
        { 60019, "Error on connecting: " },
        { 60025, "Error on closing: " },
        { 59991, "Error on stopping the threads: " },

        // evdaro.Communication.Wpf strings
        { 54884, "evdaro.Communication.Wpf.GlobalResources.Strings" },   // Strings.ResourceManager base name
        // the Strings properties read the key of their own name
        { 54856, "AppendLineEnds" }, { 54873, "Baudrate" }, { 54816, "BroadcastAllNicsSeperately" }, { 54845, "BroadcastClient" },
        { 54797, "BroadcastClientSettings" }, { 55013, "BroadcastServer" }, { 55029, "BroadcastServerSettings" }, { 54989, "BroadcastSettings" },
        { 54947, "Connect" }, { 54955, "Databits" }, { 54962, "Description" }, { 54974, "DeviceType" },
        { 54923, "Disconnect" }, { 54928, "Enabled" }, { 54936, "Encoding" }, { 54631, "EnhancedSettings" },
        { 54646, "Even" }, { 54649, "GeneralSettings" }, { 54601, "KeepAliveFailureInterval" }, { 54560, "KeepAliveInterval" },
        { 54582, "Layer" }, { 54584, "LineBeginDelimiter" }, { 54541, "LineEndDelimiter" }, { 54556, "LocalPort" },
        { 54762, "Mark" }, { 54765, "None" }, { 54768, "Odd" }, { 54772, "One" },
        { 54776, "OnePointFive" }, { 54731, "OtherSettings" }, { 54741, "Parity" }, { 54750, "Port" },
        { 54689, "RemoteHost" }, { 54702, "RemoteHostOnly" }, { 54719, "RemotePort" }, { 54660, "RequestToSend" },
        { 54678, "RequestToSendXOnXOff" }, { 54377, "Serial" }, { 54386, "SerializationMode" }, { 54336, "SerialSettings" },
        { 54353, "Settings" }, { 54360, "Space" }, { 54306, "Startbits" }, { 54312, "Stopbits" },
        { 54327, "TcpClient" }, { 54333, "TcpClientSettings" }, { 54291, "TcpServer" }, { 54297, "TcpServerSettings" },
        { 54511, "TcpSettings" }, { 54523, "Two" }, { 54527, "Type" }, { 54466, "UdpReceiver" },
        { 54478, "UdpReceiveSettings" }, { 54435, "UdpSender" }, { 54441, "UdpSendSettings" }, { 54457, "UdpSettings" },
        { 54405, "UseHardwareHandshakeWhenNone" }, { 60256, "UseHardwareHandshakeWhenNoneDescription" }, { 60232, "UseStreamSerialization" }, { 60193, "XOnXOff" },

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
        { 48868, "" },
        { 48193, "NULL" },
        { 47303, "localhost" },
        { 47309, "root" },
        { 47312, ": " }, { 47316, ", user " }, { 47324, ", password " }, { 47269, ", timeout " }, { 47282, "s" },
        { 47134, "(inactive) " }, { 47338, ", database " }, { 47343, ", compress " }, { 47355, ", active " }, { 47297, "" },
        { 49128, "MOD" }, { 49130, "%" }, { 49132, "?" },
        { 49138, "bit" }, { 49142, "tinyint(1)" },
        { 49091, "ntext" }, { 49093, "text" },
        { 49096, "numeric(18,4)" }, { 49106, "decimal(18,4)" },
        { 49116, "datetime" }, { 49067, "DATETIME" },
        { 49033, "COUNTER" }, { 49070, "IDENTITY(1,1)" }, { 49080, "AUTO_INCREMENT" },
        { 48731, "COUNTER PRIMARY KEY" }, { 49040, "INT IDENTITY(1,1) PRIMARY KEY" }, { 48758, "INT AUTO_INCREMENT PRIMARY KEY" },
        { 48683, "FIX(" }, { 48686, ")" }, { 48684, "TRUNCATE(" }, { 48698, ",0)" },
        { 48701, "SELECT TABLE_SCHEMA FROM information_schema.TABLES WHERE TABLE_NAME='" }, { 48847, "'" },
        { 48810, "SELECT name FROM master..sysdatabases" },
        { 48793, "USE [" }, { 48796, "]" },
        { 48482, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='" }, { 48416, "'" },
        { 48421, "Server=" }, { 48429, ";" }, { 48435, "Database=" }, { 48441, "User ID=" }, { 48384, ";Password=" },
        { 48397, "Server=" }, { 48405, ";Database=" }, { 48610, ";User ID=" }, { 48616, ";Password=" }, { 48629, ";" },
        { 48635, "Compress=true;" }, { 48589, "Connection Timeout=" },
        { 48548, "System.Data.SqlClient" }, { 48574, "System.Data.OleDb" }, { 48524, "MySql.Data.MySqlClient" }, { 48229, "System.Data.SqlServerCe.4.0" },
        { 47259, "The database providers could not be read: " }, { 48968, "Database providers" },
        { 48978, "dataGridView" }, { 48988, "$this" }, { 48934, "DatabaseProviders" },
        { 48948, ", " }, { 48952, "AsyncMultipleDatabase " }, { 48911, ";" }, { 48909, "START TRANSACTION;" }, { 49122, ";COMMIT;" },

    };

    /// <summary>
    /// An unknown id throws KeyNotFoundException; there is no fallback text. The table is only read
    /// after initialization, so concurrent calls need no lock.
    /// </summary>
    public static string dic(int id)
    {
        return table[id];
    }
}
