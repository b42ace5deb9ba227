/*
 * Draws a guild emblem from two ints. icon_frame packs the frame and the background colour, and
 * icon chooses a pet head or leaves it blank.
 */
using UnityEngine;

public class GuildIcon : MonoBehaviour
{
	public UISprite sprIcon;
	public UISprite sprIconFrame;
	public UISprite sprBg;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SetData(int icon_frame, int icon)
	{
		// For example, icon_frame 23 gives frame sprite "3" and background "colour_2".
		sprIconFrame.spriteName = (icon_frame % 10).ToString();
		sprBg.spriteName = string.Format("colour_{0}", icon_frame / 10);
		// An icon of 0 means no head image.
		if (icon == 0)
		{
			sprIcon.spriteName = string.Empty;
		}
		else
		{
			ResMgr.cs.SetPetHeadIcon(DaldeDor.PetInfo.GetInfo(icon), sprIcon);
		}
	}
	
	public void SetGuild(DaldeDor.Guild guild)
	{
		SetData(guild.icon_frame, guild.icon);
	}
}
