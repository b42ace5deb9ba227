/*
 * Blinks goFlash on and off while Flash(true) is in effect, toggling it each time more than one
 * second has built up. Flash(false) stops the blinking and leaves it hidden.
 */
using UnityEngine;

public class FlashContainer : MonoBehaviour
{
    public GameObject goFlash;

    bool bActive;

    float flashInterval =  1f;
    float curTime;

    bool working = false;
    // Use this for initialization
    void Start()
    {
        goFlash.SetActive(false);
        bActive = false;	
	}
	
	// Update is called once per frame
	void Update()
    {
        if (working)
        {
            curTime += Time.deltaTime;
            if (curTime > flashInterval)
            {
                // The timer resets to 0, dropping any time past the interval.
                curTime = 0;
                bActive = !bActive;
                goFlash.SetActive(bActive);
            }
        }
	}

    public void Flash(bool startOrStop)
    {
        working = startOrStop;
        if (!working)
        {
            goFlash.SetActive(false);
            bActive = false;
        }
    }
}
