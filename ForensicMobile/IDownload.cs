/*
 * Platform document storage: download location, existence check, download-and-save, and opening a
 * file.
 */
using Forensic.Common;

namespace ForensicMobile
{
	public interface IDownload 
	{
		string GetDownloadLocation ();
		bool FileExists (Documento file);
		int DownloadAndSave (Documento file, out System.Exception error);
		void OpenFile(Documento file);
	}
}
