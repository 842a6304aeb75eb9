// Stand-in for SQL Server: a small TDS server (the SQL Server wire protocol, as Mono's SqlClient speaks it)
// that hands every statement on to SQLite through Mono.Data.Sqlite, after translating the T-SQL that the
// site uses. Usage: mono SqlServerStandIn.exe PORT DATABASE-FILE SCHEMA-SCRIPT (run when the file is new).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace HelpDesk.SqlServerStandIn
{
    class Program
    {
        static SqliteConnection db;
        static readonly object dbLock = new object();

        static void Main(string[] args)
        {
            bool isNew = !File.Exists(args[1]);
            db = new SqliteConnection("Data Source=" + args[1]);
            db.Open();
            if (isNew)
            {
                using (SqliteCommand cmd = db.CreateCommand())
                {
                    cmd.CommandText = string.Join(";\n", TSql.Split(TSql.Schema(File.ReadAllText(args[2]))));
                    cmd.ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    int type;
                    byte[] message;
                    while ((message = Tds.ReadMessage(stream, out type)) != null)
                    {
                        Tds reply = new Tds();
                        switch (type)
                        {
                            case 0x12: reply.PreLoginReply(); break;
                            // Logins always succeed: the LOGIN7 user name and password go unread,
                            // where SQL Server checks them.
                            case 0x10: reply.LoginReply(); break;
                            case 0x01: Execute(reply, Tds.BatchText(message), new Dictionary<string, object>(), false); break;
                            case 0x03:
                                string sql;
                                Dictionary<string, object> parameters = Tds.RpcParameters(message, out sql);
                                Execute(reply, sql, parameters, true);
                                break;
                            case 0x06: reply.Done(0xFD, 0x20, 0); break;
                            default: return;
                        }
                        reply.Send(stream);
                    }
                }
                catch (IOException) { }
            }
        }

        // Runs each statement of a batch in turn; a failing one ends the batch with SQLite's message.
        static void Execute(Tds reply, string sql, Dictionary<string, object> parameters, bool rpc)
        {
            List<string> statements = TSql.Split(TSql.Translate(sql));
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            // All clients share one SQLite connection under one lock, so batches run one at a
            // time, where SQL Server gives each connection its own session.
            lock (dbLock)
            {
                for (int i = 0; i < statements.Count; i++)
                {
                    ushort more = (ushort)(i < statements.Count - 1 ? 0x01 : 0);
                    try
                    {
                        using (SqliteCommand cmd = db.CreateCommand())
                        {
                            cmd.CommandText = statements[i];
                            foreach (KeyValuePair<string, object> p in parameters)
                            {
                                if (TSql.Uses(statements[i], p.Key)) { cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value)); }
                            }
                            using (SqliteDataReader reader = cmd.ExecuteReader())
                            {
                                long count = reader.FieldCount > 0 ? reply.Rows(reader) : reader.RecordsAffected;
                                reply.Done(done, (ushort)(more | 0x10), count);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        reply.Error(ex.Message);
                        reply.Done(done, 0x02, 0);
                        // SQL Server, unlike this loop, goes on after many statement errors, such
                        // as a constraint violation, unless XACT_ABORT is on.
                        break;
                    }
                }
            }
            if (rpc)
            {
                reply.ReturnStatus(0);
                reply.Done(0xFE, 0, 0);
            }
        }
    }
}
