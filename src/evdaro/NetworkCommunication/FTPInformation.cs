/*
 * Groups a remote URI, a local file path and the FtpWebRequest used for them.
 */
using System.Net;

namespace evdaro.NetworkCommunication
{
    public struct FTPInformation { public string remoteURI; public string localFile; public FtpWebRequest ftpRequest; }
}
