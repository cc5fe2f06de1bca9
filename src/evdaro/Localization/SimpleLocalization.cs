using System.Collections.Generic;
using System.Threading;

namespace evdaro.Localization
{
    /// <summary>
    /// Einfache Localization mithilfe eines arrays / dict
    /// </summary>
    public class SimpleLocalization
    {
        private int pos;
        private Dictionary<string, string[]> map;

        /// <summary>
        /// kostruktor
        /// </summary>
        /// <param name="map">mapping</param>
        public SimpleLocalization(Dictionary<string, string[]> map)
        {
            this.map = map;
            // German UI selects index 1 of each value array; every other language uses index 0.
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
                this.pos = 1;
            else
                this.pos = 0;
        }


        /// <summary>
        /// reads per name
        /// </summary>
        /// <param name="name">name of mapping</param>
        /// <returns></returns>
        public string Read(string name)
        {
            return get(name);
        }

        /// <summary>
        /// Reads per name + formattings
        /// </summary>
        /// <param name="name">name of mapping</param>
        /// <param name="arr">formattings</param>
        /// <returns></returns>
        public string Read(string name, params string[] arr)
        {
            string localization = get(name);

            for (int i = 0; i < arr.Length; i++)
                localization = (localization.Replace("$" + (i + 1).ToString(), arr[i]));

            return localization;
        }

        private string get(string name)
        {
            string[] values;
            // An unknown key returns the name plus " NOT FOUND" instead of throwing.
            if (!map.TryGetValue(name, out values)) return name + " NOT FOUND";
            if (values.Length == 0) return "";
            // A short array falls back to its first entry. With pos 1 and one value, values[0] is
            // returned.
            if (pos > values.Length - 1) return values[0];
            return values[pos];
        }

    }
}
