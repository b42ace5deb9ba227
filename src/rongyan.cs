/*
 * Each frame writes the real time since startup, which timeScale does not affect, into the
 * _fRunTime float of this sprite's material.
 */
using UnityEngine;

public class rongyan : MonoBehaviour
{
    private SpriteRenderer rend;
    private float ff;

    private void Start()
    {
        this.rend = base.GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        this.ff = Time.realtimeSinceStartup;
        this.rend.material.SetFloat("_fRunTime", this.ff);
    }
}
