/*
 * Plays a pet's frame animation on a UI sprite. SetPet records the species, shiny flag, sex and
 * size, then a coroutine finds an atlas for the front or back view, prepares its asset bundle if
 * needed, assigns it to the sprite and shows the first frame. Update then steps through the
 * atlas's sprite list every GameSetting.petAniFrameSecond seconds unless paused. ShowBack, and a
 * tap in the editor or Windows player, switch the view and reload the atlas. atlasName carries the
 * chosen name from the preparing coroutine to the refresh that loads it.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;

public class PetAniOnUI : MonoBehaviour
{
    /// <summary>
    /// True shows the back view; in atlas names, B marks the back and Z the front.
    /// </summary>
    public bool bShowBack;

    private float frameTime;
    public bool bPaused;
    private int curFrame;

    private UISprite sprPet;

    PetInfo myPet;
    int myShiny;
    int mySex;
    string atlasName;

    float maxSize = 120;

    // Use this for initialization
    void Start()
    {
        // The tap-to-flip handler is attached only in the editor or the Windows player, and only
        // if a UIButton is present.
        if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            UIButton btn = gameObject.GetComponent<UIButton>();
            if (btn != null)
                btn.onClick.Add(new EventDelegate(OnTapPet));
        }
    }

    void OnTapPet()
    {
        bShowBack = !bShowBack;
        StartCoroutine(RefreshPetAni());
    }


    /// <summary>
    /// Pausing stops frameTime from growing but does not reset it.
    /// </summary>
    public bool Pause(bool bPause)
    {
        bPaused = bPause;
        return bPaused;
    }

    public bool ShowBack(bool showB)
    {
        // The atlas reloads only on an actual change, so repeated calls with the same value start
        // no coroutine.
        if (bShowBack != showB)
        {
            bShowBack = showB;
            StartCoroutine(RefreshPetAni());
        }
        return bShowBack;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing animates until RefreshPetAni has assigned an atlas.
        if (sprPet == null || sprPet.atlas == null)
            return;

        if (!bPaused)
        {
            frameTime += Time.deltaTime;
        }
        if (frameTime >= GameSetting.petAniFrameSecond)
        {
            curFrame++;
            frameTime = 0f;
            // The frame wraps to the first sprite; with 8 sprites, frame 7 is followed by frame 0.
            if (curFrame >= sprPet.atlas.spriteList.Count)
                curFrame = 0;
            sprPet.spriteName = sprPet.atlas.spriteList[curFrame].name;
        }
    }

    public void SetPet(PetData pet,float fMaxSize=120)
    {
        SetPet(pet.info, pet.sg, pet.sex, fMaxSize);
    }

    // Without shiny/sex (handbook) the species' plain form shows: not shiny, no female "_f" atlas.
    public void SetPet(PetInfo pet,int shiny = 0,int sex = 1, float fMaxSize = 120)
    {
        myPet = pet;
        mySex = sex;
        myShiny = shiny;
        maxSize = fMaxSize;
        StartCoroutine(RefreshPetAni());

    }

    public static string GetPetAtlasName(PetInfo pet, int shiny, int sex, bool faceOrBack, bool ignoreIdex, bool ignoreSex)
    {
        // The name is built from the id padded to three digits, an optional idex, S for shiny, Z
        // or B for the view, and _f for female. For example, id 25 with idex 0, shiny, front view
        // and sex 0 on a sexed species gives 025_SZ_f.
        string atlasItem = pet.id.ToString("D3") + "_";
        if (pet.idex > 0 && ignoreIdex == false)
            atlasItem += pet.idex.ToString() + "_";

        if (shiny > 0)
            atlasItem += "S";
        if (faceOrBack)
            atlasItem += "Z";
        else
            atlasItem += "B";

        // Sex 0 adds _f only when non_sex is 0 and ignoreSex is false.
        if (sex == 0 && pet.non_sex == 0 && ignoreSex == false)
            atlasItem += "_f";

        return atlasItem;
    }

    /// <summary>
    /// Names are tried in this order: the full name, then without _f, then also without idex, then
    /// a fixed 025 atlas for the view. The first bundle that exists is prepared. If none exists,
    /// atlasName still receives the 025 name.
    /// </summary>
    IEnumerator PreparePetAtlasAssetBundle(PetInfo info,int shiny,int sex, bool bShowBack)
    {
        string atlasItem = GetPetAtlasName(info, shiny, sex, !bShowBack, false, false);
        if (ResMgr.cs.AssetBundleExist("daldedor_atlas/" + atlasItem))
        {
            if (ResMgr.cs.AssetBundleNeedPrepare("daldedor_atlas/" + atlasItem))
            {
                yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("daldedor_atlas/" + atlasItem));
            }
        }
        else
        {
            atlasItem = GetPetAtlasName(info, shiny, sex, !bShowBack, false, true);
            if (ResMgr.cs.AssetBundleExist("daldedor_atlas/" + atlasItem))
            {
                if (ResMgr.cs.AssetBundleNeedPrepare("daldedor_atlas/" + atlasItem))
                {
                    yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("daldedor_atlas/" + atlasItem));
                }
            }
            else
            {
                atlasItem = GetPetAtlasName(info, shiny, sex, !bShowBack, true, true);
                if (ResMgr.cs.AssetBundleExist("daldedor_atlas/" + atlasItem))
                {
                    if (ResMgr.cs.AssetBundleNeedPrepare("daldedor_atlas/" + atlasItem))
                    {
                        yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("daldedor_atlas/" + atlasItem));
                    }
                }
                else//缺省一张图
                {
                    atlasItem = "025_" + (bShowBack ? "B" : "Z");
                    if (ResMgr.cs.AssetBundleExist("daldedor_atlas/" + atlasItem))
                    {
                        if (ResMgr.cs.AssetBundleNeedPrepare("daldedor_atlas/" + atlasItem))
                            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("daldedor_atlas/" + atlasItem));
                    }
                }
            }
        }

        // This is set only after any preparation has finished, so RefreshPetAni reads it once this
        // coroutine completes.
        atlasName = atlasItem;

    }

    IEnumerator RefreshPetAni()
    {
        // The animation restarts from frame 0 on every refresh.
        curFrame = 0;
        frameTime = 0f;

        if (sprPet == null)
            sprPet = GetComponent<UISprite>();

        if (myPet != null)
        {
            // Waiting for the bundle chain makes atlasName final before anything is loaded.
            yield return StartCoroutine(PreparePetAtlasAssetBundle(myPet, myShiny,mySex ,bShowBack));

            UIAtlas atlas = null;
            if (Application.isEditor)
            {
                // In the editor, only the first-choice name is tried from Resources. On a miss,
                // loading falls through to the bundle named by atlasName.
                string atlasItem = GetPetAtlasName(myPet, myShiny, mySex, !bShowBack, false, false);
                GameObject ggg =
                    Resources.Load("daldedor_atlas/" + atlasItem) as GameObject;
                if (ggg != null)
                {
                    atlas = ggg.GetComponent<UIAtlas>();
                }
                else
                {
                    Debug.LogWarning("resNotFound " + atlasItem);
                }
            }
            if (atlas == null)
            {
                AssetBundle ab = ResMgr.cs.LoadAssetBundle( "daldedor_atlas/" + atlasName, true);
                if (ab != null)
                    atlas = ab.LoadAsset<GameObject>(atlasName).GetComponent<UIAtlas>();
            }
            sprPet.atlas = atlas;
            // A missing or empty atlas logs an error and leaves spriteName unchanged.
            if (sprPet.atlas == null || sprPet.atlas.spriteList.Count == 0)
            {
                Debug.LogError("pet atlas is empty id=" + myPet.id + ", idex=" + myPet.idex);
            }
            else
            {
                UISpriteData hhh = sprPet.atlas.spriteList[0];

                sprPet.spriteName = hhh.name;
                // MakePixelPerfect sizes the widget to the first frame before the scale is
                // applied.
                sprPet.MakePixelPerfect();

                float scale = Mathf.Min(maxSize / sprPet.width, maxSize / sprPet.height);

                // The applied scale is fixed at 2, or 1 when maxSize is exactly 60, as with
                // SetPet(pet, 60).
                scale = 2;
                if (maxSize == 60)
                {
                    scale = 1;
                }
                sprPet.transform.localScale = new Vector3(scale, scale, 1f);
            }
        }
        else
        {
            // With no pet, the sprite name is cleared and the atlas is left as it was.
            sprPet.spriteName = string.Empty;
        }


    }
}
