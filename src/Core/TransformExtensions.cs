using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Extension methods for transforms.
    /// </summary>
    public static class TransformExtensions
    {
        /// <summary>
        /// Runs the action on the transform and on every transform below it.
        /// </summary>
        public static void ApplyRecursively(this Transform transform, Action<Transform> action)
        {
            action(transform);
            foreach (Transform child in transform)
            {
                child.ApplyRecursively(action);
            }
        }
    }
}
