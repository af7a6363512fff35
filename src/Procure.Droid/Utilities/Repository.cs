/*
 * Opens the app's SQLite file in the personal documents folder and makes sure the LoginRequest and
 * NotifInfo tables exist. Dispose closes the connection, so callers wrap a Repository in using.
 * Modify keeps a table at one row by deleting every row of T before inserting obj.
 */
using System;
using System.IO;
using Procure.Requests;
using SQLite;

namespace Procure
{
    public class Repository : IDisposable
    {
        public SQLiteConnection Connection { get; set; }

        public Repository()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            Connection = new SQLiteConnection(System.IO.Path.Combine(path, "approvals.db"));

            Connection.CreateTable<LoginRequest>();
            Connection.CreateTable<NotifInfo>();
        }

        public void Modify<T>(T obj)
        {
            Connection.DeleteAll<T>();
            Connection.InsertOrReplace(obj, typeof(T));

        }
        public void Dispose()
        {
            Connection.Close();
        }
    }
}
