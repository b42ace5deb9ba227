/*
 * Defines pet search criteria for the market and a dialog for editing them. PetSearchOpt.Match
 * tests a bid's price and then its pet against each criterion, returning false at the first one
 * that fails. DlgMarketSearchOpt receives a PetSearchOpt from Show and edits that same object.
 * Toggles and selection dialogs write to it at once, and OK parses the text fields into it before
 * calling a parameterless callback, so the caller reads the result from the object it passed in. A
 * reset delegate can replace the object with defaults.
 */
using UnityEngine;
using System;
using LitJson;
using DaldeDor;

/// <summary>
/// For most fields 0, -1 or an empty string means no restriction. The upper bounds priceTo,
/// levelTo, pvMax, upMax and vMax only apply when above 0, while the lower bounds are always
/// compared but default to 0, or 1 for levelFrom.
/// </summary>
public class PetSearchOpt
{
    public string nameKey = string.Empty;
    public bool bShiny;
    public bool bTx;
    public int priceFrom;
    public int priceTo;
    public int levelFrom = 1;
    public int levelTo = 100;
    public int[] attr = new int[2];
    public int xg;
    public int eggGroup;
    public string txKey = string.Empty;
    public int sex = -1;
    public string skillKey = string.Empty;
    public int[] pvMin = new int[6];
    public int[] pvMax = new int[6];
    public int[] upMin = new int[6];
    public int[] upMax = new int[6];
    public int vMin;
    public int vMax = 6;

    public bool Match(BidData bid)
    {
        if (bid.price < priceFrom) return false;                    //价格太低了？
        if (priceTo > 0 && bid.price > priceTo) return false;       //价格太高了？
        // Price is checked here because it belongs to the bid; the rest goes to the pet overload,
        // which returns false when the bid yields no pet data.
        return Match(bid.GetPetData());
    }

    public bool Match(PetData pet)
    {
        if (pet == null)
        {
            return false;
        }
        if (!string.IsNullOrEmpty(nameKey))
        {
            if (!pet.info.GetName().Contains(nameKey)) return false;
        }
        if (bShiny)
        {
            if (pet.sg == 0) return false;      //不是闪光
        }
        if (bTx)
        {
            if (pet.txIdx != 2) return false;   //不是天选
        }
        // sex -1 matches any pet; 0 and 1 must equal pet.sex exactly.
        if (sex >= 0)
        {
            if (pet.sex != sex) return false;   //性别不符合
        }
        if (pet.lv < levelFrom) return false; //等级不符合
        if (levelTo > 0 && pet.lv > levelTo) return false;  //等级不符合
        if (xg > 0)
        {
            if (pet.xg != xg) return false;     //性格不符合
        }
        if (eggGroup > 0)
        {
            // Matches when the pet's egg_class text contains the name of the selected egg group.
            if (!pet.info.egg_class.Contains(InfoMgr<EggGroupInfo>.GetInfo(eggGroup).GetName(0))) return false;
        }
        // Each chosen attribute must appear in one of the pet's two attribute slots. For example,
        // attr {3,0} accepts pets with 3 in either slot, while {3,7} requires both 3 and 7 to be
        // present.
        if (attr[0] > 0)
        {
            if (pet.info.attr_i[0] != attr[0] && pet.info.attr_i[1] != attr[0]) return false;
        }
        if (attr[1] > 0)
        {
            if (pet.info.attr_i[0] != attr[1] && pet.info.attr_i[1] != attr[1]) return false;
        }
        if (!string.IsNullOrEmpty(txKey))
        {
            if (!SpecAttrInfo.GetInfo(pet.tx).GetName().Contains(txKey)) return false;
        }
        if (!string.IsNullOrEmpty(skillKey))
        {
            bool bFound = false;
            // Only the first four skill slots are searched, skipping slots with id 0 or less. One
            // skill whose name contains skillKey is enough to match.
            for (int i = 0; i < 4; ++i)
            {
                if (pet.skills[i] > 0)
                {
                    if (SkillInfo.GetInfo(pet.skills[i]).GetName().Contains(skillKey))
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            if (!bFound) return false;
        }
        // For each of the 6 stats, the GetPv value and up[i] must reach their minimums and must
        // not exceed their maximums where those are above 0.
        for (int i = 0; i < 6; ++i)
        {
            if (pet.GetPv(i) < pvMin[i]) return false;
            if (pvMax[i] > 0)
            {
                if (pet.GetPv(i) > pvMax[i]) return false;
            }
            if (pet.up[i] < upMin[i]) return false;
            if (upMax[i] > 0)
            {
                if (pet.up[i] > upMax[i]) return false;
            }
        }
        // Uses the count of stats at full value from GetFullPvCount. For example, vMin 2 with vMax
        // 6 accepts pets with 2 to 6 such stats.
        if (pet.GetFullPvCount() < vMin) return false;
        if (vMax > 0 && pet.GetFullPvCount() > vMax) return false;
        return true;
    }
}

public class DlgMarketSearchOpt : MonoBehaviour
{
    public UIInput inputName;
    public UIToggle togShine;
    public UIToggle togTx;
    public UIInput[] inputPrice;
    public UIInput[] inputLevel;
    public UISprite[] sprAttr;
    public UILabel[] labAttr;
    public UIButton[] btnAttr;
    public UIButton btnXg;
    public UILabel labXg;
    public UIInput inputTx;
    public UIInput inputSkill;
    public UIButton btnSex;
    public UISprite sprSex;
    public UIInput[] inputPvMin;
    public UIInput[] inputPvMax;
    public UIInput[] inputUpMin;
    public UIInput[] inputUpMax;
    public UIButton btnOK;
    public UIButton btnCancel;

    public UIButton btnEggGroup;
    public UILabel labEggGroup;
    public UIInput inputVMin;
    public UIInput inputVMax;

    public UIButton btnResetToDefault;

    /// <summary>
    /// This is the caller's object, not a copy, so edits made here are seen by whoever called Show.
    /// </summary>
    PetSearchOpt opts;
    public delegate PetSearchOpt DelegateResetOpts();
    /// <summary>
    /// Returns a fresh set of options; the reset button uses it.
    /// </summary>
    DelegateResetOpts resetFunc;

    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(delegate()
        {
            Destroy(gameObject);
        }));
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        btnSex.onClick.Add(new EventDelegate(OnBtnSex));
        btnAttr[0].onClick.Add(new EventDelegate(OnBtnAttr));
        btnAttr[1].onClick.Add(new EventDelegate(OnBtnAttr));
        togShine.onChange.Add(new EventDelegate(OnTogShine));
        togTx.onChange.Add(new EventDelegate(OnTogTx));
        btnXg.onClick.Add(new EventDelegate(OnBtnXg));
        btnEggGroup.onClick.Add(new EventDelegate(OnBtnEggGroup));
        btnResetToDefault.onClick.Add(new EventDelegate(OnBtnResetToDefault));

        RefreshAll();
    }

    void RefreshAll()
    {
        inputName.value = opts.nameKey;
        inputSkill.value = opts.skillKey;
        inputTx.value = opts.txKey;
        togShine.value = opts.bShiny;
        togTx.value = opts.bTx;
        inputPrice[0].value = opts.priceFrom.ToString();
        inputPrice[1].value = (opts.priceTo > 0) ? opts.priceTo.ToString() : string.Empty;
        inputLevel[0].value = opts.levelFrom.ToString();
        inputLevel[1].value = opts.levelTo.ToString();
        for (int i = 0; i < 6; ++i)
        {
            inputPvMin[i].value = opts.pvMin[i].ToString();
            inputPvMax[i].value = (opts.pvMax[i] > 0) ? opts.pvMax[i].ToString() : string.Empty;
            inputUpMin[i].value = opts.upMin[i].ToString();
            inputUpMax[i].value = (opts.upMax[i] > 0) ? opts.upMax[i].ToString() : string.Empty;
        }
        inputVMin.value = opts.vMin.ToString();
        inputVMax.value = opts.vMax.ToString();

        labXg.text = string.Empty;
        // Name tables are built once and kept in static fields shared by all instances. Index 0
        // holds the no-restriction label and index i holds the name for id i, matching the opts
        // fields where 0 means unrestricted.
        if (xgNames == null)
        {
            xgNames = new string[InfoMgr<NatureInfo>.MaxID + 1];
            xgNames[0] = StrInfo.GetVal("不限制性格");
            for (int i = 1; i < xgNames.Length; ++i)
            {
                xgNames[i] = NatureInfo.GetInfo(i).GetName();
            }
        }
        if (attrNames == null)
        {
            // Fixed at 19 entries: the no-restriction label plus attribute ids 1 to 18.
            attrNames = new string[19];
            attrNames[0] = StrInfo.GetVal("不限制属性");
            for (int i = 1; i < 19; ++i)
            {
                attrNames[i] = AttrInfo.GetInfo(i).GetName();
            }
        }
        if (eggGroupNames == null)
        {
            eggGroupNames = new string[InfoMgr<EggGroupInfo>.MaxID + 1];
            eggGroupNames[0] = StrInfo.GetVal("不限");
            for(int i = 1; i< eggGroupNames.Length;++i)
            {
                eggGroupNames[i] = InfoMgr<EggGroupInfo>.GetInfo(i).GetName();
            }
        }

        RefreshSex();
        RefreshAttr();
    }

    void OnBtnResetToDefault()
    {
        // Replaces opts with whatever resetFunc returns and redraws every control from it.
        opts = resetFunc();
        RefreshAll();
    }

    void OnTogShine()
    {
        opts.bShiny = UIToggle.current.value;
    }

    void OnTogTx()
    {
        opts.bTx = UIToggle.current.value;
    }

    void OnBtnSex()
    {
        // Cycles -1 (any) to 0 to 1 and back to -1. RefreshSex shows the female sprite for 0, the
        // male sprite for 1 and none for -1.
        opts.sex++;
        if (opts.sex > 1)
        {
            opts.sex = -1;
        }
        RefreshSex();
    }

    void RefreshSex()
    {
        if (opts.sex == 0)
        {
            sprSex.spriteName = "sex_female";
        }
        else if (opts.sex == 1)
        {
            sprSex.spriteName = "sex_male";
        }
        else
        {
            sprSex.spriteName = string.Empty;
        }
    }

    int btnAttrIdx;
    public static string[] attrNames = null;
    void OnBtnAttr()
    {
        // The two attribute buttons are told apart by their GameObject names, which must parse as
        // 0 or 1. The index is kept so OnAttrSel knows which slot to fill.
        btnAttrIdx = Convert.ToInt32(UIButton.current.name);
        DlgSelect.Show(StrInfo.GetVal("请选择属性"), attrNames, OnAttrSel, opts.attr[btnAttrIdx]);
    }

    void OnAttrSel(int attrId)
    {
        opts.attr[btnAttrIdx] = attrId;
        RefreshAttr();
    }

    public static string[] xgNames = null;
    void OnBtnXg()
    {
        DlgSelect.Show(StrInfo.GetVal("请选择性格"), xgNames, OnXgSel, opts.xg);
    }

    void OnXgSel(int selXg)
    {
        opts.xg = selXg;
        // RefreshAttr redraws the nature and egg group labels as well as the attributes, so it is
        // called after every selection.
        RefreshAttr();
    }

    public static string[] eggGroupNames = null;
    void OnBtnEggGroup()
    {
        DlgSelect.Show(StrInfo.GetVal("请选择生蛋分组"), eggGroupNames, OnEggGroupSel, opts.eggGroup);
    }

    void OnEggGroupSel(int selEggGroup)
    {
        opts.eggGroup = selEggGroup;
        RefreshAttr();
    }

    void RefreshAttr()
    {
        for (int i = 0; i < 2; ++i)
        {
            sprAttr[i].gameObject.SetActive(opts.attr[i] > 0);
            if (opts.attr[i] > 0)
            {
                labAttr[i].text = AttrInfo.GetInfo(opts.attr[i]).GetName();
                // For example, attribute 5 gives the sprite name "attr05-1".
                sprAttr[i].spriteName = "attr" + opts.attr[i].ToString("D2") + "-1";
            }
            else
            {
                labAttr[i].text = string.Empty;
            }
        }

        labXg.text = string.Empty;
        if (opts.xg > 0)
        {
            labXg.text = NatureInfo.GetInfo(opts.xg).GetName();
        }

        labEggGroup.text = string.Empty;
        if (opts.eggGroup > 0)
        {
            // Uses the cached name table, which RefreshAll filled in Start before any button could
            // be pressed.
            labEggGroup.text = eggGroupNames[opts.eggGroup];
        }
    }

    DelegateNoParam callback;
    void OnBtnOK()
    {
        opts.nameKey = inputName.value;
        opts.bShiny = togShine.value;
        opts.bTx = togTx.value;
        opts.priceFrom = 0;
        int.TryParse(inputPrice[0].value, out opts.priceFrom);
        opts.priceTo = 0;
        int.TryParse(inputPrice[1].value, out opts.priceTo);
        // A blank or unparsable field ends up as 0. For levelTo and the max fields that removes
        // the bound; for levelFrom it lowers the minimum to 0.
        opts.levelFrom = 0;
        int.TryParse(inputLevel[0].value, out opts.levelFrom);
        opts.levelTo = 0;
        int.TryParse(inputLevel[1].value, out opts.levelTo);
        opts.txKey = inputTx.value;
        opts.skillKey = inputSkill.value;
        // The length of pvMin, which is 6, drives all four per-stat arrays and input rows.
        for (int i = 0; i < opts.pvMin.Length; ++i)
        {
            opts.pvMax[i] = 0;
            opts.pvMin[i] = 0;
            opts.upMax[i] = 0;
            opts.upMin[i] = 0;
            int.TryParse(inputPvMin[i].value, out opts.pvMin[i]);
            int.TryParse(inputPvMax[i].value, out opts.pvMax[i]);
            int.TryParse(inputUpMin[i].value, out opts.upMin[i]);
            int.TryParse(inputUpMax[i].value, out opts.upMax[i]);
        }
        // Unlike the other fields these are not reset first, but TryParse still writes 0 when the
        // text does not parse, and Match treats a vMax of 0 as no upper bound.
        int.TryParse(inputVMin.value, out opts.vMin);
        int.TryParse(inputVMax.value, out opts.vMax);
        // Signals completion only; the caller reads the results from the shared opts object.
        callback();
        Destroy(gameObject);
    }

    void Update()
    {
    }

    public static void Show(PetSearchOpt opts, DelegateNoParam callback, DelegateResetOpts resetFunc)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/dlgmarketsearchopt", true);
        DlgMarketSearchOpt dlg = go.GetComponent<DlgMarketSearchOpt>();
        dlg.opts = opts;
        dlg.resetFunc = resetFunc;
        dlg.callback = callback;
    }
}
