/*
 * Callbacks for upload success or failure, receiving server settings, local file, remote Uri and
 * any exception.
 */
using System;

namespace evdaro.NetworkCommunication.Ftp
{
    #region delegates and interfaces
    public delegate void FtpUploadSuccessEventHandler(FtpSettings ftpServer, string localFile, Uri remoteUri);
    public delegate void FtpUploadExceptionEventHandler(FtpSettings ftpServer, string localFile, Uri remoteUri, Exception ex);
    #endregion
}
