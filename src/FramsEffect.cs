/*
 * Plays frame-by-frame skill effects in the fight view from an atlas in an asset bundle. Play
 * looks up the skill's effect names, taking one pair for the monitored side and the other pair
 * otherwise. It spawns the main effect and starts the extra effect either at once or after msDiff
 * milliseconds. PlayFrameEffect instantiates the prefab, places it under a side or centre parent
 * and starts Show, which loads the bundle and shows the first sprite. Update then advances one
 * sprite at a time and destroys the object after the last one.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DaldeDor;

public class FramsEffect : MonoBehaviour
{
    int curFrame;
    float frameTime;
    UISprite spr;

    string seExRes;
    int posEx;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (spr == null || spr.atlas == null)
        {
            return;
        }
        frameTime += Time.deltaTime;
        // The timer resets to 0 instead of subtracting 0.1. At 30 fps each frame therefore shows
        // for four updates, about 0.13 s.
        if (frameTime > 0.1f)
        {
            frameTime = 0;
            ++curFrame;
            if (curFrame >= spr.atlas.spriteList.Count)
            {
                Destroy(gameObject);
                return;
            }
            spr.spriteName = spr.atlas.spriteList[curFrame].name;
        }
    }

    IEnumerator Show(string seName)
    {
        Debug.Log("Show " + seName);
        spr = GetComponent<UISprite>();
        spr.depth = transform.parent.GetComponent<UIWidget>().depth;
        spr.enabled = false;
        string abName = "skill_effect/" + seName;
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null)
        {
            spr.atlas = ab.LoadAsset<GameObject>(seName).GetComponent<UIAtlas>();
            UISpriteData spriteData = spr.atlas.spriteList[0];
            spr.spriteName = spriteData.name;
            spr.enabled = true;
            spr.width = spriteData.width + spriteData.paddingLeft + spriteData.paddingRight;
            spr.height = spriteData.height + spriteData.paddingTop + spriteData.paddingBottom;
        }
        else
        {
            // resource not exists
            Debug.Log("frame se not exist " + seName);
            Destroy(gameObject, 0.01f);
        }
    }

    void PlayDelay(string seEx, int pos, int msDiff)
    {
        seExRes = seEx;
        posEx = pos;
        // The delay is given in milliseconds; 250 becomes an Invoke after 0.25 s.
        Invoke("PlayEx", msDiff / 1000f);
    }

    void PlayEx()
    {
        PlayFrameEffect(seExRes, posEx);
    }

    public static void Play(int skId, int pos, int msDiff)
    {
        SkillInfo skInfo = SkillInfo.GetInfo(skId);
        string seRes = skInfo.se[0];
        string seExRes = skInfo.se[1];
        if (pos == FightMonitor.cs.fight.monitorFightSide)
        {
            seRes = skInfo.se[2];
            seExRes = skInfo.se[3];
        }

        FramsEffect cs = null;
        if (!string.IsNullOrEmpty(seRes))
        {
            cs = PlayFrameEffect(seRes, pos);
        }
        if (!string.IsNullOrEmpty(seExRes))
        {
            // The delayed extra effect is hosted on the main effect's object, so it is skipped
            // when no main effect was created.
            if (msDiff > 0)
            {
                if (cs != null)
                {
                    cs.PlayDelay(seExRes, pos, msDiff);
                }
            }
            else
            {
                PlayFrameEffect(seExRes, pos);
            }
        }
    }

    public static FramsEffect PlayFrameEffect(string seName, int pos)
    {
        bool withoutSide = false;
        // Names containing 570, 55s or 55g play under the centre parent at index 2, with a
        // different scale and without the 50-unit raise.
        withoutSide = seName.Contains("570");
        // 董事长特殊处理，由于ResMgr.cs.LoadFram没有使用默认选项，会导致找不到对应的包
        if (seName.Contains("55s") || seName.Contains("55g"))
        {
            withoutSide = true;
            Debug.LogWarning("55 play at center");
        }
        GameObject prefab = Resources.Load("prefab/frameseffect") as GameObject;
        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        go.transform.parent = withoutSide ? FightMonitor.cs.frameSEParent[2].transform : FightMonitor.cs.frameSEParent[pos == FightMonitor.cs.fight.monitorFightSide ? 0 : 1].transform;
        go.transform.localScale = withoutSide ? new Vector3(1.2631578f, 400f / 324f, 1) : Vector3.one;
        go.transform.localPosition = new Vector3(0, withoutSide ? 0 : 50);
        FramsEffect se = go.GetComponent<FramsEffect>();
        se.StartCoroutine(se.Show(seName));
        return se;
    }
}
