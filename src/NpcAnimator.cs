/*
 * Animates an NPC from one sprite sheet. A path loads sprites from an asset bundle, then Update
 * advances a four-step frame counter about six times per second and SetFrame maps the step and the
 * owner's facing to one sprite. Sorting order follows vertical position, and the shadow's layer
 * and visibility follow map walkability and owner properties. SetEntity must run before Start,
 * because Start calls OnPropChanged, which reads owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class NpcAnimator : MonoBehaviour {
    EntityProxy owner;
    public SpriteRenderer spRender;
    Sprite[] _sprites;
    public GameObject goShadow;
    float frameTime = 1f/6;
    float curFrameTime;
    int curFrame;
    int soDelta;
    bool underWater;
	void Start() {
        if (_sprites!=null&&_sprites.Length > 0) {
            spRender.sprite = _sprites [0];
        }
        OnPropChanged ();
    }

    public void SetSortingLayer(string layerName) {
        spRender.sortingLayerName = layerName;
        goShadow.GetComponent<SpriteRenderer> ().sortingLayerName = layerName;

        if (owner != null) {
            // On a V2 grid cell the shadow is moved to sl-underwater2, overriding the layer just
            // given.
            EWalkable zd = (EWalkable)owner.curMap.info.GetZdAt (owner.pos.grid);
            if (zd == EWalkable.V2) {
                goShadow.GetComponent<SpriteRenderer> ().sortingLayerName = "sl-underwater2";
            }
        }
    }

    public void SetSpriteRes(string res) {
        if (string.IsNullOrEmpty (res)) {
            spRender.gameObject.SetActive (false);
            goShadow.gameObject.SetActive(false);
            return;
        }

        SetSortingLayer ("sl-role2");
        StartCoroutine (LoadNpcSprites (res));
    }

    IEnumerator LoadNpcSprites(string res) {
        string abName = res;
        // The bundle name is the full path and the asset name is what follows the first slash, so
        // "a/npc01" loads asset "npc01" from bundle "a/npc01"; with no slash IndexOf gives -1 and
        // the whole string is kept.
        res = res.Substring(res.IndexOf('/')+1);

        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle (abName, true);
        if (ab != null) {
            _sprites = ab.LoadAssetWithSubAssets<Sprite> (res);
            // Fewer than 12 sprites are only logged; SetFrame's bounds check then skips indices
            // past the end.
            if (_sprites == null || _sprites.Length < 12) {
                Debug.LogError ("npc sprite Error " + res);
            }
        }
    }

    public void OnPropChanged() {
        // sod is added to sortingOrder in Update, lifting or lowering this NPC against others at
        // the same height.
        soDelta = owner.propMgr.GetPropInt ("sod");

        goShadow.SetActive (spRender.gameObject.activeSelf && owner.propMgr.GetPropInt ("hs") == 0);
    }

    public void SetEntity(EntityProxy ownerEntity) {
        owner = ownerEntity;
    }

    public void SetUnderWater(int uw)
    {
        underWater = uw > 0;
        if (underWater)
        {
            // A value of 0 only clears the flag; the layer stays until SetSortingLayer is called
            // again.
            SetSortingLayer("sl-role1");
        }
    }
	
	void Update() {
        if (!spRender.gameObject.activeSelf) {
            return;
        }

        if (!underWater)
        {
            // Lower rows draw on top: with sod 0, an NPC at local y 100 gets order -100 and one at
            // y 40 gets -40, drawn over it.
            spRender.sortingOrder = soDelta - Convert.ToInt32(transform.localPosition.y);
        }

        if (owner == null) {
            return;
        }

        curFrameTime += Time.deltaTime;

        // Moving means the next position is at least EntityMoveMonitor.minDistance away; a change
        // restarts the walk cycle through OnMoveStateChanged.
        owner.move.moving = Vector2.Distance(transform.localPosition, owner.GetNextPos ()) >= EntityMoveMonitor.minDistance;
        if(lastMoving != owner.move.moving) {
            OnMoveStateChanged ();
            lastMoving = owner.move.moving;
        }
        if (curFrameTime >= frameTime) {
            curFrameTime = 0f;
            curFrame++;
            if(curFrame>=4) {
                curFrame=0;
            }
            SetFrame ();
        }
	}

    void SetFrame() {
        if (!spRender.gameObject.activeSelf) {
            return;
        }

        if (_sprites == null) {
            return;
        }

        int actFrame = curFrame;
        // Steps 0,1,2,3 play as 0,1,2,1, so the cycle swings back through column 1, which also
        // serves as the still pose.
        if (actFrame == 3) {
            actFrame = 1;
        }

        if (!owner.move.moving) {
            actFrame = 1;
        }

        // The sheet is split into four equal facing rows: with 12 sprites and faceDir 2, step 2
        // becomes 2 + 3*2 = 8.
        actFrame += (_sprites.Length/4) * (owner.move.faceDir % 4);

        if (actFrame >= _sprites.Length) {
            return;
        }

        spRender.sprite = _sprites [actFrame];
    }

    bool lastMoving;
    public void OnMoveStateChanged() {
        // Only starting to move resets to frame 0; on stopping, the next SetFrame shows the still
        // pose.
        if (Vector2.Distance (transform.localPosition, owner.GetNextPos ()) >= EntityMoveMonitor.minDistance) {
            curFrame = 0;
            curFrameTime = 0f;
            SetFrame ();
        }
    }
}
