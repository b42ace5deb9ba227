/*
 * Debug dialog that lists every skill as a button and sends the tapped one as this side's skill
 * choice in the current fight. Start fills the scroll view with one item per SkillInfo entry and
 * names each item after the skill id. OnTapSkill reads the id back from the tapped button's name,
 * sends "OnSelSkill" and tells the normal skill-selection dialog, if present, to go back. Only one
 * instance is kept: a new one destroys the old.
 */
using LitJson;
using UnityEngine;

public class DlgDebug_FightSelSkill : MonoBehaviour
{
    public UIScrollView listSkill;
    static DlgDebug_FightSelSkill cs = null;
    // Use this for initialization
    void Start()
    {
        if (cs != null) Destroy(cs.gameObject);
        cs = this;

        GameObject skillButtonPfb = Resources.Load("dlg/fight/dlgdebug_fightselskill_item") as GameObject;
        DaldeDor.InfoMgr<DaldeDor.SkillInfo>.Traversal(skInfo => {
            // Null table entries are skipped, so they leave no gap in the list.
            if(skInfo==null)
                return;
            GameObject go = GameObject.Instantiate(skillButtonPfb, listSkill.transform);
            UILabel lab = go.GetComponentInChildren<UILabel>();
            // The D3 format pads the id to three digits, so skill 7 shows as "007-" followed by
            // its name.
            lab.text = string.Format("{0:D3}-{1}", skInfo.id, skInfo.GetName());
            go.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapSkill));
            go.gameObject.name = skInfo.id.ToString();
            // childCount already includes the new item, so the first sits at y -50, the second at
            // -100, and so on.
            go.transform.localPosition = new Vector3(0,-listSkill.transform.childCount * 50,0);
        });

        listSkill.ResetPosition();
    }

    void OnDestroy()
    {
        if (cs == this)
            cs = null;
    }

    void OnTapSkill()
    {
        // The object name set in Start is the only link between a button and its skill id.
        int skid = System.Convert.ToInt32(UIButton.current.name);
        JsonData jData = new JsonData();
        jData["fid"] = DaldeDor.WorldProxy.instance.curFight.fightId;
        // Sends the fighter at index 0 of the down side, with mega fixed at 0.
        jData["pos"] = DaldeDor.WorldProxy.instance.curFight.GetDownFighter(0).myPos;
        jData["sk"] = skid;
        jData["mega"] = 0;
        DaldeDor.WorldProxy.instance.SendDataToServer("OnSelSkill", jData);
        // SendMessage calls OnBtnBack on that object by name.
        GameObject go = GameObject.Find("dlg/fight/fightselskill");
        if (go != null)
            go.SendMessage("OnBtnBack");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Show(){
        DlgUtil.ShowDlg("Dlg/Fight/DlgDebug_FightSelSkill");
    }
    public static void Hide()
    {
        if (cs != null)
            Destroy(cs.gameObject);
    }
}
