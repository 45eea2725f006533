/*
 * Stores and reads the local user record and file list, and rebuilds the file list from documents.
 */
using System.Collections.Generic;

namespace Forensic.Common
{
    public interface IDbManager
    {
        void SetUserData(UserData data);
        UserData GetUserData();
		IEnumerable<UIUserFile> GetFiles();
        bool InsertFile(UserFile file);
        IEnumerable<UIUserFile> RefillFiles(IEnumerable<DocumentoXAccount> list);
    }
}
