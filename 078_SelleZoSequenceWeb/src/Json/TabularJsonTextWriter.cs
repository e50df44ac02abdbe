/*
 * Writes object graphs in a compact tabular form for JavaScript. Each object, dictionary, data
 * row, custom writer or array it reaches becomes an array whose first element is an index into a
 * types table, followed by values in member order. Member names are therefore written once per
 * type rather than once per value. WriteTable emits an object literal with data, types and a
 * factory function that rebuilds plain objects from those rows. The types dictionary is shared by
 * all nested writes and cleared at the start of each WriteTable call.
 */
namespace SelleZo.Sequence.Web.Json
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    public sealed class TabularJsonTextWriter : JsonTextWriter
    {
        /// <summary>
        /// Keys are Type.GetHashCode for objects, arrays and custom writers, or combined name
        /// hashes for dictionaries and data rows. Each entry's Index is the entry count at the time
        /// it was added.
        /// </summary>
        private Dictionary<int, JsonTypeInfo> types = new Dictionary<int, JsonTypeInfo>();

        public TabularJsonTextWriter(TextWriter writer, JsonTextWriterOptions options) : base(writer, options)
        {
        }

        public TabularJsonTextWriter(TextWriter writer) : base(writer)
        {
        }

        public void WriteTable(IEnumerable value)
        {
            // The output contains unquoted property names and a function, which JSON mode cannot
            // represent.
            if (Options.Mode == JsonTextWriterMode.Json)
            {
                throw new InvalidOperationException();
            }
            // Clearing resets indexes so the first type of each table gets index 0.
            types.Clear();
            this.WriteStartObject();
            // The new object scope's counter is 0, so no comma is written before "data:".
            // EndProperty then bumps the counter so the next BeginProperty writes the comma before
            // "types:".
            this.BeginProperty();
            this.WriteRaw("data:");
            if (value == null)
            {
                base.Write(value);
            }
            else
            {
                // One state covers every row, so circular-reference detection spans the whole
                // table.
                var state = new JsonTextWriterState();
                this.WriteStartArray();
                foreach (var item in value)
                {
                    // Write(object, state) dispatches to the overrides below, so each item becomes
                    // a tagged row.
                    WriteArrayElement(item, state);
                }
                this.WriteEndArray();
            }
            this.EndProperty();
            this.BeginProperty();
            this.WriteRaw("types:");
            WriteStartArray();
            if (types.Count > 0)
            {
                var first = true;
                // Commas between type entries are written by hand because this loop does not call
                // BeginArrayElement. TypeKind.ToString gives the quoted names such as "Object" and
                // "Array" that the factory compares against.
                foreach (var t in types.Values)
                {
                    if (!first)
                    {
                        this.WriteRaw(',');
                    }
                    this.WriteStartObject();
                    this.WriteRaw("type: ");
                    this.Write(t.TypeKind.ToString());
                    this.WriteRaw(',');
                    this.WriteRaw("members: ");
                    // Calls base.WriteArray so the name list is written as a plain array, neither
                    // tagged nor added to the types table.
                    base.WriteArray(t.Members, null);
                    this.WriteEndObject();
                    first = false;
                }
            }
            this.WriteEndArray();
            this.EndProperty();
            // The factory uses row[0] to pick a type. For Object, row[i] maps to members[i-1]; for
            // Array, row[1] holds the elements; otherwise it returns row[1]. Any nested JS array
            // value is assumed to be a tagged row and rebuilt recursively.
            this.WriteRaw(
                ", factory : function (row) {" + "\r\n" +
                @"                var t = this.types[row[0]];" + "\r\n" +
                @"                if (t.type == ""Object"") {" + "\r\n" +
                @"                    var obj = {};" + "\r\n" +
                @"                    for (var i = 1; i < row.length; i++) {" + "\r\n" +
                @"                        var val = row[i], p = t.members[i - 1];" + "\r\n" +
                @"                        obj[p] = (val != null && val.constructor === Array) ? this.factory(val) : val;" + "\r\n" +
                @"                    }" + "\r\n" +
                @"                    return obj;" + "\r\n" +
                @"                }" + "\r\n" +
                @"                else if (t.type == ""Array"") {" + "\r\n" +
                @"                    var obj = [];" + "\r\n" +
                @"                    for (var i = 0; i < row[1].length; i++) {" + "\r\n" +
                @"                        var val = row[1][i];" + "\r\n" +
                @"                        obj.push((val != null && val.constructor === Array) ? this.factory(val) : val);" + "\r\n" +
                @"                    }" + "\r\n" +
                @"                    return obj;" + "\r\n" +
                @"                }" + "\r\n" +
                @"                return row[1];" + "\r\n" +
                @"            }");
            this.WriteEndObject();
        }

        internal override void WriteObject(object value, JsonTextWriterState state)
        {
            if (value == null)
            {
                base.WriteObject(value, state);
                return;
            }
            Type type = value.GetType();
            int key = type.GetHashCode();
            bool addMembers = false;
            JsonTypeInfo typeInfo;
            // Members are recorded only on a type's first appearance; later instances rely on
            // reflection returning the same member order.
            if (!this.types.TryGetValue(key, out typeInfo))
            {
                typeInfo = new JsonTypeInfo { Index = this.types.Count, Type = type, TypeKind = JsonTypeKind.Object };
                this.types.Add(key, typeInfo);
                addMembers = true;
            }

            this.WriteStartArray();
            // Writing the index through WriteArrayElement bumps the scope counter, so values that
            // follow get commas. An object with public int fields A=1 and B=2, as the first type,
            // becomes [0,1,2] with members ["A","B"].
            this.WriteArrayElement(typeInfo.Index, state);

            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (var field in fields)
            {
                if (ShouldIgnoreMember(field)) continue;

                if (addMembers)
                {
                    typeInfo.Members.Add(field.Name);
                }

                this.WriteArrayElement(field.GetValue(value), state);
            }

            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            foreach (var property in properties)
            {
                if (ShouldIgnoreMember(property)) continue;

                MethodInfo getter = property.GetGetMethod();
                // Write-only properties and indexers are skipped before the name is recorded,
                // which keeps Members aligned with the values.
                if (getter == null || getter.GetParameters().Length != 0) continue;

                if (addMembers)
                {
                    typeInfo.Members.Add(property.Name);
                }

                this.WriteArrayElement(getter.Invoke(value, null), state);
            }

            this.WriteEndArray();
        }

        internal override void WriteArray(IEnumerable value, JsonTextWriterState state)
        {
            if (value == null)
            {
                base.WriteArray(value, state);
                return;
            }
            Type type = value.GetType();
            int key = type.GetHashCode();
            JsonTypeInfo typeInfo;
            // Arrays record no member names; the factory reads their elements positionally from
            // row[1].
            if (!this.types.TryGetValue(key, out typeInfo))
            {
                typeInfo = new JsonTypeInfo { Index = this.types.Count, Type = type, TypeKind = JsonTypeKind.Array };
                this.types.Add(key, typeInfo);
            }

            this.WriteStartArray();
            this.WriteArrayElement(typeInfo.Index, state);
            // Writes the comma after the index by hand, because base.WriteArray opens a nested
            // scope. EndArrayElement then counts that nested array. A first-seen List<int> {5, 6}
            // becomes [0,[5,6]].
            this.BeginArrayElement();
            base.WriteArray(value, state);
            this.EndArrayElement();
            this.WriteEndArray();
        }

        internal override void WriteDictionary(IDictionary value, JsonTextWriterState state)
        {
            if (value == null)
            {
                base.WriteDictionary(value, state);
                return;
            }
            Type type = value.GetType();
            // The key combines key-name hashes in order, so dictionaries with the same names in the
            // same order share an entry; an empty dictionary gets key 0.
            int key = 0;
            foreach (var k in value.Keys)
            {
                string name = null;
                if (k != null)
                {
                    name = k.ToString();
                }
                if (!string.IsNullOrEmpty(name))
                {
                    // A running multiply-by-31 hash that may overflow silently. Both {"a":…,"b":…}
                    // and a second dictionary with keys a,b in that order get the same key, while
                    // b,a differs.
                    key = unchecked(key * 31 + name.GetHashCode());
                }
            }

            bool addMembers = false;
            JsonTypeInfo typeInfo;
            if (!this.types.TryGetValue(key, out typeInfo))
            {
                typeInfo = new JsonTypeInfo { Index = this.types.Count, Type = type, TypeKind = JsonTypeKind.Object };
                this.types.Add(key, typeInfo);
                addMembers = true;
            }

            this.WriteStartArray();
            this.WriteArrayElement(typeInfo.Index, state);

            foreach (DictionaryEntry kv in value)
            {
                string name = null;
                if (kv.Key != null)
                {
                    name = kv.Key.ToString();
                }
                // Entries whose key is null or has an empty string form are skipped for both names
                // and values, keeping positions aligned.
                if (!string.IsNullOrEmpty(name))
                {
                    if (addMembers)
                    {
                        typeInfo.Members.Add(name);
                    }

                    this.WriteArrayElement(kv.Value, state);
                }
            }

            this.WriteEndArray();
        }

        internal override void WriteDataRow(System.Data.DataRow value, JsonTextWriterState state)
        {
            if (value == null)
            {
                base.WriteDataRow(value, state);
                return;
            }

            Type type = value.GetType();
            int key = 0;
            // Combines column-name hashes in column order, without skipping any column.
            foreach (System.Data.DataColumn col in value.Table.Columns)
            {
                // Tables with the same column names in the same order share one type entry.
                key = unchecked(key * 31 + col.ColumnName.GetHashCode());
            }

            bool addMembers = false;
            JsonTypeInfo typeInfo;
            if (!this.types.TryGetValue(key, out typeInfo))
            {
                typeInfo = new JsonTypeInfo { Index = this.types.Count, Type = type, TypeKind = JsonTypeKind.Object };
                this.types.Add(key, typeInfo);
                addMembers = true;
            }

            this.WriteStartArray();
            this.WriteArrayElement(typeInfo.Index, state);

            foreach (System.Data.DataColumn col in value.Table.Columns)
            {
                if (addMembers)
                {
                    typeInfo.Members.Add(col.ColumnName);
                }

                // Values are read by column name, in column order, matching the recorded members.
                this.WriteArrayElement(value[col.ColumnName], state);
            }

            this.WriteEndArray();
        }

        /// <summary>
        /// Drops the name and writes only the comma and the value. A custom writer calling
        /// WriteProperty therefore emits positional values that match its schema.
        /// </summary>
        internal override void WriteProperty(string name, object value, JsonTextWriterState state)
        {
            this.BeginProperty();
            this.Write(value, state);
            this.EndProperty();
        }

        internal override void WriteSerializable(ICustomJsonTextWriter value, JsonTextWriterState state)
        {
            int key = value.GetType().GetHashCode();
            JsonTypeInfo typeInfo;
            if (!this.types.TryGetValue(key, out typeInfo))
            {
                // The schema comes from the value itself on first sighting, and its Index is
                // overwritten with the table position.
                typeInfo = value.GetSchema();
                typeInfo.Index = this.types.Count;
                this.types.Add(key, typeInfo);
            }
            this.WriteStartArray();
            // The index is written without WriteArrayElement, so the counter stays 0 and the first
            // WriteProperty from value.Write adds no comma. That is why the comma is written by
            // hand.
            this.Write(typeInfo.Index);
            // A schema with no members produces just [index], and value.Write is never called.
            if (typeInfo.Members.Count > 0)
            {
                this.Writer.Write(',');
                value.Write(this);
            }
            this.WriteEndArray();
        }
    }
}
