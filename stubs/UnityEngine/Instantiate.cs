// Stand-in for the engine's Instantiate: a deep copy of a hierarchy with its references re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            bool wasBuilding = Engine.building;
            int mark = Engine.pending.Count;
            Engine.building = true;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(go, map, true);
            copy.name = go.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Key is Component && !(kv.Key is Transform)) FixFields(kv.Value, map);
            var t = copy.transform;
            if (parent != null) t.SetParent(parent, false);
            else if (go.transform.parentT != null)
            {
                t.position = go.transform.position;
                t.rotation = go.transform.rotation;
            }
            Engine.building = wasBuilding;
            if (!wasBuilding) Engine.ActivatePending(mark);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject g, Dictionary<object, object> map, bool root)
        {
            var c = new GameObject(g.name, root) { layer = g.layer };
            c.SetActive(g.activeSelf);
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.lp = g.transform.lp;
            c.transform.lr = g.transform.lr;
            c.transform.ls = g.transform.ls;
            foreach (var k in g.components.Skip(1))
            {
                // Copies every field of the component, serialized or not, in this stub, whereas
                // Unity's Instantiate carries over only serialized fields.
                var n = (Component)memberwise.Invoke(k, null);
                if (n is MonoBehaviour m) m.awoken = m.started = m.live = false;
                map[k] = c.Attach(n);
            }
            foreach (var ch in g.transform.children)
            {
                var cc = CloneTree(ch.gameObject, map, false).transform;
                cc.parentT = c.transform;
                c.transform.children.Add(cc);
            }
            return c;
        }

        static FieldInfo[] Fields(Type t)
        {
            if (!fieldCache.TryGetValue(t, out var fs))
            {
                var list = new List<FieldInfo>();
                for (var x = t; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour) && x != typeof(MonoBehaviour); x = x.BaseType)
                    list.AddRange(x.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.FieldType.IsValueType));
                fieldCache[t] = fs = list.ToArray();
            }
            return fs;
        }

        static void FixFields(object o, Dictionary<object, object> map)
        {
            foreach (var f in Fields(o.GetType())) f.SetValue(o, Copy(f.GetValue(o), map));
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object || v is Delegate) return v;
            var t = v.GetType();
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                map[v] = n;
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var e in (IList)v) l.Add(Copy(e, map));
                return l;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true)
            {
                var n = memberwise.Invoke(v, null);
                map[v] = n;
                FixFields(n, map);
                return n;
            }
            return v;
        }
    }
}
