/*
 * Builds and animates a player role from layered sprite parts. CreateRoleParts loads a 16-sprite
 * sheet for the ride, body, hair, wings, cloth and hat into frameSprites and hides parts that are
 * missing or covered by worn items. Update re-sorts the parts each frame, reloads on a ride
 * change, switches wing sides on a facing change, and steps a four-frame cycle timed by move
 * action and speed. SetRoleEntity must be called first, and bLoadingParts with bVisualPending lets
 * only one load run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DaldeDor;
using UnityEngine;

public class RoleAni : MonoBehaviour {
    int rideState;
    int faceDir;

    /// <summary>
    /// Rows are part slots cast from RolePart; columns are four facings of four frames, indexed as
    /// 4 * facing + frame.
    /// </summary>
    Sprite[,] frameSprites = new Sprite[10, 16];
    public SpriteRenderer[] parts;
    public GameObject goShadow;
    public GameObject goRideParts;
    public GameObject goBodyParts;
    public GameObject goPartsRoot;
    RoleProxy owner;
	bool bLoadingParts;
    bool bVisualPending;
    bool bWingsVisible;
    Color hairColor = new Color(1f,1f,1f);
    /// <summary>
    /// Base seconds per frame for moveAct 0 to 3, shared by all instances and filled once in Awake.
    /// </summary>
    static float[] frameTimeOf = null;
    int lastAct;
    void ResetEntityState() {
        if(owner.move.ride!=rideState) {
            StartCoroutine (CreateRoleParts());
        }
    }

    void OnRoleVisualChanged() {
        // A request during a load is queued and replayed when it ends; the coroutine started here
        // then returns at once.
        if (bLoadingParts) {
            bVisualPending = true;
        }
        StartCoroutine (CreateRoleParts());
    }

    bool underWater;
    public void SetUnderWater(int uw) {
        underWater = uw > 0;
    }

    public void SetSortingLayer(string layerName) {
        for (int i = 0; i < parts.Length; i++) {
            parts [i].sortingLayerName = layerName;
        }
        goShadow.GetComponent<SpriteRenderer> ().sortingOrder = 0;
        goShadow.GetComponent<SpriteRenderer> ().sortingLayerName = layerName;
        // Each follow pet is sent ResetSortingLayer, since the role's layer can change every
        // frame.
        if (owner != null && owner.followPetMgr != null) {
            owner.followPetMgr.DoEach ((pet) => {
                pet.SendMsgToView("ResetSortingLayer");
                return true;
            });
        }
    }

    public void SetRoleEntity(RoleProxy role) {
        owner = role;
        StartCoroutine (CreateRoleParts());
    }

    IEnumerator LoadRolePart(RolePart rp, string partTexture) {
        string abName = "role_texture/" + partTexture;

        Sprite[] sps = null;
        // In the editor, Resources is tried first; any count other than 16 falls back to the asset
        // bundle.
        if (Application.isEditor) {
            sps = Resources.LoadAll<Sprite> (abName);
        }

        if (sps == null || sps.Length != 16) {
            if (ResMgr.cs.AssetBundleNeedPrepare(abName))
            {
                yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
            }

            if(Application.isEditor)
            {
                Debug.Log("LoadAssetBundle " + abName);
            }
            AssetBundle ab = ResMgr.cs.LoadAssetBundle (abName, true);
            if (ab != null) {
                sps = ab.LoadAssetWithSubAssets<Sprite> (partTexture);
            }
        }
        // A sheet with other than 16 sprites hides the part and leaves its old frameSprites row
        // unchanged.
        if (sps == null || sps.Length != 16) {
            parts [(int)rp].gameObject.SetActive (false);
        } else {
            int start_idx = 0;
            for (int j = start_idx; j < 16; j++) {
                frameSprites [(int)rp, j] = sps [j - start_idx];
            }
            parts[(int)rp].sprite = frameSprites[(int)rp,0];
            parts [(int)rp].gameObject.SetActive (true);
        }
    }

    IEnumerator CreateRoleParts() {
        // A call during a load does nothing.
        if (!bLoadingParts) {
            Color cr = Color.white;
            if (owner.propMgr.GetPropInt ("Invisible") > 0) {
                cr.a = 0.5f;
            }
            bLoadingParts = true;

            // Every part is cleared and hidden first, so only parts loaded in this pass end up
            // shown; Invisible above 0 makes them half transparent.
            foreach (SpriteRenderer srThis in parts) {
                srThis.color = cr;
                srThis.sprite = null;
                srThis.gameObject.SetActive (false);
            }
            string zitai = "walk1";
            int loadingRide = owner.move.ride;
            if (loadingRide == 0) {
                zitai = "walk1";
                goBodyParts.transform.localPosition = Vector3.zero;
                goRideParts.transform.localPosition = Vector3.zero;
            } else {
                ItemInfo rideItem = ItemInfo.GetInfo (loadingRide);
                int rideRes = rideItem.id;
                // A nonzero sec replaces the item id as the resource number.
                if (rideItem.sec > 0) {
                    rideRes = rideItem.sec;
                }
                if (rideItem.name [0].Contains ("自行车")) {
                    zitai = "bicycle";
                } else if (rideRes / 1000 == 561) {
                    zitai = "ride";
                } else if (rideRes / 1000 == 562) {
                    zitai = "flywater";
                }else if (rideRes / 1000 == 563) {
                    zitai = "flywater";
                }

                // Ride slots use the number itself and the suffixes _2, _3 and _4.
                yield return StartCoroutine (LoadRolePart (RolePart.Ride, rideRes.ToString ()));
                yield return StartCoroutine (LoadRolePart (RolePart.RideFront, rideRes.ToString () + "_2"));
                yield return StartCoroutine (LoadRolePart (RolePart.Ride_SE, rideRes.ToString () + "_3"));
                yield return StartCoroutine (LoadRolePart (RolePart.Ride_SE_Front, rideRes.ToString () + "_4"));
                ItemInfo ii = ItemInfo.GetInfo (rideRes);
                if (ii == null)
                {
                    goBodyParts.transform.localPosition = Vector3.zero;
                    goRideParts.transform.localPosition = Vector3.zero;
                }
                else
                {
                    goRideParts.transform.localPosition = Vector3.zero;
                    int zp = ii.z_p;
                    // Item 563021 lifts the body by a fixed 76 instead of its z_p.
                    if(ii.id == 563021)
                    {
                        zp = 76;
                    }
                    goBodyParts.transform.localPosition = new Vector3(0f, zp);
                }
            }
            // rideState changes only after the ride parts load, so Update keeps starting this
            // coroutine meanwhile; those calls return at once because bLoadingParts is set.
            rideState = loadingRide;
            faceDir = owner.move.faceDir;

            // Each sheet name ends in an underscore and the pose, so res "X" in the ride pose
            // loads "X_ride".
            string suffix = "_";
            suffix += zitai;

            ClothInfo clothInfo = ClothInfo.GetInfo (owner.visual.body);
            if (clothInfo != null) {
                yield return StartCoroutine (LoadRolePart (RolePart.Body, clothInfo.res + suffix));
            }

            clothInfo = ClothInfo.GetInfo (owner.visual.hair);
            if (clothInfo != null) {
                yield return StartCoroutine (LoadRolePart (RolePart.Hair, clothInfo.res + suffix));
            }

            ColorInfo ci = ColorInfo.GetInfo(owner.visual.hair_color);
            if (ci != null) {
                hairColor = new Color (ci.r / 255f, ci.g / 255f, ci.b / 255f);
            }
            // parts[5] gets the tint even when the color lookup fails, keeping the previous color.
            parts [5].color = hairColor;

            clothInfo = ClothInfo.GetInfo (owner.visual.wing);
            if (clothInfo != null) {
                bWingsVisible = true;
                yield return StartCoroutine (LoadRolePart (RolePart.WingFront, clothInfo.res + suffix));
                yield return StartCoroutine (LoadRolePart (RolePart.Wing, clothInfo.res + suffix));
                // Picks which of parts 3 and 7 shows for the current facing.
                SetWingsVisible ();
            } else {
                bWingsVisible = false;
            }

            clothInfo = ClothInfo.GetInfo (owner.visual.cloth);
            if (clothInfo != null) {
                yield return StartCoroutine (LoadRolePart (RolePart.Cloth, clothInfo.res + suffix));
                // Cloth flags hide other slots: nw hides parts 3 and 7 and clears the wing flag,
                // nh hides part 5, and nc hides part 4.
                if (clothInfo.nw > 0) {
                    parts [3].gameObject.SetActive (false);
                    parts [7].gameObject.SetActive (false);
                    bWingsVisible = false;
                }
                if (clothInfo.nh > 0) {
                    parts [5].gameObject.SetActive (false);
                }
                if (clothInfo.nc > 0) {
                    parts [4].gameObject.SetActive (false);
                }
            }
            // The default sheet, cloth_0000_f for sex 0 or cloth_0000_m otherwise, loads when no
            // cloth is worn or part 4 is inactive because its load failed or nc hid it.
            if (clothInfo == null || !parts [4].gameObject.activeSelf) {
                yield return StartCoroutine (LoadRolePart (RolePart.Cloth, "cloth_0000_" + (owner.visual.sex == 0 ? "f" : "m") + suffix));
            }

            clothInfo = ClothInfo.GetInfo (owner.visual.hat);
            if (clothInfo != null) {
                yield return StartCoroutine (LoadRolePart (RolePart.Hat, clothInfo.res + suffix));
                // These hat flags act after the default cloth was chosen, so a part they hide
                // stays hidden.
                if (clothInfo.nh > 0) {
                    parts [5].gameObject.SetActive (false);
                }
                if (clothInfo.nc > 0) {
                    parts [4].gameObject.SetActive (false);
                }
                if (clothInfo.nw > 0) {
                    parts [3].gameObject.SetActive (false);
                    parts [7].gameObject.SetActive (false);
                    bWingsVisible = false;
                }
            }
            bLoadingParts = false;
            // A change that arrived during loading triggers one more full rebuild.
            if (bVisualPending) {
                bVisualPending = false;
                StartCoroutine (CreateRoleParts ());
            }
        }
    }

    /// <summary>
    /// Starting to move shows frame 0 of the current facing on every part at once; facing 2 uses
    /// column 8.
    /// </summary>
    public void OnMoveStateChanged() {
        if (owner.move.moving) {
            curFrame = 0;
            curFrameTime = 0f;
            int i = curFrame;
            i += 4 * owner.move.faceDir;
            for (int j = 0; j < parts.Length; j++)
            {
                parts[j].sprite = frameSprites[j, i];
            }
        }
    }
    int curFrame;
    bool lastMoving;
    float curFrameTime;
	/// <summary>
	/// moveAct 3 steps every 0.08 s and the other acts every 1/6 s.
	/// </summary>
	void Awake() {
		if (frameTimeOf == null) {
			frameTimeOf = new float[4];
			frameTimeOf [0] = 1f / 6;

			frameTimeOf [2] = 1f / 6;

			frameTimeOf [1] = 1f / 6;
			frameTimeOf [3] = 0.08f;
		}
	}

	void Start () {
	}

    void SetWingsVisible() {
        if (bWingsVisible) {
            // Facing 0 shows part 7 and hides part 3; other facings do the reverse.
            if (owner.move.faceDir == 0) {
                parts [3].gameObject.SetActive (false);
                parts [7].gameObject.SetActive (true);
            } else {
                parts [3].gameObject.SetActive (true);
                parts [7].gameObject.SetActive (false);
            }
        }
    }
	
	void Update () {
        if (owner == null) {
            return;
        }

        AdjustRenderOrder ();

        if (rideState != owner.move.ride) {
            StartCoroutine (CreateRoleParts ());
        }

        if (faceDir != owner.move.faceDir)
        {
            faceDir = owner.move.faceDir;
            SetWingsVisible();
        }

        // Unscaled time keeps the animation at the same pace when Time.timeScale changes.
        curFrameTime += Time.unscaledDeltaTime;

        // Here moving means the current grid differs from gridNext.
        owner.move.moving = owner.pos.grid != owner.move.gridNext;
        if(lastMoving != owner.move.moving) {
            OnMoveStateChanged ();
            lastMoving = owner.move.moving;
        }

        // moveAct 2 raises the whole parts root by 15; leaving it puts the root back at zero.
        if (lastAct != owner.move.moveAct) {
            if (lastAct == 2) {
                goPartsRoot.transform.localPosition = Vector3.zero;
            }
            if (owner.move.moveAct == 2) {
                goPartsRoot.transform.localPosition = new Vector3(0, 15, 0);
            }
            lastAct = owner.move.moveAct;
        }

        float dframeTime = frameTimeOf [owner.move.moveAct];
        if (owner.move.moving) {
            // Half of the speed above 100 shortens the frame time: at moveSpeed 140, (140-100)/2 =
            // 20, so 1/6 s becomes 1/6 × 100/120, about 0.139 s.
            dframeTime = dframeTime * 100 / (100 + (owner.move.moveSpeed - 100) / 2);
        }
        if (curFrameTime >= dframeTime) {
            curFrameTime = 0f;
            curFrame++;
            if(curFrame>=4) {
                curFrame=0;
            }

            // x1 is the column for the middle parts and x2 for the first and last part; both play
            // 0,1,2,1.
            int x1 = curFrame;
            if (x1 == 3) {
                x1 = 1;
            }
            int x2 = x1;

            // Standing still with a ride below 562000 freezes the middle parts on column 1, except
            // on V2 cells; moveAct 1 always freezes them.
            if (!owner.move.moving && owner.move.ride < 562000) {
                if (owner.myMap.info.GetZdAt (owner.pos.grid) != (int)EWalkable.V2) {
                    x1 = 1;
                }
            }
            if (owner.move.moveAct == 1) {
                x1=1;
            }
            // moveAct 3 ignores facing and walks down the rows: at curFrame 2, x1 = 1 + 8 = 9 and
            // x2 = 2 + 8 = 10.
            if(owner.move.moveAct == 3) {
                x1 = 1 + 4 * curFrame;
                x2 += 4 * curFrame;
            } else {
                x1 += 4 * owner.move.faceDir;
                x2 += 4 * owner.move.faceDir;
            }

            // Middle parts always update; the first and last update only while active in the
            // hierarchy and use x2, so they keep cycling when the middle is frozen.
            for (int idxPart=1;idxPart<parts.Length-1;idxPart++) {
                parts [idxPart].sprite = frameSprites[idxPart,x1];
            }
            if (parts [0].gameObject.activeInHierarchy) {
                parts [0].sprite = frameSprites[0,x2];
            }
            if (parts [parts.Length - 1].gameObject.activeInHierarchy) {
                parts [parts.Length - 1].sprite = frameSprites[parts.Length - 1,x2];
            }
        }
	}

    void AdjustRenderOrder() {
        int soDelta = 0;
        // Order falls as height rises: at local y 120 the parts get -120, -119 and so on, so later
        // parts draw over earlier ones.
        soDelta = -Convert.ToInt32(transform.localPosition.y);
        EWalkable zd = (EWalkable)owner.curMap.info.GetZdAt (owner.pos.grid);
        // sl-role3 applies on V4 cells unless pos.h is 3, or whenever pos.h is 5; otherwise
        // sl-role2.
        if (zd==EWalkable.V4&&owner.pos.h!=3 || owner.pos.h == 5) {
            SetSortingLayer ("sl-role3");
        } else {
            SetSortingLayer ("sl-role2");
        }

        for (int i=0;i<parts.Length;i++) {
            parts [i].sortingOrder = soDelta + i;
        }
        // Applied after SetSortingLayer so the shadow is put on sl-underwater2 over V2 cells.
        if (zd == EWalkable.V2) {
            goShadow.GetComponent<SpriteRenderer> ().sortingLayerName = "sl-underwater2";
        }
    }
}
