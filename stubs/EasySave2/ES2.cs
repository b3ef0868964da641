// Stand-in for Easy Save 2's ES2: values saved and loaded by "path?tag=name", each file a JSON object of tags.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public static class ES2
{
    public static void Save<T>(T param, string identifier)
    {
        string path = PathOf(identifier);
        Dictionary<string, JsonElement> tags = Read(path);
        tags[TagOf(identifier)] = JsonSerializer.SerializeToElement(param);
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(path, JsonSerializer.Serialize(tags));
    }

    // Throws when the tag is not in the file.
    public static T Load<T>(string identifier)
    {
        return Read(PathOf(identifier))[TagOf(identifier)].Deserialize<T>();
    }

    static Dictionary<string, JsonElement> Read(string path)
    {
        if (!File.Exists(path)) return new Dictionary<string, JsonElement>();
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
    }

    static string PathOf(string identifier)
    {
        int q = identifier.IndexOf('?');
        return q < 0 ? identifier : identifier.Substring(0, q);
    }

    static string TagOf(string identifier)
    {
        int at = identifier.IndexOf("?tag=");
        return at < 0 ? "" : identifier.Substring(at + 5);
    }
}
