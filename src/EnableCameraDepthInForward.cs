/*
 * On start, makes the attached camera render a depth texture, but only when its depth texture mode
 * is still None, so any mode already set is kept.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    private void Start()
    {
        this.Set();
    }

    private void Set()
    {
        if (base.GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
        {
            base.GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
        }
    }
}
