/*
 * Animates one map plant as a two-frame loop cut from a shared sprite sheet. SetPlantData loads
 * the sheet once into the static allBerry, stores the plant and calls RefreshPlant, which hides
 * the renderer or picks the first frame from the plant's id and state; Update then alternates that
 * frame with the next one.
 */
using UnityEngine;

public class BerryInMap : MonoBehaviour {

	public SpriteRenderer spr;

	public static Sprite[] allBerry = null;
	int myFrameIdx = 0; //frame start
	int curFrame = 0; //0~1
	float frameTime = 0f;
	float timePerFrame = 0.2f;

	int playTimes = 0;

	DaldeDor.MapPlantData plant = null;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (spr.enabled)
		{
			frameTime += Time.deltaTime;
			if (frameTime > timePerFrame)
			{
				frameTime -= timePerFrame;
				curFrame++;
				if (curFrame > 1)
				{
					curFrame = 0;
					playTimes++;
					// A loop is two frames of about 0.2 s each, so the plant state is re-read
					// roughly every 4000 s.
					if (playTimes >= 10000)
					{
						playTimes = 0;
						RefreshPlant();
					}
				}
				spr.sprite = allBerry[myFrameIdx + curFrame];
			}
		}
	}

	//on grow state changed
	public void RefreshPlant()
	{
		int state = plant.GetState(); //0:dead 1:normal 2:aga

		if (plant.p == 0 || state == 0)
		{
			spr.sprite = null;
			spr.enabled = false;
		}
		else
		{
			spr.enabled = true;
			if (state == 1)
			{
				myFrameIdx = 386;
			}
			else if (state == 2)
			{
				myFrameIdx = 384;
			}
			else
			{
				int tmpPlantType = plant.p - 223001;
				if (plant.p >= 224001 && plant.p < 225000)
					tmpPlantType = plant.p - 224001 + 43;
				if (plant.p >= 225000)					
					tmpPlantType = plant.p - 225001;
				
				int tmpRow = tmpPlantType / 16; 
				int tmpCol = tmpPlantType % 16; 
				// Each column holds two frames, a sheet row holds 32 sprites, and 16 types share a
				// row band; e.g. p 223018 with state 4 gives type 17, row 1, col 1, index
				// (3+4-3)*32+2 = 130.
				myFrameIdx = ((tmpRow * 3) + state - 3) * 32 + tmpCol * 2;
			}
			
			curFrame = 0;
			spr.sprite = allBerry[myFrameIdx];
		}
	}

	public void SetPlantData(DaldeDor.MapPlantData pd)
	{
		if (allBerry == null)
			allBerry = Resources.LoadAll<Sprite>("999_11_SG(1x1)(32x64)");

		plant = pd;
		RefreshPlant();
	}
}
