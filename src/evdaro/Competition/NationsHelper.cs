/*
 * Holds a fixed table that maps two-letter nation codes to three-letter codes. The table is filled
 * once by the static constructor. The only public method, FromIocToIso, looks the table up in
 * reverse: it scans the values for a three-letter code and returns its two-letter key. Input that
 * matches no value is returned unchanged, so callers always get a string to show or store. To
 * support another nation, add one more pair to the constructor.
 */
using System;
using System.Collections.Generic;

namespace evdaro.Competition
{
    public class NationsHelper
    {
        /// <summary>
        /// The keys are two-letter codes and the values are three-letter codes. Lookups go by
        /// value, so a value should appear only once for the reverse lookup to be unambiguous.
        /// </summary>
        private static Dictionary<string, string> _isoIocList;

        /// <summary>
        /// Runs once, before the first use of the type. Dictionary.Add throws on a key that is
        /// already present, so adding a duplicate key makes the type fail to initialise on first
        /// use.
        /// </summary>
        static NationsHelper()
        {
            _isoIocList = new Dictionary<string, string>();
            _isoIocList.Add("FI", "FIN");
            _isoIocList.Add("CN", "CHN");
            _isoIocList.Add("HR", "CRO");
            _isoIocList.Add("DK", "DEN");
            _isoIocList.Add("NL", "NED");
            _isoIocList.Add("GB", "GBR");
            _isoIocList.Add("US", "USA");
            _isoIocList.Add("CA", "CAN");
            _isoIocList.Add("JP", "JPN");
            _isoIocList.Add("AU", "AUS");
            _isoIocList.Add("NZ", "NZL");
            _isoIocList.Add("BE", "BEL");
            _isoIocList.Add("HU", "HUN");
            _isoIocList.Add("IE", "IRL");
            _isoIocList.Add("IT", "ITA");
            _isoIocList.Add("ES", "ESP");
            _isoIocList.Add("MX", "MEX");
            _isoIocList.Add("BR", "BRA");
            _isoIocList.Add("ZA", "RSA");
            _isoIocList.Add("CH", "SUI");
            _isoIocList.Add("PL", "POL");
            _isoIocList.Add("RU", "RUS");
            _isoIocList.Add("EG", "EGY");
            _isoIocList.Add("CZ", "CZE");
            _isoIocList.Add("SK", "SVK");
            _isoIocList.Add("TR", "TUR");
            _isoIocList.Add("FR", "FRA");
            _isoIocList.Add("AL", "ALB");
            _isoIocList.Add("DZ", "ALG");
            _isoIocList.Add("AD", "AND");
            _isoIocList.Add("AT", "AUT");
            _isoIocList.Add("AZ", "AZE");
            _isoIocList.Add("BH", "BRN");
            _isoIocList.Add("BB", "BAR");
            _isoIocList.Add("BY", "BLR");
            _isoIocList.Add("BZ", "BIZ");
            _isoIocList.Add("BJ", "BEN");
            _isoIocList.Add("BT", "BHU");
            _isoIocList.Add("BO", "BOL");
            _isoIocList.Add("BW", "BOT");
            _isoIocList.Add("BG", "BUL");
            _isoIocList.Add("BF", "BUR");
            _isoIocList.Add("BI", "BDI");
            _isoIocList.Add("KH", "CAM");
            _isoIocList.Add("CM", "CMR");
            _isoIocList.Add("TD", "CHA");
            _isoIocList.Add("CL", "CHI");
            _isoIocList.Add("CO", "COL");
            _isoIocList.Add("KM", "COM");
            _isoIocList.Add("CG", "CGO");
            _isoIocList.Add("CR", "CRC");
            // Many three-letter codes cannot be derived from the two-letter ones (this pair, or
            // "CH" to "SUI"), which is why each pair is listed by hand.
            _isoIocList.Add("DE", "GER");
            _isoIocList.Add("DJ", "DJI");
            _isoIocList.Add("DM", "DMA");
            _isoIocList.Add("DO", "DOM");
            _isoIocList.Add("EC", "ECU");
            _isoIocList.Add("SV", "ESA");
            _isoIocList.Add("GQ", "GEQ");
            _isoIocList.Add("ER", "ERI");
            _isoIocList.Add("EE", "EST");
            _isoIocList.Add("ET", "ETH");
            _isoIocList.Add("TB", "TBN");
            _isoIocList.Add("FJ", "FIJ");
            _isoIocList.Add("GA", "GAB");
            _isoIocList.Add("GM", "GAM");
            _isoIocList.Add("GE", "GEO");
            _isoIocList.Add("GH", "GHA");
            _isoIocList.Add("GR", "GRE");
            _isoIocList.Add("GD", "GRN");
            _isoIocList.Add("GW", "GBS");
            _isoIocList.Add("GT", "GUA");
            _isoIocList.Add("GY", "GUY");
            _isoIocList.Add("HN", "HON");
            _isoIocList.Add("IS", "ISL");
            _isoIocList.Add("IN", "IND");
            _isoIocList.Add("ID", "INA");
            _isoIocList.Add("IR", "IRI");
            _isoIocList.Add("IQ", "IRQ");
            _isoIocList.Add("IL", "ISR");
            _isoIocList.Add("CI", "CIV");
            _isoIocList.Add("JM", "JAM");
            _isoIocList.Add("JO", "JOR");
            _isoIocList.Add("KZ", "KAZ");
            _isoIocList.Add("KE", "KEN");
            _isoIocList.Add("KI", "KIR");
            _isoIocList.Add("KW", "KUW");
        }

        /// <summary>
        /// The lookup is a linear scan over every entry, because the dictionary is keyed by the
        /// other code.
        /// </summary>
        static public string FromIocToIso(string iocNation)
        {
            foreach (KeyValuePair<string, string> pair in _isoIocList)
            {
                // The comparison ignores case under the current culture, so "gbr" matches "GBR"
                // and returns "GB". A null argument never matches, because Equals with a null
                // string returns false.
                if (pair.Value.Equals(iocNation, StringComparison.CurrentCultureIgnoreCase))
                    return pair.Key;
            }
            // Unknown input is returned as given. For example, "XYZ" stays "XYZ", a two-letter
            // code such as "GB" passes through unchanged, and null comes back as null.
            return iocNation;
        }
    }
}
