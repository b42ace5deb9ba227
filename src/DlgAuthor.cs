/*
 * Author page: InitDlg fills the text from the JSON "txt" value and replaces the website target
 * with "web". The buttons close the dialog or open that site.
 */
using UnityEngine;
using LitJson;

using DaldeDor;

public class DlgAuthor : MonoBehaviour
{
    public UILabel labContent;
    public UIButton btnWebSite;
    public UIButton btnBack;

    /// <summary>
    /// Used only if InitDlg never supplies a "web" value.
    /// </summary>
    private string web = "https://www.game-site.example";

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(delegate() {
            Destroy(gameObject);
        }));
        btnWebSite.onClick.Add(new EventDelegate(OnWebSite));
    }

    void OnWebSite() {
        GameStart.cs.OpenWebSite(web);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void InitDlg(JsonData json)
    {
        // The text passes through StrInfo.GetFormatVal before display, not as raw JSON.
        labContent.text = StrInfo.GetFormatVal((string)json["txt"]);
        web = (string)json["web"];
    }
}
