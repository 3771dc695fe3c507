// Stand-in for the Unity engine's Instantiate: clones a whole hierarchy with its components and their serialized
// field values, pointing references inside the clone at the clone's own objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // An Object that is neither a GameObject nor a Component comes back as the same
            // instance rather than a copy, whereas Unity's Instantiate makes a new one, for
            // example of a ScriptableObject.
            if (src == null) return original;
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<GameObject> made = new List<GameObject>();
            EngineHost.buildDepth++;
            GameObject copy;
            try { copy = CopyTree(src, map, made); }
            finally { EngineHost.buildDepth--; }
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, pos.HasValue);
            if (pos.HasValue) { copy.transform.position = pos.Value; copy.transform.rotation = rot.Value; }
            else if (parent == null) { copy.transform.position = src.transform.position; copy.transform.rotation = src.transform.rotation; }
            foreach (GameObject g in made) EngineHost.Wake(g);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.active = src.active;
            made.Add(g);
            map[src] = g;
            Transform st = src.transform;
            if (st is RectTransform) g.AddComponent(typeof(RectTransform));
            g.transform.localPosition = st.localPosition; g.transform.localRotation = st.localRotation; g.transform.localScale = st.localScale;
            map[st] = g.transform;
            if (st is RectTransform srt) { var rt = (RectTransform)g.transform; rt.sizeDelta = srt.sizeDelta; rt.anchoredPosition = srt.anchoredPosition; }
            foreach (Component c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component n = g.AddComponentNoWake(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
                map[c] = n;
            }
            foreach (Transform child in st.children)
                CopyTree(child.gameObject, map, made).transform.SetParent(g.transform, false);
            return g;
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsInitOnly && !engineType || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            return engineType || f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f, engineType) && !typeof(Delegate).IsAssignableFrom(f.FieldType) || engineType && typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || depth > 8) return v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                    result = Delegate.Combine(result, one.Target != null && map.TryGetValue(one.Target, out mapped)
                        ? Delegate.CreateDelegate(one.GetType(), mapped, one.Method) : one);
                return result;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(Copy(e, map, depth + 1));
                return nl;
            }
            // A field holding a class without [Serializable] from outside the engine assembly ends
            // up shared by the original and the clone. Unity does not serialize such a field, so
            // its clone keeps the value set by its own field initializer.
            if (!t.IsSerializable && t.Assembly != typeof(Object).Assembly) return v;
            if (t.GetConstructor(Type.EmptyTypes) == null) return v;
            object n = Activator.CreateInstance(t);
            map[v] = n;
            CopyFields(v, n, map);
            return n;
        }
    }
}
