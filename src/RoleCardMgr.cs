/*
 * Queues callbacks for role cards that are not loaded yet and runs them when a RoleCard world
 * event arrives. Start stores the instance in cs and subscribes to the event. WaitRoleCard appends
 * a callback under the role id, and OnRoleCard drains that id's list in order, passing each
 * callback the card from WorldProxy. SetRoleGuild uses this to fill a guild icon and name either
 * at once or when the card arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeDor;

public delegate void DelegateSetRoleCard(RoleCard card);

public class RoleCardMgr : MonitorBase
{
    public static RoleCardMgr cs;
    // uid->callbacks
    public Dictionary<int, List<DelegateSetRoleCard>> roleGuildWaitForCard = new Dictionary<int, List<DelegateSetRoleCard>>();

	void Start ()
    {
        cs = this;
        MonitorEvent("RoleCard");
	}

    public void WaitRoleCard(int uid, DelegateSetRoleCard callback)
    {
        if (!roleGuildWaitForCard.ContainsKey(uid))
        {
            roleGuildWaitForCard.Add(uid, new List<DelegateSetRoleCard>());
        }
        roleGuildWaitForCard[uid].Add(callback);
    }

    void OnRoleCard(WorldEvent oneEvent)
    {
        int uid = oneEvent.GetJsonInt("roleid");
        if (roleGuildWaitForCard.ContainsKey(uid))
        {
            int count = 0;
            // Each callback is removed before it runs, so a callback that throws is dropped. The
            // loop stops after 100 callbacks or at the first exception, and any remaining
            // callbacks stay queued for a later event.
            while (roleGuildWaitForCard[uid].Count > 0)
            {
                ++count;
                if (count > 100)
                {
                    break;
                }
                try
                {
                    DelegateSetRoleCard callback = roleGuildWaitForCard[uid][0];
                    roleGuildWaitForCard[uid].RemoveAt(0);
                    RoleCard card = WorldProxy.instance.GetRoleCard(uid);
                    callback(card);
                }
                catch (System.Exception)
                {
                    break;
                }
            }
        }
    }

    void SetRoleGuildByCard(RoleCard role, GuildIcon icon, UILabel labGuildName)
    {
        try
        {
            if (icon != null)
            {
                icon.SetData(role.gframe, role.gicon);
            }
            if (labGuildName != null)
            {
                labGuildName.text = role.gname;
            }
        }
        catch (System.Exception)
        {
        }
    }

    public void SetRoleGuild(int uid, GuildIcon icon, UILabel labGuildName)
    {
        RoleCard role = WorldProxy.instance.GetRoleCard(uid);
        if (role == null)
        {
            // The icon is set to 0, 0 while the card is awaited.
            icon.SetData(0, 0);
            WaitRoleCard(uid, (RoleCard rc) =>
            {
                SetRoleGuildByCard(rc, icon, labGuildName);
            });
        }
        else
        {
            SetRoleGuildByCard(role, icon, labGuildName);
        }
    }

    void Update()
    {
    }
}
