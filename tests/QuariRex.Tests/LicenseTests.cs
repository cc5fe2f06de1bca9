using System.IO;
using System.Security.Cryptography;
using evdaro.Licensing;
using Xunit;

namespace QuariRex.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void LicenseReadsBackWithSamePasswordOnly()
        {
            var file = Path.GetTempFileName();
            License.Write(file, "pw345678", "<license>a longer text written first</license>");
            License.Write(file, "pw345678", "<license>short</license>");
            Assert.Equal("<license>short</license>", License.Read(file, "pw345678"));

            string wrong = null;
            try { wrong = License.Read(file, "other678"); } catch (CryptographicException) { }
            Assert.NotEqual("<license>short</license>", wrong);
            File.Delete(file);
        }
    }
}
