/*
 * Uploads local files to one or more FTP servers in two ways. AsyncFtp starts a background thread
 * when it is constructed. Enqueue adds file names under a lock on the instance, and the worker
 * takes them out again under the same lock. For each file it uploads to every host in list order
 * and raises FileUploaded or FileNotUploaded once per host, passing the call through the
 * ISynchronizeInvoke when the caller is on another thread. Ftp starts one asynchronous request per
 * server and file pair, and its callback reports each result through the form's Invoke.
 * FtpSettings turns host, credentials, directory and a remote name into the ftp URI that both
 * classes use.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace evdaro.NetworkCommunication.Ftp
{
	/// <summary>
	/// Summary description for Ftp.
	/// </summary>
	public class AsyncFtp
	{
		/// <summary>
		/// moreFilesinQueue is true only when other file names are still waiting, read just after
		/// this host's upload; remaining hosts for the current file are not counted.
		/// </summary>
		public delegate void FileUploadedEventHandler(FtpSettings host, string localFilename, bool moreFilesinQueue);
		public delegate void FileNotUploadedEventHandler(FtpSettings host, string localFilename, Exception ex);

		/// <summary>
		/// The worker starts at once, so a file enqueued right after construction is uploaded to
		/// the hosts in the list passed here.
		/// </summary>
		public AsyncFtp(ISynchronizeInvoke invoke, IList<FtpSettings> hosts)
		{
			synchronizationObject = invoke;
			this.hosts = hosts;

			workerThread = new Thread(new ThreadStart(run));
			workerThread.Name = "Ftp upload worker thread";
			workerThread.IsBackground = true;
			workerThread.Start();
		}

		/// <summary>
		/// Close aborts the worker, which leaves run through its ThreadAbortException handlers;
		/// names still queued are never uploaded, and a second call does nothing.
		/// </summary>
		public void Close()
		{
			if (workerThread == null)
				return;

			workerThread.Abort();

			workerThread = null;
		}

		/// <summary>
		/// Locks on this, the same object run locks on to dequeue, so names added from any thread
		/// keep their order.
		/// </summary>
		public void Enqueue(string localFilename)
		{
			lock (this)
			{
				queue.Enqueue(localFilename);
			}
		}

		// Dies ist die Methode, die im Workerthread ausgeführt wird
		private void run()
		{
			try
			{
				// Polls the queue, sleeping 1 ms per pass, until the thread is aborted.
				while (true)
				{
					if (queue.Count > 0)
					{
						// das nächste Objekt aus der Schlange holen
						//
						string localFilename;
						lock (this)
						{
							localFilename = queue.Dequeue();
						}

						// Datei zu jedem FTP Server übertragen
						//
						foreach (FtpSettings host in hosts)
						{
							// A failure on one host is reported and the loop goes on to the next
							// host; the file is not queued again for the host that failed.
							try
							{
								UploadFile(localFilename, host);
								OnFileUploaded(host, localFilename, queue.Count > 0);
							}
							catch (ThreadAbortException)
							{
								// An abort during an upload ends the worker at once, and no event
								// is raised for that host.
								return;
							}
							catch (Exception ex)
							{
								OnFileNotUploaded(host, localFilename, ex);
							}
						}
					}

					Thread.Sleep(1);
				}
			}
			catch (ThreadAbortException)
			{}
		}

		/// <summary>
		/// Überträgt die Datei an den Server.
		/// </summary>
		/// <param name="localFilename">der zu übertragende lokale Dateiname</param>
		/// <param name="host">die Angaben für den FTP Server</param>
		public void UploadFile(string localFilename, FtpSettings host)
		{
			// Only the file name part of the local path is sent, so C:\out\a.txt is stored as
			// a.txt in the host's directory.
			FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(host.GetUri(Path.GetFileName(localFilename)));

			// binary upload
			ftpRequest.UseBinary = true;
			ftpRequest.KeepAlive = false;
			// UsePassive false selects active mode, so the server opens the data connection back
			// to this machine.
			ftpRequest.UsePassive = false;

			ftpRequest.Method = System.Net.WebRequestMethods.Ftp.UploadFile;

			// write the stream
			Stream s = ftpRequest.GetRequestStream();						// kritisch 1
			// Reads the whole file into memory before writing it to the request stream.
			byte[] bytes = File.ReadAllBytes(localFilename);
			s.Write(bytes, 0, bytes.Length);								// kritisch 2
			s.Close();
		}

		// -------------------------------------------------------------------------------------------------------------
		#region Benachrichtigungen

		public event FileUploadedEventHandler FileUploaded;
		public void OnFileUploaded(FtpSettings host, string localFilename, bool moreFilesInQueue)
		{
			if (FileUploaded != null)
			{
				// When raised from the worker thread, Invoke runs the handlers on the
				// synchronizing object's thread and waits for them, which pauses the upload loop
				// until they finish.
				if (synchronizationObject.InvokeRequired)
					synchronizationObject.Invoke(FileUploaded, new object[] { host, localFilename, moreFilesInQueue });
				else
					FileUploaded(host, localFilename, moreFilesInQueue);
			}
		}

		public event FileNotUploadedEventHandler FileNotUploaded;
		public void OnFileNotUploaded(FtpSettings host, string localFilename, Exception ex)
		{
			if (FileNotUploaded != null)
			{
				if (synchronizationObject.InvokeRequired)
					synchronizationObject.Invoke(FileNotUploaded, new object[] { host, localFilename, ex });
				else
					FileNotUploaded(host, localFilename, ex);
			}
		}

		#endregion
		// -------------------------------------------------------------------------------------------------------------

		// -------------------------------------------------------------------------------------------------------------
		#region FTP transfer - Thread

		ISynchronizeInvoke synchronizationObject;
		IList<FtpSettings> hosts;
		Queue<string> queue = new Queue<string>();
		Thread workerThread;

		#endregion
		// -------------------------------------------------------------------------------------------------------------
	}

	/// <summary>
	/// Summary description for Ftp.
	/// </summary>
	public class Ftp
	{
		public event FtpUploadExceptionEventHandler FtpUploadException;
		public event FtpUploadSuccessEventHandler FtpUploadSuccess;

		public Ftp(System.Windows.Forms.Form frm, FtpSettings[] ftpServers)
		{
			m_ftpServers = ftpServers;
			m_frm = frm;
		}

		/// <summary>
		/// remoteNames[i] is the remote name for files[i], so remoteNames must be at least as long
		/// as files; the method returns before any transfer ends, and results arrive through the
		/// events in any order.
		/// </summary>
		public void Upload(string[] files, string[] remoteNames)
		{
			foreach(var ftpServer in m_ftpServers)
			{
				for(int i=0; i<files.Length; i++)
				{
					var remoteUri = ftpServer.GetUri(remoteNames[i]);

					var ftpRequest = (FtpWebRequest)WebRequest.Create(remoteUri);
					ftpRequest.UseBinary = true;
					ftpRequest.KeepAlive = false;
					ftpRequest.UsePassive = false;

					FtpInformation ftpData = new FtpInformation();
					ftpData.localFile = files[i];
					ftpData.ftpServer = ftpServer;
					ftpData.remoteUri = remoteUri;
					ftpData.ftpRequest = ftpRequest;

					ftpRequest.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
					// The FtpInformation object travels as the async state, so StartUpload knows
					// which file, server and URI the callback belongs to.
					ftpRequest.BeginGetRequestStream(new AsyncCallback(StartUpload), ftpData);
				}
			}
		}

		private void StartUpload(IAsyncResult asyncResult)
		{
			FtpInformation ftpData = (FtpInformation)asyncResult.AsyncState;

			Stream s;
			
			try
			{
				// Runs in the callback thread; an exception from here to the response lands in the
				// catch and is reported as FtpUploadException.
				s = ftpData.ftpRequest.EndGetRequestStream(asyncResult);

				FileStream fs1 = new FileStream(ftpData.localFile, FileMode.Open);
				byte[] bytefile = new byte[fs1.Length];
				fs1.Read(bytefile, 0, bytefile.Length);
				fs1.Close();

				s.Write(bytefile, 0, bytefile.Length);
				s.Close();

				// The transfer is confirmed only once the response is received, so a server
				// rejection after the data was written is still reported as an exception.
				FtpWebResponse response = (FtpWebResponse)ftpData.ftpRequest.GetResponse();
				response.Close();
			}
			catch (Exception e)
			{
				// If the form has no window handle, neither event is raised and the result is
				// dropped.
				if (m_frm.IsHandleCreated && FtpUploadException != null)
					m_frm.Invoke(this.FtpUploadException, new object[] {ftpData.ftpServer, ftpData.localFile, ftpData.remoteUri, e});
				return;
			}

			if (m_frm.IsHandleCreated && FtpUploadSuccess != null)
				m_frm.Invoke(this.FtpUploadSuccess, new object[] {ftpData.ftpServer, ftpData.localFile, ftpData.remoteUri});
		}




		// -------------------------------------------------------------------------------------------------------------
		#region Members

		private FtpSettings[] m_ftpServers;
		private System.Windows.Forms.Form m_frm;

		#endregion
		// -------------------------------------------------------------------------------------------------------------

    }

    [Serializable]
    public class FtpSettings
    {
        public FtpSettings()
        {
        }

        public string Host
        {
            get { return host; }
            set { host = value;}
        }
        public string User
        {
            get { return user; }
            set { user = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        public string Directory
        {
            get { return directory; }
            set { directory = value; }
        }

		public Uri GetUri(string remoteFilename)
		{
			UriBuilder b = new UriBuilder("ftp", host);
			b.Password = password;
			b.UserName = user;
			// With an empty directory the path is just the remote file name.
			b.Path = Path.Combine(directory, remoteFilename);

			return b.Uri;
		}

		/// <summary>
		/// Leaves out the password and directory and shows only host and user.
		/// </summary>
		public override string ToString()
		{
			return host + ", " + user;
		}

		/// <summary>
		/// Public fields back the properties above, so setting either one changes the same value.
		/// </summary>
		public string host = String.Empty;
		public string user = String.Empty;
		public string password = String.Empty;
		public string directory = String.Empty;
    }
}
