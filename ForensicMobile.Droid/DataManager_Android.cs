/*
 * Stores the app's user record and downloaded-file list in a local SQLite database through
 * sqlite-net. The constructor opens one connection, creates any missing tables and seeds one empty
 * UserData row so GetUserData has a row to return. Every other method reuses that connection.
 * SetUserData and GetUserData write and read that row, while InsertFile, GetFiles and RefillFiles
 * maintain the UserFile table and turn its rows into UIUserFile objects for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System.IO;
using Android.App;
using Forensic.Common;
using Xamarin.Forms;

[assembly: Dependency(typeof(ForensicMobile.Droid.DataManager_Android))]

namespace ForensicMobile.Droid
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class DataManager_Android : IDbManager
    {
        private SQLiteConnection database;

        public DataManager_Android()
        {
            database = GetConnection();
            // An empty column list from GetTableInfo means the table does not exist yet, so
            // creation and the seed insert run only on first start.
            if (database.GetTableInfo(UserData.GetTableName()).Count == 0)
            {
                database.CreateTable<UserData>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
                database.Insert(new UserData());
            }

            if (database.GetTableInfo(UserFile.GetTableName()).Count == 0)
            {
                database.CreateTable<UserFile>();
            }
        }

        private SQLiteConnection GetConnection()
        {
            var sqliteFilename = "forensic.db3";
            string documentsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); // Documents folder
            var path = System.IO.Path.Combine(documentsPath, sqliteFilename);

            // The false argument makes sqlite-net store DateTime values as text rather than ticks,
            // which decides how DataDownload and DataAcquisto are kept on disk.
            return new SQLiteConnection(path,false);
        }

        public void SetUserData(UserData data)
        {
            string sqlQuery = "UPDATE UserData SET ";
            sqlQuery += " Cognome=?,Nome=?,Stato=?,Token=?";
            sqlQuery += " WHERE Id=?";

            // Only the row whose Id matches is changed; with an unknown Id nothing is updated and
            // no error is raised.
            database.Query<UserData>(sqlQuery, data.Cognome, data.Nome, data.Stato, data.Token, data.Id);
        }

        public UserData GetUserData()
        {
            try
            {
                // The highest Id wins, so with only the seeded row present this returns that row;
                // First throws if the table is empty.
                return (from u in database.Table<UserData>()
                        orderby u.Id descending
                        select u).First();
            }
            catch
            {
                throw;
            }
        }

        public IEnumerable<UIUserFile> GetFiles()
        {
            var result = from u in database.Table<UserFile>()
                         orderby u.DataDownload descending
                         select u;

            List<UIUserFile> files = new List<UIUserFile>();

            foreach (var file in result)
            {
                UIUserFile uifile = new UIUserFile { guid = file.guid, FileName = file.FileName, DataAcquisto = file.DataAcquisto, DataDownload = file.DataDownload, Titolo = file.Titolo, Importo = file.Importo };
                files.Add(uifile);
            }

            return files;
        }

        public bool InsertFile(UserFile file)
        {
            bool completed = false;

            try
            {
                // Files are matched by FileName alone: a name seen before only gets a fresh
                // DataDownload, and the other fields of the incoming file are not written.
                var result = database.Find<UserFile>(x => x.FileName.Equals(file.FileName));
                if (result == null)
                {
                    file.DataDownload = DateTime.Now;
                    database.Insert(file);
                }
                else
                {
                    result.DataDownload = DateTime.Now;
                    string sqlQuery = "UPDATE UserFile SET DataDownload=? WHERE FileName= ?";
                    database.Query<UserFile>(sqlQuery, result.DataDownload, result.FileName);
                }
                completed = true;
            }
            catch
            {
                throw;                
            }

            // Failures propagate as exceptions, so a value that is returned is always true.
            return completed;
        }

        public IEnumerable<UIUserFile> RefillFiles(IEnumerable<DocumentoXAccount> list)
        {
            List<UIUserFile> files = new List<UIUserFile>();

            try
            {
                // The wipe and the inserts are separate statements, so an exception mid-loop
                // leaves only the rows inserted before it. Example: documents with Id_Account 0
                // and 5 leave one row, for the second.
                database.DeleteAll<UserFile>();
                foreach (var doc in list)
                {
                    if (doc.Id_Account > 0)
                    {
                        var file = new UserFile(doc);
                        database.Insert(file);
                        UIUserFile uifile = new UIUserFile { Importo = file.Importo, Titolo = file.Titolo, DataAcquisto = file.DataAcquisto, DataDownload = file.DataDownload, FileName = file.FileName };
                        files.Add(uifile);
                    }
                }
                
            }
            catch
            {
                files = null;
                throw;
            }

            return files;
        }
    }
}
