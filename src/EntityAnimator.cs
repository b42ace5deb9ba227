/*
 * Plays a four-frame walk cycle for a map entity from a sprite sheet that holds four frames per
 * facing. SetEntity binds the owner proxy and sets sorting layers; SetSpriteRes or SetPetSkin
 * fills _sprites, from Resources in the editor or else from an asset bundle coroutine. Each Update
 * sorts the sprite by height, handles follow pets on water, recomputes owner.move.moving from the
 * distance to the next position and steps frames through SetFrame. Update does nothing until
 * SetEntity has set an owner, and SetFrame shows nothing until _sprites has loaded.
 */
using DaldeDor;
using UnityEngine;
using System.Collections;

public class EntityAnimator : MonoBehaviour 
{
	public delegate int delegateFace();
	public delegateFace faceGen;

	private EntityProxy owner;
	public SpriteRenderer spRender;
	private Sprite[] _sprites;

	public GameObject goShadow;
	public GameObject goShiny;

	private bool underWater = false;
	//刷新动画相关控制
	private bool lastMoving = false;

	private float curFrameTime = 0f;

	private int curFrame = 0;
	/// <summary>
	/// 4/24 s is about 0.167 s per frame, so a full four-frame cycle takes about 0.67 s.
	/// </summary>
	private float frameTime = 4/24f;

	/// <summary>
	/// Maps the face value to its group's first frame: face 0 uses frames 12-15, 1 uses 8-11, 2
	/// uses 0-3 and 3 uses 4-7.
	/// </summary>
	private static int[] face_first_frame = new int[] {12,8,0,4};

	// Use this for initialization
	void Start () 
	{
		if (_sprites != null && _sprites.Length > 0)
		{
			spRender.sprite = _sprites[0];
		}
	}

	public void ResetSortingLayer()
	{
		bool followMasterOk = false;
		if (owner.id.eType == EntityType.FollowPet)
		{
			RoleProxy roleHost = (owner as FollowPet).ownerRole;
			if (roleHost != null)
			{
				GameObject goMas = roleHost.view as GameObject;
				if (goMas != null)
				{
					spRender.sortingLayerName = "sl-role2";
					// A follow pet whose master has a view copies the shadow layer of the master's
					// RoleAni shadow, so both shadows draw on the same layer.
					goShadow.GetComponent<SpriteRenderer>().sortingLayerName = goMas.GetComponent<RoleAni>().goShadow.GetComponent<SpriteRenderer>().sortingLayerName;
					followMasterOk = true;
				}
			}
		}
		
		if (!followMasterOk)
		{
			SetSortingLayer("sl-role2");
		}
	}
	
	public void SetSortingLayer(string layerName)
	{
		spRender.sortingLayerName = layerName;
		goShadow.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
	}

	public void SetPetSkin(int petSkin)
	{
		PetSkinInfo inf = PetSkinInfo.GetInfo(petSkin);
		if (inf != null)
		{
			if (inf.scale > 0)
			{
				// The skin scale is a percentage applied to the current scale, so 150 multiplies
				// it by 1.5, and repeated calls compound.
				transform.localScale *= (float)inf.scale/100f;
			}
			SetSpriteRes("daldedor_overworld/" + inf.res);
		}
	}
	
	public void SetSpriteRes(string res)
	{
		if (string.IsNullOrEmpty(res))
		{
			spRender.gameObject.SetActive(false);
			goShadow.gameObject.SetActive(false);
		}
		else
		{
			if (Application.isEditor)
			{
				_sprites = Resources.LoadAll<Sprite>(res);
				// A sheet with fewer than 16 sprites cannot cover four facings, so it counts as
				// missing and the bundle path below loads it instead.
				if (_sprites == null || _sprites.Length < 16)
				{
					Debug.Log("Ani " + res + " not exist in resource");
				}
			}
			
			if (!Application.isEditor || _sprites == null || _sprites.Length < 16)
			{
				StartCoroutine(LoadEntitySprites(res));
			}
		}
	}
	
	private IEnumerator LoadEntitySprites(string res)
	{
		string abName = res;
		// The full path names the bundle and the part after the first '/' names the asset;
		// "daldedor_overworld/x" gives asset "x", and a path with no '/' is used whole.
		res = res.Substring(res.IndexOf('/') + 1);
		if (ResMgr.cs.AssetBundleNeedPrepare(abName))
		{
			yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
		}
		
		AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
		if (ab != null)
		{
			_sprites = ab.LoadAssetWithSubAssets<Sprite>(res);
		}
	}
	
	public void SetEntity(EntityProxy ownerEntity)
	{
		owner = ownerEntity;
		faceGen = new delegateFace(DefaultFace);

		ResetSortingLayer();
		
		// An entity placed on a V2 cell moves its shadow to the underwater layer.
		EWalkable zd =  (EWalkable)owner.curMap.info.GetZdAt(owner.pos.grid);
		//if in sea, change shadow's layer
		if (zd == EWalkable.V2)
		{
			goShadow.GetComponent<SpriteRenderer>().sortingLayerName = "sl-underwater2"; 
		}
	}
	
	private int DefaultFace()
	{
		return owner.move.faceDir;
	}
	
	public void SetUnderWater(int uw)
	{
		underWater = (uw > 0);
		if (underWater)
		{
			spRender.sortingOrder = MapMonitor.cs.underWaterLayer; 
			goShadow.GetComponent<SpriteRenderer>().sortingOrder = MapMonitor.cs.underWaterLayer - 1; 
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (this.spRender.gameObject.activeSelf == false) return;

		if (underWater == false)
			spRender.sortingOrder = -System.Convert.ToInt32(transform.localPosition.y);

		if (owner == null)
			return;
		
		//follow pet hide on water
		if (owner.id.eType == EntityType.FollowPet)
		{
			RoleProxy roleHost = (owner as FollowPet).ownerRole;
			// The pet and its shadow hide on cells whose value is 2 unless the owner role has
			// FollowOnWater above 0; the shiny marker follows them only when sg is positive.
			bool show = (owner.myMap.info.GetZdAt(owner.pos.grid) != 2 || 
			             roleHost.propMgr.GetPropInt("FollowOnWater") > 0);
			spRender.enabled = show;
			goShadow.SetActive(show);
			if ((owner as FollowPet).pet.sg > 0)
			{
				goShiny.SetActive(show);
			}
		}

		if (owner != null)
		{
			curFrameTime += Time.deltaTime;
			// Moving is recomputed each frame as being at least minDistance from the next
			// position, and a change restarts the cycle through OnMoveStateChanged.
			owner.move.moving = Vector2.Distance(transform.localPosition, owner.GetNextPos()) >= EntityMoveMonitor.minDistance;

			if (lastMoving != owner.move.moving)
			{
				OnMoveStateChanged();
				lastMoving = owner.move.moving;
			}
			if (curFrameTime >= frameTime)
			{
				curFrameTime = 0;
				curFrame += 1;
				if (curFrame >= 4)
				{
					curFrame = 0;
				}
				SetFrame();
			}
		}
	}
	
	private void SetFrame()
	{
		if (spRender.gameObject.activeSelf == false) return;
		
		if (_sprites == null)
			return;
		
		int frameInUse = curFrame;
		// An idle entity holds frame 1 of its facing group; e.g. idle with face 2 shows sprite 1.
		if (!owner.move.moving && !owner.always_moving)
		{
			frameInUse = 1;
		}
		frameInUse += face_first_frame[faceGen()];
		// The bounds check skips the frame when the sheet is shorter than the computed index.
		if (frameInUse >= 0 && frameInUse < _sprites.Length)
		{
			spRender.sprite = _sprites[frameInUse];
		}
	}
	
	public void OnMoveStateChanged()
	{
		if (owner.move.moving)
		{
			// Starting a move resets the cycle and shows frame 0 at once instead of waiting for
			// the next tick.
			curFrame = 0;
			curFrameTime = 0f;
			SetFrame(); //to show first frame
		}
		if (owner.curMap.info.GetZdAt(owner.pos.grid) == 2)
		{
			goShadow.GetComponent<SpriteRenderer>().sortingOrder = MapMonitor.cs.underWaterLayer; 
		}
	}
}
