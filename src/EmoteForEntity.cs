/*
 * Shows a numbered emote sprite over a map entity for two seconds. ShowForEntity instantiates the
 * prefab under the entity's BoxAndName child and positions it, then ShowEmote sets the sprite name
 * from the number and schedules the emote's destruction.
 */
using UnityEngine;


public class EmoteForEntity : MonoBehaviour {

	// Use this for initialization
	public UISprite sprEmote;
	void Start () 
	{
		sprEmote.gameObject.transform.localScale = 0.5f * Vector3.one;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void ShowEmote(int what)
	{
		sprEmote.spriteName = what.ToString();
		Destroy(this.gameObject, 2.0f);
	}
	
	public static void ShowForEntity(GameObject goEntity, int what)
	{
		GameObject goEmote = Instantiate(Resources.Load("prefab/emoteforentity")) as GameObject;
		goEmote.transform.parent = goEntity.transform.Find("BoxAndName");
		Vector3 verticalOffSet = Vector3.zero; //offset if name showing
		RoleMonitor roleMon = goEntity.GetComponent<RoleMonitor>();
		if (roleMon != null)
		{
			// Raise the emote by 20 units when a role's or NPC's name tag is active, so it clears
			// the name.
			if (roleMon.sprNameTag != null && roleMon.sprNameTag.gameObject.activeInHierarchy)
			{
				verticalOffSet = new Vector3 (0, 20, 0);
			}
		}
		else
		{
			NpcMonitor npcMon = goEntity.GetComponent<NpcMonitor>();
			if (npcMon != null && npcMon.sprNameTag != null && npcMon.sprNameTag.gameObject.activeInHierarchy)
			{
				verticalOffSet = new Vector3 (0, 20, 0);
			}
		}
		goEmote.transform.localPosition = verticalOffSet;
		goEmote.transform.localScale = Vector3.one;
		
		goEmote.GetComponent<EmoteForEntity>().ShowEmote(what);
	}
}
