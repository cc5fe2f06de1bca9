/*
 * Looks up localized text in a database table LNG, reading one column per language (DE or EN) from
 * the row whose Name matches, and fills positional arguments into the result. The constructor
 * resolves the UI and print languages once into those column names; resolving the UI language also
 * sets the thread's UI culture. Each lookup reuses the one DbCommand and opens the connection if
 * it is closed. It closes the connection again afterwards, so the connection is left closed after
 * the first lookup even if the caller opened it.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Threading;

namespace evdaro.Localization
{
    /// <summary>
    /// Class for Localization through a DB. 
    /// </summary>
    public class DBLocalization : Localization
    {
        private DbConnection dbConnection;
        private DbCommand dbCommand;

        private enumLanguage languageUI;
        private enumLanguage languagePrint;
        private string sLanguageUI;
        private string sLanguagePrint;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="dbConn">Connection to the Database, SHOULD be opened before creating an instance</param>
        /// <param name="dbCommand">Command to read out database, if Connection is null it will be automatically set to dbConn</param> 
        /// <param name="languageUI">Language of UI</param>
        /// <param name="languagePrint">Language of print outs</param>
        public DBLocalization(DbConnection dbConn, DbCommand dbCommand, enumLanguage languageUI, enumLanguage languagePrint)
        {
            dbConnection = dbConn;
            this.dbCommand = dbCommand;
            if (dbCommand.Connection == null)
            {
                // Only a command without a connection is bound to dbConn; a command already bound
                // elsewhere keeps its own connection.
                dbCommand.Connection = dbConn;
            }
            this.languageUI = languageUI;
            this.languagePrint = languagePrint;

            // UI must be resolved before print. Example: with UI English and print DefaultWindows
            // on a German system, the UI call sets the thread culture to "en", so the print
            // language then also resolves to English.
            getLang(ref this.languageUI, ref this.sLanguageUI, true);
            getLang(ref this.languagePrint, ref this.sLanguagePrint, false);
        }

        private void getLang(ref enumLanguage language, ref string sLanguage, bool setThreadUI)
        {

            switch (language)
            {
                case enumLanguage.German:
                    if (setThreadUI) Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                    sLanguage = "DE";
                    break;
                case enumLanguage.English:
                    if (setThreadUI) Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    sLanguage = "EN";
                    break;
                // DefaultWindows never changes the thread culture; it only maps the current one,
                // where "de" gives German and every other language gives English.
                case enumLanguage.DefaultWindows:
                    if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
                    {
                        language = enumLanguage.German;
                        sLanguage = "DE";
                        return;
                    }
                    else
                    {
                        language = enumLanguage.English;
                        sLanguage = "EN";
                        return;
                    }
                // Languages without a column here, such as Russian or French, fall back to
                // English.
                default:
                    if (setThreadUI) Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    language = enumLanguage.English;
                    sLanguage = "EN";
                    break;
            }
        }

        /// <summary>
        /// Liest aus Datenbank und return String mit localization
        /// </summary>
        /// <param name="name">Name des Eintrags</param>
        /// <param name="arr">parse parameter array</param>
        /// <returns>localization oder LNGXX</returns>
        public override string GetString(string name, params object[] arr)
        {
            string localization = getString(name, sLanguageUI);

            // string.Format runs before the $n replacement, so a stored text with stray braces
            // throws FormatException when arguments are passed. Example: "$1 of {1}" with ("3",
            // "5") becomes "3 of 5".
            if (arr.Length > 0)
                localization = string.Format(localization, arr);
            for (int i = 0; i < arr.Length; i++)
            {
                localization = (localization.Replace("$" + (i + 1).ToString(), arr[i].ToString()));
            }

            return localization;
        }

        /// <summary>
        /// Liest aus Datenbank und return String mit localization
        /// </summary>
        /// <param name="name">Name des Eintrags</param>
        /// <param name="arr">parse parameter array</param>
        /// <returns>localization oder LNGXX</returns>
        public override string GetStringPrintOuts(string name, params object[] arr)
        {
            string localization = getString(name, sLanguagePrint);

            if (arr.Length > 0)
                localization = string.Format(localization, arr);
            for (int i = 0; i < arr.Length; i++)
            {
                // Print texts use #1, #2 and so on as placeholders, where UI texts use $1, $2.
                localization = (localization.Replace("#" + (i + 1).ToString(), arr[i].ToString()));
            }

            return localization;

        }

        private string getString(string name, string lang)
        {
            // Doubling single quotes keeps the name a valid SQL string literal; a null name
            // becomes an empty literal.
            dbCommand.CommandText = "SELECT " + lang + " FROM LNG WHERE Name = '" + (name ?? "").Replace("'", "''") + "'";

            if (dbConnection.State == System.Data.ConnectionState.Closed)
                dbConnection.Open();

            object ret = dbCommand.ExecuteScalar();

            // A null scalar means no row has that name, so the caller gets the name followed by "
            // NOT FOUND".
            if (ret == null)
            {
                dbConnection.Close();
                return name + " NOT FOUND";
            }

            if (ret is DBNull || (string)ret == "")
            {
                ret = dbCommand.ExecuteScalar();
                dbConnection.Close();
                if (ret is DBNull)
                    return "";
                else return (string)ret;
            }

            dbConnection.Close();
            return (string)ret;
        }

    }
}
