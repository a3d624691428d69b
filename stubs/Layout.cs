// Stand-in for Unity's scene and prefab files: builds GameObjects from the JSON layouts described in
// DESIGN.md ("Layouts"). Not a Unity API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Layout
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        /// <summary>A prefab: kept out of the scene, and no messages run on it.</summary>
        internal static GameObject BuildPrefab(string file)
        {
            var go = Build(JsonDocument.Parse(File.ReadAllText(file)).RootElement);
            Engine.s_roots.Remove(go);
            return go;
        }

        internal static void BuildScene(string file)
        {
            var roots = JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray().Select(Build).ToArray();
            foreach (var go in Engine.All(roots)) go.m_asset = false;
            foreach (var go in roots) Engine.Activate(go);
        }

        static GameObject Build(JsonElement layout)
        {
            var fields = new List<Action<GameObject>>();
            var root = Make(layout, null, fields);
            foreach (var set in fields) set(root);
            return root;
        }

        static GameObject Make(JsonElement e, Transform parent, List<Action<GameObject>> fields)
        {
            GameObject go;
            if (e.TryGetProperty("prefab", out var prefab))
                go = Engine.Copy(Resources.Load<GameObject>("Prefab/UI/" + prefab.GetString()), parent);
            else
            {
                go = new GameObject("");
                go.transform.SetParent(parent, false);
            }
            go.name = e.GetProperty("name").GetString();
            foreach (var o in Engine.All(new[] { go })) o.m_asset = true;
            if (e.TryGetProperty("active", out var active)) go.m_active = active.GetBoolean();
            if (e.TryGetProperty("components", out var components))
                foreach (var c in components.EnumerateArray())
                {
                    var component = go.AddComponent(FindType(c.GetProperty("type").GetString()));
                    foreach (var p in c.EnumerateObject().Where(p => p.Name != "type"))
                        fields.Add(root => Set(component, p.Name, p.Value, root));
                }
            if (e.TryGetProperty("rect", out var rect))
            {
                go.EnsureRect();
                ((RectTransform)go.transform).m_size = new Vector2(rect[0].GetSingle(), rect[1].GetSingle());
            }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Make(child, go.transform, fields);
            return go;
        }

        static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out var type)) return type;
            for (int pass = 0; pass < 2 && type == null; pass++)
            {
                if (pass == 1) Assembly.Load("Assembly-CSharp");
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            }
            return s_types[name] = type ?? throw new InvalidDataException("No component type " + name);
        }

        static void Set(Component component, string key, JsonElement value, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo field = null;
            for (var t = component.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(key, flags);
            var property = field == null ? component.GetType().GetProperty(key) : null;
            var type = field?.FieldType ?? property?.PropertyType ?? throw new InvalidDataException($"No {key} in {component.GetType().Name}");
            if (typeof(Events.UnityEvent).IsAssignableFrom(type))
            {
                // "PATH:Method": a persistent listener, as the editor wires On_Click methods.
                var parts = value.GetString().Split(':');
                // A Unity persistent listener names its exact target component; here the first
                // component on that object with a parameterless method of this name is taken.
                var target = Resolve(root, parts[0]).gameObject.m_components.First(c => Engine.FindMethod(c.GetType(), parts[1]) != null);
                ((Events.UnityEvent)(field?.GetValue(component) ?? property.GetValue(component))).m_persistent.Add((target, parts[1]));
                return;
            }
            var converted = Convert(value, type, root);
            if (field != null) field.SetValue(component, converted);
            else property.SetValue(component, converted);
        }

        static object Convert(JsonElement value, Type type, GameObject root)
        {
            if (type.IsArray)
            {
                var items = value.EnumerateArray().ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType(), root), i);
                return array;
            }
            if (type == typeof(GameObject)) return Resolve(root, value.GetString()).gameObject;
            if (typeof(Transform).IsAssignableFrom(type)) return Resolve(root, value.GetString());
            if (typeof(Component).IsAssignableFrom(type)) return Resolve(root, value.GetString()).GetComponent(type);
            if (type == typeof(Color)) return new Color(value[0].GetSingle(), value[1].GetSingle(), value[2].GetSingle(), value[3].GetSingle());
            return JsonSerializer.Deserialize(value.GetRawText(), type);
        }

        static Transform Resolve(GameObject root, string path) =>
            (path == "." ? root.transform : root.transform.Find(path)) ?? throw new InvalidDataException($"No {path} under {root.name}");
    }
}
