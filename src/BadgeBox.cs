/*
 * Builds one page of eight badge slots for a badge group and places each page 720 units to the
 * right of the one before it.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class BadgeBox : MonoBehaviour
{
    public GameObject badgeParent;
    int myGroup;
    void Start()
    {
    }
    void SetGroup(int group, DaldeDor.DelegateIntParam func)
    {
        myGroup = group;
        // Badge ids are group*100 + 1..8, so group 2 gives 201 to 208. Every slot shares the same
        // callback.
        for (int i = 1; i <= 8; i++)
        {
            BadgeInBox.Create(badgeParent.transform, myGroup * 100 + i, func);
        }
    }

    void Update()
    {

    }
    public static BadgeBox Create(Transform tParent, int badgeGroup, DaldeDor.DelegateIntParam callback)
    {
        GameObject go = Object.Instantiate(Resources.Load("Dlg/prefab/BadgeBox")) as GameObject;
        // Group 1 sits at x 0, and group 3 sits at x 1440.
        go.transform.parent = tParent; go.transform.localScale = Vector3.one; go.transform.localPosition = new Vector3(720 * (badgeGroup - 1), 0f);
        BadgeBox cs = go.GetComponent<BadgeBox>();
        cs.SetGroup(badgeGroup, callback);
        return cs;
    }
}
