/*
 * Drives the overlay above a role on the map: the name tag with guild name, the title, the honor
 * badge, the vs, interaction or fishing indicator, a ride effect and the pets following the role.
 * SetEntity must run first, because every other method reads owner; it also performs the first
 * layout. After that, Update polls the ride and map state, while OnRoleVisualChanged and
 * OnPetFollowChanged rebuild the tag or pets when invoked. Taps on btnBox are forwarded to
 * MainRoleCtrl.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DaldeDor;
using SLua;


[CustomLuaClass]
public class RoleMonitor : MonoBehaviour
{
    //差别来源于名字和VS显示的差异
    static Color[] fontColor = new Color[] { Color.white, Color.black };
    public UISprite sprNameTag;
    public UILabel lab;
    public UISprite sprVs;

    public UILabel labTitle;
    public UISprite sprHonor;//荣誉

    /// <summary>
    /// The ride already handled; Update compares it with the current ride to detect a change.
    /// </summary>
    int lastRide = 0;
    GameObject goRideEffect = null;

    RoleProxy owner;
    public UIButton btnBox;

    float vsFrameTime = 0.0f;
    int vsCurFrame = 0;
    float vsFps = 4;
    /// <summary>
    /// Chooses which pair of vs sprites is shown; it is fixed for the role at SetEntity.
    /// </summary>
    int vsSprId = 1;

    //精灵
    List<GameObject> goPets = new List<GameObject>();


    public void SetEntity(RoleProxy role)
    {
        this.owner = role;

        lastRide = role.move.ride;
        RefreshNameTag();
        OnPetFollowChanged();//精灵 进入场景时更新一下所有精灵
        OnRideChanged();
        sprVs.enabled = owner.stateInMap != 0;//对战

        vsSprId = MyRandom.Rand(1, 10);
    }

    /// <summary>
    /// Lays out, from bottom to top, the tap box, the tag with the name, the title, the honor badge
    /// and the vs sprite, deriving each position from the one below.
    /// </summary>
    void RefreshNameTag()
    {
        int offY = 60;
        if (owner.move.ride == 0)
        {
            // lab位置
            btnBox.transform.parent.localPosition = Vector3.zero;
        }
        else
        {
            ItemInfo rideItem = ItemInfo.GetInfo(owner.move.ride);
            if (rideItem == null)
            {
                btnBox.transform.parent.localPosition = Vector3.zero;
            }
            else
            {
                // The tap box rises by z_p plus 8. A ride with z_p 0 rises by 8, except for two
                // listed ids, which use 80.
                int offYOfPlayer = rideItem.z_p + 8;
                if (rideItem.z_p == 0)
                {
                    if (rideItem.id == 563021 || rideItem.id == 563022)
                    {
                        offYOfPlayer = 80;
                    }
                }
                btnBox.transform.parent.localPosition = new Vector3(0, offYOfPlayer);
                // The tag sits 60 above the parent, plus the ride's sk.
                offY += rideItem.sk;
            }
        }
        lab.text = GetOwnerName();


        //荣誉
        sprNameTag.transform.parent.GetComponent<UIPanel>().alpha = 1;
        // An invisible role gets a marker appended and the tag panel at half opacity. The alpha is
        // reset to 1 beforehand so it recovers once the prop clears.
        if (owner.propMgr.GetPropInt("Invisible") > 0)
        {
            lab.text = lab.text + "(隐)";
            sprNameTag.transform.parent.GetComponent<UIPanel>().alpha = 0.5f;
        }

            lab.AssumeNaturalSize();
        string nameTag = "0";
        int offX = 0;
        if (owner.visual.tag > 0)
        {
            NameTagInfo nti = InfoMgr<NameTagInfo>.GetInfo(owner.visual.tag);
            nameTag = nti.res;
            lab.color = fontColor[nti.fc];
            offX = nti.x;
        }
        else
        {
            lab.color = Color.white;
        }
        sprNameTag.atlas = ResMgr.atlasNameTag;
        sprNameTag.spriteName = nameTag;
        UISpriteData spData = sprNameTag.GetAtlasSprite();

        //调整name的位置
        int offYName = 0;
        int realSizeEx = spData.width - spData.borderLeft - spData.borderRight;
        if (spData.borderBottom > 0)
        {
            // With a bottom border, the label drops by (height - 2 * borderBottom) / 2; height 40
            // and border 8 give 12.
            offYName = ((spData.height - spData.borderBottom * 2) / 2);
        }

        // Integer division rounds half the label width down to whole multiples of the sprite's
        // middle section. A label of 100 with a middle of 16 gives 50 / 16 = 3, times 16 = 48,
        // plus the borders, and never less than the sprite width.
        sprNameTag.width = Mathf.Max(spData.width, lab.width / 2 / realSizeEx * realSizeEx + spData.borderRight + spData.borderLeft);
        sprNameTag.height = spData.height;
        sprNameTag.transform.localPosition = new Vector3(0, offY);
        lab.transform.localPosition = new Vector3(-(spData.borderRight - spData.borderLeft) / 2 + offX, -1 - offYName);
        labTitle.transform.localPosition = new Vector3(0, sprNameTag.height / 2 + 8);

        //称号
        int offYVS = sprNameTag.height / 2;
        int offHonorY = 15;
        // A title pushes the honor badge and the vs sprite 20 higher.
        if (owner.visual.title > 0)
        {
            labTitle.text = TitleInfo.GetInfo(owner.visual.title).GetName();

            offHonorY += 20;
            offYVS += 20;
        }
        else
        {
            labTitle.text = string.Empty;
        }
        //荣誉
        string honor = owner.propMgr.GetProp("Honor");
        // An empty honor clears the badge and any effect children left by an earlier call.
        if (string.IsNullOrEmpty(honor))
        {
            sprHonor.spriteName = string.Empty;
            NGUITools.DestroyChildren(sprHonor.transform);
        }
        else
        {
            sprHonor.atlas = ResMgr.atlasNameTag;
            sprHonor.spriteName = "h" + honor;
            sprHonor.MakePixelPerfect();
            sprHonor.transform.localScale = lab.transform.localScale;

            NGUITools.DestroyChildren(sprHonor.transform);
            // When the HonorFx constant is above 0, the sprite is hidden and an effect is attached
            // in its place; the sprite's size still drives the layout below.
            if(DaldeDor.ConstVal.GetVal("HonorFx",0)>0)
            {
                sprHonor.enabled = false;
                ResMgr.cs.SetHonorFx(sprHonor.gameObject, honor);
            }

            sprHonor.transform.localPosition = new Vector3(0, offYVS + 6 + Convert.ToInt32(sprHonor.height / 2 * sprHonor.transform.localScale.y));
            offHonorY += Convert.ToInt32(sprHonor.height * sprHonor.transform.localScale.y);
        }

        // The vs sprite sits above the tag's top by offHonorY, which starts at 15 and grows by 20
        // for a title and by the badge's scaled height.
        sprVs.transform.localPosition = new Vector3(0, sprNameTag.transform.localPosition.y + sprNameTag.height / 2+ offHonorY);
    }

    void OnRoleVisualChanged()
    {
        RefreshNameTag();
    }

    /// <summary>
    /// Records the ride first so Update stops firing, and replaces any earlier effect. A new effect
    /// is added only when the ride item's first name contains a fixed text; the tag is then re-laid
    /// out for the new ride.
    /// </summary>
    void OnRideChanged()
    {
        lastRide = owner.move.ride;
        if (goRideEffect != null)
        {
            GameObject.Destroy(goRideEffect);
            goRideEffect = null;
        }
        if (owner.move.ride > 0)
        {
            ItemInfo info = ItemInfo.GetInfo(owner.move.ride);
            if (info != null && info.GetName(0).Contains("闪光"))
            {
                goRideEffect = Instantiate(Resources.Load("map_area/shinyride"), transform) as GameObject;
                goRideEffect.transform.localScale = Vector3.one;
                goRideEffect.transform.localPosition = Vector3.zero;
            }
        }

        RefreshNameTag();
    }
    void Start()
    {
        btnBox.onClick.Add(new EventDelegate(OnTapRole));
    }

    void OnTapRole()
    {
        if (MainRoleCtrl.cs != null)
        {
            MainRoleCtrl.cs.OnTapRole(owner);
        }
    }

    /// <summary>
    /// Appends the guild as name [guild] when guild names are enabled (the default is on) and the
    /// role card has one. If the card isn't cached yet, it requests the card and runs
    /// RefreshNameTag again when it arrives, showing the plain name in the meantime.
    /// </summary>
    string GetOwnerName()
    {
        string ret = owner.id.name;
        if (ConstVal.GetVal("ShowGuildName", 1) > 0)
        {
            RoleCard rc = WorldProxy.instance.GetRoleCard(owner.id.serial);
            if (rc != null)
            {
                if (!string.IsNullOrEmpty(rc.gname))
                {
                    ret = StrInfo.Format("{0} [{1}]", owner.id.name, rc.gname);
                }
            }
            else
            {
                RoleCardMgr.cs.WaitRoleCard(owner.id.serial, delegate (RoleCard card) { RefreshNameTag(); });
            }
        }
        return ret;
    }

	//精灵
    void OnPetFollowChanged()
    {
        // Rebuilds every pet object from scratch, so repeated calls don't duplicate pets.
        foreach (GameObject go in goPets)
        {
            GameObject.Destroy(go);
        }
        goPets.Clear();
        // 从新增加
        owner.followPetMgr.DoEach((FollowPet petEntity)=>
            {
                petEntity.myMap = owner.myMap;
                GameObject go = Instantiate(Resources.Load("prefab/petInMap")) as GameObject;
                // Pets are siblings of this object, not children, so they move independently and
                // must be destroyed by OnDestroy.
                go.transform.parent = this.transform.parent;
                go.transform.localScale = new Vector3(0.577f, 0.577f, 1.0f);
                go.transform.localPosition = Vector3.zero;
                go.name = "PetInMap" + petEntity.res;
                EntityAnimator ea = go.GetComponent<EntityAnimator>();
                ea.SetEntity(petEntity);
                string res = "daldedor_overworld/" + petEntity.res;
                // A positive skin takes the place of the default sprite resource path.
                if (petEntity.pet.skin > 0)
                {
                    ea.SetPetSkin(petEntity.pet.skin);
                }
                else
                {
                    ea.SetSpriteRes(res);
                }
                go.GetComponent<EntityMoveMonitor>().SetEntity(petEntity);
                goPets.Add(go);
                return true;
            });
    }
    void OnDestroy()
    {
        foreach (GameObject go in goPets)
        {
            GameObject.Destroy(go);
        }
        goPets.Clear();
    }
    //计算实体的现实位置
    public Vector3 GetPosOnScreen()
    {
        // Scales the world position by half the screen height and rounds it to whole units; x 0.5
        // on a 720-high screen gives 180. It logs on every call.
        Vector3 pos = transform.position;
        Debug.Log(pos);
        pos.x = Convert.ToInt32(pos.x * UnityEngine.Screen.height / 2);
        pos.y = Convert.ToInt32(pos.y * UnityEngine.Screen.height / 2 + 32);		//加上精灵的高度的一半
        return pos;
    }
    void Update()
    {
        // 粗糙,无法优化
        if (owner.move.ride != lastRide)
        {
            OnRideChanged();
        }

        // Refreshes the indicator every 1/vsFps seconds, 0.25 at the default of 4.
        vsFrameTime += Time.deltaTime;
        if (vsFrameTime > 1.0f / vsFps)
        {
            vsFrameTime = 0.0f;
            // Shown while the map state is nonzero or the role is fishing: state 1 shows the vs
            // animation, state 2 the interaction icon, and otherwise the fish icon.
            sprVs.enabled = (owner.stateInMap != 0 || owner.fishingWith > 0);
            if (owner.stateInMap == 1)
            {
                vsCurFrame++;
                if (vsCurFrame >= 2)
                {
                    vsCurFrame = 0;
                }
                // Alternates two frames; vsSprId 3 gives vs31 and then vs32.
                sprVs.spriteName = "vs" + vsSprId.ToString() + (vsCurFrame + 1).ToString();
                sprVs.MakePixelPerfect();
            }
            else if (owner.stateInMap == 2)
            {
                sprVs.spriteName = "npc_interactive";
                sprVs.MakePixelPerfect();
            }
            else if (owner.fishingWith > 0)
            {
                sprVs.spriteName = "fish";
                sprVs.MakePixelPerfect();
            }
        }
    }
}
