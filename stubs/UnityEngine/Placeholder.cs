// What a scene or prefab would hold, given as blank placeholders: an object carrying the component
// class, whose serialized references (public or [SerializeField] fields of an engine-object type)
// hold placeholders in turn, each named after its field. Also Instantiate's copying, as Unity
// copies serialized fields and maps references inside the copied hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholder
    {
        const int maxDepth = 8;

        /// <summary>A placeholder object NAME carrying TYPE, under PARENT (or a root), awake when it is live.</summary>
        public static GameObject Create(Type type, string name, Transform parent, bool asset)
        {
            var go = new GameObject(name, !asset) { isPlaceholder = true };
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var path = new List<Type>();
            if (typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type))
                Fill(Host.AddComponent(go, type, false), path);
            go.SetActive(true);
            return go;
        }

        /// <summary>A child NAME of a placeholder that the code looks up and that it lacks.</summary>
        public static GameObject Child(GameObject parent, string name, Type type)
        {
            return Create(type, name, parent.transform, parent.isAsset);
        }

        /// <summary>A component that the code looks up on a placeholder and that it lacks.</summary>
        public static Component AddTo(GameObject go, Type type)
        {
            var c = Host.AddComponent(go, type, false);
            Fill(c, new List<Type>());
            if (go.activeInHierarchy) Host.Activate(c);
            return c;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && !IsEngineType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and lists whose elements are arrays or lists pass this test, though Unity
            // does not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static void Fill(object target, List<Type> path)
        {
            if (path.Count > maxDepth || path.Contains(target.GetType())) return;
            path.Add(target.GetType());
            var owner = (target as Component)?.gameObject;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (value == null && owner != null) f.SetValue(target, Make(ft, f.Name, owner, path));
                }
                else if ((ft.IsArray || typeof(IList).IsAssignableFrom(ft)) && (ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments().FirstOrDefault()) is Type et)
                {
                    // As Unity deserializes them, arrays and lists are never null: empty unless sized.
                    if (value == null) f.SetValue(target, value = ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft));
                    var list = (IList)value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] != null) { if (!typeof(Object).IsAssignableFrom(et) && !et.IsValueType) Fill(list[i], path); continue; }
                        if (typeof(Object).IsAssignableFrom(et)) { if (owner != null) list[i] = Make(et, f.Name + i, Frame(et, f.Name + i, owner), path); }
                        else if (!et.IsValueType && et != typeof(string)) { list[i] = Activator.CreateInstance(et, true); Fill(list[i], path); }
                    }
                }
                else if (ft.IsClass && ft != typeof(string) && !(value is IList))
                {
                    if (value == null) { value = Activator.CreateInstance(ft, true); f.SetValue(target, value); }
                    FillPlain(value, owner, path);
                }
            }
            path.RemoveAt(path.Count - 1);
        }

        static void FillPlain(object value, GameObject owner, List<Type> path)
        {
            if (path.Count > maxDepth || path.Contains(value.GetType())) return;
            path.Add(value.GetType());
            foreach (var f in SerializedFields(value.GetType()))
                if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(value) == null && owner != null)
                    f.SetValue(value, Make(f.FieldType, f.Name, owner, path));
            path.RemoveAt(path.Count - 1);
        }

        static Object Make(Type type, string name, GameObject owner, List<Type> path)
        {
            if (type == typeof(GameObject)) return Nested(typeof(GameObject), name, owner, path);
            if (typeof(Transform).IsAssignableFrom(type)) return ((GameObject)Nested(typeof(GameObject), name, owner, path)).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || path.Contains(type)) return null;
                return ((GameObject)Nested(type, name, owner, path)).GetComponent(type);
            }
            if (type.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// As a scene lays out a row of slots, each element of an array or list of objects sits in a
        /// frame of its own (NAME + "Frame"), which the code may show or hide as the element's parent.
        /// </summary>
        static GameObject Frame(Type type, string name, GameObject owner)
        {
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return owner;
            return Create(typeof(GameObject), name + "Frame", owner.transform, owner.isAsset);
        }

        static Object Nested(Type type, string name, GameObject owner, List<Type> path)
        {
            var go = new GameObject(name, !owner.isAsset) { isPlaceholder = true };
            go.SetActive(false);
            go.transform.SetParent(owner.transform, false);
            if (type != typeof(GameObject)) Fill(Host.AddComponent(go, type, false), path);
            go.SetActive(true);
            return go;
        }
    }

    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent)
        {
            if (original is GameObject go) return Clone(go, parent);
            if (original is Component c)
            {
                int index = c.gameObject.components.IndexOf(c);
                return Clone(c.gameObject, parent).components[index];
            }
            // Only the type carries over here: a fresh instance named name + "(Clone)" with none
            // of the source's serialized fields, whereas Unity copies those fields into the clone.
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var root = Build(original, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) Copy(from, (Component)pair.Value, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Transform from) CopyTransform(from, (Transform)pair.Value);
            if (parent != null) root.transform.SetParent(parent, false);
            root.SetActive(original.activeSelf);
            return root;
        }

        static GameObject Build(GameObject original, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name, true) { isPlaceholder = original.isPlaceholder, tag = original.tag, layer = original.layer };
            go.SetActive(false);
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var c in original.components)
                if (!(c is Transform)) map[c] = Host.AddComponent(go, c.GetType(), false, false);
            foreach (Transform child in original.transform)
            {
                var copy = Build(child.gameObject, map);
                copy.transform.SetParent(go.transform, false);
                if (child.gameObject.activeSelf) copy.SetActive(true);
            }
            return go;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            // Local values are copied even to a root clone, so a copied child without a parent
            // lands at its old local offset in world space, whereas Unity places such a clone at
            // the source's world position and rotation.
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.sizeDelta = a.sizeDelta; b.offsetMin = a.offsetMin; b.offsetMax = a.offsetMax; b.pivot = a.pivot;
            }
        }

        static void Copy(Component from, Component to, Dictionary<object, object> map)
        {
            var fields = from.GetType().Assembly == typeof(Object).Assembly ? EngineFields(from.GetType()) : null;
            foreach (var f in fields ?? GameFields(from.GetType()))
                f.SetValue(to, Value(f.GetValue(from), map, fields != null));
        }

        static IEnumerable<FieldInfo> GameFields(Type type)
        {
            var game = Placeholder.SerializedFields(type).ToList();
            return game.Concat(EngineFields(type).Where(f => !game.Contains(f)));
        }

        /// <summary>The state of the engine's own components (their non-[NonSerialized] fields).</summary>
        static IEnumerable<FieldInfo> EngineFields(Type type)
        {
            // Event fields of the engine's own components are skipped here, so the copy keeps
            // whatever the new component built, whereas Unity copies their persistent listeners.
            for (var t = type; t != typeof(Component) && t != null; t = t.BaseType)
                if (t.Assembly == typeof(Object).Assembly)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && !f.IsInitOnly && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                            yield return f;
        }

        static object Value(object v, Dictionary<object, object> map, bool engine)
        {
            // A null field stays null in the copy here, while Unity never leaves a serializable
            // class, array or list field null after copying.
            if (v == null) return null;
            if (v is Object o) { object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Value(a.GetValue(i), map, engine), i);
                return copy;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) list.Add(Value(x, map, engine));
                return list;
            }
            if (!engine && t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
            {
                var copy = Activator.CreateInstance(t, true);
                foreach (var f in Placeholder.SerializedFields(t)) f.SetValue(copy, Value(f.GetValue(v), map, false));
                return copy;
            }
            // A serializable struct is returned as a plain copy, so object references inside it
            // still point into the source hierarchy instead of being mapped as Unity maps them.
            return v;
        }
    }
}
