/*
 * Renders one chat message into a UILabel with clickable role links and opens the role menu when
 * such a link is clicked. SetContent stores the message and builds the text; it uses a whisper
 * form when the main role is the sender or the receiver. OnClick reads the link under the last
 * click position and matches its number against the stored sender and receiver serials.
 */
using UnityEngine;
using DaldeDor;

public class ChatLine : MonoBehaviour
{
    UILabel lab;
    ProtocolChat protThis;

	// Use this for initialization
	void Start ()
    {
        lab = GetComponent<UILabel>();
	}

    void OnClick()
    {
        string url = lab.GetUrlAtPosition(UICamera.lastWorldPosition);
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        Debug.Log("Clicked on: " + url);
        // Role links are written as "role" followed by the serial, so the text after the first
        // four characters is the serial. Item and pet links are recognised but do nothing.
        if (url.Substring(0, 4) == "role")
        {
            int serial = System.Convert.ToInt32(url.Substring(4));
            if (serial == protThis.sender.serial)
            {
                UIMenuForRole.Show(protThis.sender);
            }
            else if (serial == protThis.receiver.serial)
            {
                UIMenuForRole.Show(protThis.receiver);
            }
        }
        else if (url.Substring(0, 4) == "item")
        {
        }
        else if (url.Substring(0, 3) == "pet")
        {
        }
    }

    public void SetContent(ProtocolChat prot)
    {
        protThis = prot;
        string content = string.Empty;
        string myName = "【" + prot.sender.name + "】";
        // A sender serial of 0 gets the bracketed name without a link.
        if (prot.sender.serial == 0)
        {
            content = myName;
        }
        else
        {
            content = "[url=role" + prot.sender.serial + "]" + myName + "[/url]";

            if (prot.channel == EChannel.Whisper)
            {
                if (prot.sender == WorldProxy.instance.mainRole.id)
                {
                    content = "你对[url=role" + prot.receiver.serial + "]【" + prot.receiver.name + "】[/url]说:";
                }
                else if (prot.receiver == WorldProxy.instance.mainRole.id)
                {
                    content = "[url=role" + prot.sender.serial + "]【" + prot.sender.name + "】[/url]对你说:";
                }
            }
        }
        content += prot.content;
        GetComponent<UILabel>().text = content;
    }
}
