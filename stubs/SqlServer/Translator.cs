// SQL text handling for the SQL Server stand-in (see Program.cs): splits a batch into statements and
// applies the few T-SQL -> PostgreSQL rewrites this project needs. Everything else passes unchanged.
using System.Text;
using System.Text.RegularExpressions;

static class Translator
{
    const RegexOptions RO = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline;

    static readonly Regex CreateLogin = new(@"^\s*CREATE\s+LOGIN\s+\[?(\w+)\]?\s+WITH\s+PASSWORD\s*=\s*N?'((?:[^']|'')*)'.*$", RO);
    static readonly Regex CreateUser = new(@"^\s*CREATE\s+USER\s+\[?(\w+)\]?\s+(?:FOR|FROM)\s+LOGIN\s+\[?(\w+)\]?\s*$", RO);
    static readonly Regex AddRoleMember = new(@"^\s*EXEC(?:UTE)?\s+(?:\[?(?:dbo|sys)\]?\.)?\[?sp_addrolemember\]?\s+(?:@rolename\s*=\s*)?N?'(\w+)'\s*,\s*(?:@membername\s*=\s*)?N?'(\w+)'\s*$", RO);
    static readonly Regex Backup = new(@"^\s*BACKUP\s+DATABASE\s+\[?(\w+)\]?\s+TO\s+DISK\s*=\s*(?:N?'((?:[^']|'')*)'|(@\w+)).*$", RO);
    static readonly Regex ClientSet = new(@"^\s*SET\s+(NOCOUNT|FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*$", RO);
    static readonly Regex Ddl = new(@"^\s*(CREATE|ALTER)\s+TABLE\b", RO);
    static readonly Regex DateTimeType = new(@"\bDATETIME\b", RO);
    static readonly Regex Identity = new(@"\bIDENTITY\b(?:\s*\(\s*(-?\d+)\s*,\s*(-?\d+)\s*\))?", RO);
    static readonly Regex GetDate = new(@"\bGETDATE\s*\(\s*\)", RO);
    static readonly Regex ConvertCall = new(@"\bCONVERT\s*\(", RO);
    static readonly Regex CharType = new(@"^\s*N?(?:VAR)?CHAR\s*(?:\(\s*(?:\d+|MAX)\s*\))?\s*$", RO);
    static readonly Regex TranWord = new(@"^\s*(BEGIN|COMMIT|ROLLBACK)\s+TRAN\b", RO);

    static readonly Dictionary<string, string> DateStyles = new() { ["103"] = "DD/MM/YYYY" };

    /// <summary>Copy of the text with string literals, quoted identifiers and comments blanked out
    /// (same length), so regexes only see SQL code.</summary>
    public static string Mask(string s)
    {
        var m = s.ToCharArray();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            int end;
            if (c == '\'' || c == '"')
            {
                end = i + 1;
                while (end < s.Length && !(s[end] == c && (end + 1 >= s.Length || s[end + 1] != c))) end += s[end] == c ? 2 : 1;
                for (int k = i + 1; k < end && k < s.Length; k++) m[k] = ' ';
                i = end + 1;
            }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
            {
                end = s.IndexOf('\n', i); if (end < 0) end = s.Length;
                for (int k = i; k < end; k++) m[k] = ' ';
                i = end;
            }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
            {
                end = s.IndexOf("*/", i + 2, StringComparison.Ordinal); end = end < 0 ? s.Length : end + 2;
                for (int k = i; k < end; k++) m[k] = ' ';
                i = end;
            }
            else if (c == '$' && Regex.Match(s.Substring(i), @"^\$(\w*)\$") is { Success: true } dq && (i == 0 || !char.IsLetterOrDigit(s[i - 1])))
            {
                int close = s.IndexOf(dq.Value, i + dq.Length, StringComparison.Ordinal);
                end = close < 0 ? s.Length : close + dq.Length;
                for (int k = i + dq.Length; k < end - dq.Length && k < s.Length; k++) m[k] = ' ';
                i = end;
            }
            else i++;
        }
        return new string(m);
    }

    /// <summary>Splits a batch on semicolons outside literals and comments; drops empty pieces.</summary>
    public static List<string> Split(string sql)
    {
        var masked = Mask(sql);
        var list = new List<string>();
        int start = 0;
        for (int i = 0; i <= masked.Length; i++)
        {
            if (i < masked.Length && masked[i] != ';') continue;
            if (masked.Substring(start, i - start).Trim().Length > 0) list.Add(sql.Substring(start, i - start).Trim());
            start = i + 1;
        }
        return list;
    }

    public static bool IsClientSet(string stmt) => ClientSet.IsMatch(stmt);

    public static bool MatchCreateUser(string stmt, out string user, out string login)
    {
        var m = CreateUser.Match(stmt);
        user = m.Success ? m.Groups[1].Value.ToLowerInvariant() : null;
        login = m.Success ? m.Groups[2].Value.ToLowerInvariant() : null;
        return m.Success;
    }

    /// <summary>The path is a string literal or a parameter, whose value parametro gives.</summary>
    public static bool MatchBackup(string stmt, Func<string, object> parametro, out string db, out string path)
    {
        var m = Backup.Match(stmt);
        db = m.Success ? m.Groups[1].Value : null;
        path = null;
        if (!m.Success) return false;
        path = m.Groups[3].Success ? Convert.ToString(parametro(m.Groups[3].Value)) : m.Groups[2].Value.Replace("''", "'");
        path = path.Replace('\\', '/');
        path = Regex.Replace(path, @"^[A-Za-z]:", "");
        return true;
    }

    public static string QuoteIdent(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    /// <summary>The plain text rewrites. May return several statements separated by ';'.</summary>
    public static string Translate(string stmt)
    {
        // Anything after the password, such as the DEFAULT_DATABASE or CHECK_POLICY options SQL
        // Server honours, is matched by the trailing pattern and dropped, and the login name is
        // lowercased into a PostgreSQL role.
        var m = CreateLogin.Match(stmt);
        if (m.Success)
            return $"CREATE ROLE {QuoteIdent(m.Groups[1].Value.ToLowerInvariant())} LOGIN PASSWORD '{m.Groups[2].Value}'";
        m = AddRoleMember.Match(stmt);
        if (m.Success)
        {
            string role = m.Groups[1].Value.ToLowerInvariant(), who = QuoteIdent(m.Groups[2].Value.ToLowerInvariant());
            // Only db_datareader is mapped here, to a SELECT grant on the current and future
            // tables of public; any other role, such as db_datawriter or db_owner, which SQL
            // Server accepts, raises error 15014 instead.
            string privs = role switch
            {
                "db_datareader" => "SELECT",
                _ => throw new StubError(15014, $"The role '{m.Groups[1].Value}' is not supported by this SQL Server stand-in."),
            };
            return $"GRANT {privs} ON ALL TABLES IN SCHEMA public TO {who}; " +
                   $"ALTER DEFAULT PRIVILEGES IN SCHEMA public GRANT {privs} ON TABLES TO {who}";
        }
        stmt = TranWord.Replace(stmt, "$1 TRANSACTION");
        if (Ddl.IsMatch(Mask(stmt)))
        {
            stmt = ReplaceCode(stmt, DateTimeType, _ => "TIMESTAMP(3)");
            stmt = ReplaceCode(stmt, Identity, x =>
            {
                string seed = x.Groups[1].Success ? x.Groups[1].Value : "1", step = x.Groups[2].Success ? x.Groups[2].Value : "1";
                return "GENERATED BY DEFAULT AS IDENTITY" + (seed == "1" && step == "1" ? "" : $" (START WITH {seed} INCREMENT BY {step})");
            });
        }
        stmt = ReplaceCode(stmt, GetDate, _ => "LOCALTIMESTAMP");
        return RewriteConvert(stmt);
    }

    /// <summary>Regex replace that only touches code (not literals or comments).</summary>
    static string ReplaceCode(string sql, Regex re, Func<Match, string> repl)
    {
        var matches = re.Matches(Mask(sql));
        var sb = new StringBuilder(sql);
        for (int k = matches.Count - 1; k >= 0; k--)
        {
            var x = matches[k];
            sb.Remove(x.Index, x.Length).Insert(x.Index, repl(x));
        }
        return sb.ToString();
    }

    /// <summary>convert(varchar(n), X, 103) -> to_char(X, 'DD/MM/YYYY') .</summary>
    static string RewriteConvert(string sql)
    {
        for (bool changed = true; changed;)
        {
            changed = false;
            var masked = Mask(sql);
            var calls = ConvertCall.Matches(masked);
            for (int k = calls.Count - 1; k >= 0 && !changed; k--)
            {
                int open = calls[k].Index + calls[k].Length - 1, depth = 0, close = -1;
                var commas = new List<int>();
                for (int i = open; i < masked.Length && close < 0; i++)
                {
                    if (masked[i] == '(') depth++;
                    else if (masked[i] == ')' && --depth == 0) close = i;
                    else if (masked[i] == ',' && depth == 1) commas.Add(i);
                }
                if (close < 0 || commas.Count != 2) continue;
                string type = sql.Substring(open + 1, commas[0] - open - 1);
                string value = sql.Substring(commas[0] + 1, commas[1] - commas[0] - 1).Trim();
                string style = sql.Substring(commas[1] + 1, close - commas[1] - 1).Trim();
                if (!CharType.IsMatch(type) || !DateStyles.TryGetValue(style, out var fmt)) continue;
                sql = sql.Substring(0, calls[k].Index) + $"to_char({value}, '{fmt}')" + sql.Substring(close + 1);
                changed = true;
            }
        }
        return sql;
    }

    public static bool IsTransactionControl(string stmt) =>
        Regex.IsMatch(stmt, @"^\s*(BEGIN|START|COMMIT|ROLLBACK|END|SAVEPOINT|RELEASE|ABORT)\b", RO);

    /// <summary>Tracks the transaction state a statement leaves: true = opened, false = closed, null = unchanged.</summary>
    public static bool? TransactionEffect(string stmt)
    {
        if (Regex.IsMatch(stmt, @"^\s*(BEGIN|START\s+TRANSACTION)\b", RO)) return true;
        if (Regex.IsMatch(stmt, @"^\s*ROLLBACK\s+(TRANSACTION\s+|WORK\s+)?TO\b", RO)) return null;
        if (Regex.IsMatch(stmt, @"^\s*(COMMIT|ROLLBACK|END|ABORT)\b", RO)) return false;
        return null;
    }

    /// <summary>TDS DONE CurCmd code for the statement's first keyword.</summary>
    public static ushort CommandCode(string stmt)
    {
        var w = Regex.Match(stmt, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
        return w switch { "SELECT" or "WITH" or "VALUES" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, "MERGE" => 0x117, _ => 0 };
    }
}

/// <summary>An error the stand-in itself raises, sent to the client as a TDS ERROR token.</summary>
sealed class StubError : Exception
{
    public int Number { get; }
    public StubError(int number, string message) : base(message) { Number = number; }
}
