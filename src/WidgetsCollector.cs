/*
 * Holds an Inspector-assigned array of Unity objects and drops the array reference when the
 * component is destroyed.
 */
using UnityEngine;

public class WidgetsCollector : MonoBehaviour
{
    public Object[] collects;

    void OnDestroy()
    {
        collects = null;
    }
}
