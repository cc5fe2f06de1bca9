/*
 * Holds the connection settings that AsyncDatabase reads. DatabaseSettingsBasic keeps host, user,
 * password, timeout, description and schema, and DatabaseSettingsAsync adds the database name, a
 * CompressSql flag and the Active switch that the queues and workers check. Both are marked
 * Serializable and carry a TypeConverter attribute.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Windows;
using evdaro.Settings;

namespace evdaro.Database
{
    [TypeConverter(typeof(ExpandableConverter<DatabaseSettingsBasic>))]
    [Serializable]
    public class DatabaseSettingsBasic
    {
        /// <summary>
        /// Host, user and password start from gb.dic lookups with fixed keys, and user and password
        /// use the same key.
        /// </summary>
        private string host = gb.dic(47303);

        private string user = gb.dic(47309);

        private string password = gb.dic(47309);

        /// <summary>
        /// Defaults to 5 and is stored as given with no range check.
        /// </summary>
        private int timeout = 5;

        private string description = "";

        public string Schema { get; set; }

        public string Host
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }

        public string User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
            }
        }
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public DatabaseSettingsBasic()
        {
            // Schema starts as an empty string rather than null.
            Schema = "";
        }

        public override string ToString()
        {
            // The description and the text after it are added only when description is non-empty;
            // host, user and timeout always follow with gb.dic texts between them, and the
            // password is never included.
            return (description != "" ? description + gb.dic(47312) : "") + host + gb.dic(47316) + user + gb.dic(47269) + timeout.ToString() + gb.dic(47282);
        }
    }

    [TypeConverter(typeof(ExpandableConverter<DatabaseSettingsBasic>))]
    [Serializable]
    public class DatabaseSettingsAsync : DatabaseSettingsBasic
    {
        private string database = "";

        private bool compressSql = true;

        /// <summary>
        /// Starts true, so new settings are live at once; while false, AsyncDatabase ignores new
        /// work and its workers pause.
        /// </summary>
        private bool active = true;

        public string Database
        {
            get
            {
                return database;
            }
            set
            {
                database = value;
            }
        }

        public bool CompressSql
        {
            get
            {
                return compressSql;
            }
            set
            {
                compressSql = value;
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

        public DatabaseSettingsAsync()
        {
        }

        public override string ToString()
        {
            // An extra gb.dic text is placed in front only when inactive; database, CompressSql
            // and Active are then appended to the base text.
            return (Active ? "" : gb.dic(47134)) + base.ToString() + gb.dic(47338) + database + gb.dic(47343) + compressSql.ToString() + gb.dic(47355) + active.ToString() + gb.dic(47297);
        }
    }
}
