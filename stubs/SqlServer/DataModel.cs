/*
 * Stand-in for SQL Server: the data the stand-in serves. The JSON data file (see README.md and the
 * "_format" field of sample.json) is read with Newtonsoft.Json into the classes below; Load then
 * adds the system databases, gives every database, schema and object a stable id and flattens the
 * extended properties into one list per database, which the statements read and change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SqlServerStandIn
{
    public class DataFile
    {
        public List<LoginData> Logins = new List<LoginData>();
        public List<DatabaseData> Databases = new List<DatabaseData>();
    }

    public class LoginData
    {
        public string Name;
        public string Password;
    }

    public class DatabaseData
    {
        public string Name;
        public Dictionary<string, string> ExtendedProperties;
        public List<SchemaData> Schemas = new List<SchemaData>();
        public List<RoleData> Roles = new List<RoleData>();
        public List<TableData> Tables = new List<TableData>();
        public List<TableData> Views = new List<TableData>();
        public List<RoutineData> Procedures = new List<RoutineData>();
        public List<RoutineData> Functions = new List<RoutineData>();

        [JsonIgnore] public int Id;
        [JsonIgnore] public List<DbObject> Objects = new List<DbObject>();
        [JsonIgnore] public List<EpEntry> Properties = new List<EpEntry>();
    }

    public class SchemaData
    {
        public string Name;
        public Dictionary<string, string> ExtendedProperties;
        [JsonIgnore] public int Id;
    }

    public class RoleData
    {
        public string Name;
        public bool IsFixedRole;
        public Dictionary<string, string> ExtendedProperties;
    }

    /// <summary>Type, length (characters for char types, -1 for max), precision and scale.</summary>
    public class TypedData
    {
        public string Name;
        public string Type;
        public int? Length;
        public int? Precision;
        public int? Scale;
        public Dictionary<string, string> ExtendedProperties;
    }

    public class ColumnData : TypedData
    {
        public bool Nullable = true;
    }

    public class ParameterData : TypedData
    {
        public string Default;
        public bool Output;
    }

    public class KeyData
    {
        public string Name;
        public string Type;
        public List<string> Columns = new List<string>();
        public string ReferencedTable;
        public List<string> ReferencedColumns = new List<string>();
        public Dictionary<string, string> ExtendedProperties;
        [JsonIgnore] public int ObjectId;
    }

    public class IndexData
    {
        public string Name;
        public bool Clustered;
        public bool Unique;
        public bool PrimaryKey;
        public List<string> Columns = new List<string>();
        public Dictionary<string, string> ExtendedProperties;
        [JsonIgnore] public int IndexId;
    }

    public class TriggerData
    {
        public string Name;
        public string Definition;
        public Dictionary<string, string> ExtendedProperties;
        [JsonIgnore] public int ObjectId;
    }

    /// <summary>A table or a view; Definition is used for views only.</summary>
    public class TableData
    {
        public string Schema = "dbo";
        public string Name;
        public bool IsMsShipped;
        public string Definition;
        public List<ColumnData> Columns = new List<ColumnData>();
        public List<KeyData> Keys = new List<KeyData>();
        public List<IndexData> Indexes = new List<IndexData>();
        public List<TriggerData> Triggers = new List<TriggerData>();
        public List<JToken> Rows = new List<JToken>();
        public Dictionary<string, string> ExtendedProperties;
    }

    /// <summary>A procedure (kind P) or a function (kind IF, TF or FN).</summary>
    public class RoutineData
    {
        public string Schema = "dbo";
        public string Name;
        public string Kind;
        public bool IsMsShipped;
        public string Definition;
        public string ReturnType;
        public List<ColumnData> Columns = new List<ColumnData>();
        public List<ParameterData> Parameters = new List<ParameterData>();
        public Dictionary<string, string> ExtendedProperties;
    }

    /// <summary>One row of sys.all_objects: a table, view, routine, key constraint or trigger.</summary>
    public class DbObject
    {
        public int ObjectId;
        public SchemaData Schema;
        public string Name;
        public string Type;
        public bool IsMsShipped;
        public string Definition;
        public TableData Table;
        public RoutineData Routine;
    }

    /// <summary>One extended property with its address; unused levels are null.</summary>
    public class EpEntry
    {
        public string[] Levels = new string[6];
        public string Name;
        public string Value;
    }

    public class ServerData
    {
        public static readonly StringComparer Names = StringComparer.OrdinalIgnoreCase;
        public List<LoginData> Logins;
        public List<DatabaseData> Databases = new List<DatabaseData>();
        /// <summary>Guards the extended properties, which statements change at run time.</summary>
        public readonly object Lock = new object();

        public static ServerData Load(string path)
        {
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            DataFile file = JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(path), settings);
            var data = new ServerData { Logins = file.Logins ?? new List<LoginData>() };
            int id = 1;
            foreach (string name in new[] { "master", "tempdb", "model", "msdb" })
            {
                DatabaseData system = (file.Databases ?? new List<DatabaseData>()).FirstOrDefault(d => Names.Equals(d.Name, name));
                data.Add(system ?? new DatabaseData { Name = name }, id++);
            }
            foreach (DatabaseData db in file.Databases ?? new List<DatabaseData>())
            {
                if (data.FindDatabase(db.Name) == null)
                {
                    data.Add(db, id++);
                }
            }
            return data;
        }

        public DatabaseData FindDatabase(string name)
        {
            return Databases.FirstOrDefault(d => Names.Equals(d.Name, name));
        }

        private void Add(DatabaseData db, int id)
        {
            db.Id = id;
            Databases.Add(db);
            var schemas = new List<SchemaData>();
            // Only these four built-in schemas are made, with ids 1 to 4 as in SQL Server. SQL
            // Server also has a schema for each fixed database role, such as db_owner from id
            // 16384. Here such a schema exists only if the file lists it, and then it gets an id
            // from 5 upward.
            string[] builtIn = { "dbo", "guest", "INFORMATION_SCHEMA", "sys" };
            for (int i = 0; i < builtIn.Length; i++)
            {
                SchemaData given = (db.Schemas ?? new List<SchemaData>()).FirstOrDefault(s => Names.Equals(s.Name, builtIn[i]));
                schemas.Add(given ?? new SchemaData { Name = builtIn[i] });
                schemas[i].Id = i + 1;
            }
            foreach (SchemaData s in db.Schemas ?? new List<SchemaData>())
            {
                if (!schemas.Contains(s))
                {
                    s.Id = schemas.Count + 1;
                    schemas.Add(s);
                }
            }
            db.Schemas = schemas;
            db.Roles = db.Roles ?? new List<RoleData>();
            db.Tables = db.Tables ?? new List<TableData>();
            db.Views = db.Views ?? new List<TableData>();
            db.Procedures = db.Procedures ?? new List<RoutineData>();
            db.Functions = db.Functions ?? new List<RoutineData>();

            // Object ids follow the file's order, so they stay the same from run to run.
            int nextId = 1000 + 1000 * id;
            AddProperties(db, db.ExtendedProperties);
            foreach (SchemaData s in db.Schemas)
            {
                AddProperties(db, s.ExtendedProperties, "SCHEMA", s.Name);
            }
            foreach (RoleData r in db.Roles)
            {
                AddProperties(db, r.ExtendedProperties, "USER", r.Name);
            }
            foreach (TableData t in db.Tables.Concat(db.Views))
            {
                bool isView = db.Views.Contains(t);
                string kind = isView ? "VIEW" : "TABLE";
                t.Columns = t.Columns ?? new List<ColumnData>();
                t.Keys = t.Keys ?? new List<KeyData>();
                t.Indexes = t.Indexes ?? new List<IndexData>();
                t.Triggers = t.Triggers ?? new List<TriggerData>();
                t.Rows = t.Rows ?? new List<JToken>();
                db.Objects.Add(new DbObject { ObjectId = nextId++, Schema = FindSchema(db, t.Schema), Name = t.Name, Type = isView ? "V" : "U", IsMsShipped = t.IsMsShipped, Definition = isView ? t.Definition : null, Table = t });
                AddProperties(db, t.ExtendedProperties, "SCHEMA", t.Schema, kind, t.Name);
                foreach (ColumnData c in t.Columns)
                {
                    AddProperties(db, c.ExtendedProperties, "SCHEMA", t.Schema, kind, t.Name, "COLUMN", c.Name);
                }
                foreach (KeyData k in t.Keys)
                {
                    k.Type = k.Type != null && k.Type.Trim().ToUpperInvariant().StartsWith("F") ? "F" : (k.Type ?? "PK").Trim().ToUpperInvariant();
                    k.ObjectId = nextId++;
                    db.Objects.Add(new DbObject { ObjectId = k.ObjectId, Schema = FindSchema(db, t.Schema), Name = k.Name, Type = k.Type, IsMsShipped = t.IsMsShipped, Table = t });
                    AddProperties(db, k.ExtendedProperties, "SCHEMA", t.Schema, kind, t.Name, "CONSTRAINT", k.Name);
                    // A primary or unique key always has its own index, as in SQL Server.
                    if (k.Type != "F" && !t.Indexes.Any(i => Names.Equals(i.Name, k.Name)))
                    {
                        t.Indexes.Add(new IndexData { Name = k.Name, Unique = true, PrimaryKey = k.Type == "PK", Clustered = k.Type == "PK" && !t.Indexes.Any(i => i.Clustered), Columns = k.Columns });
                    }
                }
                // A table with no clustered index gets no index_id 0 heap row here, though SQL
                // Server's sys.indexes has one. Nonclustered indexes are numbered from 2 in list
                // order.
                int indexId = 2;
                foreach (IndexData i in t.Indexes)
                {
                    i.IndexId = i.Clustered ? 1 : indexId++;
                    string level = i.PrimaryKey || t.Keys.Any(k => Names.Equals(k.Name, i.Name)) ? "CONSTRAINT" : "INDEX";
                    AddProperties(db, i.ExtendedProperties, "SCHEMA", t.Schema, kind, t.Name, level, i.Name);
                }
                foreach (TriggerData tr in t.Triggers)
                {
                    tr.ObjectId = nextId++;
                    db.Objects.Add(new DbObject { ObjectId = tr.ObjectId, Schema = FindSchema(db, t.Schema), Name = tr.Name, Type = "TR", IsMsShipped = t.IsMsShipped, Definition = tr.Definition, Table = t });
                    AddProperties(db, tr.ExtendedProperties, "SCHEMA", t.Schema, kind, t.Name, "TRIGGER", tr.Name);
                }
            }
            foreach (RoutineData r in db.Procedures.Concat(db.Functions))
            {
                r.Kind = db.Procedures.Contains(r) ? "P" : (r.Kind ?? "FN").Trim().ToUpperInvariant();
                r.Columns = r.Columns ?? new List<ColumnData>();
                r.Parameters = r.Parameters ?? new List<ParameterData>();
                string kind = r.Kind == "P" ? "PROCEDURE" : "FUNCTION";
                db.Objects.Add(new DbObject { ObjectId = nextId++, Schema = FindSchema(db, r.Schema), Name = r.Name, Type = r.Kind, IsMsShipped = r.IsMsShipped, Definition = r.Definition, Routine = r });
                AddProperties(db, r.ExtendedProperties, "SCHEMA", r.Schema, kind, r.Name);
                foreach (ParameterData p in r.Parameters)
                {
                    AddProperties(db, p.ExtendedProperties, "SCHEMA", r.Schema, kind, r.Name, "PARAMETER", p.Name);
                }
                foreach (ColumnData c in r.Columns)
                {
                    AddProperties(db, c.ExtendedProperties, "SCHEMA", r.Schema, kind, r.Name, "COLUMN", c.Name);
                }
            }
        }

        /// <summary>An object's schema; a schema the file does not list is added.</summary>
        private static SchemaData FindSchema(DatabaseData db, string name)
        {
            name = string.IsNullOrEmpty(name) ? "dbo" : name;
            SchemaData schema = db.Schemas.FirstOrDefault(s => Names.Equals(s.Name, name));
            if (schema == null)
            {
                schema = new SchemaData { Name = name, Id = db.Schemas.Max(s => s.Id) + 1 };
                db.Schemas.Add(schema);
            }
            return schema;
        }

        private static void AddProperties(DatabaseData db, Dictionary<string, string> properties, params string[] levels)
        {
            if (properties == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> p in properties)
            {
                var entry = new EpEntry { Name = p.Key, Value = p.Value };
                Array.Copy(levels, entry.Levels, levels.Length);
                db.Properties.Add(entry);
            }
        }

        // ---- type facts, as the catalog views report them ----

        private static readonly string[] CharTypes = { "char", "varchar", "nchar", "nvarchar", "binary", "varbinary" };
        private static readonly string[] TimeTypes = { "date", "time", "datetime2", "datetimeoffset", "smalldatetime", "datetime" };

        public static string TypeOf(TypedData t)
        {
            return (t.Type ?? "nvarchar").Trim().ToLowerInvariant();
        }

        public static int? CharMaxLength(TypedData t)
        {
            string type = TypeOf(t);
            if (CharTypes.Contains(type))
            {
                return t.Length ?? 1;
            }
            switch (type)
            {
                case "text":
                case "image":
                    return int.MaxValue;
                case "ntext":
                    return 1073741823;
                case "xml":
                    return -1;
            }
            return null;
        }

        public static int? NumericPrecision(TypedData t)
        {
            switch (TypeOf(t))
            {
                case "tinyint": return 3;
                case "smallint": return 5;
                case "int": return 10;
                case "bigint": return 19;
                case "real": return 24;
                case "float": return 53;
                case "money": return 19;
                case "smallmoney": return 10;
                case "decimal":
                case "numeric": return t.Precision ?? 18;
            }
            return null;
        }

        public static int? NumericScale(TypedData t)
        {
            switch (TypeOf(t))
            {
                case "tinyint":
                case "smallint":
                case "int":
                case "bigint": return 0;
                case "money":
                case "smallmoney": return 4;
                case "decimal":
                case "numeric": return t.Scale ?? 0;
            }
            return null;
        }

        /// <summary>
        /// Only time, datetime2 and datetimeoffset report a precision here. SQL Server's
        /// INFORMATION_SCHEMA.COLUMNS also gives 0 for date and smalldatetime and 3 for datetime,
        /// where this gives null.
        /// </summary>
        public static int? DatetimePrecision(TypedData t)
        {
            switch (TypeOf(t))
            {
                case "time":
                case "datetime2":
                case "datetimeoffset": return t.Scale ?? 7;
            }
            return null;
        }

        /// <summary>sys.parameters-like length: characters for char types, -1 for max, else bytes.</summary>
        public static int ParameterLength(TypedData t)
        {
            string type = TypeOf(t);
            if (CharTypes.Contains(type))
            {
                return t.Length ?? 1;
            }
            switch (type)
            {
                case "bit":
                case "tinyint": return 1;
                case "smallint": return 2;
                case "int":
                case "real":
                case "smallmoney":
                case "smalldatetime": return 4;
                case "bigint":
                case "float":
                case "money":
                case "datetime":
                case "datetime2": return 8;
                case "date": return 3;
                case "time": return 5;
                case "datetimeoffset": return 10;
                case "uniqueidentifier": return 16;
                case "text":
                case "ntext":
                case "image": return 16;
                case "xml": return -1;
                case "decimal":
                case "numeric":
                    int p = t.Precision ?? 18;
                    return p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17;
            }
            return t.Length ?? 0;
        }

        public static bool IsTimeType(TypedData t)
        {
            return TimeTypes.Contains(TypeOf(t));
        }

        /// <summary>Rows travel as int, bit or nvarchar: the small integer types as int, bit as bit, the rest as text.</summary>
        public static WireType WireTypeOf(TypedData t)
        {
            // SQL Server sends each column in its declared type. Here bigint, decimal, dates and
            // every other type except tinyint, smallint, int and bit reach the client as nvarchar
            // strings.
            switch (TypeOf(t))
            {
                case "tinyint":
                case "smallint":
                case "int": return WireType.Int;
                case "bit": return WireType.Bit;
            }
            return WireType.NVarChar;
        }

        /// <summary>A JSON cell as the wire value of its column; null for JSON null or a missing cell.</summary>
        public static object CellValue(JToken cell, WireType type)
        {
            if (cell == null || cell.Type == JTokenType.Null || cell.Type == JTokenType.Undefined)
            {
                return null;
            }
            object raw = cell is JValue ? ((JValue)cell).Value : cell.ToString(Formatting.None);
            switch (type)
            {
                case WireType.Int:
                    return Convert.ToInt32(raw, CultureInfo.InvariantCulture);
                case WireType.Bit:
                    return raw is string ? bool.Parse((string)raw) : Convert.ToBoolean(raw, CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(raw, CultureInfo.InvariantCulture);
            }
        }
    }
}
