/*
 * Returns the target's existing component of type T and adds one only when none is found, so
 * repeated calls never stack duplicates.
 */
using UnityEngine;

namespace SelbeRio.Events
{
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject target) where T : Component
        {
            T component = target.GetComponent<T>();
            return component != null ? component : target.AddComponent<T>();
        }
    }
}
