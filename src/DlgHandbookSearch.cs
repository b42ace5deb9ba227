/*
 * Lets the user pick one value for each of eight search criteria, then filters and sorts the pets
 * of the player's history table. Option lists are built lazily from string tables and game data
 * into static arrays shared by every instance, and opts holds the chosen index for each criterion.
 * Each criterion row opens DlgHandbookSearchSub, which writes the choice back through the static
 * cs and SetSearchOpt. OnBtnSearch then applies the choices and hands the sorted list to
 * DlgHandbookSearchResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaldeDor;

public class DlgHandbookSearch : MonoBehaviour
{
    public UIButton btnBack;
    public UIButton btnReset;
    public UIButton btnSearch;

    public UIScrollView listView;
    public UILabel labTitle;

    /// <summary>
    /// Chosen option index per criterion, one slot per title. 0 is the default for each and is what
    /// reset restores.
    /// </summary>
    int[] opts;

    /// <summary>
    /// Static caches, filled on first use and kept for the rest of the process.
    /// </summary>
    public static string[] searchTitle = null;
    public static string[] searchOptsSort = null;
    public static string[] searchOptsName = null;
    public static string[] searchOptsAttr = null;
    public static string[] searchOptsColor = null;
    public static string[] searchOptsBody = null;
    public static string[] searchOptsStyle = null;
    public static string[] searchOptsCatched = null;

    List<HandbookSearchItem> items = new List<HandbookSearchItem>();
	/// <summary>
	/// Set in Start so the sub dialog can reach the open search dialog.
	/// </summary>
	public static DlgHandbookSearch cs = null;
    // Use this for initialization
    void Start () {
		cs = this;


        // Titles are loaded once from keys hb_searchtitle0 to hb_searchtitle7. opts is sized from
        // this array, so the criterion count follows its length.
        if(searchTitle == null)
        {
            searchTitle = new string[8];
            for(int i=0; i<searchTitle.Length; i++)
            {
                searchTitle[i] = StrInfo.GetVal("hb_searchtitle"+i);
            }
        }
        opts = new int[searchTitle.Length];

        
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnReset.onClick.Add(new EventDelegate(OnBtnReset));
        btnSearch.onClick.Add(new EventDelegate(OnBtnSearch));

        labTitle.text = StrInfo.GetVal("hb_search");

        GameObject goPrefab = Resources.Load("Dlg/prefab/HandbookSearchItem") as GameObject;
        // One row per criterion, 110 units apart from y=500, so the last row (i=7) sits at y=-270.
        for(int i=0; i<searchTitle.Length; i++)
        {
            GameObject go = UnityEngine.Object.Instantiate(goPrefab);
            go.transform.parent = listView.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 500 - i * 110, 0);

            var script = go.GetComponent<HandbookSearchItem>();
            script.SetSearchItem(this, i);

            items.Add(script);
        }

	}

	/// <summary>
	/// Text of the option chosen for criterion idx, which the filters compare against pet fields.
	/// </summary>
	public string GetSearchOptsCurVal(int idx)
	{
		return GetSearchOpts(idx)[opts[idx]];
	}

    /// <summary>
    /// Returns the option array for a criterion, building it on first request. Fixed-size arrays
    /// come from numbered string keys. The attribute, color and body lists put "- - -" at index 0
    /// and the game values from 1 on, so option 0 means no filter.
    /// </summary>
    public string[] GetSearchOpts(int idx)
    {
        switch(idx)
        {
            case 0:
                if(searchOptsSort == null)
                {
                    searchOptsSort = new string[6];
                    for(int i=0; i<searchOptsSort.Length; i++)
                    {
                        searchOptsSort[i] = StrInfo.GetVal("hb_searchoptssort" + i);
                    }
                }
                return searchOptsSort;
            case 1:
                if(searchOptsName == null)
                {
                    searchOptsName = new string[28];
                    for(int i=0; i<searchOptsName.Length; i++)
                    {
                        searchOptsName[i] = StrInfo.GetVal("hb_searchoptsname" + i);
                    }
                }
                return searchOptsName;
            case 2:
                if(searchOptsAttr == null)
                {
                    // One slot per attribute plus the placeholder; cnt is bumped before each
                    // write, so the first attribute lands at index 1.
                    searchOptsAttr = new string[1 + InfoMgr<AttrInfo>.table.Count];
                    int cnt = 0;
                    searchOptsAttr[0] = "- - -";
                    InfoMgr<AttrInfo>.Traversal(delegate(AttrInfo attrInfo)
                    {
                        cnt++;
                        searchOptsAttr[cnt] = attrInfo.GetName();
                    });
                }
                return searchOptsAttr;
            case 3:
                // The second attribute criterion shares the first one's array.
                return searchOptsAttr;
            case 4:
                if(searchOptsColor == null)
                {
                    searchOptsColor = new string[PetInfo.colors.Count+1];
                    searchOptsColor[0] = "- - -";
                    for(int i=0; i<PetInfo.colors.Count; i++)
                    {
	                    searchOptsColor[1+i] = PetInfo.colors[i];
                    }
                }
                return searchOptsColor;
            case 5:
                if(searchOptsBody == null)
                {
                    searchOptsBody = new string[PetInfo.bodyTypes.Count + 1];
                    searchOptsBody[0] = "- - -";
                    for(int i=0; i<PetInfo.bodyTypes.Count; i++)
                    {
	                    searchOptsBody[1+ i] = PetInfo.bodyTypes[i];
                    }
                }
                return searchOptsBody;
            case 6:
                if(searchOptsStyle == null)
                {
                    searchOptsStyle = new string[4];
                    for(int i=0; i<searchOptsStyle.Length; i++)
                    {
                        searchOptsStyle[i] = StrInfo.GetVal("hb_searchoptsstyle" + i);
                    }
                }
                return searchOptsStyle;
            case 7:
                if (searchOptsCatched == null)
                {
                    searchOptsCatched = new string[3];
                    for(int i=0; i<searchOptsCatched.Length; i++)
                    {
                        searchOptsCatched[i] = StrInfo.GetVal("hb_searchoptscatched" + i);
                    }
                }
                return searchOptsCatched;
        }

        return searchOptsName;
    }

    /// <summary>
    /// Records the choice and rebuilds every row's text so the new value shows.
    /// </summary>
    public void SetSearchOpt(int idxItem, int idxSub)
    {
        opts[idxItem] = idxSub;
        RefreshList();
    }

    void RefreshList()
    {
        for(int i=0; i<items.Count; i++)
        {
            items[i].SetSearchItem(this, i);
        }
    }

    public void OnTapSearchItem(int idx)
    {
        DlgHandbookSearchSub.Show(idx);
    }

    void OnBtnBack()
    { 
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnBtnReset()
    {
        for(int i=0; i<opts.Length; i++)
        {
            opts[i] = 0;
        }
        RefreshList();
    }

    /// <summary>
    /// Keeps a pet only if it passes every active criterion; a criterion at 0 is skipped. Name
    /// option 1 keeps names whose first character fails isChinese, and higher options keep names
    /// whose first-character spell code equals the chosen text. Options 2 to 5 compare attributes,
    /// book color and body type as strings.
    /// </summary>
    void OnBtnSearch()
    {
        List<PetInfo> searchResult = new List<PetInfo>();
        foreach (var pet in WorldProxy.instance.mainRole.petHistoryMgr.table.Values)
        {
            PetInfo info = PetInfo.GetInfo(pet.id, 0);
            if (opts[1] > 0)
            {
                if (opts[1] == 1)
                {
                    if (isChinese(info.GetName()))
                    {
                        continue;
                    }
                }
                else
                {
                    if (GetSearchOptsCurVal(1) != GetCharSpellCode(info.GetName().Substring(0, 1)))
                    {
                        continue;
                    }
                }


            }

            if (opts[2] > 0)
            {
                if (info.Attr1 != GetSearchOptsCurVal(2))
                {
                    continue;
                }
            }

            if (opts[3] > 0)
            {
                if (info.Attr2 != GetSearchOptsCurVal(3))
                {
                    continue;
                }
            }

            if (opts[4] > 0)
            {
                if (info.color_in_book != GetSearchOptsCurVal(4))
                {
                    continue;
                }
            }

	        if (opts[5] > 0)
	        {
		        if (info.body_type != GetSearchOptsCurVal(5))
		        {
			        continue;
		        }
	        }

            // 1 keeps pets with a non-empty listData, and 2 keeps those with an empty one.
            if(opts[7] > 0)
            {
                if(opts[7] == 1)
                {
                    if(pet.listData.Count == 0)
                    {
                        continue;
                    }
                }
                else if(opts[7] == 2)
                {
                    if(pet.listData.Count > 0)
                    {
                        continue;
                    }
                }
            }

            searchResult.Add(info);
        }

        // Sort order by option: 0 by id, 1 by first-character spell code, 2 and 3 by weight
        // descending and ascending, 4 and 5 by height the same way. Differences are scaled by 10
        // and rounded to int, so weights 3.20 and 3.24 give 0.4, which rounds to 0 and counts as
        // equal.
        searchResult.Sort(delegate(PetInfo left, PetInfo right)
        {
            if(opts[0] == 0)
            {
				return left.id - right.id;
            }
            else if(opts[0] == 1)
            {
                return string.Compare(GetCharSpellCode(left.GetName().Substring(0, 1)), GetCharSpellCode(right.GetName().Substring(0, 1)));
            }
            else if(opts[0] == 2)
            {
                return Convert.ToInt32((right.weight - left.weight) * 10d);
            }
            else if(opts[0] == 3)
            {
                return Convert.ToInt32((left.weight - right.weight) * 10d);
            }
            else if(opts[0] == 4)
            {
                return Convert.ToInt32((right.height - left.height) * 10d);
            }
            else if(opts[0] == 5)
            {
                return Convert.ToInt32((left.height - right.height) * 10d);
            }
			return 0;
		});
        DlgHandbookSearchResult.Show(searchResult);
    }

	// Update is called once per frame
	void Update () {
		
	}

    public static void Show()
    {
        GameObject goDlg = DlgUtil.ShowDlg("Dlg/DlgHandbookSearch");
    }

    /// <summary>
    /// Looks only at the first character and tests whether its code lies strictly between the two
    /// bounds; an empty string throws.
    /// </summary>
    public static bool isChinese(string str)
    {
        if (str[0] > 19968 && str[0] < 40869)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Concatenates the GetCharSpellCode result for each character in turn; an empty input returns
    /// an empty string.
    /// </summary>
    public static string GetSpellCode(string CnStr)
    {
        string strTemp = string.Empty;
        int iLen = CnStr.Length;
        int i = 0;
        for (i = 0; i <= iLen - 1; i++)
        {
            strTemp += GetCharSpellCode(CnStr.Substring(i, 1));
        }
        return strTemp;
    }

    //通过汉字取得汉语拼音的第一个字母，不区分大小写，如果是英文字母或者数字则返回原字符
    private static string GetCharSpellCode(string CnChar)
    {
        long iCnChar;
        // A character that encodes to one byte in GB2312 is returned upper-cased. Otherwise the
        // first two bytes form one number, the high byte times 256 plus the low byte, which is
        // checked against ascending ranges. For example, high byte 176 and low byte 161 give
        // 45217, which falls in the first range and yields A. A number outside every range yields
        // ?.
        byte[] ZW = System.Text.Encoding.GetEncoding("GB2312").GetBytes(CnChar);

        if (ZW.Length == 1)

        {
            return CnChar.ToUpper();
        }
        else
        {
            int i1 = ZW[0];
            int i2 = ZW[1];


            iCnChar = System.Convert.ToInt64(i1) * 256 + System.Convert.ToInt64(i2);

            if ((iCnChar >= 45217) && (iCnChar <= 45252))
            {
                return "A";
            }
            else if ((iCnChar >= 45253) && (iCnChar <= 45760))
            {
                return "B";
            }

            else if ((iCnChar >= 45761) && (iCnChar <= 46317))
            {
                return "C";
            }
            else if ((iCnChar >= 46318) && (iCnChar <= 46825))
            {
                return "D";
            }
            else if ((iCnChar >= 46826) && (iCnChar <= 47009))
            {
                return "E";
            }
            else if ((iCnChar >= 47010) && (iCnChar <= 47296))
            {
                return "F";
            }
            else if ((iCnChar >= 47297) && (iCnChar <= 47613))
            {
                return "G";
            }
            else if ((iCnChar >= 47614) && (iCnChar <= 48118))
            {

                return "H";
            }
            else if ((iCnChar >= 48119) && (iCnChar <= 49061))
            {
                return "J";
            }
            else if ((iCnChar >= 49062) && (iCnChar <= 49323))
            {
                return "K";
            }
            else if ((iCnChar >= 49324) && (iCnChar <= 49895))
            {
                return "L";
            }
            else if ((iCnChar >= 49896) && (iCnChar <= 50370))
            {
                return "M";
            }
            else if ((iCnChar >= 50371) && (iCnChar <= 50613))
            {
                return "N";
            }
            else if ((iCnChar >= 50614) && (iCnChar <= 50621))
            {
                return "O";
            }
            else if ((iCnChar >= 50622) && (iCnChar <= 50905))
            {
                return "P";
            }
            else if ((iCnChar >= 50906) && (iCnChar <= 51386))
            {
                return "Q";
            }
            else if ((iCnChar >= 51387) && (iCnChar <= 51445))
            {
                return "R";
            }
            else if ((iCnChar >= 51446) && (iCnChar <= 52217))
            {
                return "S";
            }
            else if ((iCnChar >= 52218) && (iCnChar <= 52697))
            {
                return "T";
            }
            else if ((iCnChar >= 52698) && (iCnChar <= 52979))
            {
                return "W";
            }
            else if ((iCnChar >= 52980) && (iCnChar <= 53688))
            {
                return "X";
            }
            else if ((iCnChar >= 53689) && (iCnChar <= 54480))
            {
                return "Y";
            }
            else if ((iCnChar >= 54481) && (iCnChar <= 55289))
            {
                return "Z";
            }
            else return ("?");
        }
    }
}
