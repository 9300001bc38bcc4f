/*
 * Assigns consecutive integer IDs, starting at 0, to the types in the executing assembly whose
 * namespace matches the given one, ignoring case. Both lookup dictionaries are static, so each new
 * TypeIndex replaces the maps every instance reads. An unknown ID or type makes the dictionary
 * lookup throw. Derivative is a plain holder of position, velocity, angle and angular-velocity
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public sealed class Derivative
    {
        public Vector2 dx, dv;
        public float dtheta, domega;
    }
    public class TypeIndex
    {
        static Dictionary<int, Type> IDToTypeIndex;
        static Dictionary<Type, int> TypeToIDIndex;

        public TypeIndex(string nameSpace)
        {
            IDToTypeIndex = new Dictionary<int, Type>();
            TypeToIDIndex = new Dictionary<Type, int>();

            int currentID = 0;
            Assembly mine = Assembly.GetExecutingAssembly();
            List<Type> typeList = new List<Type>(mine.GetTypes());

            // Sorting by simple type name makes the IDs follow name order rather than the order
            // GetTypes returns.
            typeList.Sort(new TypeComparer());

            foreach (Type type in typeList)
            {
                if (string.Compare(type.Namespace, nameSpace, true) == 0)
                {
                    IDToTypeIndex.Add(currentID, type);
                    TypeToIDIndex.Add(type, currentID);
                    currentID++;
                }
            }
        }

        public Type GetType (int id)
        {
            return IDToTypeIndex[id];
        }

        public int GetID(Type type)
        {
            return TypeToIDIndex[type];
        }
    }

    public sealed class TypeComparer : IComparer<Type>
    {
        #region IComparer<Type> Members

        public int Compare(Type a, Type b)
        {
            return string.Compare(a.Name, b.Name);
        }

        #endregion
    }
}
