/*
 * Slides an entity's view toward the proxy's next position each frame and reports grid arrival
 * back to the proxy. SetEntity links the proxy to this GameObject and snaps the view to the pixel
 * position; Update moves with MoveTowards at move.moveSpeed and calls ReachedNextGrid once within
 * minDistance, with rules that differ for the main role under server control.
 */
using DaldeDor;
using UnityEngine;

public class EntityMoveMonitor : MonoBehaviour {
	//这个是移动检查的距离差，检查当前位置到Owner.position的距离，超过这个值便继续移动
	//否则移动完成
	public static float minDistance = 0.04f;
	
	public EntityProxy ownerEntity;

	// Use this for initialization
	void Start () 
	{
	}

    public void SetEntity(EntityProxy ert)
    {
        // Setting view lets other code reach this GameObject through the proxy.
        ert.view = gameObject;

        ownerEntity = ert;
        transform.localPosition = ownerEntity.GetPixelPos();

    }

    private void ResetEntityState()
    {
        if (ownerEntity.id.eType == EntityType.Npc || ownerEntity.id.eType == EntityType.Role || ownerEntity.id.eType == EntityType.FollowPet)
        {
            // Roles, NPCs and follow pets snap only when more than 128 px off; other types always
            // snap.
            if (Vector2.Distance(transform.localPosition, ownerEntity.GetPixelPos()) > 128f)
            {
                transform.localPosition = ownerEntity.GetPixelPos();
            }
        }
        else
        {
            transform.localPosition = ownerEntity.GetPixelPos();
        }
    }

	private void DestroyEntity()
	{
		Destroy(gameObject);
	}

	//moving inner same map only
	void Update ()
	{
		if (ownerEntity == null) 
		    return;

		Vector3 targetPos = ownerEntity.GetNextPos();
		
		if (Vector2.Distance(transform.localPosition, targetPos) >= minDistance)
		{
			// Unscaled delta time keeps movement speed independent of Time.timeScale.
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPos, Time.unscaledDeltaTime * ownerEntity.move.moveSpeed);
			
			// Re-testing right after the step lets arrival be reported on the same frame the view
			// lands.
			if (Vector2.Distance(transform.localPosition, targetPos) < minDistance)
			{
				if (ownerEntity.id.eType == EntityType.Role)
				{
					if (ownerEntity.id.serial == WorldProxy.instance.mainRoleSerial) 
					{
						// Only the main role plays the grass effect, when the cell it is entering
						// has Yd value 1.
						if (WorldProxy.instance.curMap.info.GetYdAt(ownerEntity.move.gridNext) == 1) 
						{
							MapMonitor.cs.PlayGrassEffect(ownerEntity); 
						}
						
						//some move no need server response, such as jump
						if ((ownerEntity as RoleProxy).moveCtrlBy != EMoveCtrlBy.Server)
							ownerEntity.ReachedNextGrid();
						
						if (ownerEntity.move.moveAct == 1)
						{
							ownerEntity.move.moveAct = 0;
						}
					}
					else
					{
						ownerEntity.ReachedNextGrid();
					}
				}
				else if (ownerEntity.id.eType == EntityType.MapObj || ownerEntity.id.eType == EntityType.FollowPet)
				{
					ownerEntity.ReachedNextGrid();
				}
			}
		}
		else
		{
			if (ownerEntity.id.eType == EntityType.Role)
			{
				// A main role under server control waits for the server; otherwise an entity
				// already at rest but with pos.grid still unequal to gridNext reports arrival
				// here, since the branch above never ran.
				if (ownerEntity.id.serial == WorldProxy.instance.mainRoleSerial && (ownerEntity as RoleProxy).moveCtrlBy == EMoveCtrlBy.Server)
				{
					return;
				}

                if (ownerEntity.pos.grid != ownerEntity.move.gridNext)
                {
                    ownerEntity.ReachedNextGrid();
                }
			}
		}
	}
}
