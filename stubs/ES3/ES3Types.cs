// Stand-in for the Easy Save 3 asset, written from its callers in src/ and src/ES3Types.
// An ES3Type turns values of one .NET type into JSON and back. The classes generated into the
// ES3Types namespace (Card, CardRecord, TreeInfo) are found by reflection; everything else
// (primitives, strings, enums, DateTime, arrays, lists, dictionaries, plain structs such as
// Vector3) is handled by the built-in types below.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

public abstract class ES3Type
{
    /// <summary>The .NET type this ES3Type writes and reads.</summary>
    public Type type;

    protected ES3Type(Type type)
    {
        this.type = type;
    }

    /// <summary>Returns the JSON for <paramref name="obj"/>; null stays null.</summary>
    public JsonNode Write(object obj)
    {
        return obj == null ? null : WriteValue(obj);
    }

    /// <summary>Returns the value stored as <paramref name="node"/>; JSON null gives null.</summary>
    public object Read(JsonNode node)
    {
        return node == null ? null : ReadValue(node);
    }

    protected abstract JsonNode WriteValue(object obj);
    protected abstract object ReadValue(JsonNode node);
}

/// <summary>Names the members a generated ES3Type writes.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class ES3PropertiesAttribute : Attribute
{
    public readonly string[] members;

    public ES3PropertiesAttribute(params string[] members)
    {
        this.members = members;
    }
}

/// <summary>Base of the generated types: an object is a JSON object of named properties.</summary>
public abstract class ES3ObjectType : ES3Type
{
    protected ES3ObjectType(Type type) : base(type) { }

    protected abstract void WriteObject(object obj, ES3Writer writer);
    protected abstract void ReadObject<T>(ES3Reader reader, object obj);
    protected abstract object ReadObject<T>(ES3Reader reader);

    protected override JsonNode WriteValue(object obj)
    {
        var writer = new ES3Writer();
        WriteObject(obj, writer);
        return writer.target;
    }

    protected override object ReadValue(JsonNode node)
    {
        return ReadObject<object>(new ES3Reader(node.AsObject()));
    }
}

/// <summary>A one-dimensional array, written as a JSON array of its elements (a list too: see ES3ListType).</summary>
public class ES3ArrayType : ES3Type
{
    public ES3Type elementType;

    public ES3ArrayType(Type type, ES3Type elementType) : base(type)
    {
        this.elementType = elementType;
    }

    protected override JsonNode WriteValue(object obj)
    {
        var json = new JsonArray();
        foreach (object item in (IEnumerable)obj)
            json.Add(elementType.Write(item));
        return json;
    }

    protected override object ReadValue(JsonNode node)
    {
        JsonArray json = node.AsArray();
        Array array = Array.CreateInstance(type.GetElementType(), json.Count);
        for (int i = 0; i < json.Count; i++)
            array.SetValue(elementType.Read(json[i]), i);
        return array;
    }
}

/// <summary>A List&lt;T&gt;, written as a JSON array of its elements.</summary>
public class ES3ListType : ES3ArrayType
{
    public ES3ListType(Type type) : base(type, ES3TypeMgr.GetOrCreate(type.GetGenericArguments()[0])) { }

    protected override object ReadValue(JsonNode node)
    {
        var list = (IList)Activator.CreateInstance(type);
        foreach (JsonNode item in node.AsArray())
            list.Add(elementType.Read(item));
        return list;
    }
}

/// <summary>A Dictionary&lt;K,V&gt;, written as a JSON array of {"key": ..., "value": ...} pairs.</summary>
public class ES3DictionaryType : ES3Type
{
    public ES3Type keyType;
    public ES3Type valueType;

    public ES3DictionaryType(Type type) : base(type)
    {
        Type[] arguments = type.GetGenericArguments();
        keyType = ES3TypeMgr.GetOrCreate(arguments[0]);
        valueType = ES3TypeMgr.GetOrCreate(arguments[1]);
    }

    protected override JsonNode WriteValue(object obj)
    {
        var json = new JsonArray();
        foreach (DictionaryEntry entry in (IDictionary)obj)
            json.Add(new JsonObject { ["key"] = keyType.Write(entry.Key), ["value"] = valueType.Write(entry.Value) });
        return json;
    }

    protected override object ReadValue(JsonNode node)
    {
        var dictionary = (IDictionary)Activator.CreateInstance(type);
        foreach (JsonNode pair in node.AsArray())
            dictionary[keyType.Read(pair["key"])] = valueType.Read(pair["value"]);
        return dictionary;
    }
}

/// <summary>Primitives, strings and decimals as JSON values, enums by name, DateTime as a round-trip string.</summary>
public class ES3BuiltInType : ES3Type
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
    };

    public ES3BuiltInType(Type type) : base(type) { }

    public static bool Handles(Type type)
    {
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
    }

    protected override JsonNode WriteValue(object obj)
    {
        if (type.IsEnum)
            return JsonValue.Create(obj.ToString());
        if (type == typeof(DateTime))
            return JsonValue.Create(((DateTime)obj).ToString("o"));
        return JsonSerializer.SerializeToNode(obj, type, options);
    }

    protected override object ReadValue(JsonNode node)
    {
        if (type.IsEnum)
            return Enum.Parse(type, node.GetValue<string>());
        if (type == typeof(DateTime))
            return DateTime.Parse(node.GetValue<string>(), null, System.Globalization.DateTimeStyles.RoundtripKind);
        return node.Deserialize(type, options);
    }
}

/// <summary>Any other class or struct (e.g. Vector3): its public fields and public read-write properties.</summary>
public class ES3ReflectedType : ES3Type
{
    public ES3ReflectedType(Type type) : base(type) { }

    IEnumerable<MemberInfo> Members()
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
        IEnumerable<MemberInfo> fields = type.GetFields(flags).Where(f => !f.IsInitOnly);
        IEnumerable<MemberInfo> properties = type.GetProperties(flags)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                        && p.GetGetMethod() != null && p.GetSetMethod() != null);
        return fields.Concat(properties);
    }

    static Type MemberType(MemberInfo member)
    {
        return member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
    }

    protected override JsonNode WriteValue(object obj)
    {
        var json = new JsonObject();
        foreach (MemberInfo member in Members())
        {
            object value = member is FieldInfo field ? field.GetValue(obj) : ((PropertyInfo)member).GetValue(obj);
            json[member.Name] = ES3TypeMgr.GetOrCreate(MemberType(member)).Write(value);
        }
        return json;
    }

    protected override object ReadValue(JsonNode node)
    {
        // A struct is boxed once here, so the setters below change the box that is returned.
        object obj = type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null
            ? Activator.CreateInstance(type)
            : RuntimeHelpers.GetUninitializedObject(type);
        Dictionary<string, MemberInfo> members = Members().ToDictionary(m => m.Name);
        foreach (KeyValuePair<string, JsonNode> property in node.AsObject())
        {
            if (!members.TryGetValue(property.Key, out MemberInfo member))
                continue;
            object value = ES3TypeMgr.GetOrCreate(MemberType(member)).Read(property.Value);
            if (member is FieldInfo field)
                field.SetValue(obj, value);
            else
                ((PropertyInfo)member).SetValue(obj, value);
        }
        return obj;
    }
}

// The built-in types the generated classes name.
public class ES3Type_DateTime : ES3BuiltInType
{
    public static ES3Type Instance = new ES3Type_DateTime();
    public ES3Type_DateTime() : base(typeof(DateTime)) { }
}

public class ES3Type_bool : ES3BuiltInType
{
    public static ES3Type Instance = new ES3Type_bool();
    public ES3Type_bool() : base(typeof(bool)) { }
}

public class ES3Type_intArray : ES3ArrayType
{
    public static ES3Type Instance = new ES3Type_intArray();
    public ES3Type_intArray() : base(typeof(int[]), ES3TypeMgr.GetOrCreate(typeof(int))) { }
}

/// <summary>Finds the ES3Type for a .NET type, creating built-in ones on first use.</summary>
static class ES3TypeMgr
{
    static readonly object sync = new object();
    static Dictionary<Type, ES3Type> types;

    internal static ES3Type GetOrCreate(Type type)
    {
        lock (sync)
        {
            if (types == null)
            {
                types = new Dictionary<Type, ES3Type>();
                AddGeneratedTypes();
            }
            if (!types.TryGetValue(type, out ES3Type es3Type))
            {
                es3Type = Create(type);
                types[type] = es3Type;
            }
            return es3Type;
        }
    }

    /// <summary>
    /// As Easy Save does, instantiates the classes in the ES3Types namespace: first those marked
    /// [ES3Properties] (their constructors set their static Instance), then the array types built on them.
    /// </summary>
    static void AddGeneratedTypes()
    {
        List<Type> candidates = typeof(ES3Type).Assembly.GetTypes()
            .Where(t => t.Namespace == "ES3Types" && !t.IsAbstract && typeof(ES3Type).IsAssignableFrom(t)
                        && t.GetConstructor(Type.EmptyTypes) != null)
            .ToList();
        IEnumerable<Type> objectTypes = candidates.Where(t => t.IsDefined(typeof(ES3PropertiesAttribute), false));
        IEnumerable<Type> arrayTypes = candidates.Where(t => typeof(ES3ArrayType).IsAssignableFrom(t));
        foreach (Type t in objectTypes.Concat(arrayTypes))
        {
            var es3Type = (ES3Type)Activator.CreateInstance(t);
            types[es3Type.type] = es3Type;
        }
    }

    static ES3Type Create(Type type)
    {
        if (type.IsArray)
            return new ES3ArrayType(type, GetOrCreate(type.GetElementType()));
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            return new ES3ListType(type);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            return new ES3DictionaryType(type);
        if (ES3BuiltInType.Handles(type))
            return new ES3BuiltInType(type);
        return new ES3ReflectedType(type);
    }
}
