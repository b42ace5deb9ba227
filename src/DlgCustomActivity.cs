/*
 * Lists custom activities built from JSON. InitDlg sets the title, creates one item per entry of
 * "data" and fills a count label. A CustomActivityData event makes each existing item refresh
 * itself. Tapping an item asks the server for that activity's details by its guid.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgCustomActivity : MonitorBase {

	public UILabel	labTitle;
	public UILabel	labCnt;
	public UIButton	btnBack;
	public UIScrollView	list;

	JsonData	json;

	// Use this for initialization
	void Start () {
	
		btnBack.onClick.Add( new EventDelegate(  ()=> {
			Destroy( this.gameObject );
		} ) );

		MonitorEvent( "CustomActivityData" );

	}

	void OnCustomActivityData( WorldEvent oneEvent ) {
		RefreshList();
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Every child of the list is assumed to carry a CustomActivityItem.
	/// </summary>
	void RefreshList() {
		for( int i=0; i<list.transform.childCount; i++ ) {
			list.transform.GetChild( i ).GetComponent<CustomActivityItem>().Refresh();
		}
	}

	void InitDlg( JsonData jsonIn ) {
		json = jsonIn;

		labCnt.text = string.Empty;

		// If "cnt" is present it is a format string whose {0} becomes the item count; otherwise
		// only the number is shown.
		string sfmt = "{0}";
		if( json.Keys.Contains( "title" ) ) {
			labTitle.text = (string)json[ "title" ];
		}
		if( json.Keys.Contains( "cnt" ) ) {
			sfmt = (string)json[ "cnt" ];
		}

		if( json.Keys.Contains( "data" ) ) {

			GameObject orgItem = Resources.Load( "dlg/prefab/customactivityitem" ) as GameObject;

			for( int i=0; i<json[ "data" ].Count; i++ ) {
				GameObject go = Instantiate<GameObject>( orgItem, list.transform );
				// childCount already includes the new item, so the first item sits at y = -100 and
				// the second at -200.
				go.transform.localPosition = new Vector3( 0, -list.transform.childCount * 100 );

				CustomActivityInfo info = new CustomActivityInfo();
				info.FromJsonData( json[ "data" ][ i ] );

				go.GetComponent<CustomActivityItem>().SetInfo( info, OnTapItem );
			}
			list.ResetPosition();
			
			// The count label is set only when "data" exists; otherwise it stays empty.
			labCnt.text = StrInfo.Format( sfmt, list.transform.childCount.ToString() );
			
		}
	}

	void OnTapItem( object obj ) {
		CustomActivityInfo info = obj as CustomActivityInfo;

		WorldProxy.instance.SendDataToServer( "ViewCustomActivityDetail", "guid", info.guid );
	}
}
