using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace evdaro.Licensing
{
    /// <summary>
    /// besitzt read and write fuer encrypted xml dateien
    /// </summary>
    public class License
    {
        /// <summary>
        /// Liest license datei aus
        /// </summary>
        /// <param name="filename">dateiname</param>
        /// <param name="password">passwort</param>
        /// <returns>decrytepted xml</returns>
        public static string Read(string filename, string password)
        {
            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);


            // Create a new DES crypto provider
            var cryptoProvider = new DESCryptoServiceProvider();
            // Key and IV are both the ASCII bytes of the password. DES needs exactly 8 bytes, so
            // any other length makes these setters throw.
            cryptoProvider.Key = Encoding.ASCII.GetBytes(password);
            cryptoProvider.IV = Encoding.ASCII.GetBytes(password);

            // This must use the same password as Write. A different one usually fails on the
            // padding of the last block during ReadToEnd.
            StreamReader myStreamReader = new StreamReader(new CryptoStream(fileStream, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Read));
            string returnString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            fileStream.Close();
            return returnString;
        }

        /// <summary>
        /// Schreibt Lizenz Datei
        /// </summary>
        /// <param name="filename">dateiname</param>
        /// <param name="password">passwort</param>
        /// <param name="data">decrypted xml - data</param>
        public static void Write(string filename, string password, string data)
        {
            FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);

            // Create a new DES crypto provider
            var cryptoProvider = new DESCryptoServiceProvider();
            cryptoProvider.Key = Encoding.ASCII.GetBytes(password);
            cryptoProvider.IV = Encoding.ASCII.GetBytes(password);

            // Use the crypto provider to create a new encryptor
            CryptoStream encryptor = new CryptoStream(fileStream, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write);

            // Write the encrypted text to disk
            byte[] b = System.Text.Encoding.ASCII.GetBytes(data);
            encryptor.Write(b, 0, b.Length);
            // Closing the CryptoStream writes the final padded block, so it must come before the
            // file is closed.
            encryptor.Close();
            fileStream.Close();
        }
    }
}
