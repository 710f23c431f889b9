// Stand-in for Unity's UnityEngine.Object: names, deferred Destroy, Instantiate, and the
// destroyed-equals-null comparisons that Unity's objects have.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Player.destroyQueue.Add(obj);
            }
        }

        /// <summary>
        /// Clones the original's object with its children and components, points references
        /// inside the cloned tree at the copies, puts the clone under parent and wakes it.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = source.Clone(copies);
            foreach (Object copy in copies.Values)
            {
                if (copy is Component component && !(copy is Transform))
                {
                    component.Remap(copies);
                }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent);
            if (clone.activeInHierarchy)
            {
                Player.Activate(clone);
            }
            return (T)copies[original];
        }

        internal virtual void Remap(Dictionary<Object, Object> copies)
        {
            for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(this) is Object value && copies.TryGetValue(value, out Object copy))
                    {
                        field.SetValue(this, copy);
                    }
                }
            }
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.destroyed;
            bool bIsNull = b is null || b.destroyed;
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;
    }
}
