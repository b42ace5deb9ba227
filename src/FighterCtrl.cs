/*
 * Drives the battle view of one fighter slot: the current pet's atlas animation, the icon beneath
 * it with its buttons, a substitute texture and a shiny marker. SetFighter must come before any
 * refresh, since almost every method reads fighter. RefreshLook starts a coroutine that loads the
 * pet's atlas bundle and shows its first sprite; Update then cycles atlas sprites and runs the
 * shake, alpha flash and lunge effects from timers set by Shake, Flash and MoveToTarget. Entry and
 * exit combine TweenScale and TweenPosition with delayed Invoke calls, with a separate path for
 * side 1 in fight type 0.
 */
using DaldeDor;
using UnityEngine;
using System.Collections.Generic;

public class FighterCtrl : MonoBehaviour
{
	public UITexture texPet;
	public UISprite sprPet; //object put within
	public string face; //face
	public UITexture texPt;

	public UISprite sprPetUnder;
	public UIButton btnPetUnder;
	public UIButton btnPetUnderNewBuff;
	
	public UITexture texSubstitute;

	public GameObject objShiny;

	// Use this for initialization
	private Vector3 initPos; //initial position
	private DaldeDor.FighterProxy fighter; 
	private string atlas = "";

	private GameObject goScale;

	private List<UniGif.GifTexture> petTextures = null;
	private float shakeTime = 0f;
	private float shakeRange = 10f;

	/// <summary>
	/// At 20 per second the alpha toggles every 0.05 s, so a 0.5 s flash gives about ten toggles.
	/// </summary>
	private float flashFps = 20f;

	private float frameTime = 0f;
	private int curFrame = 0;
	private int texFrame = 0;
	
	private float flashDuration = 0f;
	private float flashTime = 0f;
	
	private bool bMovingToTarget = false;
	private Vector3 targetPos = new Vector3(0,0,0);
	private bool bBacking = false;
	float startTime;

	void Start()
	{
		// Shake snaps back to initPos, and MoveToTarget measures the target relative to it.
		initPos = transform.localPosition;
		sprPetUnder.spriteName = string.Empty;
		// goScale is texPt's parent, the object scaled when the pet enters or leaves.
		goScale = texPt.transform.parent.gameObject;
		
		btnPetUnder.onClick.Add(new EventDelegate(OnTapFighter));
		btnPetUnderNewBuff.onClick.Add(new EventDelegate(OnTapNewBuff));
		btnPetUnderNewBuff.gameObject.SetActive(false);

		texSubstitute.enabled = false;

		objShiny.active = false;
	}
	
	private void OnTapFighter()
	{
		DlgFighterState.Show(fighter);
	}
	
	private void OnTapNewBuff()
	{
		DlgFighterState.Show(fighter);
	}

	public void RefreshPetUnder()
	{
		bool stateChanged = fighter.StatChanged();
		btnPetUnderNewBuff.gameObject.SetActive(stateChanged);
	}

	public void SetFighter(FighterProxy fighterIn)
	{
		fighter = fighterIn;
	}

	private Vector3 GetPetSprPos()
	{
		// The monitored side reads info.x and info.y, the other side info.x1 and info.y1.
		if (fighter.mySide == fighter.myFight.monitorFightSide)
		{
			return new Vector3(fighter.curPet.info.x, fighter.curPet.info.y);
		}
		else
		{
			return new Vector3(fighter.curPet.info.x1, fighter.curPet.info.y1);
		}
	}
	
	private System.Collections.IEnumerator RefreshPetLook()
	{
		if (fighter == null || fighter.curPet == null)
		{
			sprPet.spriteName = string.Empty;
			sprPet.atlas = null;
			objShiny.active = false;
			yield break;
		}

		sprPet.atlas = null;
		sprPet.spriteName = string.Empty;
		
		fighter.curPet.ResetInfo();
		
		float scale = 2f;
		if (fighter.mySide == fighter.myFight.monitorFightSide)
		{
			// The monitored side scales by 2.5 and the other by 2, times the info percentage; e.g.
			// scale 120 gives 3.0 on the monitored side and 2.4 on the other.
			scale = (2.5f) * fighter.curPet.info.scale/100;
		}
		else
		{
			scale = 2f * fighter.curPet.info.scale/100;
		}
		sprPet.transform.parent.localScale = new Vector3(scale, scale, scale);
		
		sprPet.spriteName = string.Empty;
		atlas = fighter.GetAtlasPrefix(face);
		
		// The bundle path is "daldedor_atlas/" plus the prefix, and the asset inside has the
		// prefix as its name.
		if (ResMgr.cs.AssetBundleNeedPrepare("daldedor_atlas/" + atlas))
		{
			yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle("daldedor_atlas/" + atlas));
		}
		
		AssetBundle ab = ResMgr.cs.LoadAssetBundle("daldedor_atlas/" + atlas, true);
		if (ab != null)
		{
			sprPet.atlas = ab.LoadAsset<GameObject>(atlas).GetComponent<UIAtlas>();
		}
		
		// Reset the counters so a newly loaded atlas starts from its first sprite.
		curFrame = 0;
		frameTime = 0;
		if (sprPet.atlas != null && sprPet.atlas.spriteList.Count > 0)
		{
			UISpriteData spTmp = sprPet.atlas.spriteList[curFrame];
			sprPet.enabled = true;
			sprPet.spriteName = spTmp.name;
			sprPet.MakePixelPerfect ();

			//HACK for variations
			objShiny.active = fighter.curPet.sg > 0;
		}

		sprPet.transform.localPosition = GetPetSprPos();

		PetDetail.SetPetIcon(fighter.lookInfo, sprPetUnder, 80f);
		
		if (fighter.mySide == fighter.myFight.monitorFightSide) //flip !!
		{
			// This mirrors the icon on the monitored side, keeping the same facing on every
			// refresh.
			sprPetUnder.transform.localScale = new Vector3(-1 * Mathf.Abs(sprPetUnder.transform.localScale.x), 
			                                                    sprPetUnder.transform.localScale.y, 1);
		}

		// Reapplied last because sprPet was just enabled; with buff 34 present this hides it again
		// behind the substitute.
		ShowSubstitute(fighter.HasBuff(34));
	}

	public void RefreshLook()
	{
		// Returns at once; the atlas appears only after the coroutine finishes, which may be later
		// while the bundle is prepared.
		StartCoroutine(RefreshPetLook());
	}

	public void ShowCurPetIn()
	{
		if (fighter == null || fighter.curPet == null)
			return;

		RefreshLook();

		FightMonitor.cs.GetFighterStateAt(fighter.myPos).SetFighter(fighter);
		
		if (fighter.curPet.Alive())
		{
			// A living pet grows from 0.1 to full size over 0.6 s; a fainted one stays at zero
			// scale.
			goScale.transform.localScale = new Vector3(0.1f, 0.1f, 1);
			texPt.enabled = true;
			TweenScale.Begin(goScale, 0.6f, Vector3.one);
		}
		else
		{
			goScale.transform.localScale = Vector3.zero;
		}
		
		ShowSubstitute(fighter.HasBuff(34));
	
		// The sound is skipped only for side 1 in a fight of type 0 when myFight is not null.
		if (fighter.mySide != 1 || fighter.myFight == null || fighter.myFight.fightType != 0)
		{
			ResMgr.PlaySndForCond("战斗精灵跑出球");
		}
	}
	
	void Update()
	{	
		//shake
		if (shakeTime > 0)
		{
			shakeTime -= Time.deltaTime;
			// When the shake timer runs out the slot returns to initPos; until then each frame it
			// jumps to a random offset within plus or minus shakeRange on x and y.
			if (shakeTime <= 0)
			{
				transform.localPosition = initPos;
			}
			else
			{
				transform.localPosition = new Vector3(initPos.x + Random.Range(-shakeRange, shakeRange),initPos.y + Random.Range(-shakeRange,shakeRange),initPos.z);
			}
		}
		
		if (fighter == null || fighter.curPet == null || sprPet.atlas == null || sprPet.atlas.spriteList.Count == 0) 
			return;
		
		//only start show texture when inflate
		if (sprPet.transform.localScale.x < 1)
		{
			return;
		}
		
		frameTime += Time.deltaTime;		
		// frameTime is zeroed rather than reduced, so time past the threshold is dropped.
		if (frameTime >= GameSetting.petAniFrameSecond)
		{
			frameTime = 0f;
			curFrame += 1;
			
			if (curFrame >= sprPet.atlas.spriteList.Count)
			{
				curFrame = 0;
			}
			
			if (curFrame < sprPet.atlas.spriteList.Count)
			{
				UISpriteData spTmp = sprPet.atlas.spriteList[curFrame];
				sprPet.spriteName = spTmp.name;
				sprPet.MakePixelPerfect ();
			}
				
			// Each animation tick also advances the texture frame and re-checks StatChanged, so
			// the new-buff button follows state changes.
			texFrame += 1;
			
			if ((this.petTextures != null) && (this.petTextures.Count > 0))
			{
				if (texFrame >= this.petTextures.Count)
				{
					texFrame = 0;
				}
				
				texPet.mainTexture = this.petTextures[texFrame].texture2d;
			}

			//HACK
			RefreshPetUnder();
		}
		
		if (flashDuration > 0)
		{
			flashDuration -= Time.deltaTime;
			if (flashDuration <= 0)
			{
				sprPet.alpha = 1.0f;
			}
			else
			{
				flashTime += Time.deltaTime;
				// During a flash the alpha flips between 0 and 1 on each 1/flashFps step, and ends
				// at 1 once flashDuration runs out.
				if (flashTime >= 1f / flashFps)
				{
					flashTime = 0;
					if (sprPet.alpha < 0.5f)
					{
						sprPet.alpha = 1f;
					}
					else
					{
						sprPet.alpha = 0f;
					}
				}
			}
		}
		
		if (bMovingToTarget)
		{
			// The parent lunges at 1000 units per second; within 40 units of the target it
			// switches to MoveBack, which glides it back to local zero.
			sprPet.transform.parent.localPosition = Vector3.MoveTowards(sprPet.transform.parent.localPosition, targetPos, 1000 * Time.deltaTime);
			if (Vector3.Distance(sprPet.transform.parent.localPosition, targetPos) < 40)
			{
				bMovingToTarget = false;
				MoveBack();
			}
		}
		else if (bBacking)
		{
			sprPet.transform.parent.localPosition = Vector3.MoveTowards(sprPet.transform.parent.localPosition, Vector3.zero, 1000 * Time.deltaTime);
		}
	}

	
	public void Shake()
	{
		shakeTime = 0.5f;
		shakeRange = 10f;
	}
	
	public void Flash()
	{
		flashDuration = 0.5f;
		flashTime = 0;
	}
	
	public void PetLeave()
	{
		TweenScale.Begin(goScale, 0.6f, Vector3.zero);
		// ShowBallOut runs once the 0.6 s shrink tween finishes.
		Invoke("ShowBallOut", 0.6f);

		//hack, only player shall look down
		if (fighter.myFight.fightType == 0 && fighter.mySide == 1)
		{
			TweenPosition.Begin(this.sprPet.gameObject, 0.6f, this.sprPet.transform.localPosition + new Vector3(0,-30,0));
		}

		objShiny.active = false;
	}
	
	void ShowBallOut()
	{
		sprPet.spriteName = string.Empty;
		sprPet.enabled = false;
		texPt.enabled = false;

		if (fighter.myFight.fightType == 0 && fighter.mySide == 1)
		{
			//no ball on using skill
		}
		else
		{
			BallEffect.FlyOut(fighter.mySide);
		}
	}

	public void PetChanged()
	{
		if (fighter.myFight.fightType == 0 && fighter.mySide == 1)
		{
			// Side 1 in fight type 0 brings the pet in after 0.01 s without a ball; other cases
			// fly the ball in and show the pet after 1 s.
			Invoke("ShowCurPetIn", 0.01f);
		}
		else
		{
			BallEffect.FlyIn(fighter.mySide);
			Invoke("ShowCurPetIn", 1f);
		}
	}
	
	public void MoveToTarget()
	{
		startTime = Time.realtimeSinceStartup;

		bMovingToTarget = true;
		// The slot index is 1 - myPos, and subtracting initPos turns the opponent's position into
		// an offset for the parent, which rests at local zero.
		targetPos = FightMonitor.cs.GetFighterGo(1 - fighter.myPos).transform.localPosition - initPos;
	}

	public void MoveBack()
	{
		Debug.Log("MoveToTargetTime=" + (Time.realtimeSinceStartup - startTime));
		bBacking = true;
	}
	
	public void ScaleToBall()
	{
		TweenScale.Begin(sprPet.gameObject, 0.2f, Vector3.zero);
		objShiny.active = false;
	}
	
	public void ScaleToPos()
	{
		RefreshLook();
		TweenScale.Begin(sprPet.gameObject, 0.2f, Vector3.one);
	}
	
	public void ShowSubstitute(bool showSub)
	{
		texSubstitute.enabled = showSub;
		// The substitute texture and the pet sprite are never shown together.
		sprPet.enabled = !showSub;
	}
	
	public void OnBuffAdd(BuffData bf)
	{
		if (fighter == null)
			return;

		// Buff 34 shows the substitute; buffs 54 and 94 reload the whole look.
		if (bf.buffId == 34)
		{
			ShowSubstitute(true);
		}
		else if (bf.buffId == 54)
		{
			RefreshLook();
		}
		else if (bf.buffId == 94)
		{
			RefreshLook();
		}
	}

	public void OnBuffDel(BuffData bf)
	{
		if (fighter == null)
			return;

		if (bf.buffId == 34)
		{
			ShowSubstitute(false);
		}
		else if (bf.buffId == 54)
		{
			RefreshLook();
		}
		else if (bf.buffId == 94)
		{
			RefreshLook();
		}
	}
	
	//dir: 0 from top; 1 from right; 2 from bottom
	public void PetIn(int dir)
	{
		if (dir == 0)
		{
			// Direction 0 starts 400 units lower on y and tweens up to the slot in 0.2 s;
			// direction 2 starts 400 higher; any other value snaps in place.
			sprPet.gameObject.transform.localPosition = GetPetSprPos() + new Vector3(0, -400, 0);
			TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos());
		}
		else if (dir == 2)
		{
			sprPet.gameObject.transform.localPosition = GetPetSprPos() + new Vector3(0, 400, 0);
			TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos());
		}
		else
		{
			sprPet.transform.localPosition = GetPetSprPos();
		}

		//HACK for variations
		objShiny.active = fighter.curPet.sg > 0;
	}
	
	public void PetOut(int dir)
	{
		if (dir == 0)
		{
			sprPet.gameObject.transform.localPosition = GetPetSprPos();
			TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos() + new Vector3(0, 400, 0));
		}
		else if (dir == 2)
		{
			sprPet.gameObject.transform.localPosition = GetPetSprPos();
			TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos() + new Vector3(0, -400, 0));
		}
		else if (dir == 1)
		{
			sprPet.gameObject.transform.localPosition = GetPetSprPos();
			TweenPosition.Begin(sprPet.gameObject, 0.2f, GetPetSprPos() + new Vector3(320, 0, 0));
		}
		else
		{
			// Directions other than 0, 1 and 2 park the sprite at (1280, 1280), away from the
			// slot, without a tween.
			sprPet.transform.localPosition = new Vector3(1280f, 1280f, 0);
		}
		
		objShiny.active = false;
	}
}
