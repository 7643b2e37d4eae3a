/*
 * Stand-in for SQL Server: answers the statements of the project's Dao classes. Each statement is
 * recognised by distinctive fragments of its whitespace-normalised, lower-cased text; its
 * parameters and literals are then applied to the loaded data. This is no SQL engine: any other
 * statement gets an error saying the stand-in does not serve it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace SqlServerStandIn
{
    public class StatementHandler
    {
        private static readonly StringComparer Names = ServerData.Names;
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Random Random = new Random();
        private readonly ServerData data;

        public StatementHandler(ServerData data)
        {
            this.data = data;
        }

        public ResultSet Execute(Session session, string sql, Dictionary<string, object> p)
        {
            string text = Regex.Replace(sql, @"\s+", " ").Trim().ToLowerInvariant();
            DatabaseData db = data.FindDatabase(session.Database);
            if (text.Contains("from sys.databases"))
            {
                return Databases(text);
            }
            if (text.Contains("from sys.schemas"))
            {
                return Schemas(db, text);
            }
            if (text.Contains("from sys.database_principals"))
            {
                return Principals(db, text, p);
            }
            if (text.Contains("as view_definition") && text.Contains("sys.all_objects"))
            {
                return Tables(db, text, p);
            }
            if (text.Contains("sys.dm_db_partition_stats"))
            {
                return TotalRows(db, p);
            }
            if (text.Contains("with pk as") && text.Contains("sys.all_columns"))
            {
                return Columns(db, p);
            }
            if (text.Contains("from sys.indexes"))
            {
                return Indexes(db, p);
            }
            if (text.Contains("from sys.key_constraints") && text.Contains("from sys.foreign_keys"))
            {
                return Keys(db, p);
            }
            if (text.Contains("sys.triggers"))
            {
                return Triggers(db, p);
            }
            if (text.Contains("as routine_schema"))
            {
                return Routines(db, text, p);
            }
            if (text.Contains("sys.all_columns") && text.Contains("o.type in ("))
            {
                return RoutineColumns(db, text, p);
            }
            if (text.Contains("sys.all_parameters"))
            {
                return RoutineParameters(db, session, p);
            }
            if (text.Contains("fn_listextendedproperty"))
            {
                return ListProperties(db, sql);
            }
            if (Regex.IsMatch(text, @"^exec(ute)? (sys\.)?sp_(add|update|drop)extendedproperty\b"))
            {
                return ChangeProperty(db, sql);
            }
            ResultSet sample = Sample(db, sql);
            if (sample != null)
            {
                return sample;
            }
            string shown = sql.Trim();
            throw new StandInException(50000, "The SQL Server stand-in does not serve this statement: " + (shown.Length > 200 ? shown.Substring(0, 200) : shown));
        }

        // ---- helpers ----

        private static ResultSet NewResult(params ResultColumn[] columns)
        {
            return new ResultSet { Columns = columns.ToList() };
        }

        private static ResultColumn Text(string name)
        {
            return new ResultColumn(name, WireType.NVarChar);
        }

        private static ResultColumn Int(string name, bool nullable = true)
        {
            return new ResultColumn(name, WireType.Int, nullable);
        }

        private static ResultColumn Bit(string name, bool nullable = true)
        {
            return new ResultColumn(name, WireType.Bit, nullable);
        }

        private static string Param(Dictionary<string, object> p, string name)
        {
            object value;
            return p.TryGetValue(name, out value) && value != null ? Convert.ToString(value) : null;
        }

        private static bool? BitParam(Dictionary<string, object> p, string name)
        {
            object value;
            return p.TryGetValue(name, out value) && value != null ? Convert.ToBoolean(value) : (bool?)null;
        }

        private static bool Compare(int left, string op, int right)
        {
            switch (op)
            {
                case ">": return left > right;
                case "<": return left < right;
                case ">=": return left >= right;
                case "<=": return left <= right;
                case "=": return left == right;
                default: return left != right;
            }
        }

        /// <summary>The quoted literals of the IN list that follows "where ... o.type in".</summary>
        private static List<string> TypeList(string text)
        {
            int where = text.LastIndexOf(" where ", StringComparison.Ordinal);
            Match m = Regex.Match(text.Substring(Math.Max(0, where)), @"o\.type in \(([^)]*)\)");
            return Regex.Matches(m.Groups[1].Value, @"'([^']*)'").Cast<Match>().Select(x => x.Groups[1].Value.Trim().ToUpperInvariant()).ToList();
        }

        private static DbObject FindObject(DatabaseData db, string schema, string name, params string[] types)
        {
            if (schema == null || name == null)
            {
                return null;
            }
            return db.Objects.FirstOrDefault(o => Names.Equals(o.Schema.Name, schema) && Names.Equals(o.Name, name) && (types.Length == 0 || types.Contains(o.Type)));
        }

        /// <summary>object_id(name): a one-, two- or three-part name, bracketed or not; one part means dbo.</summary>
        private static DbObject ResolveName(DatabaseData db, string name, params string[] types)
        {
            if (name == null)
            {
                return null;
            }
            List<string> parts = Regex.Matches(name, @"\[((?:[^\]]|\]\])*)\]|""([^""]*)""|([^.\[""]+)").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("]]", "]") : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value.Trim()).ToList();
            if (parts.Count == 0 || parts.Count > 3 || (parts.Count == 3 && !Names.Equals(parts[0], db.Name)))
            {
                return null;
            }
            return FindObject(db, parts.Count == 1 ? "dbo" : parts[parts.Count - 2], parts[parts.Count - 1], types);
        }

        // ---- catalog statements ----

        private ResultSet Databases(string text)
        {
            ResultSet rs = NewResult(Int("database_id"), Text("name"));
            List<Match> conditions = Regex.Matches(text, @"database_id (<>|!=|>=|<=|=|<|>) ?(\d+)").Cast<Match>().ToList();
            Match state = Regex.Match(text, @"state (=) ?(\d+)");
            foreach (DatabaseData d in data.Databases.OrderBy(x => x.Name, Names))
            {
                // Every database counts as online. A state filter keeps all databases when it asks
                // for 0 and none for any other number, while SQL Server keeps the databases
                // actually in that state.
                if (conditions.All(m => Compare(d.Id, m.Groups[1].Value, int.Parse(m.Groups[2].Value))) && (!state.Success || state.Groups[2].Value == "0"))
                {
                    rs.Rows.Add(new object[] { d.Id, d.Name });
                }
            }
            return rs;
        }

        private ResultSet Schemas(DatabaseData db, string text)
        {
            ResultSet rs = NewResult(Int("schema_id"), Text("name"));
            Match m = Regex.Match(text, @"schema_id = ?(\d+) or schema_id between (\d+) and (\d+)");
            foreach (SchemaData s in db.Schemas.OrderBy(x => x.Name, Names))
            {
                if (!m.Success || s.Id == int.Parse(m.Groups[1].Value) || (s.Id >= int.Parse(m.Groups[2].Value) && s.Id <= int.Parse(m.Groups[3].Value)))
                {
                    rs.Rows.Add(new object[] { s.Id, s.Name });
                }
            }
            return rs;
        }

        private ResultSet Principals(DatabaseData db, string text, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Text("name"));
            string type = Param(p, "principalType");
            bool? fixedRole = BitParam(p, "isFixedRole");
            Match excluded = Regex.Match(text, @"name (?:!=|<>) ?'([^']*)'");
            // Only roles are served: a principal type other than R, or a missing isFixedRole,
            // gives no rows. SQL Server also lists users such as dbo and guest.
            if (type == null || type.Trim().ToUpperInvariant() != "R" || fixedRole == null)
            {
                return rs;
            }
            foreach (RoleData r in db.Roles.OrderBy(x => x.Name, Names))
            {
                if (r.IsFixedRole == fixedRole.Value && !(excluded.Success && Names.Equals(r.Name, excluded.Groups[1].Value)))
                {
                    rs.Rows.Add(new object[] { r.Name });
                }
            }
            return rs;
        }

        private ResultSet Tables(DatabaseData db, string text, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Text("TABLE_SCHEMA"), Text("TABLE_NAME"), Text("VIEW_DEFINITION"), Bit("is_ms_shipped", false));
            string type = (Param(p, "TABLE_TYPE") ?? "").Trim().ToUpperInvariant();
            bool filtered = Regex.IsMatch(text, @"is_ms_shipped ?= ?@is_ms_shipped");
            bool? shipped = BitParam(p, "IS_MS_SHIPPED");
            foreach (DbObject o in db.Objects.Where(x => x.Type == type).OrderBy(x => x.Schema.Id).ThenBy(x => x.Name, Names))
            {
                if (!filtered || (shipped != null && o.IsMsShipped == shipped.Value))
                {
                    rs.Rows.Add(new object[] { o.Schema.Name, o.Name, o.Definition, o.IsMsShipped });
                }
            }
            return rs;
        }

        private ResultSet TotalRows(DatabaseData db, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Int("object_id"), Int("rows"));
            DbObject o = FindObject(db, Param(p, "TABLE_SCHEMA"), Param(p, "TABLE_NAME"), "U");
            if (o != null)
            {
                rs.Rows.Add(new object[] { o.ObjectId, o.Table.Rows.Count });
            }
            return rs;
        }

        private ResultSet Columns(DatabaseData db, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Text("COLUMN_NAME"), Bit("is_ms_shipped"), Int("ORDINAL_POSITION"), Bit("IS_NULLABLE"), Text("DATA_TYPE"),
                Int("CHARACTER_MAXIMUM_LENGTH"), Int("NUMERIC_PRECISION"), Int("NUMERIC_SCALE"), Int("DATETIME_PRECISION"), Int("IS_PRIMARY_KEY"), Int("IS_FOREIGN_KEY"));
            DbObject o = FindObject(db, Param(p, "TABLE_SCHEMA"), Param(p, "TABLE_NAME"), "U", "V", "IF", "TF");
            if (o == null)
            {
                return rs;
            }
            List<ColumnData> columns = o.Table != null ? o.Table.Columns : o.Routine.Columns;
            for (int i = 0; i < columns.Count; i++)
            {
                ColumnData c = columns[i];
                bool pk = o.Type == "U" && o.Table.Keys.Any(k => k.Type == "PK" && k.Columns.Contains(c.Name, Names));
                bool fk = o.Type == "U" && o.Table.Keys.Any(k => k.Type == "F" && k.Columns.Contains(c.Name, Names));
                rs.Rows.Add(new object[] { c.Name, o.IsMsShipped, i + 1, c.Nullable, ServerData.TypeOf(c), ServerData.CharMaxLength(c), ServerData.NumericPrecision(c),
                    ServerData.NumericScale(c), ServerData.DatetimePrecision(c), pk ? 1 : 0, fk ? 1 : 0 });
            }
            return rs;
        }

        private ResultSet Indexes(DatabaseData db, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Int("index_id", false), Text("name"), Int("type", false), Bit("is_unique", false), Bit("is_primary_key", false));
            string type = (Param(p, "ownerType") ?? "").Trim().ToUpperInvariant();
            DbObject o = type == "U" || type == "V" ? ResolveName(db, Param(p, "ownerName"), type) : null;
            if (o != null)
            {
                foreach (IndexData i in o.Table.Indexes.OrderBy(x => x.Name, Names))
                {
                    rs.Rows.Add(new object[] { i.IndexId, i.Name, i.Clustered ? 1 : 2, i.Unique || i.PrimaryKey, i.PrimaryKey });
                }
            }
            return rs;
        }

        private ResultSet Keys(DatabaseData db, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Int("object_id"), Text("name"), Text("type"));
            DbObject o = ResolveName(db, Param(p, "parentName"));
            if (o != null && o.Table != null && (o.Type == "U" || o.Type == "V"))
            {
                foreach (KeyData k in o.Table.Keys.OrderBy(x => x.Name, Names))
                {
                    rs.Rows.Add(new object[] { k.ObjectId, k.Name, k.Type == "F" ? "F " : k.Type });
                }
            }
            return rs;
        }

        private ResultSet Triggers(DatabaseData db, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Text("schema_name"), Text("table_name"), Text("trigger_name"), Text("routine_definition"));
            string schema = Param(p, "schema_name");
            DbObject o = FindObject(db, schema, Param(p, "table_name"), "U", "V");
            if (o != null)
            {
                foreach (TriggerData t in o.Table.Triggers)
                {
                    rs.Rows.Add(new object[] { schema, o.Name, t.Name, t.Definition });
                }
            }
            return rs;
        }

        private ResultSet Routines(DatabaseData db, string text, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Text("ROUTINE_SCHEMA"), Text("ROUTINE_NAME"), Bit("is_ms_shipped", false), Text("DATA_TYPE"), Text("ROUTINE_DEFINITION"), Text("ROUTINE_TYPE"));
            List<string> types = TypeList(text);
            bool? shipped = BitParam(p, "IS_MS_SHIPPED");
            if (shipped == null)
            {
                return rs;
            }
            foreach (DbObject o in db.Objects.Where(x => x.Routine != null && types.Contains(x.Type) && x.IsMsShipped == shipped.Value).OrderBy(x => x.Schema.Id).ThenBy(x => x.Name, Names))
            {
                string dataType = o.Type == "IF" || o.Type == "TF" || o.Type == "FT" ? "TABLE" : o.Type == "P" ? null : (o.Routine.ReturnType ?? "int").Trim().ToLowerInvariant();
                rs.Rows.Add(new object[] { o.Schema.Name, o.Name, o.IsMsShipped, dataType, o.Definition, o.Type });
            }
            return rs;
        }

        private ResultSet RoutineColumns(DatabaseData db, string text, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Text("COLUMN_NAME"), Int("ORDINAL_POSITION"), Text("IS_NULLABLE"), Text("DATA_TYPE"), Int("CHARACTER_MAXIMUM_LENGTH"),
                Int("NUMERIC_PRECISION"), Int("NUMERIC_SCALE"), Int("DATETIME_PRECISION"));
            DbObject o = FindObject(db, Param(p, "TABLE_SCHEMA"), Param(p, "TABLE_NAME"), TypeList(text).ToArray());
            if (o != null && o.Routine != null)
            {
                for (int i = 0; i < o.Routine.Columns.Count; i++)
                {
                    ColumnData c = o.Routine.Columns[i];
                    rs.Rows.Add(new object[] { c.Name, i + 1, c.Nullable ? "YES" : "NO", ServerData.TypeOf(c), ServerData.CharMaxLength(c),
                        ServerData.NumericPrecision(c), ServerData.NumericScale(c), ServerData.DatetimePrecision(c) });
                }
            }
            return rs;
        }

        private ResultSet RoutineParameters(DatabaseData db, Session session, Dictionary<string, object> p)
        {
            ResultSet rs = NewResult(Text("Name"), Text("Urn"), Text("DataType"), Text("SystemType"), Int("Length"), Int("NumericPrecision"), Int("NumericScale"),
                Bit("HasDefaultValue"), Text("DefaultValue"), Bit("IsOutputParameter"), Bit("IsCursorParameter"), Int("IDText"), Text("DatabaseName"), Text("ParamName"), Int("Number"));
            DbObject o = FindObject(db, Param(p, "TABLE_SCHEMA"), Param(p, "TABLE_NAME"));
            if (o == null || o.Routine == null)
            {
                return rs;
            }
            foreach (ParameterData a in o.Routine.Parameters)
            {
                string name = a.Name.StartsWith("@") ? a.Name : "@" + a.Name;
                // The Urn always says StoredProcedure and Number is always 1, even for a function;
                // SMO names a function's parent UserDefinedFunction instead.
                string urn = string.Format("Server[@Name='{0}']/Database[@Name='{1}']/StoredProcedure[@Name='{2}' and @Schema='{3}']/Param[@Name='{4}']",
                    Environment.MachineName, db.Name, o.Name, o.Schema.Name, name);
                string type = ServerData.TypeOf(a);
                int scale = ServerData.NumericScale(a) ?? ServerData.DatetimePrecision(a) ?? 0;
                rs.Rows.Add(new object[] { name, urn, type, type, ServerData.ParameterLength(a), ServerData.NumericPrecision(a) ?? 0, scale,
                    a.Default != null, a.Default, a.Output, type == "cursor", o.ObjectId, session.Database, name, 1 });
            }
            return rs;
        }

        // ---- extended properties ----

        /// <summary>The comma-separated arguments: 'text' or N'text' (quotes doubled), or a bare word; default, NULL and '' give null.</summary>
        private static List<string> Arguments(string s)
        {
            var result = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i]))
                {
                    i++;
                }
                if (i < s.Length && (s[i] == 'N' || s[i] == 'n') && i + 1 < s.Length && s[i + 1] == '\'')
                {
                    i++;
                }
                if (i < s.Length && s[i] == '\'')
                {
                    var value = new StringBuilder();
                    i++;
                    while (i < s.Length && !(s[i] == '\'' && (i + 1 >= s.Length || s[i + 1] != '\'')))
                    {
                        value.Append(s[i]);
                        i += s[i] == '\'' ? 2 : 1;
                    }
                    i++;
                    result.Add(value.ToString());
                }
                else
                {
                    int start = i;
                    while (i < s.Length && s[i] != ',')
                    {
                        i++;
                    }
                    string word = s.Substring(start, i - start).Trim();
                    result.Add(Names.Equals(word, "default") || Names.Equals(word, "null") ? null : word);
                }
                while (i < s.Length && s[i] != ',')
                {
                    i++;
                }
                i++;
            }
            return result;
        }

        /// <summary>Six level strings: null for unused levels, types upper-cased.</summary>
        private static string[] Address(List<string> args, int first)
        {
            var levels = new string[6];
            for (int i = 0; i < 6; i += 2)
            {
                string type = first + i < args.Count ? args[first + i] : null;
                if (string.IsNullOrEmpty(type))
                {
                    break;
                }
                levels[i] = type.Trim().ToUpperInvariant();
                string name = first + i + 1 < args.Count ? args[first + i + 1] : null;
                levels[i + 1] = string.IsNullOrEmpty(name) ? null : name;
            }
            return levels;
        }

        /// <summary>An entry is at the address when each used level's type is equal and its name equal or not given.</summary>
        private static bool AtAddress(EpEntry e, string[] levels)
        {
            for (int i = 0; i < 6; i += 2)
            {
                if (levels[i] == null)
                {
                    return e.Levels[i] == null;
                }
                if (!Names.Equals(e.Levels[i], levels[i]) || (levels[i + 1] != null && !Names.Equals(e.Levels[i + 1], levels[i + 1])))
                {
                    return false;
                }
            }
            return true;
        }

        private ResultSet ListProperties(DatabaseData db, string sql)
        {
            // The statement's select list is ignored and rows always carry just name and value.
            // SQL Server's fn_listextendedproperty has objtype, objname, name and value columns
            // and returns the ones selected.
            ResultSet rs = NewResult(Text("name"), Text("value"));
            Match m = Regex.Match(sql, @"fn_listextendedproperty\s*\((.*)\)", Options);
            List<string> args = Arguments(m.Groups[1].Value);
            string name = args.Count > 0 && args[0] != "" ? args[0] : null;
            string[] levels = Address(args, 1);
            lock (data.Lock)
            {
                foreach (EpEntry e in db.Properties.Where(x => AtAddress(x, levels) && (name == null || Names.Equals(x.Name, name))))
                {
                    rs.Rows.Add(new object[] { e.Name, e.Value });
                }
            }
            return rs;
        }

        private ResultSet ChangeProperty(DatabaseData db, string sql)
        {
            Match m = Regex.Match(sql, @"sp_(add|update|drop)extendedproperty\b(.*)$", Options);
            string action = m.Groups[1].Value.ToLowerInvariant();
            List<string> args = Arguments(m.Groups[2].Value.Trim().TrimEnd(';'));
            string name = args.Count > 0 ? args[0] : null;
            // A value left out or given as NULL is stored as an empty string, so listing it later
            // gives '' here, where SQL Server keeps and returns NULL.
            string value = action != "drop" && args.Count > 1 ? args[1] ?? "" : null;
            string[] levels = Address(args, action == "drop" ? 1 : 2);
            string where = string.Join(".", levels.Where((x, i) => i % 2 == 1 && x != null).ToArray());
            where = where == "" ? "object" : where;
            if (string.IsNullOrEmpty(name) || Enumerable.Range(0, 3).Any(i => levels[2 * i] != null && levels[2 * i + 1] == null))
            {
                throw new StandInException(15600, "An invalid parameter or option was specified for procedure 'sp_" + action + "extendedproperty'.");
            }
            lock (data.Lock)
            {
                EpEntry entry = db.Properties.FirstOrDefault(x => AtAddress(x, levels) && Names.Equals(x.Name, name));
                if (action == "add")
                {
                    if (entry != null)
                    {
                        throw new StandInException(15233, "Property cannot be added. Property '" + name + "' already exists for '" + where + "'.");
                    }
                    if (!Exists(db, levels))
                    {
                        throw new StandInException(15135, "Object is invalid. Extended properties are not permitted on '" + where + "', or the object does not exist.");
                    }
                    db.Properties.Add(new EpEntry { Levels = levels, Name = name, Value = value });
                }
                else if (entry == null)
                {
                    throw new StandInException(15217, "Property cannot be updated or deleted. Property '" + name + "' does not exist for '" + where + "'.");
                }
                else if (action == "update")
                {
                    entry.Value = value;
                }
                else
                {
                    db.Properties.Remove(entry);
                }
            }
            return new ResultSet { RowCount = 1 };
        }

        /// <summary>Whether the addressed database, schema, role, object or sub-object exists.</summary>
        private static bool Exists(DatabaseData db, string[] l)
        {
            if (l[0] == null)
            {
                return true;
            }
            if (l[0] == "USER")
            {
                // The USER level is checked against the file's roles only. This data holds no
                // database users, so a property on a user such as dbo is refused with error 15135.
                return l[2] == null && db.Roles.Any(r => Names.Equals(r.Name, l[1]));
            }
            // Level 0 types other than SCHEMA and USER are refused here, though SQL Server accepts
            // more, such as FILEGROUP or ASSEMBLY.
            if (l[0] != "SCHEMA" || !db.Schemas.Any(s => Names.Equals(s.Name, l[1])))
            {
                return false;
            }
            if (l[2] == null)
            {
                return true;
            }
            // Level 1 types other than TABLE, VIEW, PROCEDURE and FUNCTION, such as SYNONYM or
            // TYPE, match no object here, so properties cannot be added to them.
            string[] types = l[2] == "TABLE" ? new[] { "U" } : l[2] == "VIEW" ? new[] { "V" } : l[2] == "PROCEDURE" ? new[] { "P" } : l[2] == "FUNCTION" ? new[] { "IF", "TF", "FN" } : new string[] { "?" };
            DbObject o = FindObject(db, l[1], l[3], types);
            if (o == null || l[4] == null)
            {
                return o != null;
            }
            switch (l[4])
            {
                case "COLUMN":
                    return (o.Table != null ? o.Table.Columns : o.Routine.Columns).Any(c => Names.Equals(c.Name, l[5]));
                case "PARAMETER":
                    return o.Routine != null && o.Routine.Parameters.Any(a => Names.Equals(a.Name, l[5]) || Names.Equals("@" + a.Name, l[5]));
                case "INDEX":
                    return o.Table != null && o.Table.Indexes.Any(i => Names.Equals(i.Name, l[5]));
                case "CONSTRAINT":
                    return o.Table != null && (o.Table.Keys.Any(k => Names.Equals(k.Name, l[5])) || o.Table.Indexes.Any(i => i.PrimaryKey && Names.Equals(i.Name, l[5])));
                case "TRIGGER":
                    return o.Table != null && o.Table.Triggers.Any(t => Names.Equals(t.Name, l[5]));
            }
            return false;
        }

        // ---- table samples ----

        /// <summary>select top (n) [percent] * from [s].[t] [order by newid()], or select * from [s].[t] tablesample (n rows|percent) [order by newid()].</summary>
        private ResultSet Sample(DatabaseData db, string sql)
        {
            const string name = @"\[((?:[^\]]|\]\])*)\]\s*\.\s*\[((?:[^\]]|\]\])*)\]";
            string s = sql.Trim().TrimEnd(';').Trim();
            Match top = Regex.Match(s, @"^select\s+top\s*\(\s*(\d+)\s*\)\s*(percent\s+)?\*\s*from\s+" + name + @"(\s+order\s+by\s+newid\(\s*\))?$", Options);
            Match sample = Regex.Match(s, @"^select\s+\*\s+from\s+" + name + @"\s+tablesample\s*\(\s*(\d+)\s+(rows|percent)\s*\)(\s+order\s+by\s+newid\(\s*\))?$", Options);
            if (!top.Success && !sample.Success)
            {
                return null;
            }
            string schema = (top.Success ? top.Groups[3] : sample.Groups[1]).Value.Replace("]]", "]");
            string table = (top.Success ? top.Groups[4] : sample.Groups[2]).Value.Replace("]]", "]");
            int n = int.Parse(top.Success ? top.Groups[1].Value : sample.Groups[3].Value);
            bool percent = top.Success ? top.Groups[2].Success : Names.Equals(sample.Groups[4].Value, "percent");
            bool shuffle = top.Success ? top.Groups[5].Success : sample.Groups[5].Success;
            DbObject o = FindObject(db, schema, table, "U", "V");
            if (o == null)
            {
                throw new StandInException(208, "Invalid object name '" + schema + "." + table + "'.");
            }
            if (top.Success && percent && n > 100)
            {
                throw new StandInException(1031, "Percent values must be between 0 and 100.");
            }
            TableData t = o.Table;
            ResultSet rs = NewResult(t.Columns.Select(c => new ResultColumn(c.Name, ServerData.WireTypeOf(c))).ToArray());
            var rows = new List<object[]>();
            foreach (JToken row in t.Rows)
            {
                rows.Add(t.Columns.Select((c, i) => ServerData.CellValue(row is JArray ? (i < ((JArray)row).Count ? row[i] : null) : row[c.Name], ServerData.WireTypeOf(c))).ToArray());
            }
            // A tablesample here returns exactly n rows or the ceiling of n percent of the rows;
            // for example, 30 percent of 7 rows is ceil(2.1) = 3. SQL Server samples whole pages,
            // so its count is approximate and can be 0 on a small table. A tablesample percent
            // over 100 is capped at 100 here.
            int count = percent ? (int)Math.Ceiling(Math.Min(n, 100) * rows.Count / 100.0) : Math.Min(n, rows.Count);
            if (shuffle || (sample.Success && count < rows.Count))
            {
                // newid() order shuffles; a tablesample alone picks random rows but keeps their order.
                List<int> picked;
                lock (Random)
                {
                    picked = Enumerable.Range(0, rows.Count).OrderBy(x => Random.Next()).Take(count).ToList();
                }
                rs.Rows = (shuffle ? picked : picked.OrderBy(x => x).ToList()).Select(x => rows[x]).ToList();
            }
            else
            {
                rs.Rows = rows.Take(count).ToList();
            }
            return rs;
        }
    }
}
