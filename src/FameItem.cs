/*
 * Fills one fame row. The name, state label, progress bar and sprite suffix come from the main
 * role's Fame for this id, or from a new Fame when the role has none.
 */
using UnityEngine;
using DaldeDor;

public class FameItem : MonoBehaviour {
    public UILabel labName;
    public UILabel labProp;
    public UIProgressBar bar;
    public UISprite sprBg;
    public UISprite sprBar;

    public void SetFame(FameInfo fInfo) {
        // Maps state index 0–7 to a sprite suffix (0–2 r, 3–4 y, 5–7 g), so GetState must stay in
        // that range.
        string[] stat = { "r", "r", "r", "y", "y", "g", "g", "g" };
        labName.text = fInfo.GetName();
        if (fInfo.id == 21) {
            // Id 21 shows the role's "gname" property instead of the info name.
            labName.text = WorldProxy.instance.mainRole.propMgr.GetProp("gname");
        }
        Fame fame = WorldProxy.instance.mainRole.fameMgr.FindById(fInfo.id);
        if(fame == null) {
            fame = new Fame();
        }
        labProp.text = StrInfo.GetVal(FameInfo.fameStateName[(int)fame.GetState()]);
        bar.value = fame.GetCurProg();
        sprBg.spriteName = "trainer_base_" + stat[(int)fame.GetState()];
        sprBar.spriteName = "trainer_bar_" + stat[(int)fame.GetState()];
    }
}
