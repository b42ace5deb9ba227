/*
 * Shows a looping progress bar and the fishing tool icon while the main role is fishing, and
 * destroys itself once fishingWith drops to zero or below.
 */
using UnityEngine;
using DaldeDor;

public class DlgFishing : MonoBehaviour 
{
	//在此创建公共变量
	public UIProgressBar bar;
	public UISprite sprFishingTool;

	//在此进行初始化
	private void Start () 
	{
		if(WorldProxy.instance.mainRole.fishingWith > 0)
		{
			sprFishingTool.spriteName = ItemInfo.GetInfo(WorldProxy.instance.mainRole.fishingWith).icon;
			if(ItemInfo.GetInfo(WorldProxy.instance.mainRole.fishingWith).atlas > 0)
			{
				sprFishingTool.atlas = ResMgr.atlasItem1;
			}
		}
		bar.value = 0f;
	}

	// Update is called once per frame
	void Update () 
	{
		if(WorldProxy.instance.mainRole.fishingWith > 0)
		{
			if(WorldProxy.instance.curFight == null)
			{
				// The bar fills over five seconds and restarts from zero, and it is paused while a
				// fight is running.
				bar.value += Time.deltaTime / 5f;
				if(bar.value >= 1f)
				{
					bar.value = 0f;
				}
			}
		}else{
			Destroy(gameObject);
		}
	}

	//在此添加静态函数
	public static void Show()
	{
		if(WorldProxy.instance.mainRole.fishingWith > 0)
		{
			// Hides any open copy first, so a fresh one is shown.
			DlgUtil.HideDlg("Dlg/DlgFishing");
			DlgUtil.ShowDlg("Dlg/DlgFishing", true);
		}
	}

}
