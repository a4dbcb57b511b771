// Part of the SQL Server stand-in: turns the T-SQL that src/ sends into MariaDB's, and nothing more.
using System.Text;

static class TSql
{
    /// <summary>
    /// `+` beside a string literal → `||`; `(nolock)` and `dbo.` dropped; getdate → now; isnull → ifnull;
    /// `;` before each insert/update/delete that starts a statement (outside strings and parentheses).
    /// </summary>
    public static string Translate(string sql)
    {
        StringBuilder sb = new StringBuilder();
        int depth = 0;
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            int end = i + 1;
            if (c == '\'' || c == '"' || c == '[')
            {
                char close = c == '[' ? ']' : c;
                while (end < sql.Length)
                {
                    if (sql[end++] != close)
                        continue;
                    if (close == ']' || end == sql.Length || sql[end] != close)
                        break;
                    end++;
                }
            }
            else if (c == '(' && string.Compare(sql, i, "(nolock)", 0, 8, true) == 0)
            {
                i += 8;
                continue;
            }
            else if (c == '+' && (LastNonSpace(sb) == '\'' || NextNonSpace(sql, i + 1) == '\''))
            {
                sb.Append("||");
                i++;
                continue;
            }
            else if (IsWordChar(c) || c == '@')
            {
                while (end < sql.Length && IsWordChar(sql[end]))
                    end++;
                string word = sql.Substring(i, end - i).ToLowerInvariant();
                if (word == "dbo" && end < sql.Length && sql[end] == '.')
                {
                    i = end + 1;
                    continue;
                }
                if (word == "getdate" || word == "isnull")
                {
                    sb.Append(word == "getdate" ? "now" : "ifnull");
                    i = end;
                    continue;
                }
                if ((word == "insert" || word == "update" || word == "delete") && depth == 0
                    && LastNonSpace(sb) != ';' && LastNonSpace(sb) != '\0')
                    sb.Append(';');
            }
            else if (c == '(')
                depth++;
            else if (c == ')')
                depth--;
            sb.Append(sql, i, end - i);
            i = end;
        }
        return sb.ToString();
    }

    /// <summary>A procedure's name without `[ ]` and `dbo.`.</summary>
    public static string ProcedureName(string name)
    {
        name = name.Replace("[", "").Replace("]", "");
        return name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? name.Substring(4) : name;
    }

    private static bool IsWordChar(char c)
    {
        return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
    }

    private static char LastNonSpace(StringBuilder sb)
    {
        for (int i = sb.Length - 1; i >= 0; i--)
            if (!char.IsWhiteSpace(sb[i]))
                return sb[i];
        return '\0';
    }

    private static char NextNonSpace(string s, int i)
    {
        while (i < s.Length && char.IsWhiteSpace(s[i]))
            i++;
        return i < s.Length ? s[i] : '\0';
    }
}
