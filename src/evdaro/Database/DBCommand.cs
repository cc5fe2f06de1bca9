/*
 * Declares callbacks reporting a database command's failure with its exception, or its success
 * with elapsed time, per host.
 */
using System;
using evdaro.Database;
using evdaro.NetworkCommunication;
using evdaro.Logging;

namespace evdaro.Database
{
    public delegate void DBCommandExceptionEventHandler(string host, string command, Exception ex);
    public delegate void DBCommandSuccessEventHandler(string host, string command, TimeSpan time);
}
