/*
 * Shows a role model wearing a piece of clothing, a ride, a speech bubble or a name tag so the
 * player can try it before using it. Item ids are mapped to previewable ids by GetPreviewId and
 * checked by CanPreview. SetVisual shows another role's full look, while Preview starts from the
 * main role's current look and swaps in one piece. Both work on a copy in visualPreview made by a
 * JSON round trip, so the source visuals are not changed.
 */
using UnityEngine;
using DaldeDor;

public class DlgClothPreview : MonoBehaviour
{
	public UIButton btnBack;
	public RoleClothPreview preview;
	public RoleVisualData visualPreview = new RoleVisualData();

	// Use this for initialization
	void Start()
	{
		if (btnBack != null)
		{
			btnBack.onClick.Add(new EventDelegate(() => {
				Destroy(gameObject);
			}));
		}
		// Clicking the dialog body turns the model around.
		GetComponent<UIButton>().onClick.Add(new EventDelegate(() => {
			preview.TurnAround();
		}));
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void RefreshPreview()
	{
		StartCoroutine(preview.RefreshParts());
	}

	private void RefreshPart(RolePart partType)
	{
		StartCoroutine(preview.RefreshPart(partType));
	}

    /// <summary>
    /// An id is previewable if it is positive and found in the cloth, bubble or name tag tables,
    /// checked in that order.
    /// </summary>
    public static bool CanPreview(int clothId)
    {
        if (clothId <= 0)
        {
            return false;
        }
        ClothInfo ci = ClothInfo.GetInfo(clothId);
        if (ci != null)
        {
            return true;
        }
        BubbleInfo bi = BubbleInfo.GetInfo(clothId);
        if (bi != null)
        {
            return true;
        }
        NameTagInfo ni = NameTagInfo.GetInfo(clothId);
        if (ni != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ride items preview as themselves; other items preview their sk id only when sk is positive
    /// and the sub category is one of the four listed kinds; anything else gives 0.
    /// </summary>
    public static int GetPreviewId(int itemId)
    {
        ItemInfo info = ItemInfo.GetInfo(itemId);
        if (info == null)
        {
            return 0;
        }
        if (info.IsRide())
        {
            return itemId;
        }
        if (info.sk > 0)
        {
            if (info.sub.Contains("地图形象") || info.sub.Contains("名牌") || info.sub.Contains("气泡") || info.sub.Contains("坐骑"))
            {
                return info.sk;
            }
        }
        return 0;
    }

	public void SetVisual(RoleVisualData vd, string nameShow)
	{
		preview.SetMoving(false);
		visualPreview.FromJsonData(vd.ToJsonData());
        // The "RoleCardRide" and "RoleCardBubble" settings can hide the ride (0) and the bubble
        // (-1) in the copy.
        if (ConstVal.GetVal("RoleCardRide") == 0)
        {
            visualPreview.ride = 0;
        }
        if (ConstVal.GetVal("RoleCardBubble") == 0)
        {
            visualPreview.bubble = -1;
        }

		preview.SetVisual(visualPreview);
		preview.SetName(nameShow);
		RefreshPreview();
	}

	public bool Preview(int clothId)
	{
		// 先重置为当前穿戴
		preview.SetMoving(true);
		// Resets to the main role's current look without a ride, so only one previewed piece
		// differs from what the player wears.
		visualPreview.FromJsonData(WorldProxy.instance.mainRole.visual.ToJsonData());
		visualPreview.ride = 0;

        if (Application.isEditor) { Debug.Log("clothId=" + clothId); }

        ItemInfo item = ItemInfo.GetInfo(clothId);
        if (item != null && item.IsRide())
        {
            visualPreview.ride = clothId;
            // A ride preview also clears the bubble.
            visualPreview.bubble = -1;
            preview.SetVisual(visualPreview);
            return true;
        }

		// 再赋预览值
		ClothInfo info = ClothInfo.GetInfo(clothId);
		if (info != null)
		{
			// Cloth part numbers 1 to 8 select the slot that takes the cloth id; other part values
			// change nothing but still return true.
			switch (info.part)
			{
				case 1: visualPreview.body = info.id; break;
				case 2: visualPreview.cloth = info.id; break;
				case 3: visualPreview.wing = info.id; break;
				case 4: visualPreview.hair = info.id; break;
				case 5: visualPreview.hair_color = info.id; break;
				case 6: visualPreview.hat = info.id; break;
				case 7: visualPreview.tag = info.id; break;
				case 8: visualPreview.bubble = info.id; break;
				default: break;
			}
			preview.SetVisual(visualPreview);
			return true;
		}
        BubbleInfo bubbleInfo = BubbleInfo.GetInfo(clothId);
		if (bubbleInfo != null)
		{
			visualPreview.bubble = clothId;
			preview.SetVisual(visualPreview);
			return true;
		}

        NameTagInfo nameTagInfo = NameTagInfo.GetInfo(clothId);
		if (nameTagInfo != null)
		{
			visualPreview.tag = clothId;
			preview.SetVisual(visualPreview);
			return true;
		}

		// False when the id matches no ride, cloth, bubble or name tag.
		return false;
	}
}
