/*
 * Opens the fight monitor with a null argument as soon as the component starts.
 */
using UnityEngine;

public class FightUITest : MonoBehaviour
{

    void Start()
    {
        FightMonitor.Show(null);
    }

    void Update()
    {
    }
}
