/*
 * Groups FTP server settings, remote Uri, local file and its FtpWebRequest together.
 */
using System;
using System.Net;

namespace evdaro.NetworkCommunication.Ftp
{
    public struct FtpInformation { public FtpSettings ftpServer; public Uri remoteUri; public string localFile; public FtpWebRequest ftpRequest; }
}
