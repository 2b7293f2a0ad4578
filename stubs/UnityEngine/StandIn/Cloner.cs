// Part of the Unity engine stand-in (the Unity engine is not part of this project): Instantiate's deep
// clone. A GameObject tree is copied with its components' serialized fields (public and [SerializeField]
// fields of the game's scripts; every field of the stand-ins' own components); references to objects
// inside the cloned tree point at their clones, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Player.DeferActivation(false))
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c && !(c is Transform)) { CopyFields(c, pair.Value, map, 0); FillDefaults(pair.Value, 0); }
                Transform t = clone.transform;
                if (parent != null) t.SetParent(parent, worldPositionStays && !position.HasValue);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            Player.Refresh(clone);
            return original is Component oc ? map[oc] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr)
            {
                RectTransform r = (RectTransform)t;
                r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta;
            }
            map[st] = t;
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st._children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// As Unity's deserialization leaves them: a serialized string is "", a list or array is
        /// empty and a serializable class is an instance, never null (the game's scripts and the
        /// assets they reference).
        /// </summary>
        public static void FillDefaults(object o, int depth)
        {
            // Filling stops once depth passes 7, so serializable fields nested deeper stay null,
            // where Unity fills nested serializable classes down to its serialization depth limit
            // of 10.
            if (o == null || depth > 7) return;
            for (Type t = o.GetType(); t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(o);
                    if (v != null)
                    {
                        if (v is ScriptableObject || (!ft.IsValueType && !(v is Object) && !(v is string) && ft.IsSerializable && !IsEngineType(ft) && !(v is IEnumerable))) FillDefaults(v, depth + 1);
                        else if (v is IList list && !(v is Array a && a.Rank != 1)) foreach (object e in list) if (e is ScriptableObject) FillDefaults(e, depth + 1);
                        continue;
                    }
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                             && !IsEngineType(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object created = Activator.CreateInstance(ft);
                        FillDefaults(created, depth + 1);
                        f.SetValue(o, created);
                    }
                }
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform)) break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(from);
                    if (Copy(v, f.FieldType, map, depth, engine, out object copied)) f.SetValue(to, copied);
                }
            }
        }

        /// <summary>Copies a serialized value; false where Unity would not serialize it (the clone keeps its own).</summary>
        static bool Copy(object v, Type declared, Dictionary<Object, Object> map, int depth, bool engine, out object result)
        {
            result = v;
            if (v == null) return !typeof(Delegate).IsAssignableFrom(declared);
            if (v is Object o) { result = map.TryGetValue(o, out Object m) ? m : o; return true; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (v is Delegate) return false;
            if (depth > 10) return false;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (Copy(a.GetValue(i), t.GetElementType(), map, depth + 1, engine, out object e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object e in (IList)v) nl.Add(Copy(e, et, map, depth + 1, engine, out object ce) ? ce : null);
                result = nl;
                return true;
            }
            if (v is IDictionary d)
            {
                if (!engine) return false;
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[e.Key] = e.Value;
                result = nd;
                return true;
            }
            // A struct is copied as it stands, whether or not it is serializable, and any Object
            // references inside it still point at the originals; Unity leaves an unserializable
            // struct of the game's own at its default and remaps the references inside a
            // serialized one to their clones.
            if (t.IsValueType) return true;
            if (!engine && !IsEngineType(t) && !t.IsSerializable) return false;
            if (!t.IsSerializable && IsEngineType(t)) return true;
            // The copy takes the value's runtime type, so a subclass instance held in a field
            // declared as its base type stays the subclass; Unity's plain serialization, without
            // [SerializeReference], rebuilds it as the declared type and drops the subclass's own
            // fields.
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            result = copy;
            return true;
        }
    }
}
