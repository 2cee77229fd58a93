// SqlServer stand-in: a stand-in for Microsoft SQL Server used to run and test this project. It speaks
// enough TDS 7.4 for Mono's System.Data.SqlClient (managed SNI: PRELOGIN without encryption, LOGIN7,
// SQL batches, RPC sp_executesql, transaction-manager requests) and passes every SQL command on to
// PostgreSQL through Npgsql, with the few T-SQL rewrites of Translator.cs. Not for production use.
//
// Settings (command line wins over environment):
//   --port N      / SQLSERVER_STUB_PORT      TDS listen port on 127.0.0.1 (default 1433)
//   --pg-host H   / SQLSERVER_STUB_PG_HOST   PostgreSQL host (default 127.0.0.1)
//   --pg-port N   / SQLSERVER_STUB_PG_PORT   PostgreSQL port (default 5432)
// The LOGIN7 user/password are the PostgreSQL role/password; Initial Catalog is the PostgreSQL database.
using System.Buffers.Binary;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;
using NpgsqlTypes;

static class Program
{
    public static string PgHost = "127.0.0.1";
    public static int PgPort = 5432;
    static int nextId;

    static string Setting(string[] args, string flag, string env, string def)
    {
        int i = Array.IndexOf(args, flag);
        if (i >= 0 && i + 1 < args.Length) return args[i + 1];
        return Environment.GetEnvironmentVariable(env) is { Length: > 0 } v ? v : def;
    }

    static int Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        int port = int.Parse(Setting(args, "--port", "SQLSERVER_STUB_PORT", "1433"));
        PgHost = Setting(args, "--pg-host", "SQLSERVER_STUB_PG_HOST", "127.0.0.1");
        PgPort = int.Parse(Setting(args, "--pg-port", "SQLSERVER_STUB_PG_PORT", "5432"));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Log($"SQL Server stand-in listening on 127.0.0.1:{port}, PostgreSQL at {PgHost}:{PgPort}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var session = new Session(client, Interlocked.Increment(ref nextId));
            _ = Task.Run(session.RunAsync);
        }
    }

    public static void Log(string line) => Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss} {line}");
}

sealed class Message
{
    public byte Type, Status;
    public byte[] Data;
}

/// <summary>Builds a TDS token stream. DONE tokens are held back so the last one goes out without DONE_MORE.</summary>
sealed class Tokens
{
    readonly MemoryStream ms = new();
    readonly BinaryWriter w;
    (byte token, ushort status, ushort cmd, long count)? pending;
    public Tokens() { w = new BinaryWriter(ms, Encoding.Unicode); }

    public BinaryWriter W { get { Flush(true); return w; } }
    void Flush(bool more)
    {
        if (pending is not { } p) return;
        pending = null;
        w.Write(p.token); w.Write((ushort)(p.status | (more ? 1 : 0))); w.Write(p.cmd); w.Write(p.count);
    }
    public void Done(byte token, ushort status, ushort cmd, long count) { Flush(true); pending = (token, status, cmd, count); }
    public byte[] Finish() { Flush(false); return ms.ToArray(); }

    public void BVarChar(string s) { var b = W; b.Write((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { var b = W; b.Write((ushort)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        var b = W;
        b.Write(TokenType.EnvChange); b.Write((ushort)(3 + newValue.Length + oldValue.Length)); b.Write(type);
        b.Write((byte)(newValue.Length)); b.Write(newValue); b.Write((byte)oldValue.Length); b.Write(oldValue);
    }
    public void EnvChange(byte type, string newValue, string oldValue)
    {
        var b = W;
        b.Write(TokenType.EnvChange); b.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length))); b.Write(type);
        BVarChar(newValue); BVarChar(oldValue);
    }

    public void Error(int number, byte cls, string message)
    {
        if (message.Length > 4000) message = message.Substring(0, 4000);
        var b = W;
        b.Write(TokenType.Error); b.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * 9 + 1 + 4));
        // The server name is always SQLSTUB01, the procedure name is empty, and state and line
        // number are 1. SQL Server fills in its own instance name and the real state, procedure
        // and line of the error.
        b.Write(number); b.Write((byte)1); b.Write(cls); UsVarChar(message); BVarChar("SQLSTUB01"); BVarChar(""); b.Write(1);
    }

    public void Plp(byte[] data)
    {
        var b = W;
        b.Write((ulong)data.Length);
        if (data.Length > 0) { b.Write(data.Length); b.Write(data); }
        b.Write(0);
    }
}

static class TokenType
{
    public const byte ColMetadata = 0x81, Row = 0xD1, Error = 0xAA, LoginAck = 0xAD, EnvChange = 0xE3,
        ReturnStatus = 0x79, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    public const ushort DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
}

sealed class Session
{
    /// <summary>
    /// Every database and every text column gets this one fixed collation. SQL Server sends each
    /// database's and each column's own collation.
    /// </summary>
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static long nextTxId;
    readonly TcpClient tcp;
    readonly NetworkStream ns;
    readonly int id;
    int packetSize = 4096;
    byte packetId;
    NpgsqlConnection pg;
    string user, password, database;
    bool inTx;
    long txId;
    volatile NpgsqlCommand current;
    volatile bool cancelled, broken, responded;

    public Session(TcpClient client, int id) { tcp = client; ns = client.GetStream(); this.id = id; }

    public async Task RunAsync()
    {
        try
        {
            var m = await ReadMessageAsync();
            if (m != null && m.Type == 0x12) { SendPrelogin(); m = await ReadMessageAsync(); }
            if (m == null || m.Type != 0x10 || !Login(m.Data)) return;
            Task<Message> next = ReadMessageAsync();
            while (!broken)
            {
                var msg = await next;
                if (msg == null) break;
                if (msg.Type == 0x06) { SendDoneAttn(); next = ReadMessageAsync(); continue; }
                cancelled = responded = false;
                var work = Task.Run(() => Handle(msg));
                next = ReadMessageAsync();
                if (await Task.WhenAny(work, next) == next)
                {
                    // Data or EOF while a request runs: an attention or a client gone (timeout): cancel.
                    var m2 = next.IsCompletedSuccessfully ? next.Result : null;
                    bool running = !responded;
                    if (running) CancelCurrent();
                    try { await work; } catch { }
                    if (m2 == null) { if (running) Program.Log($"#{id}: client went away during a request; query cancelled"); break; }
                    if (m2.Type == 0x06) { SendDoneAttn(); next = ReadMessageAsync(); }
                    else next = Task.FromResult(m2);
                }
                else await work;
            }
        }
        catch (Exception e) { Program.Log($"#{id}: {e.GetType().Name}: {e.Message}"); }
        finally
        {
            CancelCurrent();
            try { pg?.Dispose(); } catch { }
            tcp.Dispose();
            if (user != null) Program.Log($"#{id}: closed ({user}@{database})");
        }
    }

    void CancelCurrent()
    {
        cancelled = true;
        try { current?.Cancel(); } catch { }
    }

    // ---------------------------------------------------------------- packets
    async Task<bool> ReadExactAsync(byte[] buf, int count)
    {
        int got = 0;
        try
        {
            while (got < count)
            {
                int n = await ns.ReadAsync(buf.AsMemory(got, count - got));
                if (n == 0) return false;
                got += n;
            }
            return true;
        }
        catch (Exception) { return false; }
    }

    async Task<Message> ReadMessageAsync()
    {
        var body = new MemoryStream();
        var hdr = new byte[8];
        var msg = new Message();
        do
        {
            if (!await ReadExactAsync(hdr, 8)) return null;
            int len = (hdr[2] << 8) | hdr[3];
            if (len < 8) return null;
            msg.Type = hdr[0]; msg.Status |= hdr[1];
            var part = new byte[len - 8];
            if (!await ReadExactAsync(part, part.Length)) return null;
            body.Write(part);
        } while ((hdr[1] & 0x01) == 0);
        msg.Data = body.ToArray();
        return msg;
    }

    void Send(byte[] payload, byte type = 0x04)
    {
        lock (ns)
        {
            int max = packetSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, payload.Length - off);
                bool last = off + n >= payload.Length;
                var pkt = new byte[n + 8];
                pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
                BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(2), (ushort)(n + 8));
                BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(4), (ushort)id);
                pkt[6] = packetId++;
                Buffer.BlockCopy(payload, off, pkt, 8, n);
                ns.Write(pkt);
                off += n;
            } while (off < payload.Length);
        }
    }

    void SendDoneAttn()
    {
        var t = new Tokens();
        t.Done(TokenType.Done, TokenType.DoneAttn, 0, 0);
        Send(t.Finish());
    }

    // ---------------------------------------------------------------- login
    void SendPrelogin()
    {
        // VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS (off), terminator.
        var opts = new (byte tok, byte[] val)[] {
            (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }),
            (3, Array.Empty<byte>()), (4, new byte[] { 0 }) };
        var ms = new MemoryStream();
        int offset = opts.Length * 5 + 1;
        foreach (var (tok, val) in opts)
        {
            ms.WriteByte(tok); ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte(0); ms.WriteByte((byte)val.Length); offset += val.Length;
        }
        ms.WriteByte(0xFF);
        foreach (var (_, val) in opts) ms.Write(val);
        Send(ms.ToArray());
    }

    bool Login(byte[] d)
    {
        string Str(int pos) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, pos), 2 * BitConverter.ToUInt16(d, pos + 2));
        packetSize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        user = Str(40);
        database = Str(68);
        var pw = new byte[2 * BitConverter.ToUInt16(d, 46)];
        for (int i = 0; i < pw.Length; i++)
        {
            int x = d[BitConverter.ToUInt16(d, 44) + i] ^ 0xA5;
            pw[i] = (byte)(((x << 4) | (x >> 4)) & 0xFF);
        }
        password = Encoding.Unicode.GetString(pw);
        if (database.Length == 0) database = "postgres";

        var t = new Tokens();
        PostgresException failure = null;
        foreach (var (u, db) in new[] { (user, database), (user.ToLowerInvariant(), database.ToLowerInvariant()) }.Distinct())
        {
            try
            {
                var cs = new NpgsqlConnectionStringBuilder
                {
                    Host = Program.PgHost, Port = Program.PgPort, Username = u, Password = password, Database = db,
                    Pooling = false, CommandTimeout = 0, Timeout = 15, ApplicationName = "sqlserver-stub",
                };
                var c = new NpgsqlConnection(cs.ConnectionString);
                c.Open();
                pg = c; user = u; database = db; failure = null;
                break;
            }
            catch (PostgresException e) { failure = e; }
            catch (Exception e) { Program.Log($"#{id}: PostgreSQL unreachable: {e.Message}"); failure = null; break; }
        }
        if (pg == null)
        {
            // Only 18456: SqlClient treats 4060 (unknown database) as transient and retries after 10 s.
            t.Error(18456, 14, (failure?.SqlState == "3D000" ? $"Cannot open database \"{database}\" requested by the login. " : "")
                               + $"Login failed for user '{user}'.");
            t.Done(TokenType.Done, TokenType.DoneError, 0, 0);
            Send(t.Finish());
            Program.Log($"#{id}: login failed for '{user}' on '{database}': {failure?.MessageText ?? "no PostgreSQL"}");
            user = null;
            return false;
        }
        t.EnvChange(1, database, "master");
        t.EnvChange(7, Collation, Array.Empty<byte>());
        var b = t.W;
        const string prog = "Microsoft SQL Server";
        b.Write(TokenType.LoginAck); b.Write((ushort)(1 + 4 + 1 + 2 * prog.Length + 4));
        // The reply always claims TDS 7.4 and the fixed server version also sent in PRELOGIN,
        // whatever the client's LOGIN7 asked for. SQL Server answers with the version it agreed
        // with the client and its own build.
        b.Write((byte)1); b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        t.BVarChar(prog);
        b.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        t.EnvChange(4, packetSize.ToString(), "4096");
        t.Done(TokenType.Done, 0, 0, 0);
        Send(t.Finish());
        Program.Log($"#{id}: login {user}@{database} from {tcp.Client.RemoteEndPoint}");
        return true;
    }

    // ---------------------------------------------------------------- requests
    void Handle(Message msg)
    {
        var t = new Tokens();
        try
        {
            // A connection reset here only rolls back an open transaction. SQL Server's reset also
            // clears temporary tables, SET options and other session state, all of which survive
            // here.
            if ((msg.Status & 0x08) != 0 && inTx) { Exec("ROLLBACK"); inTx = false; }
            int p = msg.Type is 0x01 or 0x03 or 0x0E && msg.Data.Length >= 4 ? BitConverter.ToInt32(msg.Data, 0) : 0;
            switch (msg.Type)
            {
                case 0x01: RunBatch(t, Encoding.Unicode.GetString(msg.Data, p, msg.Data.Length - p), null, false); break;
                case 0x03: Rpc(t, msg.Data, p); break;
                case 0x0E: Transaction(t, msg.Data, p); break;
                default:
                    // Only SQL batch, RPC and transaction-manager requests are served. Bulk load,
                    // which SQL Server accepts, ends in error 50000 here.
                    t.Error(50000, 16, $"TDS request type 0x{msg.Type:X2} is not supported by this SQL Server stand-in.");
                    t.Done(TokenType.Done, TokenType.DoneError, 0, 0);
                    break;
            }
        }
        catch (Exception e) when (e is not IOException)
        {
            Program.Log($"#{id}: {e.GetType().Name}: {e.Message}");
            t = new Tokens();
            WriteError(t, e);
            t.Done(TokenType.Done, TokenType.DoneError, 0, 0);
            if (pg.FullState != System.Data.ConnectionState.Open) broken = true;
        }
        responded = true;
        Send(t.Finish());
    }

    void Exec(string sql)
    {
        using var c = new NpgsqlCommand(sql, pg);
        c.ExecuteNonQuery();
    }

    void Transaction(Tokens t, byte[] d, int p)
    {
        ushort req = BitConverter.ToUInt16(d, p); p += 2;
        string Name(ref int q) { int n = d[q++]; var s = Encoding.Unicode.GetString(d, q, n); q += n; return s; }
        var idBytes = BitConverter.GetBytes(txId);
        try
        {
            switch (req)
            {
                case 5: // begin
                    // PostgreSQL runs READ UNCOMMITTED as READ COMMITTED, so the dirty reads SQL
                    // Server allows at level 1 never happen here. Snapshot (level 5) becomes
                    // REPEATABLE READ, and read committed or no level gives the session default.
                    string iso = d[p++] switch { 1 => " ISOLATION LEVEL READ UNCOMMITTED", 3 => " ISOLATION LEVEL REPEATABLE READ", 4 => " ISOLATION LEVEL SERIALIZABLE", 5 => " ISOLATION LEVEL REPEATABLE READ", _ => "" };
                    Exec("BEGIN" + iso);
                    inTx = true; txId = Interlocked.Increment(ref nextTxId);
                    t.EnvChange(8, BitConverter.GetBytes(txId), Array.Empty<byte>());
                    break;
                case 7: // commit
                    Exec("COMMIT"); inTx = false;
                    t.EnvChange(9, Array.Empty<byte>(), idBytes);
                    break;
                case 8: // rollback (to a savepoint when named)
                    string sp = Name(ref p);
                    if (sp.Length > 0) Exec("ROLLBACK TO SAVEPOINT " + Translator.QuoteIdent(sp));
                    else { Exec("ROLLBACK"); inTx = false; t.EnvChange(10, Array.Empty<byte>(), idBytes); }
                    break;
                case 9: // save
                    Exec("SAVEPOINT " + Translator.QuoteIdent(Name(ref p)));
                    break;
                // Only begin, commit, rollback and save are served. The distributed-transaction
                // requests SQL Server handles (get DTC address, propagate, promote) fail with
                // 50000.
                default: throw new StubError(50000, $"Transaction request {req} is not supported by this SQL Server stand-in.");
            }
            t.Done(TokenType.Done, 0, 0, 0);
        }
        catch (Exception e) when (e is PostgresException or StubError)
        {
            WriteError(t, e);
            t.Done(TokenType.Done, TokenType.DoneError, 0, 0);
        }
    }

    void Rpc(Tokens t, byte[] d, int p)
    {
        var r = new TdsReader(d, p);
        int nameLen = r.U16();
        string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Chars(nameLen);
        r.U16(); // option flags
        var values = new List<(string name, object value, NpgsqlDbType? type)>();
        while (!r.End && d[r.Pos] != 0xFF && d[r.Pos] != 0x80)
        {
            string name = r.Chars(r.U8());
            r.U8(); // status flags
            var (value, type) = r.Value();
            values.Add((name, value, type));
        }
        // Only sp_executesql runs. Any other procedure, by name or by one of the other procedure
        // IDs SQL Server accepts such as sp_prepare, gives 2812.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0 || values[0].value is not string sql)
            throw new StubError(2812, $"Could not find stored procedure '{proc}' (only sp_executesql is supported by this SQL Server stand-in).");
        values.RemoveAt(0);                         // @stmt
        if (values.Count > 0) values.RemoveAt(0);   // @params: the declarations
        bool error = RunBatch(t, sql, values, true);
        var b = t.W;
        b.Write(TokenType.ReturnStatus); b.Write(error ? 1 : 0);
        t.Done(TokenType.DoneProc, error ? TokenType.DoneError : (ushort)0, 0, 0);
    }

    /// <summary>Runs each statement of a batch; stops at the first error. Returns true on error.</summary>
    bool RunBatch(Tokens t, string sql, List<(string name, object value, NpgsqlDbType? type)> args, bool rpc)
    {
        byte doneTok = rpc ? TokenType.DoneInProc : TokenType.Done;
        bool any = false;
        foreach (var stmt in Translator.Split(sql))
        {
            if (cancelled) break;
            try
            {
                if (Translator.IsClientSet(stmt)) { t.Done(doneTok, 0, 0, 0); any = true; continue; }
                if (Translator.MatchCreateUser(stmt, out var dbUser, out var login)) { CreateUser(dbUser, login); t.Done(doneTok, 0, 0, 0); any = true; continue; }
                if (Translator.MatchBackup(stmt, n => args?.FirstOrDefault(a => a.name.Equals(n, StringComparison.OrdinalIgnoreCase)).value, out var db, out var path)) { BackupDatabase(db, path); t.Done(doneTok, 0, 0, 0); any = true; continue; }
                foreach (var piece in Translator.Split(Translator.Translate(stmt)))
                {
                    RunStatement(t, doneTok, piece, args);
                    any = true;
                }
            }
            catch (Exception e) when (cancelled && e is PostgresException or OperationCanceledException) { return true; }
            catch (Exception e) when (e is PostgresException or StubError or InvalidCastException or NotSupportedException or ArgumentException or OverflowException)
            {
                WriteError(t, e);
                t.Done(doneTok, TokenType.DoneError, 0, 0);
                if (e is not (PostgresException or StubError)) Program.Log($"#{id}: {e.GetType().Name}: {e.Message}");
                return true;
            }
        }
        if (!any) t.Done(doneTok, 0, 0, 0);
        return false;
    }

    void RunStatement(Tokens t, byte doneTok, string sql, List<(string name, object value, NpgsqlDbType? type)> args, bool retry = false)
    {
        bool savepoint = inTx && !Translator.IsTransactionControl(sql), untypedNull = false;
        using var cmd = new NpgsqlCommand(sql, pg);
        cmd.CommandTimeout = 0;
        if (args != null)
        {
            var masked = Translator.Mask(sql);
            foreach (var (name, value, type) in args)
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(masked, System.Text.RegularExpressions.Regex.Escape(name) + @"(?!\w)",
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase)) continue;
                var prm = new NpgsqlParameter(name, value ?? DBNull.Value);
                // A NULL of unknown type (SqlClient sends nvarchar) goes untyped so PostgreSQL infers it;
                // if PostgreSQL cannot (42P18), the statement is retried with such NULLs as text.
                if (type is { } ty) prm.NpgsqlDbType = ty;
                else if (value == null && retry) prm.NpgsqlDbType = NpgsqlDbType.Text;
                untypedNull |= type == null && value == null;
                cmd.Parameters.Add(prm);
            }
        }
        if (savepoint) Exec("SAVEPOINT tds_stmt");
        current = cmd;
        try
        {
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount > 0)
                    {
                        long rows = WriteResultSet(t, reader);
                        t.Done(doneTok, TokenType.DoneCount, 0xC1, rows);
                    }
                    else
                    {
                        ushort code = Translator.CommandCode(sql);
                        if (code is 0xC3 or 0xC4 or 0xC5 or 0x117) t.Done(doneTok, TokenType.DoneCount, code, Math.Max(0, reader.RecordsAffected));
                        else t.Done(doneTok, 0, code, 0);
                    }
                } while (reader.NextResult());
            }
            if (savepoint) Exec("RELEASE SAVEPOINT tds_stmt");
            if (Translator.TransactionEffect(sql) is { } open) inTx = open;
        }
        catch (PostgresException e) when (!cancelled && (savepoint || untypedNull && !retry && e.SqlState == "42P18"))
        {
            current = null;
            if (savepoint) Exec("ROLLBACK TO SAVEPOINT tds_stmt"); // SQL Server keeps the transaction after a statement error
            if (untypedNull && !retry && e.SqlState == "42P18") { RunStatement(t, doneTok, sql, args, true); return; }
            throw;
        }
        finally { current = null; }
    }

    void CreateUser(string dbUser, string login)
    {
        using (var check = new NpgsqlCommand(
            "SELECT EXISTS (SELECT 1 FROM pg_database d CROSS JOIN LATERAL aclexplode(d.datacl) a JOIN pg_roles r ON r.oid = a.grantee " +
            "WHERE d.datname = current_database() AND r.rolname = @r AND a.privilege_type = 'CONNECT')", pg))
        {
            check.Parameters.AddWithValue("r", login);
            if ((bool)check.ExecuteScalar())
                throw new StubError(15023, $"User, group, or role '{dbUser}' already exists in the current database.");
        }
        // No database user with its own name is made, unlike SQL Server; the login's PostgreSQL
        // role only gets CONNECT and USAGE on schema public. The user name appears only in the
        // duplicate message.
        Exec($"GRANT CONNECT ON DATABASE {Translator.QuoteIdent(pg.Database)} TO {Translator.QuoteIdent(login)}");
        Exec($"GRANT USAGE ON SCHEMA public TO {Translator.QuoteIdent(login)}");
    }

    void BackupDatabase(string db, string path)
    {
        string exe = Environment.GetEnvironmentVariable("PATH")?.Split(':').Select(d => Path.Combine(d, "pg_dump")).FirstOrDefault(File.Exists)
                     ?? "/usr/lib/postgresql/15/bin/pg_dump";
        var psi = new ProcessStartInfo(exe) { RedirectStandardError = true, RedirectStandardOutput = true, UseShellExecute = false };
        // The file written is a pg_dump custom-format archive, not a SQL Server backup set, so
        // RESTORE DATABASE on SQL Server cannot read it.
        foreach (var a in new[] { "-h", Program.PgHost, "-p", Program.PgPort.ToString(), "-U", user, "-d", db, "-F", "c", "-f", path, "--no-password" })
            psi.ArgumentList.Add(a);
        psi.Environment["PGPASSWORD"] = password;
        using var proc = Process.Start(psi);
        var err = proc.StandardError.ReadToEndAsync();
        proc.StandardOutput.ReadToEnd();
        proc.WaitForExit();
        if (proc.ExitCode != 0)
            throw new StubError(3013, $"BACKUP DATABASE is terminating abnormally. {err.Result.Trim()}");
        Program.Log($"#{id}: BACKUP DATABASE {db} -> {path}");
    }

    static void WriteError(Tokens t, Exception e)
    {
        if (e is PostgresException pe)
        {
            int number = pe.SqlState switch
            {
                "23505" => 2627, "23503" => 547, "23502" => 515, "42P01" => 208, "42703" => 207, "42501" => 229,
                "42710" => 15025, "42P07" => 2714, "42601" => 102, "22012" => 8134, "22P02" => 245, "57014" => 3617, _ => 50000,
            };
            // Only the error number follows SQL Server, through the SQLSTATE table above. The text
            // is PostgreSQL's own wording and the severity is always 16, whereas SQL Server's
            // messages and severities differ by error.
            t.Error(number, 16, pe.MessageText);
        }
        else if (e is StubError se) t.Error(se.Number, 16, se.Message);
        else t.Error(50000, 16, e.Message);
    }

    // ---------------------------------------------------------------- result sets
    enum Kind { Int2, Int4, Int8, Dec, Bit, Flt4, Flt8, DateTime2, Time, Guid, Bin, Str }

    static Kind KindOf(Type t) =>
        t == typeof(short) || t == typeof(byte) || t == typeof(sbyte) ? Kind.Int2 :
        t == typeof(int) ? Kind.Int4 : t == typeof(long) || t == typeof(uint) ? Kind.Int8 :
        t == typeof(decimal) ? Kind.Dec : t == typeof(bool) ? Kind.Bit : t == typeof(float) ? Kind.Flt4 : t == typeof(double) ? Kind.Flt8 :
        t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(DateOnly) ? Kind.DateTime2 :
        t == typeof(TimeSpan) || t == typeof(TimeOnly) ? Kind.Time : t == typeof(Guid) ? Kind.Guid : t == typeof(byte[]) ? Kind.Bin : Kind.Str;

    static object SafeValue(NpgsqlDataReader r, int i)
    {
        if (r.IsDBNull(i)) return null;
        try { return r.GetValue(i); }
        catch (Exception) { try { return r.GetFieldValue<string>(i); } catch (Exception) { return null; } }
    }

    static string AsString(object v) => v switch
    {
        string s => s,
        Array a when v is not byte[] => "{" + string.Join(",", a.Cast<object>()) + "}",
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };

    long WriteResultSet(Tokens t, NpgsqlDataReader r)
    {
        int n = r.FieldCount;
        var kinds = new Kind[n];
        for (int i = 0; i < n; i++) kinds[i] = KindOf(r.GetFieldType(i));
        // All rows are held in memory before any metadata goes out, because the decimal scale and
        // the nvarchar(max) choice depend on every value. SQL Server streams rows as it produces
        // them.
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++) row[i] = SafeValue(r, i);
            rows.Add(row);
            if (cancelled) break;
        }
        var scale = new byte[n];
        var plp = new bool[n];
        foreach (var row in rows)
            for (int i = 0; i < n; i++)
            {
                if (row[i] == null) continue;
                if (kinds[i] == Kind.Dec && row[i] is decimal dv) scale[i] = Math.Max(scale[i], dv.Scale);
                if (kinds[i] == Kind.Str && AsString(row[i]).Length > 4000) plp[i] = true;
            }
        var b = t.W;
        b.Write(TokenType.ColMetadata); b.Write((ushort)n);
        for (int i = 0; i < n; i++)
        {
            // Every column is announced as nullable and updatable, with the nullable TDS form of
            // each type. SQL Server reports each column's real nullability.
            b.Write(0); b.Write((ushort)0x0005); // user type; nullable, updatable
            switch (kinds[i])
            {
                case Kind.Int2: b.Write((byte)0x26); b.Write((byte)2); break;
                case Kind.Int4: b.Write((byte)0x26); b.Write((byte)4); break;
                case Kind.Int8: b.Write((byte)0x26); b.Write((byte)8); break;
                // Decimals always carry precision 38 and the largest scale among the returned
                // values, so an empty or all-NULL column gets scale 0. SQL Server reports the
                // declared precision and scale.
                case Kind.Dec: b.Write((byte)0x6A); b.Write((byte)17); b.Write((byte)38); b.Write(scale[i]); break;
                case Kind.Bit: b.Write((byte)0x68); b.Write((byte)1); break;
                case Kind.Flt4: b.Write((byte)0x6D); b.Write((byte)4); break;
                case Kind.Flt8: b.Write((byte)0x6D); b.Write((byte)8); break;
                case Kind.DateTime2: b.Write((byte)0x2A); b.Write((byte)7); break;
                case Kind.Time: b.Write((byte)0x29); b.Write((byte)7); break;
                case Kind.Guid: b.Write((byte)0x24); b.Write((byte)16); break;
                case Kind.Bin: b.Write((byte)0xA5); b.Write((ushort)0xFFFF); break;
                default: b.Write((byte)0xE7); b.Write((ushort)(plp[i] ? 0xFFFF : 8000)); b.Write(Collation); break;
            }
            string name = r.GetName(i);
            t.BVarChar(name == "?column?" ? "" : name.Length > 128 ? name.Substring(0, 128) : name);
        }
        foreach (var row in rows)
        {
            b.Write(TokenType.Row);
            for (int i = 0; i < n; i++) WriteValue(t, b, kinds[i], scale[i], plp[i], row[i]);
        }
        return rows.Count;
    }

    static void WriteValue(Tokens t, BinaryWriter b, Kind kind, byte scale, bool plp, object v)
    {
        if (v == null)
        {
            if (kind == Kind.Bin || kind == Kind.Str && plp) b.Write(ulong.MaxValue);
            else if (kind == Kind.Str) b.Write((ushort)0xFFFF);
            else b.Write((byte)0);
            return;
        }
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        switch (kind)
        {
            case Kind.Int2: b.Write((byte)2); b.Write(Convert.ToInt16(v, inv)); break;
            case Kind.Int4: b.Write((byte)4); b.Write(Convert.ToInt32(v, inv)); break;
            case Kind.Int8: b.Write((byte)8); b.Write(Convert.ToInt64(v, inv)); break;
            case Kind.Bit: b.Write((byte)1); b.Write((byte)((bool)v ? 1 : 0)); break;
            case Kind.Flt4: b.Write((byte)4); b.Write(Convert.ToSingle(v, inv)); break;
            case Kind.Flt8: b.Write((byte)8); b.Write(Convert.ToDouble(v, inv)); break;
            case Kind.Guid: b.Write((byte)16); b.Write(((Guid)v).ToByteArray()); break;
            case Kind.Bin: t.Plp((byte[])v); break;
            case Kind.Dec:
            {
                decimal d = Convert.ToDecimal(v, inv);
                var bits = decimal.GetBits(d);
                var mag = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[0]))
                          * BigInteger.Pow(10, scale - d.Scale);
                var bytes = new byte[16];
                mag.ToByteArray(isUnsigned: true).AsSpan().CopyTo(bytes);
                b.Write((byte)17); b.Write((byte)(d < 0 ? 0 : 1)); b.Write(bytes);
                break;
            }
            case Kind.DateTime2:
            {
                // Every date or timestamp goes out as datetime2(7) in local time. A DateTimeOffset
                // loses its offset and a DateOnly gains midnight, where SQL Server sends
                // datetimeoffset and date with their own types.
                var dt = v switch { DateTimeOffset o => o.LocalDateTime, DateOnly o => o.ToDateTime(TimeOnly.MinValue),
                    DateTime x when x.Kind == DateTimeKind.Utc => x.ToLocalTime(), _ => (DateTime)v };
                long time = dt.Ticks % TimeSpan.TicksPerDay, days = dt.Ticks / TimeSpan.TicksPerDay;
                b.Write((byte)8); Write40(b, time); b.Write((byte)days); b.Write((byte)(days >> 8)); b.Write((byte)(days >> 16));
                break;
            }
            case Kind.Time:
            {
                long ticks = v is TimeOnly to ? to.Ticks : ((TimeSpan)v).Ticks % TimeSpan.TicksPerDay;
                b.Write((byte)5); Write40(b, ticks);
                break;
            }
            default:
            {
                var bytes = Encoding.Unicode.GetBytes(AsString(v));
                if (plp) t.Plp(bytes);
                else { b.Write((ushort)bytes.Length); b.Write(bytes); }
                break;
            }
        }
    }

    static void Write40(BinaryWriter b, long v) { for (int k = 0; k < 5; k++) b.Write((byte)(v >> (8 * k))); }
}

/// <summary>Reads RPC parameter values (TYPE_INFO + value) into .NET values with a PostgreSQL type for NULLs.</summary>
sealed class TdsReader
{
    readonly byte[] d;
    public int Pos;
    public TdsReader(byte[] data, int pos) { d = data; Pos = pos; }
    public bool End => Pos >= d.Length;
    public byte U8() => d[Pos++];
    public ushort U16() { var v = BitConverter.ToUInt16(d, Pos); Pos += 2; return v; }
    public int I32() { var v = BitConverter.ToInt32(d, Pos); Pos += 4; return v; }
    public string Chars(int n) { var s = Encoding.Unicode.GetString(d, Pos, 2 * n); Pos += 2 * n; return s; }
    byte[] Bytes(int n) { var b = d.AsSpan(Pos, n).ToArray(); Pos += n; return b; }

    byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(d, Pos); Pos += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int chunk = I32(); chunk > 0; chunk = I32()) ms.Write(Bytes(chunk));
        return ms.ToArray();
    }

    static readonly DateTime Epoch1900 = new(1900, 1, 1);
    static long Int(byte[] b) { long v = 0; for (int k = b.Length - 1; k >= 0; k--) v = (v << 8) | b[k]; return v; }

    public (object, NpgsqlDbType?) Value()
    {
        byte type = U8();
        switch (type)
        {
            case 0x1F: return (null, null);
            case 0x30: return ((short)U8(), NpgsqlDbType.Smallint);
            case 0x32: return (U8() != 0, NpgsqlDbType.Boolean);
            case 0x34: return (Fixed(2, 0x26), NpgsqlDbType.Smallint);
            case 0x38: return (Fixed(4, 0x26), NpgsqlDbType.Integer);
            case 0x7F: return (Fixed(8, 0x26), NpgsqlDbType.Bigint);
            case 0x3B: return (Fixed(4, 0x6D), NpgsqlDbType.Real);
            case 0x3E: return (Fixed(8, 0x6D), NpgsqlDbType.Double);
            case 0x3D: return (Fixed(8, 0x6F), NpgsqlDbType.Timestamp);
            case 0x3A: return (Fixed(4, 0x6F), NpgsqlDbType.Timestamp);
            case 0x3C: return (Fixed(8, 0x6E), NpgsqlDbType.Numeric);
            case 0x7A: return (Fixed(4, 0x6E), NpgsqlDbType.Numeric);
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
            {
                int max = U8(), len = U8();
                var ty = type switch
                {
                    0x26 => max <= 2 ? NpgsqlDbType.Smallint : max == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Bigint,
                    0x68 => NpgsqlDbType.Boolean, 0x6D => max == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double,
                    0x6F => NpgsqlDbType.Timestamp, 0x6E => NpgsqlDbType.Numeric, _ => NpgsqlDbType.Uuid,
                };
                return (len == 0 ? null : Convert(type, Bytes(len), 0), ty);
            }
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
            {
                U8(); U8(); int scale = U8(), len = U8();
                return (len == 0 ? null : Convert(0x6A, Bytes(len), scale), NpgsqlDbType.Numeric);
            }
            case 0x28: { int len = U8(); return (len == 0 ? null : Convert(0x28, Bytes(len), 0), NpgsqlDbType.Date); }
            case 0x29: case 0x2A: case 0x2B:
            {
                int scale = U8(), len = U8();
                var ty = type == 0x29 ? NpgsqlDbType.Interval : type == 0x2A ? NpgsqlDbType.Timestamp : NpgsqlDbType.TimestampTz;
                return (len == 0 ? null : Convert(type, Bytes(len), scale), ty);
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = U16();
                bool text = type is 0xE7 or 0xEF or 0xA7 or 0xAF;
                if (text) Bytes(5);
                byte[] raw;
                if (max == 0xFFFF) raw = Plp();
                else { int len = U16(); raw = len == 0xFFFF ? null : Bytes(len); }
                if (!text) return (raw, NpgsqlDbType.Bytea);
                // Non-Unicode text parameters are decoded as code page 1252, whatever collation
                // sits in the five skipped bytes. SQL Server uses that collation.
                var enc = type is 0xE7 or 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252);
                return (raw == null ? null : enc.GetString(raw), raw == null ? null : NpgsqlDbType.Text);
            }
            case 0x23: case 0x63: case 0x22:
            {
                I32();
                if (type != 0x22) Bytes(5);
                int len = I32();
                var raw = len == -1 ? null : Bytes(len);
                if (type == 0x22) return (raw, NpgsqlDbType.Bytea);
                var enc = type == 0x63 ? Encoding.Unicode : Encoding.GetEncoding(1252);
                return (raw == null ? null : enc.GetString(raw), NpgsqlDbType.Text);
            }
            case 0xF1:
            {
                if (U8() != 0) throw new NotSupportedException("XML parameters with a schema are not supported.");
                var raw = Plp();
                return (raw == null ? null : Encoding.Unicode.GetString(raw), NpgsqlDbType.Xml);
            }
            // sql_variant, table-valued parameters and any other unlisted type fail here, though
            // SQL Server accepts them.
            default: throw new NotSupportedException($"TDS parameter type 0x{type:X2} is not supported by this SQL Server stand-in.");
        }
    }

    object Fixed(int len, byte asType) => Convert(asType, Bytes(len), 0);

    static object Convert(byte type, byte[] b, int scale)
    {
        switch (type)
        {
            case 0x26: return b.Length switch { 1 => (short)b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b) };
            case 0x68: return b[0] != 0;
            case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b) : (object)BitConverter.ToDouble(b);
            case 0x24: return new Guid(b);
            case 0x6E:
                long money = b.Length == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                return money / 10000m;
            case 0x6F:
                if (b.Length == 4) return Epoch1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return Epoch1900.AddDays(BitConverter.ToInt32(b, 0)).AddTicks((BitConverter.ToUInt32(b, 4) * 10_000_000L + 150) / 300);
            case 0x6A:
            {
                var mag = new BigInteger(b.AsSpan(1), isUnsigned: true);
                if (mag.GetBitLength() <= 96 && scale <= 28)
                {
                    var w = new byte[12];
                    mag.ToByteArray(isUnsigned: true).AsSpan().CopyTo(w);
                    return new decimal(BitConverter.ToInt32(w, 0), BitConverter.ToInt32(w, 4), BitConverter.ToInt32(w, 8), b[0] == 0, (byte)scale);
                }
                var v = (decimal)mag / (decimal)Math.Pow(10, scale);
                return b[0] == 0 ? -v : v;
            }
            case 0x28: return new DateTime(Int(b) * TimeSpan.TicksPerDay);
            case 0x29: return new TimeSpan(Int(b) * (long)Math.Pow(10, 7 - scale));
            case 0x2A: case 0x2B:
            {
                int tl = type == 0x2A ? b.Length - 3 : b.Length - 5;
                long time = Int(b[..tl]) * (long)Math.Pow(10, 7 - scale), days = Int(b[tl..(tl + 3)]);
                var dt = new DateTime(days * TimeSpan.TicksPerDay + time);
                // A datetimeoffset parameter keeps only its UTC instant because the two offset
                // bytes are ignored. SQL Server keeps the offset with the value.
                return type == 0x2A ? dt : DateTime.SpecifyKind(dt, DateTimeKind.Utc);
            }
        }
        throw new NotSupportedException($"TDS type 0x{type:X2}");
    }
}
