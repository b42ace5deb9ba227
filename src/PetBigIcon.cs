/*
 * Shows a species' head icon. SetPet stores the PetInfo and hands it to ResMgr.cs.SetPetHeadIcon,
 * and the id/idex overload looks up the PetInfo first.
 */
using UnityEngine;
using System.Collections;
using DaldeDor;

public class PetBigIcon : MonoBehaviour
{

  public UISprite sprIcon;

  PetInfo myPet;

  // Use this for initialization
  void Start()
  {
  }

  public void SetPet(PetInfo pet)
  {
    myPet = pet;
    ResMgr.cs.SetPetHeadIcon(myPet, sprIcon);
  }

  public void SetPet(int id, int idex)
  {
    SetPet(PetInfo.GetInfo(id, idex));
  }

  private IEnumerator RefreshPetIcon()
  {
    if (Application.isEditor)
    {
      Debug.Log("RefreshPetIcon="+ myPet.id+","+myPet.idex);
    }
    // The atlas number comes from the cookie info for this id and idex pair. Without that info,
    // nothing on the sprite changes.
    CookieInfo cInfo = CookieInfo.GetInfo(myPet.id, myPet.idex);

    if (cInfo == null)
    {
      Debug.LogError("NoCookieInfo for " + myPet.id +","+ myPet.idex);
    }
    else
    {
      string atlasName = "daldedorhead" + cInfo.atlas;
      string atlasFile = "daldedor_icon/" + atlasName;
      if (ResMgr.cs.AssetBundleNeedPrepare(atlasFile))
        yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(atlasFile));
      UIAtlas atlas = null;
      AssetBundle ab = ResMgr.cs.LoadAssetBundle(atlasFile,true);
      if (ab != null)
        atlas = ab.LoadAsset<GameObject>(atlasName).GetComponent<UIAtlas>();
      sprIcon.atlas = atlas;

      // The sprite name is the three-digit id, plus _idex when idex is positive; for example, id 7
      // with idex 2 gives 007_2.
      sprIcon.spriteName =myPet.id.ToString("D3");
      if (myPet.idex > 0)
        sprIcon.spriteName += "_" + myPet.idex;
      if (Application.isEditor)
      { 
        Debug.Log("peticon="+sprIcon.spriteName);
      }
    }

  }


  // Update is called once per frame
  void Update()
  {

  }
}
