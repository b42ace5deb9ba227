// Stand-in for NGUI's NGUITools: the helpers the scripts call.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    // The children leave the parent at once (childCount is 0 on return) and are destroyed.
    public static void DestroyChildren(Transform t)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; i++) children.Add(t.GetChild(i));
        foreach (Transform c in children)
        {
            c.parent = null;
            Object.Destroy(c.gameObject);
        }
    }
}
