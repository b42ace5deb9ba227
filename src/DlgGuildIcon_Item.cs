/*
 * Holds the toggle, pet sprite and frame widget that DlgGuildIcon fills for each grid cell.
 */
using DaldeDor;
using UnityEngine;

public class DlgGuildIcon_Item : MonoBehaviour 
{
	public UIToggle tog;
	public UISprite sprPet;
	public GuildIcon iconFrame;
	
	void Start() 
	{
	}
	
	void Update() 
	{
	}
}
