using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GraphoGame.http;
using UnityEngine;

namespace GraphoGame.connection
{
	/// <summary>
	/// Downloads files one after another with HTTP GET on a background task. A failed file ends the run:
	/// callback(false, downloaded, total); downloadUpdate hears each file's result.
	/// </summary>
	public class AsyncFileDownloader
	{
		public enum ErrorType { throwsException }
		public delegate void DownloadCallback(bool result, int downloaded, int totalCount);

		private readonly BoolDelegate downloadUpdate;

		public AsyncFileDownloader(ErrorType errorType, BoolDelegate downloadUpdate) {
			this.downloadUpdate = downloadUpdate;
		}

		public void DownloadFilesAsync(string baseURL, List<FileDownload> files, DownloadCallback callback) {
			Task.Run(() => {
				int downloaded = 0;
				foreach (var file in files) {
					var request = new HTTPRequest("get", baseURL + file.url, null, "download");
					request.Send(100, false);
					byte[] data = request.exception == null && request.response.status == 200 ? request.response.bytes : null;
					bool ok = data != null && (file.fileSize <= 0 || data.Length == file.fileSize);
					try {
						if (ok) File.WriteAllBytes(file.destinationFilePath, data);
					} catch (IOException e) {
						Debug.LogException(e);
						ok = false;
					}
					downloadUpdate?.Invoke(ok);
					if (!ok) break;
					downloaded++;
				}
				callback(downloaded == files.Count, downloaded, files.Count);
			});
		}
	}
}
