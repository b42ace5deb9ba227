using UnityEngine;

/// <summary>
/// Loading dialog with no behaviour of its own.
/// </summary>
public class DlgLoading : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }
	
	// Update is called once per frame
	void Update()
    {
	}

}
