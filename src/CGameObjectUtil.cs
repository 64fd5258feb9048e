using System;
using UnityEngine;

/// <summary>
/// Finds objects and components by name below a transform.
/// </summary>
public static class CGameObjectUtil
{
    /// <summary>
    /// The first object named name at or below parent (depth first), inactive ones included;
    /// null when there is none.
    /// </summary>
    public static GameObject FindObjectWithName(Transform parent, string name)
    {
        Transform found = _FindChild(parent, name, true);
        return found != null ? found.gameObject : null;
    }

    /// <summary>
    /// Sets component to the component of the given type on the object named name at or below
    /// parent; includeInactive also searches inactive objects. Returns whether it was found; component
    /// is left as it was when not.
    /// </summary>
    public static bool FindComponentWithName<TType, TComponent>(Transform parent, string name, TType type, ref TComponent component, bool includeInactive) where TComponent : Component
    {
        Transform found = _FindChild(parent, name, includeInactive);
        if (found == null)
        {
            return false;
        }
        TComponent result = found.GetComponent((Type)(object)type) as TComponent;
        if (result == null)
        {
            return false;
        }
        component = result;
        return true;
    }

    /// <summary>
    /// Activates or deactivates every child of obj, leaving obj itself as it is.
    /// </summary>
    public static void ActiveOnChild(GameObject obj, bool active)
    {
        foreach (Transform child in obj.transform)
        {
            child.gameObject.SetActive(active);
        }
    }

    private static Transform _FindChild(Transform parent, string name, bool includeInactive)
    {
        if (parent.name == name)
        {
            return parent;
        }
        foreach (Transform child in parent)
        {
            if (!includeInactive && !child.gameObject.activeSelf)
            {
                continue;
            }
            Transform found = _FindChild(child, name, includeInactive);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
