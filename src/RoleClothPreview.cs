/*
 * Shows a layered, animated preview of a role's outfit, where each SpriteRenderer in parts is one
 * layer selected by casting a RolePart value to int. SetVisual, ChangeFaceDir and TurnAround start
 * the RefreshParts coroutine. It picks a pose from the ride, loads each layer's 16-sprite sheet
 * from an asset bundle into frameSprites, hides layers that the hat or cloth entries flag, and
 * then lays out the name tag and speech bubble. While SetMoving(true) is in effect, Update cycles
 * the walk frames of every active layer. visual must be set before any refresh runs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DaldeDor;

public class RoleClothPreview : MonoBehaviour
{
    /// <summary>
    /// Text colours picked by the fc field of name tag and bubble entries: 0 gives white, 1 gives
    /// black.
    /// </summary>
    static Color[] fontColor = new Color[] { Color.white, Color.black };
    /// <summary>
    /// Indexed by casting a RolePart to int, so its order and length must match the RolePart values
    /// used here; Update also walks it in step with the first dimension of frameSprites.
    /// </summary>
    public SpriteRenderer[] parts;

    public UILabel labName;
    public UISprite sprNameTag;

    public UILabel labBubble;
    public UISprite sprBubble;

    public GameObject goBodyParts;
    public GameObject goRideParts;

    RoleVisualData visual;
    bool bMoving = false;
    EMoveAct lastAct = EMoveAct.Stand;
    bool lastMoving = false;
    /// <summary>
    /// Frame within the current direction, 0 to 3; it starts at 1, the same frame LoadRolePart
    /// shows when a layer loads.
    /// </summary>
    int curFrame = 1;
    float curFrameTime = 0.0f;

    /// <summary>
    /// Per-layer sprite cache: the first index is the RolePart slot and the second is faceDir * 4 +
    /// frame, matching a sheet of four directions by four frames.
    /// </summary>
    Sprite[,] frameSprites = new Sprite[10, 4*4];
    Color hairColor = new Color(1, 1, 1);
    /// <summary>
    /// Direction 0 to 3; it selects a row of four sprites in each sheet and, in RefreshParts,
    /// whether the front or back wing layer is used.
    /// </summary>
    int faceDir = 2;

    /// <summary>
    /// Name override for the tag; when it is empty, RefreshNameTag falls back to the main role's
    /// name.
    /// </summary>
    string vName = string.Empty;

    public void SetVisual(RoleVisualData v)
    {
        visual = v;
        // Each call starts a new coroutine; RefreshParts blanks every layer first, so the preview
        // is rebuilt from scratch.
        StartCoroutine(RefreshParts());
    }
    public void SetName(string nameShow)
    {
        vName = nameShow;
    }
    public void ChangeFaceDir(int dir)
    {
        faceDir = dir;
        // Reloads everything rather than swapping sprites, because wing placement depends on the
        // direction.
        StartCoroutine(RefreshParts());
    }
    public void SetMoving(bool bMove)
    {
        bMoving = bMove;
    }

    static float[] frameTimeOf = null;
    void Awake()
    {
        if (frameTimeOf == null)
        {
            frameTimeOf = new float[4];
            frameTimeOf[0] = 1.0f / 6;
            frameTimeOf[2] = 1.0f / 6;
            frameTimeOf[1] = 1.0f / 6;
            frameTimeOf[3] = 0.08f;
        }
    }
    void Start()
    {
    }

    public void TurnAround()
    {
        // Steps through 0, 1, 2, 3 and then wraps back to 0.
        faceDir++;
        if (faceDir >= 4)
        {
            faceDir = 0;
        }
        ChangeFaceDir(faceDir);

    }
    /// <summary>
    /// Loads the bundle named after the texture, first waiting for it to be prepared when ResMgr
    /// says that is needed, and copies its sprites into the layer's row of frameSprites. The layer
    /// is shown only when the bundle yields exactly 16 sprites; otherwise it is hidden, so callers
    /// can test activeSelf afterwards to see whether the load worked.
    /// </summary>
    IEnumerator LoadRolePart(RolePart rp, string partTexture)
    {
        string abName = "role_texture/" + partTexture;
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null)
        {
            Sprite[] sprList = ab.LoadAllAssets<Sprite>();
            if (sprList != null && sprList.Length == 4 * 4)
            {
                // Sprites are stored in the order the bundle returns them, so the sheet's order
                // decides which index is which direction and frame.
                int frameBegin = 0;
                for (int i = frameBegin; i < (frameBegin + 4 * 4); i++)
                {
                    frameSprites[(int)rp, i] = sprList[i - frameBegin];
                }
                // Shows frame 1 of the current direction; for example, faceDir 2 gives index 9.
                parts[(int)rp].sprite = frameSprites[(int)rp, faceDir * 4 + 1];
                parts[(int)rp].gameObject.SetActive(true);
            }
            else
            {
                parts[(int)rp].gameObject.SetActive(false);
                Debug.LogError("partTexture not exist or invalid " + partTexture);
            }
        }
        else
        {
            parts[(int)rp].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Reloads a single layer with the on-foot walk1 pose whatever the ride is. Afterwards it
    /// re-applies the hide flags of the current hat and then the current cloth, because loading a
    /// layer reactivates it.
    /// </summary>
    public IEnumerator RefreshPart(RolePart partType)
    {
        string zitai = "walk1";
        string suffix = "_" + zitai;
        switch (partType)
        {
            case RolePart.Body:
                {
                    ClothInfo cif = ClothInfo.GetInfo(visual.body);
                    if (cif != null)
                    {
                        yield return StartCoroutine(LoadRolePart(RolePart.Body, cif.res + suffix));
                    }
                }
                break;
            case RolePart.Cloth:
                {
                    ClothInfo cif = ClothInfo.GetInfo(visual.cloth);
                    if (cif != null)
                    {
                        yield return StartCoroutine(LoadRolePart(RolePart.Cloth, cif.res + suffix));
                    }
                    // This also covers a cloth entry whose sheet failed to load, since
                    // LoadRolePart leaves the layer hidden in that case; the fallback name uses f
                    // when sex is 0 and m otherwise.
                    if (cif == null || !parts[(int)RolePart.Cloth].gameObject.activeSelf)
                    {
                        // 加载默认
                        yield return StartCoroutine(LoadRolePart(RolePart.Cloth, "cloth_0000_" + (visual.sex == 0 ? "f" : "m") + suffix));
                    }
                }
                break;
            case RolePart.Wing:
            case RolePart.WingFront:
                {
                    ClothInfo cif = ClothInfo.GetInfo(visual.wing);
                    if (cif != null)
                    {
                        // Loads only the requested wing slot; unlike RefreshParts, it does not
                        // pick the slot from the direction.
                        yield return StartCoroutine(LoadRolePart(partType, cif.res + suffix));
                    }
                    else
                    {
                        parts[(int)RolePart.Wing].sprite = null;
                        parts[(int)RolePart.Wing].gameObject.SetActive(false);
                        parts[(int)RolePart.WingFront].sprite = null;
                        parts[(int)RolePart.WingFront].gameObject.SetActive(false);
                    }
                }
                break;
            case RolePart.Hair:
                {
                    ClothInfo cif = ClothInfo.GetInfo(visual.hair);
                    if (cif != null)
                    {
                        yield return StartCoroutine(LoadRolePart(RolePart.Hair, cif.res + suffix));
                    }

                    ColorInfo ci = ColorInfo.GetInfo(visual.hair_color);
                    if (ci != null)
                    {
                        // Table components are 0-255 and are scaled to Unity's 0-1 range; when the
                        // colour entry is missing, the previous hairColor is kept.
                        hairColor = new Color(ci.r / 255.0f, ci.g / 255.0f, ci.b / 255.0f);
                    }
                    parts[(int)RolePart.Hair].color = hairColor;

                }
                break;
            case RolePart.Hat:
                {
                    ClothInfo cif = ClothInfo.GetInfo(visual.hat);
                    if (cif != null)
                    {
                        yield return StartCoroutine(LoadRolePart(RolePart.Hat, cif.res + suffix));
                    }
                    else
                    {
                        parts[(int)partType].sprite = null;
                        parts[(int)partType].gameObject.SetActive(false);
                    }
                    // Yielding the nested enumerators runs the cloth and hair refreshes inside
                    // this coroutine, so they finish, with their own hide rules, before the checks
                    // below.
                    yield return RefreshPart(RolePart.Cloth);
                    yield return RefreshPart(RolePart.Hair);
                }
                break;
        }
        {
            // nc, nh and nw above zero hide the cloth, hair and wing layers respectively.
            ClothInfo cif = ClothInfo.GetInfo(visual.hat);
            if (cif != null)
            {
                if (cif.nc > 0)
                {
                    parts[(int)RolePart.Cloth].gameObject.SetActive(false);
                }
                if (cif.nh > 0)
                {
                    parts[(int)RolePart.Hair].gameObject.SetActive(false);
                }
                if (cif.nw > 0)
                {
                    parts[(int)RolePart.Wing].gameObject.SetActive(false);
                    parts[(int)RolePart.WingFront].gameObject.SetActive(false);
                }
            }
        }
        {
            ClothInfo cif = ClothInfo.GetInfo(visual.cloth);
            if (cif != null)
            {
                if (cif.nc > 0)
                {
                    parts[(int)RolePart.Cloth].gameObject.SetActive(false);
                }
                if (cif.nh > 0)
                {
                    parts[(int)RolePart.Hair].gameObject.SetActive(false);
                }
                if (cif.nw > 0)
                {
                    parts[(int)RolePart.Wing].gameObject.SetActive(false);
                    parts[(int)RolePart.WingFront].gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Full rebuild. It blanks every layer, picks the pose suffix and offsets from the ride, and
    /// loads the four ride layers, then body, hair, wing, cloth and hat in that order. The cloth's
    /// and hat's hide flags are applied right after each one loads, so they can switch off layers
    /// loaded earlier. The hat goes last so its flags win. It ends by laying out the name tag and
    /// bubble.
    /// </summary>
    public IEnumerator RefreshParts()
    {
        foreach (SpriteRenderer r in parts)
        {
            r.sprite = null;
            r.gameObject.SetActive(false);
        }
        string zitai = "walk1";
        int ride = visual.ride;
        // Without a ride, every offset resets to the on-foot layout: name tag at 190 and bubble at
        // 280.
        if (ride == 0)
        {
            zitai = "walk1";
            goBodyParts.transform.localPosition = Vector3.zero;
            goRideParts.transform.localPosition = Vector3.zero;
            sprNameTag.transform.parent.localPosition = new Vector3(0, 190);
            sprBubble.transform.parent.localPosition = new Vector3(0, 280);
        }
        else
        {
            // The ride is an item id; a positive sec replaces it as the resource id used for
            // textures, offsets and the pose.
            ItemInfo rideItem = ItemInfo.GetInfo(ride);
            int rideRes = rideItem.id;
            if (rideItem.sec > 0)
            {
                rideRes = rideItem.sec;
            }

            // The pose comes from the first name containing a fixed text, or else from the
            // resource id's thousands group: 561234 / 1000 = 561 gives ride. Ids outside these
            // groups keep walk1.
            if (rideItem.name[0].Contains("自行车"))
            {
                zitai = "bicycle";
            }
            else if (rideRes / 1000 == 561)
            {
                zitai = "ride";
            }
            else if (rideRes / 1000 == 562)
            {
                zitai = "flywater";
            }
            else if (rideRes / 1000 == 563)
            {
                zitai = "flywater";
            }

            // A ride has up to four sheets, named id, id_2, id_3 and id_4; any that fail to load
            // stay hidden.
            yield return StartCoroutine(LoadRolePart(RolePart.Ride, rideRes.ToString()));
            yield return StartCoroutine(LoadRolePart(RolePart.RideFront, rideRes.ToString() + "_2"));
            yield return StartCoroutine(LoadRolePart(RolePart.Ride_SE, rideRes.ToString() + "_3"));
            yield return StartCoroutine(LoadRolePart(RolePart.Ride_SE_Front, rideRes.ToString() + "_4"));
            // 计算偏移
            ItemInfo itemInfo = ItemInfo.GetInfo(rideRes);
            // Offsets are read from the resource id's entry, not from the original ride id.
            if (itemInfo == null)
            {
                goBodyParts.transform.localPosition = Vector3.zero;
                goRideParts.transform.localPosition = Vector3.zero;
                sprNameTag.transform.parent.localPosition = new Vector3(0, 190);
                sprBubble.transform.parent.localPosition = new Vector3(0, 280);
            }
            else
            {
                goRideParts.transform.localPosition = Vector3.zero;
                // Example: z_p 40 and sk 10 at y scale 1 give offY 40 + 8 + 10 = 58. The name tag
                // then sits at 248 and the bubble at 338, while the body layers are raised by 40.
                int offYOfPlayer = itemInfo.z_p;
                goBodyParts.transform.localPosition = new Vector3(0, offYOfPlayer);
                int offY = offYOfPlayer + 8;
                offY += itemInfo.sk;
                offY = Convert.ToInt32(offY * transform.localScale.y);
                if (Application.isEditor)
                {
                    Debug.Log("ride=" + ride + ",z_p=" + itemInfo.z_p + ",sk=" + itemInfo.sk);
                }
                sprNameTag.transform.parent.localPosition = new Vector3(0, 190 + offY);
                sprBubble.transform.parent.localPosition = new Vector3(0, 280 + offY);
            }
        }

        // Every layer's texture name is its resource name plus this suffix, e.g. _walk1 or _ride.
        string suffix = "_";
        suffix += zitai;

        {
            ClothInfo cif = ClothInfo.GetInfo(visual.body);
            if (cif != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Body, cif.res + suffix));
            }
        }
        {
            ClothInfo cif = ClothInfo.GetInfo(visual.hair);
            if (cif != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Hair, cif.res + suffix));
            }
            ColorInfo ci = ColorInfo.GetInfo(visual.hair_color);
            if (ci != null)
            {
                hairColor = new Color(ci.r / 255.0f, ci.g / 255.0f, ci.b / 255.0f);
            }
            parts[(int)RolePart.Hair].color = hairColor;
        }
        {
            ClothInfo cif = ClothInfo.GetInfo(visual.wing);
            if (cif != null)
            {
                // Direction 0 uses the front wing layer and every other direction uses the back
                // one, so only one is shown at a time.
                if (faceDir == 0)
                {
                    parts[(int)RolePart.Wing].gameObject.SetActive(false);
                    yield return StartCoroutine(LoadRolePart(RolePart.WingFront, cif.res + suffix));
                }
                else
                {
                    parts[(int)RolePart.WingFront].gameObject.SetActive(false);
                    yield return StartCoroutine(LoadRolePart(RolePart.Wing, cif.res + suffix));
                }
            }
        }
        {
            ClothInfo cif = ClothInfo.GetInfo(visual.cloth);
            if (cif != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Cloth, cif.res + suffix));
                if (cif != null)
                {
                    if (cif.nw > 0)
                    {
                        parts[(int)RolePart.Wing].gameObject.SetActive(false);
                        parts[(int)RolePart.WingFront].gameObject.SetActive(false);
                    }
                    if (cif.nh > 0)
                    {
                        parts[(int)RolePart.Hair].gameObject.SetActive(false);
                    }
                }
            }
        }
        {
            ClothInfo cif = ClothInfo.GetInfo(visual.hat);
            if (cif != null)
            {
                yield return StartCoroutine(LoadRolePart(RolePart.Hat, cif.res + suffix));
                if (cif != null)
                {
                    if (cif.nc > 0)
                    {
                        parts[(int)RolePart.Cloth].gameObject.SetActive(false);
                    }
                    if (cif.nh > 0)
                    {
                        parts[(int)RolePart.Hair].gameObject.SetActive(false);
                    }
                    if (cif.nw > 0)
                    {
                        parts[(int)RolePart.Wing].gameObject.SetActive(false);
                        parts[(int)RolePart.WingFront].gameObject.SetActive(false);
                    }
                }
            }
        }

        RefreshNameTag();
        RefreshBubble();
    }

    /// <summary>
    /// Takes nameShow when it is given, otherwise vName, otherwise the main role's name, and then
    /// sizes the tag sprite around the label.
    /// </summary>
    public void RefreshNameTag(string nameShow = null)
    {
        if (!string.IsNullOrEmpty(nameShow))
        {
            vName = nameShow;
        }
        if (string.IsNullOrEmpty(vName))
        {
            vName = WorldProxy.instance.mainRole.id.name;
        }
        labName.text = vName;
        labName.AssumeNaturalSize();
        string nameTag = "0";
        int offX = 0;
        int offY = 0;
        // A positive tag id takes the atlas sprite, text colour and label offset from the name tag
        // table; otherwise the sprite named 0 is used with white text.
        if (visual.tag > 0)
        {
            NameTagInfo nti = InfoMgr<NameTagInfo>.GetInfo(visual.tag);
            nameTag = nti.res;
            labName.color = fontColor[nti.fc];
            offX = nti.x;
            offY = nti.y;
        }
        else
        {
            labName.color = Color.white;
            nameTag = "0";
        }
        if (string.IsNullOrEmpty(nameTag))
        {
            nameTag = "0";
        }
        sprNameTag.atlas = ResMgr.atlasNameTag;
        sprNameTag.spriteName = nameTag;
        UISpriteData spData = sprNameTag.GetAtlasSprite();
        // Stretches the tag to the label's scaled width plus both borders, but never narrower than
        // the sprite itself: a 100-wide label at scale 1 with borders of 12 and 12 on a 60-wide
        // sprite gives 124.
        sprNameTag.width = Mathf.Max(Convert.ToInt32(labName.width * labName.transform.localScale.x ) + spData.borderRight + spData.borderLeft, spData.width);
        sprNameTag.height = spData.height;

        sprNameTag.transform.localPosition = Vector3.zero;
        // Centres the label between unequal borders using integer division, so borderLeft 20 and
        // borderRight 10 shift it 5 to the right. A bottom border moves it to borderBottom -
        // height/2.
        labName.transform.localPosition = new Vector3((spData.borderLeft - spData.borderRight) / 2 + offX, (spData.borderBottom > 0 ? spData.borderBottom - spData.height / 2 : 0) + offY);
    }
    /// <summary>
    /// The text is always the same formatted string; only the frame, colour and offset vary with
    /// visual.bubble.
    /// </summary>
    public void RefreshBubble()
    {
        labBubble.text = StrInfo.GetFormatVal("欢迎光临");
        labBubble.AssumeNaturalSize();
        int offX = 0;
        int offY = -2;
        string bubble = "0";
        sprBubble.transform.parent.gameObject.SetActive(true);
        // Positive ids use the bubble table and negative ids hide the bubble's parent. Zero keeps
        // the sprite named 0 with black text shifted 10 to the left.
        if (visual.bubble > 0)
        {
            BubbleInfo nti = BubbleInfo.GetInfo(visual.bubble);
            bubble = nti.res;
            labBubble.color = fontColor[nti.fc];
            offX = nti.x;
            offY = nti.y;
        }
        else if (visual.bubble < 0)
        {
            sprBubble.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            labBubble.color = Color.black;
            offX = -10;
        }

        if (ResMgr.atlasBubble != null)
        {
            sprBubble.atlas = ResMgr.atlasBubble;
            sprBubble.spriteName = bubble;
        }
        // If the atlas is missing or lacks the sprite, it logs and returns, leaving the size and
        // label position unchanged.
        UISpriteData spData = sprBubble.GetAtlasSprite();
        if (spData == null)
        {
            Debug.LogError("spr not exist " + bubble);
            return;
        }
        int realSize = (spData.width - spData.borderLeft - spData.borderRight);
        sprBubble.width = Mathf.Max(spData.width, Convert.ToInt32(labBubble.width * labBubble.transform.localScale.x) + spData.borderRight + spData.borderLeft);
        // Grows in both directions to fit the label plus its borders, never smaller than the
        // sprite's own size.
        sprBubble.height = Mathf.Max(spData.height, labBubble.height + spData.borderBottom + spData.borderTop);

        sprBubble.transform.localPosition = Vector3.zero;
        labBubble.transform.localPosition = new Vector3((spData.borderLeft - spData.borderRight) / 2 + offX, (spData.borderBottom - spData.borderTop) / 2 + offY);
    }
    // Update is called once per frame
    void Update()
    {
        // Runs only while moving; stopping leaves the last shown frame in place.
        if (bMoving)
        {
            // Unscaled time keeps the preview animating while Time.timeScale is 0.
            curFrameTime += UnityEngine.Time.unscaledDeltaTime;
            // Gives roughly six frames per second; each step resets the timer to zero instead of
            // carrying the remainder over.
            if (curFrameTime > 0.16)
            {
                curFrameTime = 0.0f;
                curFrame++;
                if (curFrame >= 4)
                {
                    curFrame = 0;
                }
                // Frame 3 reuses frame 1, so the cycle shown is 0, 1, 2, 1.
                int temp = curFrame;
                if (temp == 3)
                {
                    temp = 1;
                }
                for (int i = 0; i < parts.Length; i++)
                {
                    // Skips hidden layers, so layers switched off by hide flags or failed loads
                    // get no sprite.
                    if (parts[i].gameObject.activeInHierarchy)
                    {
                        parts[i].sprite = frameSprites[i, faceDir * 4 + temp];
                    }
                }
            }
        }
    }
}
