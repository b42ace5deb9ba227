//根据主角的移动状态和历史移动，决定状态

using LitJson;
using DaldeDor;
using UnityEngine;

namespace DaldeDor {
public class FollowPet : EntityProxy {
	public RoleProxy ownerRole;
	public int myIdx;

	public PetVisualData pet;

	public FollowPet() {
		id.eType = EntityType.FollowPet;
	}

	/// <summary>
	/// The serial equals the follow index. The pet takes the owner's facing and speed, and gridNext
	/// starts equal to pos so it begins at rest.
	/// </summary>
	public void SetFollowPet(RoleProxy role, int idx, PetVisualData pvd) {
		id.serial = idx;
		ownerRole = role;
		myIdx = idx;
		pet = pvd;

		// Must come after ownerRole and myIdx are set, because MyFollowPos reads both.
		pos.grid = this.MyFollowPos();

		move.faceDir = role.move.faceDir;
		move.gridNext = this.pos.grid.Clone();
		move.moveSpeed = role.move.moveSpeed;

        always_moving = pet.info.am > 0;
	}

	public override void TestMoveStateChange() {
		if (pos.grid != move.gridNext) {
			return;
		}
			
		if (move.gridNext == gridTarget) {
			return;
		}

		this.SetGridNextToTarget();
	}

	public string  res { get {
			return pet.GetOverWorldRes();
	}}

	/// <summary>
	/// Index 0 stands one grid behind the owner's next grid. Each later pet takes its spot from the
	/// pet ahead, so the pets form a chain.
	/// </summary>
	public GridPos MyFollowPos() {
		if (myIdx == 0) {
			return ownerRole.move.gridNext.GetPosAt(GetBackDir(ownerRole.move.faceDir), myIdx + 1);
		} else {
			return ownerRole.GetFollowPet(myIdx-1).GetFollowGrid();
		}
	}

	public override void OnHeartBeat(int msDelta) {
		base.OnHeartBeat(msDelta);

		if (ownerRole.pos.grid != ownerRole.move.gridNext) {
			move.moveSpeed = ownerRole.move.moveSpeed;
			this.WantMoveTo(this.MyFollowPos());
			// When the gap grows past 4 grids, the pet is placed on its target at once and faces
			// the owner's way.
			if (this.pos.grid.Distance(this.move.gridNext) > 4) {
				//跳转
				pos.grid.Copy(move.gridNext);
				move.faceDir = ownerRole.move.faceDir;
			}
		}
	}
}
}
