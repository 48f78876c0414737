/*
 * Turns CSV text into a list of row objects, either a JsonArray of JsonObjects or a Lua table
 * keyed from 1. The first line is the header, and every later cell is stored under the header name
 * at the same column. Cells become an int if they parse as one, else a float (invariant culture),
 * else a string. The Lua variant also reads a header column starting with "__types:" that limits
 * which conversion each column may use, so a cell that fails its declared type ends up as nil.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using SimpleJson;
using LuaInterface;

public class CSVParser
{
    /// <summary>
    /// The lookahead accepts a comma only when an even number of quote characters follows it to the
    /// end of the line, so commas inside a quoted field are not split points: a,"b,c",d gives a,
    /// "b,c" and d.
    /// </summary>
    static string SPLIT_RE = @",(?=(?:[^\""]*\""[^\""]*\"")*(?![^\""]*\""))";  
    /// <summary>
    /// The two-character pairs are listed before the single characters, so \r\n counts as one
    /// break. A trailing newline leaves an empty last line, which the empty-first-cell check drops.
    /// </summary>
    static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
    static char[] TRIM_CHARS = { '\"' };
    static char[] SPLIT_CHARS = { ',' };

    static Regex SPLIT_REGEX = new Regex(SPLIT_RE);
    static Regex LINE_SPLIT_REGEX = new Regex(LINE_SPLIT_RE);

    public static JsonArray ParseInJson(string text)
    {
        var lines = LINE_SPLIT_REGEX.Split(text);
        var head = SPLIT_REGEX.Split(lines[0]);
        var list = new JsonArray(lines.Length);

        for (int i = 1; i < lines.Length; i++)
        {
            string[] cols;
            // Rows with no quote character use the cheaper plain Split, since they cannot hold a
            // quoted comma.
            if (lines[i].IndexOf('\"') >= 0)
            {
                cols = SPLIT_REGEX.Split(lines[i]);
            }else{
                cols = lines[i].Split(SPLIT_CHARS);
            }

            // A blank line, or any row whose first cell is empty, is skipped and produces no
            // entry.
            if (cols.Length == 0 || cols[0] == string.Empty)
                continue;

            var row = new JsonObject();
            // Cells beyond the header width are ignored, and a short row simply leaves the missing
            // keys unset.
            for (int j = 0; j < head.Length && j < cols.Length; j++)
            {
                string c = cols[j];
                string h = head[j];

                // Only quote characters at the two ends are stripped, so the quoted cell "b,c" is
                // stored as b,c.
                c = c.Trim(TRIM_CHARS);
 
                object val = c;
                int parsedInt;
                float parsedFloat;
                // The int parse is tried first, so 7 becomes int 7 and 7.5 becomes float 7.5. A
                // quoted "1,000" fails the int parse but passes the float parse with
                // AllowThousands, giving 1000f.
                if (int.TryParse(c, out parsedInt))
                {
                    val = parsedInt;
                }
                else if (float.TryParse(c, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out parsedFloat))
                {
                    val = parsedFloat;
                }

                row[h] = val;
            }

            list.Add(row);

        }

        return list;
    }

    public static LuaInterface.LuaTable ParseInLua(string text)
    {
        var lines = LINE_SPLIT_REGEX.Split(text);
        var head = SPLIT_REGEX.Split(lines[0]);
        var list = UtilEx.NewLuaTable(lines.Length, 0);
        int listIndex = 0;

        int parsedInt;
        float parsedFloat;

        var typeDefs = new System.Collections.Generic.Dictionary<string, string>();
        foreach(string hClmn in head)
        {
            // A header such as __types:hp-int;name-str maps hp to int and name to str. Only the
            // text after the first colon is read, and each entry is split on '-'.
            if (hClmn.StartsWith("__types:"))
            {
                var typeDefStr = hClmn.Split(":".ToCharArray())[1];
                
                foreach(string[] kv in 
                    from tDef in typeDefStr.Split(";".ToCharArray()) select tDef.Split("-".ToCharArray()))
                {
                    typeDefs[kv[0]] = kv[1];
                }               
            }
        }

        for (int i = 1; i < lines.Length; i++)
        {
            string[] cols;
            if (lines[i].IndexOf('\"') >= 0)
            {
                cols = SPLIT_REGEX.Split(lines[i]);
            }
            else
            {
                cols = lines[i].Split(SPLIT_CHARS);
            }

            if (cols.Length == 0 || cols[0] == string.Empty)
                continue;

            var row = UtilEx.NewLuaTable(head.Length, 0);
            for (int j = 0; j < head.Length && j < cols.Length; j++)
            {
                string c = cols[j];
                string h = head[j];

                c = c.Trim(TRIM_CHARS);

                object val = null;
                // With no declared type, a cell falls through int, then float, then string, as in
                // ParseInJson. With a declared type only that conversion is tried: "abc" under int
                // stays null, and "3" under str stays the string "3".
                string typeDef = typeDefs.ContainsKey(h) ? typeDefs[h]: null;
                /// 类型不正确时，输出nil
                /// 在dataTable里， 0^3
                if (val == null){
                    if ((typeDef == null || typeDef == "int")&& int.TryParse(c, out parsedInt))
                    {
                        val = parsedInt;
                    }
                }

                if (val == null){
                    if ((typeDef == null || typeDef == "float")&& float.TryParse(c, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out parsedFloat))
                    {
                        val = parsedFloat;
                    }
                }
                if (val == null){
                    if (typeDef == null || typeDef == "str")
                    {
                        val = c;
                    }
                }
                row[h] = val;
            }

            // The index is incremented before the store, so rows sit at keys 1, 2, … with no gaps
            // for skipped lines, matching Lua's 1-based arrays.
            listIndex++;
            list[listIndex] = row;

        }

        return list;
    }
}
