// Stand-in for the Easy Save 3 asset, written from its callers in src/.
// Every key lives in one JSON file under Application.persistentDataPath; each Save reads the file,
// replaces the key and writes the file back. Nothing is encrypted: the settings keep the password only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES3
{
    /// <summary>The encryption the game names; this stand-in saves without it.</summary>
    public enum EncryptionType { None, AES }

    static readonly object fileLock = new object();
    static readonly JsonSerializerOptions fileFormat = new JsonSerializerOptions
    {
        WriteIndented = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping // keeps "<my_tree>k__BackingField" readable
    };

    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        // The declared type decides how the value is written, as Load<T> reads it back with that type.
        Type type = typeof(T) == typeof(object) && value != null ? value.GetType() : typeof(T);
        JsonNode node = ES3TypeMgr.GetOrCreate(type).Write(value);
        lock (fileLock)
        {
            JsonObject root = ReadFile(settings);
            root[key] = node;
            WriteFile(settings, root);
        }
    }

    public static T Load<T>(string key, ES3Settings settings)
    {
        JsonNode node;
        lock (fileLock)
        {
            JsonObject root = ReadFile(settings);
            if (!root.TryGetPropertyValue(key, out node))
                throw new KeyNotFoundException("Key \"" + key + "\" was not found in " + settings.FullPath);
        }
        object value = ES3TypeMgr.GetOrCreate(typeof(T)).Read(node);
        return value == null ? default(T) : (T)value;
    }

    public static bool KeyExists(string key)
    {
        return KeyExists(key, new ES3Settings());
    }

    public static bool KeyExists(string key, ES3Settings settings)
    {
        lock (fileLock)
            return ReadFile(settings).ContainsKey(key);
    }

    static JsonObject ReadFile(ES3Settings settings)
    {
        string path = settings.FullPath;
        if (!File.Exists(path))
            return new JsonObject();
        string text = File.ReadAllText(path);
        return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
    }

    static void WriteFile(ES3Settings settings, JsonObject root)
    {
        string path = settings.FullPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Write a temporary file first so an interrupted write never leaves half a save file.
        string temp = path + ".tmp";
        File.WriteAllText(temp, root.ToJsonString(fileFormat));
        File.Move(temp, path, true);
    }
}

public class ES3Settings
{
    public ES3.EncryptionType encryptionType = ES3.EncryptionType.None;
    public string encryptionPassword = "password";
    /// <summary>File name relative to Application.persistentDataPath.</summary>
    public string path = "SaveFile.es3";

    public ES3Settings() { }

    public ES3Settings(ES3.EncryptionType encryptionType, string encryptionPassword)
    {
        this.encryptionType = encryptionType;
        this.encryptionPassword = encryptionPassword;
    }

    public string FullPath
    {
        get { return Path.Combine(UnityEngine.Application.persistentDataPath, path); }
    }
}
