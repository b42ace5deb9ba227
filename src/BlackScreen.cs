/*
 * Play starts a one-second darkening through DlgDarking, waits that second and two more frames,
 * then schedules its own object's removal one second later.
 */
using System.Collections;
using UnityEngine;
public class BlackScreen : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void Play(string param)
    {
        StartCoroutine(DoEffect());
    }

    IEnumerator DoEffect()
    {
        DlgDarking.BeginDark(1f);
        yield return new WaitForSeconds(1f);
        yield return null;
        yield return null;
        Destroy(gameObject, 1f);
    }
}
