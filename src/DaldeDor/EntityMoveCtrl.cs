/*
 * Base movement controller attached to an entity. SetOwner binds or releases it. OnHeartBeat runs
 * a pause countdown and tells the owner when the step to move.gridNext has taken long enough. The
 * state is saved and restored as JSON together with the runtime class name.
 */
using System;
using UnityEngine;
using LitJson;

namespace DaldeDor
{
    public class EntityMoveCtrl : JsonableData
    {
        public int move_id;
        public int move_mode;
        public Entity owner;
        public DateTime dtStateStart;
        /// <summary>
        /// A value above 0 is the remaining pause in milliseconds, -1 means paused until resumed,
        /// and 0 means running.
        /// </summary>
        public int paused;
        public EntityMoveCtrl()
        {
        }

		public void SetOwner(Entity ent)
		{
            if (ent == null)
            {
                OnRelease();
                owner = null;
                paused = -1;
            }
            else
            {
                owner = ent;
                dtStateStart = DateTime.Now;
                OnInit();
            }
		}

        public virtual void FromJsonData(JsonData jData)
        {
            this.move_id = (int)jData["id"];
            this.move_mode = (int)jData["mode"];
            this.paused = (int)jData["p"];
        }

        public virtual JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["class"] = this.GetType().ToString();
            jData["id"] = this.move_id;
            jData["mode"] = this.move_mode;
            jData["p"] = this.paused;

            return jData;
        }

        public virtual void OnRelease()
        {
        }

        public virtual void OnInit()
        {
        }

        /// <summary>
        /// Reads owner, so SetOwner must have been given an entity first.
        /// </summary>
        public virtual void OnHeartBeat(int msDelta)
        {
            if (paused > 0)
            {
                paused -= msDelta;
                // Once the countdown passes below zero, the pause ends and paused becomes 0.
                if (paused < 0)
                {
                    Pause(false);
                }
            }

            if (owner.pos.grid != owner.move.gridNext)
            {
                //< 只计算直线移动的距离，斜线的话理当为直线的1.4(2开根号,斜向相邻两格子，距离其实为1.41421
                double ms = (DateTime.Now - dtStateStart).TotalMilliseconds * owner.move.moveSpeed * 1.1f;
                // A step completes when elapsed ms × moveSpeed × 1.1 reaches 32000 per grid of
                // distance. At moveSpeed 100, one grid takes about 291 ms.
                if (ms >= 32000 * GridPos.Distance(owner.pos.grid, owner.move.gridNext))
                {
                    owner.ReachedNextGrid();
                }
            }
        }

        public virtual void OnEntityReachedGrid()
        {
        }

        public virtual void OnMoveStateChanged()
        {
            // The step timer restarts at every move-state change.
            dtStateStart = DateTime.Now;
        }

        public virtual void Pause(bool bPause)
        {
            this.paused = bPause ? -1 : 0;
        }
        public void PauseForSeconds(int seconds)
        {
            paused = seconds * 1000;
        }

    }
}
