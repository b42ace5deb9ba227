/*
 * Create instantiates the tap-move target under the map monitor only when no instance is
 * registered. Each instance registers itself in Start. OnDestroy clears the registration only if
 * it still points to that instance.
 */
using UnityEngine;

public class TapMoveTarget : MonoBehaviour
{
    static TapMoveTarget cs;

    void Start()
    {
        cs = this;
    }

    void OnDestroy()
    {
        if (cs == this)
        {
            cs = null;
        }
    }

    void Update()
    {
    }

    public static void Create()
    {
        if (cs == null)
        {
            GameObject goTap = Instantiate(Resources.Load("TapMoveTarget")) as GameObject;
            goTap.transform.parent = MapMonitor.cs.transform;
            goTap.transform.localScale = Vector3.one;
        }
    }
}
