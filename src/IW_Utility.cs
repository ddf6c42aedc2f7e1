/*
 * Loads a Transform prefab from Resources by path, instantiates it with the given name under the
 * given parent, and copies the prefab's local pose.
 */
using System;
using UnityEngine;

public static class IW_Utility
{
    public static Transform InstantiateByPath(string path, string name, Transform parent = null)
    {
        var prefab = Resources.Load<Transform>(path);
        var instance = UnityEngine.Object.Instantiate(prefab) as Transform;
        instance.name = name;
        instance.parent = parent;
        // Setting parent keeps the world pose, so the prefab's local position, rotation and scale
        // are reapplied afterwards to match it under the new parent.
        instance.localPosition = prefab.localPosition;
        instance.localRotation = prefab.localRotation;
        instance.localScale = prefab.localScale;
        return instance;
    }
}
