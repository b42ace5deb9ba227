/*
 * Keeps a focus stack of MonoBehaviours with the newest at index 0. Only that top entry gets
 * HandlerKeyInput each frame a key is involved. OnLostFocus and OnGetFocus tell handlers when they
 * are covered or uncovered.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyInputMgr : MonoBehaviour {
	static private List<MonoBehaviour> keyInputHandlerStack = new List<MonoBehaviour>();

	static public void Push(MonoBehaviour script) {
		if (keyInputHandlerStack.Count > 0) {
			keyInputHandlerStack [0].SendMessage("OnLostFocus", SendMessageOptions.DontRequireReceiver);
		}

		keyInputHandlerStack.Insert (0, script);
	}

	static public void Pop(MonoBehaviour script) {
		// Removes the first occurrence wherever it sits, then always sends OnGetFocus to the
		// current top, even if the removed script was not on top.
		keyInputHandlerStack.Remove (script);

		if (keyInputHandlerStack.Count > 0) {
			keyInputHandlerStack [0].SendMessage ("OnGetFocus", SendMessageOptions.DontRequireReceiver);
		}
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Also fires in the frame an arrow key is released, so the top handler sees that release
		// even when no key is still held.
		if (Input.anyKey || Input.anyKeyDown || Input.GetKeyUp(KeyCode.UpArrow)
			|| Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow))
		{
			if (keyInputHandlerStack.Count > 0) {
				keyInputHandlerStack [0].SendMessage ("HandlerKeyInput", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
