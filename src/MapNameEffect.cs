/*
 * Shows the current map's name as a brief banner. Show opens the dialog, and Start fills its label
 * and destroys the object after 2.5 seconds, or destroys it at once when there is no main role or
 * current map.
 */
using UnityEngine;
using DaldeDor;

public class MapNameEffect : MonoBehaviour
{

  // Use this for initialization
  void Start()
  {
    if (WorldProxy.instance != null && WorldProxy.instance.mainRole != null && WorldProxy.instance.mainRole.curMap != null)
    {
      // A name saved in the map's props takes precedence. The map info's own name is used when
      // that prop is null or empty.
      string mapname = WorldProxy.instance.mainRole.curMap.saveData.propMgr.GetProp("mapname");
      if (string.IsNullOrEmpty(mapname))
        mapname = WorldProxy.instance.mainRole.curMap.info.GetName();

      GetComponentInChildren<UILabel>().text = mapname;
      Destroy(gameObject, 2.5f);
    }
    else
    {
      Destroy(gameObject);
    }
  }

  // Update is called once per frame
  void Update()
  {

  }


  public static void Show()
  {
    DlgUtil.ShowDlg("dlg/mapnameeffect", false);
  }
}
