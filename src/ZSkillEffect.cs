/*
 * Play spawns a texture effect under the fight's third frame-effect parent, starting with an x
 * scale of 0, and loads the texture "z/" plus the given name. Start then sizes the widget to the
 * texture, grows it to full scale over 0.2 seconds and destroys it after 2 seconds.
 */
using UnityEngine;
using DaldeDor;

public class ZSkillEffect : MonoBehaviour {
	public UITexture tex;

	void Start () {
		tex.width = tex.mainTexture.width;
		tex.height = tex.mainTexture.height;
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		Destroy(gameObject, 2);
	}
	
	void Update () {
	}

	public static void Play(string seName) {
		GameObject go = Resources.Load("prefab/zskilleffect") as GameObject;
		GameObject goIns = GameObject.Instantiate(go) as GameObject;
		goIns.transform.parent = FightMonitor.cs.frameSEParent[2].transform;
		goIns.transform.localScale = Vector3.one;
		goIns.transform.localPosition = new Vector3(0, 0, 0);
		goIns.transform.localScale = new Vector3(0, 1, 1);
		ZSkillEffect zse = goIns.GetComponent<ZSkillEffect>();
		zse.tex.mainTexture = Resources.Load<Texture2D>("z/" + seName);
	}
}
