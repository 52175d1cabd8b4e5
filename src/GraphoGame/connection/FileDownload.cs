namespace GraphoGame.connection
{
	public class FileDownload
	{
		public string url;
		public string destinationFilePath;
		public int    fileSize;

		/// <summary>
		/// fileSize, when above 0, must match what was downloaded.
		/// </summary>
		public FileDownload(string url, string destinationFilePath, int fileSize, string md5) {
			this.url                 = url;
			this.destinationFilePath = destinationFilePath;
			this.fileSize            = fileSize;
		}
	}
}
