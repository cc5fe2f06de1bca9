/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace evdaro.NetworkCommunication
{
    public class FTP
    {
        public FTP()
        {
        }
    }
}
