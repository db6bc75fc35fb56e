/*
 * Uploads one local file to a directory on an FTP server using the credentials given at
 * construction. It streams the file into the request and logs the server's status line once the
 * transfer completes.
 */
using System.IO;
using System.Net;

namespace PC8824.Utils
{
    /// <summary>
    /// Uploads a file to the PBX by FTP.
    /// </summary>
    public class FtpUploader
    {
        private readonly string server;
        private readonly string username;
        private readonly string password;

        public FtpUploader(string server, string username, string password)
        {
            this.server = server;
            this.username = username;
            this.password = password;
        }

        public void UploadFile(string localFile, string remoteDirectory)
        {
            string uri = "ftp://" + server + "/" + remoteDirectory.Trim('/') + "/" + Path.GetFileName(localFile);
#pragma warning disable SYSLIB0014 // FtpWebRequest is the framework's FTP client
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
#pragma warning restore SYSLIB0014
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(username, password);
            using (FileStream file = File.OpenRead(localFile))
            using (Stream stream = request.GetRequestStream())
            {
                file.CopyTo(stream);
            }
            // GetResponse runs after the request stream is closed; the upload completes only then,
            // and a rejection by the server surfaces here as a WebException.
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            {
                LogUtils.LogInfo("FTP upload of " + localFile + ": " + response.StatusDescription);
            }
        }
    }
}
