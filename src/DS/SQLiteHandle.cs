/*
 * Gives access to a single shared handle on a SQLite file, and creates six tables the first time
 * the handle is requested. executeQuery, executeNonQuery and clear share one connection. Each of
 * them takes a static lock, opens the connection, runs its statement and closes it again. The
 * OtherConn variants open a fresh connection on every call and take no lock. Exceptions thrown by
 * a command are written to the console. The caller then gets an empty table or false instead of an
 * exception.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Data;
using System.Linq.Expressions;

namespace DS
{
    class SQLiteHandle
    {
        /// <summary>
        /// Holds the single shared instance. It is created on the first read of Instance and never
        /// replaced.
        /// </summary>
        private static SQLiteHandle _instance;
        private static object locker = new object();
        /// <summary>
        /// Guards both the creation of the instance and every use of the shared conn, so only one
        /// thread at a time runs a statement on it.
        /// </summary>
        private static object locker_sql = new object();
        /// <summary>
        /// The database file sits in the application base directory. SQLite creates it on first
        /// open if it does not exist.
        /// </summary>
        private String path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "database.db");
        private SQLiteConnection conn;
        private string connStr = string.Empty;
        public static SQLiteHandle Instance
        {
            get
            {
                // The lock is taken on every read, not only the first. Monitor locks are
                // reentrant, so the executeNonQuery call below can take locker_sql again on the
                // same thread without deadlocking.
                lock (locker_sql)
                {
                    if (_instance == null)
                    {
                        _instance = new SQLiteHandle();
                        //初始化数据库
                        string sql = @"
CREATE TABLE IF NOT EXISTS VISITOR(
MD5 VARCHAR(32),VISITTIME TEXT,VISITTIMESTAMP VARCHAR(13), PRESEKEYWORD VARCHAR(30), SRCGRPNAME VARCHAR(20),
TITLE VARCHAR(50), ITEMID VARCHAR(15), CITYNAME VARCHAR(20), OID INTEGER, WANGWANG VARCHAR(15), IP VARCHAR(15),
DEVICE INTEGER,PICTURL VARCHAR(80),RESERVEPRICE REAL, STATUS VARCHAR(1), CREATETIME DATETIME DEFAULT(DATETIME('NOW', 'LOCALTIME')),PRIMARY KEY (MD5));

CREATE TABLE IF NOT EXISTS LOG(
LOGTYPE VARCHAR(10), LOGLEV INTEGER, MSG VARCHAR(50), OCCURTIME DATETIME, 
CREATETIME DATETIME DEFAULT(DATETIME('NOW', 'LOCALTIME')));

CREATE TABLE IF NOT EXISTS USER(
USERNAME VARCHAR(25) PRIMARY KEY, PASSWORD VARCHAR(25), USERINFO VARCHAR(20));

CREATE TABLE IF NOT EXISTS WINDOWINITINFO(
REFRESHSTYLE INTEGER, REFRESHRATE INTEGER, ISAUTOWORK BOOL);
Create table if not exists Baseinfo(baseid varchar(10) primary key, basename varchar(20), content varchar(20));
Create table if not exists Illegaltrade(wangwang varchar(50), orderid varchar(20) primary key,type varchar(15), status varchar(1) default('1'))";
                        // The whole schema script runs as one command in one transaction. Its bool
                        // result is ignored, so the instance is returned even if table creation
                        // failed.
                        _instance.executeNonQuery(sql);
                    }
                    return _instance;
                }
            }
        }

        public void addColumn()
        {
            DataTable dt = _instance.executeQuery("PRAGMA table_info(Illegaltrade)");

            if (dt?.Rows?.Count > 0)
            {
                var result = dt.Select("name = 'status'");
                if (result == null || result.Length < 1)
                {
                    _instance.executeNonQuery("Alter table Illegaltrade add status varchar(1) default('1')");
                }
            }

        }


        //构造函数
        private SQLiteHandle()
        {
            //将数据存放到指定的文件夹
            connStr = "Data Source=" + path + ";Pooling=True;Max Pool Size=10;" +  "Password=YOUR_DB_PASSWORD";
            // The connection is created unopened, and each operation opens and closes it.
            // Pooling=True lets those repeated opens reuse pooled connections.
            conn = new SQLiteConnection(connStr);
        }

        /// <summary>
        /// 返回查询后的数据表结果集
        /// </summary>
        /// <param name="sql"></param>
        public DataTable executeQuery(string sql)
        {
            DataTable dt = new DataTable();
            lock (locker_sql)
            {

                // Statements run only when the connection is closed on entry. Every method closes
                // it before releasing the lock, so it is normally closed here. If it is open, the
                // result stays an empty table.
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                    try
                    {
                        SQLiteCommand command = conn.CreateCommand();
                        command.CommandText = sql;
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                        adapter.Fill(dt);
                    }
                    catch (Exception e)
                    {
                        // On failure the returned table is empty, or holds whatever Fill loaded
                        // before the error.
                        Console.WriteLine(e.Message);
                    }
                }
                conn.Close();

            }
            return dt;
        }


        /// <summary>
        /// 为非公用连接对象进行查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable QueryForOtherConn(string sql)
        {
            DataTable dt = new DataTable();
            // Uses its own connection and no lock, so it can run alongside work on the shared
            // connection. The using block disposes the connection.
            using (SQLiteConnection newconn = new SQLiteConnection(connStr))
            {
                if (newconn.State != ConnectionState.Open)
                {
                    newconn.Open();
                    try
                    {
                        SQLiteCommand command = newconn.CreateCommand();
                        command.CommandText = sql;
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                        adapter.Fill(dt);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                newconn.Close();
            }
            return dt;
        }

        /// <summary>
        /// 执行语句 (insert update delete)
        /// </summary>
        /// <param name="sql"></param>
        public bool executeNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            // Starts as true, so it turns false only when the command or the commit throws.
            bool isSuccessed = true;
            lock (locker_sql)
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();


                    // The transaction makes a multi-statement script such as the schema
                    // all-or-nothing: a failure rolls back the statements already run.
                    SQLiteTransaction tran = conn.BeginTransaction();
                    try
                    {
                        SQLiteCommand command = new SQLiteCommand(sql, conn,tran);
                        command.Parameters.AddRange(parameters);
                        // Any non-negative result from ExecuteNonQuery counts as success.
                        isSuccessed = command.ExecuteNonQuery() >= 0;
                        tran.Commit();
                    }
                    catch (Exception e)
                    {
                        isSuccessed = false;
                        tran.Rollback();
                        Console.WriteLine(e.Message);
                    }

                }

                conn.Close();

            }
            return isSuccessed;
        }

        /// <summary>
        /// 为非公共连接对象进行插入处理
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool executeForOtherConn(string sql)
        {
            bool isSuccessed = true;
            using (SQLiteConnection newConn = new SQLiteConnection(connStr))
            {
                if (newConn.State != ConnectionState.Open)
                {
                    newConn.Open();
                    try
                    {
                        // No transaction and no parameters here. The sql runs as given on a fresh,
                        // unlocked connection.
                        isSuccessed = new SQLiteCommand(sql, newConn).ExecuteNonQuery() >= 0;
                    }
                    catch (Exception e)
                    {
                        isSuccessed = false;
                        Console.WriteLine(e.Message);
                    }
                }

                newConn.Close();
            }
            return isSuccessed;
        }


        /// <summary>
        /// 清除数据库碎片
        /// </summary>
        /// <returns></returns>
        public bool clear()
        {
            bool isSuccessed = true;
            lock (locker_sql)
            {
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();

                    try
                    {
                        // VACUUM rebuilds the file to reclaim free space and cannot run inside a
                        // transaction. That is why it is issued directly rather than through
                        // executeNonQuery.
                        SQLiteCommand newcommand = new SQLiteCommand(conn);
                        newcommand.CommandText = "VACUUM";
                        isSuccessed = newcommand.ExecuteNonQuery() >= 0;
                    }
                    catch (Exception e)
                    {
                        isSuccessed = false;
                        Console.WriteLine(e.Message);
                    }

                }

                conn.Close();

            }
            return isSuccessed;
        }
    }
}
