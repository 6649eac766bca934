// STAND-IN for the payroll database's SQL Server, which can't be had here: a proxy on 127.0.0.1
// between psqlODBC (UseServerSidePrepare=0, so whole statements with their values arrive) and a
// PostgreSQL server. It rewrites the SQL Server forms that ImportDSN's SQL uses (IsNull, TOP n,
// CONVERT(type, x), IF NOT EXISTS (...) BEGIN ... END, INSERT without INTO) into PostgreSQL and
// passes everything else through unchanged.
// Usage: SqlServerProxy <listen port> <PostgreSQL port>   (SQLPROXY_LOG=1 prints each statement)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerProxy
{
    public static class Program
    {
        static int Main(string[] args)
        {
            TcpListener MyListener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            int MyServerPort = int.Parse(args[1]);
            MyListener.Start();
            Console.WriteLine("SqlServerProxy listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient MyClient = MyListener.AcceptTcpClient();
                new Thread(() => Serve(MyClient, MyServerPort)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient aClient, int aServerPort)
        {
            using (aClient)
            using (TcpClient MyServer = new TcpClient("127.0.0.1", aServerPort))
            {
                NetworkStream MyFromClient = aClient.GetStream();
                NetworkStream MyToServer = MyServer.GetStream();
                try
                {
                    // Startup: refuse SSL and GSS encryption, then pass the startup packet on.
                    while (true)
                    {
                        byte[] MyStartup = ReadPacket(MyFromClient, 4, 0);
                        int MyCode = ReadInt(MyStartup, 4);
                        if (MyCode == 80877103 || MyCode == 80877104)
                        {
                            MyFromClient.WriteByte((byte)'N');
                            continue;
                        }
                        MyToServer.Write(MyStartup, 0, MyStartup.Length);
                        break;
                    }
                    new Thread(() => Pump(MyToServer, MyFromClient)) { IsBackground = true }.Start();
                    while (true)
                    {
                        byte[] MyMessage = ReadPacket(MyFromClient, 5, 1);
                        // Only simple-query messages are rewritten. SQL arriving in any other
                        // message type reaches PostgreSQL unchanged, in its SQL Server form.
                        if (MyMessage[0] == 'Q')
                        {
                            MyMessage = Query(Rewrite(Encoding.UTF8.GetString(MyMessage, 5, MyMessage.Length - 6)));
                        }
                        MyToServer.Write(MyMessage, 0, MyMessage.Length);
                    }
                }
                catch (Exception)
                {
                    // Either side closed the connection.
                }
            }
        }

        static void Pump(Stream aFrom, Stream aTo)
        {
            try
            {
                aFrom.CopyTo(aTo);
            }
            catch (Exception)
            {
            }
            aTo.Close();
        }

        /// <summary>
        /// Reads one protocol packet whose length field (itself included) starts at aLengthAt.
        /// </summary>
        static byte[] ReadPacket(Stream aStream, int aHeader, int aLengthAt)
        {
            byte[] MyHeader = ReadExactly(aStream, aHeader);
            int MyLength = ReadInt(MyHeader, aLengthAt) + aLengthAt;
            byte[] MyPacket = new byte[MyLength];
            Array.Copy(MyHeader, MyPacket, aHeader);
            Array.Copy(ReadExactly(aStream, MyLength - aHeader), 0, MyPacket, aHeader, MyLength - aHeader);
            return MyPacket;
        }

        static byte[] ReadExactly(Stream aStream, int aCount)
        {
            byte[] MyBuffer = new byte[aCount];
            for (int MyRead = 0, MyNow; MyRead < aCount; MyRead += MyNow)
            {
                MyNow = aStream.Read(MyBuffer, MyRead, aCount - MyRead);
                if (MyNow == 0)
                {
                    throw new IOException("closed");
                }
            }
            return MyBuffer;
        }

        static int ReadInt(byte[] aBuffer, int aAt)
        {
            return (aBuffer[aAt] << 24) | (aBuffer[aAt + 1] << 16) | (aBuffer[aAt + 2] << 8) | aBuffer[aAt + 3];
        }

        static byte[] Query(string aSql)
        {
            if (Environment.GetEnvironmentVariable("SQLPROXY_LOG") == "1")
            {
                Console.WriteLine(aSql);
            }
            byte[] MyText = Encoding.UTF8.GetBytes(aSql);
            int MyLength = MyText.Length + 5;
            byte[] MyMessage = new byte[MyLength + 1];
            MyMessage[0] = (byte)'Q';
            MyMessage[1] = (byte)(MyLength >> 24);
            MyMessage[2] = (byte)(MyLength >> 16);
            MyMessage[3] = (byte)(MyLength >> 8);
            MyMessage[4] = (byte)MyLength;
            Array.Copy(MyText, 0, MyMessage, 5, MyText.Length);
            return MyMessage;
        }

        /// <summary>
        /// Turns the SQL Server forms into PostgreSQL; string literals are left as they are.
        /// </summary>
        public static string Rewrite(string aSql)
        {
            string MySql = aSql;
            // SQL Server runs any statements inside IF ... BEGIN ... END. This handles only a
            // whole statement that is one IF NOT EXISTS test around a single INSERT ... VALUES,
            // and turns it into INSERT ... SELECT values WHERE NOT EXISTS. Any other IF block is
            // passed on as it is.
            Match MyIf = Regex.Match(MySql, @"^\s*IF\s+NOT\s+EXISTS\s*(\(.*\))\s*BEGIN\s+(INSERT\s+INTO\s+[\w.]+\s*\([^)]*\))\s*VALUES\s*\((.*)\)\s*END\s*;?\s*$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (MyIf.Success)
            {
                MySql = MyIf.Groups[2].Value + " SELECT " + MyIf.Groups[3].Value + " WHERE NOT EXISTS " + MyIf.Groups[1].Value;
            }
            // SQL Server's ISNULL takes its result type from its first argument, while COALESCE,
            // which replaces it here, resolves a type common to all its arguments.
            MySql = OutsideLiterals(MySql, @"\bIsNull\s*\(", aMatch => "COALESCE(");
            MySql = OutsideLiterals(MySql, @"\bINSERT\s+(?!INTO\b)", aMatch => "INSERT INTO ");
            for (Match MyTop; (MyTop = FindOutsideLiterals(MySql, @"\bSELECT\s+TOP\s+(\d+)\s+")).Success;)
            {
                int MyEnd = ClosingParenthesis(MySql, MyTop.Index + MyTop.Length);
                MySql = MySql.Substring(0, MyEnd) + " LIMIT " + MyTop.Groups[1].Value + MySql.Substring(MyEnd);
                MySql = MySql.Substring(0, MyTop.Index) + "SELECT " + MySql.Substring(MyTop.Index + MyTop.Length);
            }
            for (Match MyConvert; (MyConvert = FindOutsideLiterals(MySql, @"\bCONVERT\s*\(\s*(\w+(?:\s*\([\d\s,]*\))?)\s*,")).Success;)
            {
                int MyEnd = ClosingParenthesis(MySql, MyConvert.Index + MyConvert.Length);
                string MyValue = MySql.Substring(MyConvert.Index + MyConvert.Length, MyEnd - MyConvert.Index - MyConvert.Length);
                MySql = MySql.Substring(0, MyConvert.Index) + "CAST(" + MyValue.Trim() + " AS " + MyConvert.Groups[1].Value + ")" + MySql.Substring(MyEnd + 1);
            }
            return MySql;
        }

        static Match FindOutsideLiterals(string aSql, string aPattern)
        {
            for (Match MyMatch = Regex.Match(aSql, aPattern, RegexOptions.IgnoreCase); MyMatch.Success; MyMatch = MyMatch.NextMatch())
            {
                if (!InsideLiteral(aSql, MyMatch.Index))
                {
                    return MyMatch;
                }
            }
            return Match.Empty;
        }

        static string OutsideLiterals(string aSql, string aPattern, MatchEvaluator aReplace)
        {
            return Regex.Replace(aSql, aPattern, aMatch => InsideLiteral(aSql, aMatch.Index) ? aMatch.Value : aReplace(aMatch), RegexOptions.IgnoreCase);
        }

        static bool InsideLiteral(string aSql, int aAt)
        {
            bool MyInside = false;
            for (int i = 0; i < aAt; i++)
            {
                if (aSql[i] == '\'')
                {
                    MyInside = !MyInside;
                }
            }
            return MyInside;
        }

        /// <summary>
        /// The index of the parenthesis that closes the one open at aFrom, or the end of the text.
        /// </summary>
        static int ClosingParenthesis(string aSql, int aFrom)
        {
            int MyDepth = 0;
            bool MyInside = false;
            for (int i = aFrom; i < aSql.Length; i++)
            {
                char c = aSql[i];
                if (c == '\'')
                {
                    MyInside = !MyInside;
                }
                else if (!MyInside && c == '(')
                {
                    MyDepth++;
                }
                else if (!MyInside && c == ')' && MyDepth-- == 0)
                {
                    return i;
                }
            }
            return aSql.TrimEnd(' ', ';').Length;
        }
    }
}
