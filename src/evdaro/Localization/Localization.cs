namespace evdaro.Localization
{
    /// <summary> Abstrakte Klasse zur Unterstützung von Spracherkennung </summary>
    public abstract class Localization
    {
        /// <summary> untersützte Languages </summary>
        public enum enumLanguage
        {
            /// <summary> Systeminterne Languages </summary>
            DefaultWindows = 0,
            /// <summary> Englisch </summary>
            English = 1,
            /// <summary> Deutsch </summary>
            German = 2,
            /// <summary> Russisch </summary>
            Russian = 3,
            /// <summary> Norwegisch </summary>
            Norwegian = 4,
            /// <summary> Italienisch </summary>
            Italian = 5,
            /// <summary> Französisch </summary>
            French = 6,
            /// <summary> Spanisch </summary>
            Spanish = 7
        }


        /// <summary> Get String </summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="arr">string.Format parameters</param>
        /// <returns>Localization</returns>
        public abstract string GetString(string name, params object[] arr);

        /// <summary> Get String </summary>
        /// <param name="name">Name to find Localization</param>
        /// <returns>Localization</returns>
        public string GetString(string name) { return GetString(name, new object[0]); }

        /// <summary> Get String </summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="param">parsed string</param>
        /// <returns>Localization</returns>
        public string GetString(string name, string param) { return GetString(name, new object[] { param }); }


        /// <summary> Get StringsPrintOuts </summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="param">parse parameter array</param>
        /// <returns></returns>
        public abstract string GetStringPrintOuts(string name, params object[] param);

        /// <summary> Get StringsPrintOuts </summary>
        /// <param name="name">Name to find Localization</param>
        /// <returns></returns>
        public string GetStringPrintOuts(string name) { return GetStringPrintOuts(name, new object[0]); }

        /// <summary> Get StringsPrintOuts </summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="param">parsed string</param>
        /// <returns></returns>
        public string GetStringPrintOuts(string name, string param) { return GetStringPrintOuts(name, new object[] { param }); }

        /// <summary> Returns GetString </summary>
        /// <param name="name">Name to find Localization</param>
        /// <returns>Localization</returns>
        public string this[string name] { get { return GetString(name, new object[0]); } }


        /// <summary> Returns GetString </summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="param">parsed string</param>
        /// <returns>Localization</returns>
        public string this[string name, object param] { get { return GetString(name, new object[] { param }); } }

        /// <summary> Returns GetString </summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="arr">parse parameter array</param>
        /// <returns>Localization</returns>
        public string this[string name, params object[] arr] { get { return GetString(name, arr); } }

        /// <summary> parse string, same method as default</summary>
        /// <param name="str">to be parsed string</param>
        /// <param name="arr">parsing parameter</param>
        /// <returns></returns>
        public static string ParseString(string str, params object[] arr) { return str.Localize(arr); }

    }
}
