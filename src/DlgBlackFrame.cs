/*
 * Scales a frame overlay to fit a 720x1280 design. It removes the overlay when the screen has
 * exactly that aspect ratio.
 */
using UnityEngine;

public class DlgBlackFrame : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        // The smaller axis ratio wins: a 1080x2340 screen gives 1.5 and 1.83, so the scale is 1.5.
        float setScaleVal = Mathf.Min(Screen.width / 720f, Screen.height / 1280f);
        transform.localScale = new Vector3(setScaleVal, setScaleVal, 1);
        // The ratios are equal only for an exact 9:16 screen, such as 1080x1920 (1.5 on both
        // axes). Any other screen keeps the overlay on top at depth 65535.
        if (Screen.width / 720f == Screen.height / 1280f)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.GetComponent<UIPanel>().depth = 65535;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
