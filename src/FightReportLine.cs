using UnityEngine;

/// <summary>
/// One row of the battle log, showing its text in the attached UILabel.
/// </summary>
public class FightReportLine : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	public void SetContent(string content)
	{		
		GetComponent<UILabel>().text = content;
	}
}
