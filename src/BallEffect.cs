/*
 * Spawns a ball sprite that arcs into or out of a fighter's slot in the fight view. FlyIn, FlyOut
 * and Show instantiate the prefab and call DoEffect. DoEffect sets the direction of velocity and
 * gravity from the side and the direction, takes the sprite from the current pet's ball, parents
 * the ball and starts a one-second scale tween. Update then moves the ball each frame. The object
 * is destroyed after one second. On fly-in it is also stopped once it drops below y 50: the
 * rotation tween and this script are removed and the ball is left in place.
 */
using UnityEngine;
using DaldeDor;

public class BallEffect : MonoBehaviour
{
    public UISprite sprBall;
    /// <summary>
    /// Horizontal speed in local units per second. DoEffect negates it for the side that is not
    /// monitored and negates it again for fly-out.
    /// </summary>
    float vx = 300;
    float vy = 0;
    /// <summary>
    /// Downward acceleration. Fly-out negates it, so the ball curves upward instead.
    /// </summary>
    float a = 1000;

    int myside;
    
    bool bFlyIn = true;
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        //V=V+at
        transform.localPosition = new Vector3(
           transform.localPosition.x + vx * Time.deltaTime,
           transform.localPosition.y + vy * Time.deltaTime - a * Time.deltaTime * Time.deltaTime / 2f, 0);
        // Velocity is updated after the move, so each step uses the start-of-frame vy together
        // with the half a·dt² term.
        vy -= a * Time.deltaTime;
        if (bFlyIn)
        {
            if (transform.localPosition.y < 50)
            {
                Destroy(GetComponent<TweenRotation>());
                Destroy(this);
            }
        }
	}

    void DoEffect(int side, bool flyIn)
    {
        myside = side;
        bFlyIn = flyIn;
        // if myside
        if (myside != FightMonitor.cs.fight.monitorFightSide)
        {
            // For the opponent's fly-out the two flips cancel: 300 becomes -300, then 300 again.
            vx *= -1;
        }
        if (!flyIn)
        {
            a *= -1;
            vx *= -1;
        }
        // prepare the data
        PetData pet = FightMonitor.cs.fight.GetFighterAt(myside).curPet;
        // animation about flying ball
        sprBall.spriteName = pet.ball.ToString();
        transform.parent = FightMonitor.cs.fighterRoot[myside == FightMonitor.cs.fight.monitorFightSide ? 0 : 1].transform.Find("ballEffectParent");
        if (flyIn)
        {
            transform.localScale = new Vector3(0.1f, 0.1f, 1);
            if (side == FightMonitor.cs.fight.monitorFightSide)
            {
                transform.localPosition = new Vector3(-200, 300, 0);
            }
            else
            {
                transform.localPosition = new Vector3(160, 200, 0);
            }
            TweenScale.Begin(gameObject, 1f, Vector3.one);
        }
        else
        {
            transform.localScale = Vector3.one;
            // The integer division puts the fly-out start at y 50 for side 0 and y 25 for side 1.
            transform.localPosition = new Vector3(0, 50 / (side + 1), 0);
            TweenScale.Begin(gameObject, 1f, new Vector3(0.1f, 0.1f, 1));
        }
        Destroy(gameObject, 1f);
    }

    public static void FlyIn(int side)
    {
        Show(side, true);
        ResMgr.PlaySndForCond("战斗丢球");
    }

    public static void FlyOut(int side)
    {
        Show(side, false);
    }

    public static void Show(int side, bool flyIn)
    {
        GameObject prefab = Resources.Load("prefab/balleffect") as GameObject;
        GameObject goBall = GameObject.Instantiate(prefab) as GameObject;
        goBall.GetComponent<BallEffect>().DoEffect(side, flyIn);
    }
}
