// Stand-in for the Revit host's Autodesk.Revit.DB.ExtensibleStorage: schemas registered per session, entities kept per element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }
    public enum ContainerType { Simple, Array, Map }

    public class Field
    {
        internal Field() { }
        public string FieldName { get; internal set; }
        public Type ValueType { get; internal set; }
        public Type KeyType { get; internal set; }
        public ContainerType ContainerType { get; internal set; }
        public Schema Schema { get; internal set; }
        internal bool hasUnit;
    }

    public class FieldBuilder
    {
        internal readonly Field field;
        internal FieldBuilder(Field f) { field = f; }
        public FieldBuilder SetUnitType(UnitType unitType) { field.hasUnit = unitType != UnitType.UT_Undefined; return this; }
        public FieldBuilder SetSpec(ForgeTypeId spec) { field.hasUnit = spec != null && !spec.Empty(); return this; }
        public FieldBuilder SetSubSchemaGUID(Guid guid) { return this; }
    }

    public class SchemaBuilder
    {
        readonly Schema schema;
        public SchemaBuilder(Guid guid) { schema = new Schema(guid); }
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) { return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) { return this; }
        public SchemaBuilder SetVendorId(string vendorId) { return this; }
        public SchemaBuilder SetSchemaName(string name) { schema.SchemaName = name; return this; }
        public FieldBuilder AddSimpleField(string name, Type type) => Add(name, ContainerType.Simple, null, type);
        public FieldBuilder AddArrayField(string name, Type type) => Add(name, ContainerType.Array, null, type);
        public FieldBuilder AddMapField(string name, Type keyType, Type valueType) => Add(name, ContainerType.Map, keyType, valueType);
        FieldBuilder Add(string name, ContainerType c, Type key, Type value)
        {
            if (schema.fields.Any(f => f.FieldName == name)) throw new Exceptions.ArgumentException("A field named " + name + " is already in the schema.");
            var f = new Field { FieldName = name, ContainerType = c, KeyType = key, ValueType = value, Schema = schema };
            schema.fields.Add(f);
            return new FieldBuilder(f);
        }
        public Schema Finish()
        {
            if (Schema.registry.ContainsKey(schema.GUID)) throw new Exceptions.InvalidOperationException("A schema with this GUID is already registered.");
            if (string.IsNullOrEmpty(schema.SchemaName)) throw new Exceptions.InvalidOperationException("The schema has no name.");
            Schema.registry[schema.GUID] = schema;
            return schema;
        }
    }

    public class Schema
    {
        internal static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();
        internal readonly List<Field> fields = new List<Field>();
        internal Schema(Guid guid) { GUID = guid; }
        public Guid GUID { get; }
        public string SchemaName { get; internal set; }
        public static Schema Lookup(Guid guid) => registry.TryGetValue(guid, out var s) ? s : null;
        public Field GetField(string name) => fields.FirstOrDefault(f => f.FieldName == name);
    }

    /// <summary>The values of one schema on one element; a copy is handed out and stored, as in the host.</summary>
    public class Entity
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Entity other) { Schema = other.Schema; foreach (var kv in other.values) values[kv.Key] = Clone(kv.Value); }
        public Schema Schema { get; }
        public bool IsValid() => Schema != null;

        public T Get<T>(string fieldName) => Get<T>(FieldOf(fieldName), false);
        public T Get<T>(Field field) => Get<T>(field, false);
        public T Get<T>(string fieldName, DisplayUnitType unit) => Get<T>(FieldOf(fieldName), true);
        public T Get<T>(string fieldName, ForgeTypeId unit) => Get<T>(FieldOf(fieldName), true);
        public void Set<T>(string fieldName, T value) => Set(FieldOf(fieldName), value, false);
        public void Set<T>(Field field, T value) => Set(field, value, false);
        public void Set<T>(string fieldName, T value, DisplayUnitType unit) => Set(FieldOf(fieldName), value, true);
        public void Set<T>(string fieldName, T value, ForgeTypeId unit) => Set(FieldOf(fieldName), value, true);

        Field FieldOf(string name)
        {
            if (Schema == null) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            return Schema.GetField(name) ?? throw new Exceptions.ArgumentException("There is no field named " + name + " in the schema " + Schema.SchemaName + ".");
        }

        void CheckType(Field f, Type t, bool withUnit)
        {
            Type expected;
            switch (f.ContainerType)
            {
                case ContainerType.Array: expected = typeof(IList<>).MakeGenericType(f.ValueType); break;
                case ContainerType.Map: expected = typeof(IDictionary<,>).MakeGenericType(f.KeyType, f.ValueType); break;
                default: expected = f.ValueType; break;
            }
            if (t != expected) throw new Exceptions.ArgumentException("The field " + f.FieldName + " holds " + expected.Name + ", not " + t.Name + ".");
            // Fields holding doubles carry a unit: it must be given exactly when the field has one.
            if (f.ValueType == typeof(double) || f.ValueType == typeof(XYZ) || f.ValueType == typeof(UV))
                if (f.hasUnit != withUnit) throw new Exceptions.ArgumentException("The unit given does not fit the field " + f.FieldName + ".");
        }

        T Get<T>(Field f, bool withUnit)
        {
            CheckType(f, typeof(T), withUnit);
            if (values.TryGetValue(f.FieldName, out var v)) return (T)Clone(v);
            switch (f.ContainerType)
            {
                case ContainerType.Array: return (T)Activator.CreateInstance(typeof(List<>).MakeGenericType(f.ValueType));
                case ContainerType.Map: return (T)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(f.KeyType, f.ValueType));
                default:
                    if (typeof(T) == typeof(string)) return (T)(object)"";
                    if (typeof(T) == typeof(Entity)) return (T)(object)new Entity();
                    if (typeof(T) == typeof(ElementId)) return (T)(object)ElementId.InvalidElementId;
                    return default(T);
            }
        }

        void Set<T>(Field f, T value, bool withUnit)
        {
            CheckType(f, typeof(T), withUnit);
            if (value == null) throw new Exceptions.ArgumentNullException("value");
            values[f.FieldName] = Clone(value);
        }

        static object Clone(object v)
        {
            if (v is Entity e) return new Entity(e);
            if (v is IDictionary d && v.GetType().IsGenericType)
            {
                var args = v.GetType().GetInterfaces().Concat(new[] { v.GetType() }).First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>)).GetGenericArguments();
                var copy = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                foreach (DictionaryEntry kv in d) copy[kv.Key] = Clone(kv.Value);
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var arg = v.GetType().GetInterfaces().Concat(new[] { v.GetType() }).First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)).GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(arg));
                foreach (var x in l) copy.Add(Clone(x));
                return copy;
            }
            return v;
        }
        internal Entity Copy() => new Entity(this);
    }

    public class DataStorage : Element
    {
        public static DataStorage Create(Document document) => document.AddNew(new DataStorage());
    }
}
