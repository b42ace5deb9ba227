/*
 * On-screen direction pad that publishes the wanted move through the static curWantMove: -1 for
 * none, 0 up, 1 right, 2 down, 3 left. Press events set it, releases clear it only for the same
 * direction, and losing focus or disabling clears it. The pad's position is saved to PlayerPrefs
 * on disable and restored on enable. The pad fades out after 10 seconds without use, and the
 * instance registers with KeyInputMgr from Start until it is destroyed.
 */
using System;
using UnityEngine;
using DaldeDor;

// 5方向移动
public class UIMoveCtrl : MonoBehaviour {
	// 0=up, 1=right, 2=down, 3=left
	public UISprite [] btnDir;
	public UIButton btnCenter;
	public UIWidget container;	// 控制是否激活的开关
	public TweenAlpha ta;		// 播放路径结束之后，会淡出隐藏
	/// <summary>
	/// 0 means the fade timer is off; OnPressDir sets this when it brings a faded pad back.
	/// </summary>
	float lastReleaseTime;

	void OnGetFocus() {
	}

	void OnLostFocus() {
		curWantMove = -1;
	}

	public void RefreshSetting() {
		container.gameObject.SetActive(GameSetting.keyMove);
	}

	void Start() {
		KeyInputMgr.Push(this);
		btnCenter.playSndOnClick = false;
		btnCenter.onClick.Add(new EventDelegate(OnBtnCenter));
		lastReleaseTime = Time.realtimeSinceStartup;
		RefreshSetting();
	}

	void RefreshBtnSprite() {
		for (int i = 0; i < btnDir.Length; i ++) {
			btnDir[i].spriteName = curWantMove != i ? "ui_move_3" : "ui_move_4";
		}
	}

	// 当不使用Trigger 而使用 drag，上面的isPressed 就会失效，可以通过 drag事件的通知
	void OnDragEnd() {
		if (Application.isEditor) UnityEngine.Debug.LogError("DragEnd");
	}
	
	void OnDestroy() {
		KeyInputMgr.Pop(this);
	}

	void OnBtnCenter() {
	}

	void OnEnable() {
		// Falls back to (-200, -300) when no position has been saved.
		container.transform.localPosition = new Vector3(PlayerPrefs.GetFloat("MCPosX", -200), PlayerPrefs.GetFloat("MCPosY", -300));
	}

	void OnDisable() {
		PlayerPrefs.SetFloat("MCPosX", container.transform.localPosition.x);
		PlayerPrefs.SetFloat("MCPosY", container.transform.localPosition.y);
		curWantMove = -1;
		RefreshBtnSprite();
	}

	public void OnPressDir() {
		if (container.alpha < 1) {
			container.alpha = 1;
			lastReleaseTime = 0;	// 不隐藏
		}
		string name = UIEventTrigger.current.name;
		if (Application.isEditor) UnityEngine.Debug.Log("OnPressDir " + name);
		try {
			// The trigger's name starts with the direction digit, so a name starting with "2"
			// means down. A name that does not start with a digit throws, and the error is logged.
			int dir = Convert.ToInt32(name.Substring(0, 1));
			curWantMove = dir;	// OnReleaseDir 需要知道是不是自己
			// 如果阻断了点击移动，恢复控制，如果没有阻断，不影响
			if (WorldProxy.instance.mainRole != null) {
				WorldProxy.instance.mainRole.StopMoveToTapGrid();
				UnityEngine.Debug.Log("PressDir, cancel tapMove");
			}
			RefreshBtnSprite();
		} catch (Exception error) {
			UnityEngine.Debug.Log(error.Message);
		}
	}

	// releaseDir 是上下左右中的方向之一，以控制是否停止移动
	// 如果是，则停止移动，如果不是（有其他方向被按下），则继续移动
	public void OnReleaseDir() {
		string name = UIEventTrigger.current.name;
		if (Application.isEditor) UnityEngine.Debug.LogWarning("OnReleaseDir " + name);
		int dir = Convert.ToInt32(name.Substring(0, 1));
		// Only the direction being held is cleared, so pressing a second direction before
		// releasing the first keeps the role moving.
		if (curWantMove == dir) {
			lastReleaseTime = Time.realtimeSinceStartup;
			curWantMove = -1;
			RefreshBtnSprite();
		}
	}

	/// <summary>
	/// Works only while stateInMap is 0. A key release clears only its own direction; then any
	/// arrow still held wins, checked in the order left, right, up, down. Ctrl plus a left click
	/// with no dialog open blinks the role to the grid under the mouse.
	/// </summary>
	void HandlerKeyInput() {
		if (WorldProxy.instance.mainRole != null && WorldProxy.instance.mainRole.stateInMap == 0) {
			if (Input.GetKeyUp(KeyCode.UpArrow)) {
				if (curWantMove == 0) {
					curWantMove = -1;
				}
			} else if (Input.GetKeyUp(KeyCode.RightArrow)) {
				if (curWantMove == 1) {
					curWantMove = -1;
				}
			} else if (Input.GetKeyUp(KeyCode.DownArrow)) {
				if (curWantMove == 2) {
					curWantMove = -1;
				}
			} else if (Input.GetKeyUp(KeyCode.LeftArrow)) {
				if (curWantMove == 3) {
					curWantMove = -1;
				}
			}
			if (Input.GetKey(KeyCode.LeftArrow)) {
				curWantMove = 3;
			} else if (Input.GetKey(KeyCode.RightArrow)) {
				curWantMove = 1;
			} else if (Input.GetKey(KeyCode.UpArrow)) {
				curWantMove = 0;
			} else if (Input.GetKey(KeyCode.DownArrow)) {
				curWantMove = 2;
			}
			if (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(0) && DlgUtil.DlgCount() == 0) {
				MainRoleCtrl.cs.Blink(MainRoleCtrl.cs.Mouse2Grid());
			}
		}
	}
	
	void Update() {
		// The fade starts once the pad has been idle at full alpha for more than 10 seconds. The
		// tween lowers alpha below 1, which stops this check from firing again.
		if (container.alpha >= 1 && lastReleaseTime > 0) {
			if (Time.realtimeSinceStartup - lastReleaseTime > 10) {
				ta.ResetToBeginning();
				ta.PlayForward();
			}
		}
	}

	public static int curWantMove = -1;
}
