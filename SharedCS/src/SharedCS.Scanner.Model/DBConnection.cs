using System.Data.SQLite;

namespace SharedCS.Scanner.Model
{
    /// <summary>
    /// An open connection to the run database, and the lock that every user of it takes.
    /// </summary>
    public class DBConnection
    {
        public DBConnection(SQLiteConnection connection)
        {
            Connection = connection;
        }

        public SQLiteConnection Connection { get; }
        public object LockObj { get; } = new object();
    }
}
