/*
 * Previews a pet's sprite sheet inside the UI. A path loads sprites from an asset bundle under
 * daldedor_overworld/, Update cycles four frames about six times per second, and each tap turns
 * the pet to the next of four facings. face_first_frame gives the first sprite index of each
 * facing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class PetInUI : MonoBehaviour {
    public SpriteRenderer spRender;
    public GameObject goShadow;
    Sprite[] _sprites;
    float frameTime = 1f/6;
    float curFrameTime;
    int curFrame;
    /// <summary>
    /// Facings 0 to 3 start at sprites 12, 8, 0 and 4, so faceDir 2 at frame 3 shows sprite 3.
    /// </summary>
    static int[] face_first_frame = { 12, 8, 0, 4};
    int faceDir = 2;
    void Start() {
        GetComponent<UIButton> ().onClick.Add (new EventDelegate(OnTap));
        if (_sprites!=null&&_sprites.Length > 0) {
            spRender.sprite = _sprites [0];
        }
    }

    public void OnTap() {
        // Taps cycle the default facing 2 through 3, 0, 1 and back to 2.
        faceDir++;
        if (faceDir >= 4) {
            faceDir = 0;
        }
    }

    public void SetSpriteRes(string res) {
        if (string.IsNullOrEmpty (res)) {
            spRender.gameObject.SetActive (false);
            goShadow.gameObject.SetActive(false);
            return;
        }

        // Names without the prefix gain it, so "cat" becomes "daldedor_overworld/cat", split below
        // into that bundle and asset "cat".
        if (!res.Contains ("daldedor_overworld/")) {
            res = "daldedor_overworld/" + res;
        }
        StartCoroutine (LoadEntitySprites (res));
    }

    IEnumerator LoadEntitySprites(string res) {
        // The renderer is hidden while loading, which also pauses Update; it is shown again even
        // if no sprites loaded.
        spRender.gameObject.SetActive (false);

        string abName = res;
        res = res.Substring(res.IndexOf('/')+1);

        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle (abName, true);
        if (ab != null) {
            _sprites = ab.LoadAssetWithSubAssets<Sprite> (res);
        }

        spRender.gameObject.SetActive (true);
        SetFrame ();
    }

    void Update() {
        if (!spRender.gameObject.activeSelf) {
            return;
        }

        curFrameTime += Time.deltaTime;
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
        actFrame += face_first_frame [faceDir];

        spRender.sprite = _sprites [actFrame];
    }
}
