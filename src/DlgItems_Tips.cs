using UnityEngine;

public class DlgItems_Tips : MonoBehaviour
{
    public UILabel labContent;
    public GameObject goContainer;

    // Use this for initialization
    void Start()
    {
        this.Hide();
    }
	
	// Update is called once per frame
	void Update()
    {
	}

    void Hide()
    {
        goContainer.SetActive(false);
    }

    public void Show(string str)
    {
        this.goContainer.SetActive(true);
        this.labContent.text = str;
        // Cancelling first means a new tip gets a full 2 seconds instead of inheriting an older
        // pending Hide.
        this.CancelInvoke();
        this.Invoke("Hide", 2f);
    }
}
