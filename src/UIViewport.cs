/*
 * Turns the attached camera into a viewport that follows a screen region marked by two transforms.
 * Each LateUpdate projects topLeft and bottomRight through sourceCamera, then sets this camera's
 * normalized rect and orthographic size to match.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a camera allows the creation of a portal / viewport effect.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(UnityEngine.Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	private Camera mCam;
	// Use this for initialization
	void Start () 
    {
		// When no source camera is assigned, Camera.main is used.
		mCam=GetComponent<Camera>();
        if(sourceCamera==null)
        {
            sourceCamera=Camera.main;
        }
	}
	
	void LateUpdate () 
    {
		if( topLeft!=null && bottomRight!=null)
        {
            if(topLeft.gameObject.activeInHierarchy)
            {
                Vector3 varA=sourceCamera.WorldToScreenPoint(topLeft.position);
                Vector3 varB=sourceCamera.WorldToScreenPoint(bottomRight.position);
                // Screen pixels become 0–1 viewport units, with bottomRight giving the bottom
                // edge. For example, on a 1000×1000 screen, points (100,500) and (300,200) give a
                // rect of (0.1, 0.2, 0.2, 0.3).
                Rect rect=new Rect(varA.x/Screen.width,varB.y/Screen.height,(varB.x-varA.x)/Screen.width,(varA.y-varB.y)/Screen.height);
                float orthoSize=fullSize*rect.height;

                if(rect!=mCam.rect)      mCam.rect=rect;
                if(mCam.orthographicSize!=orthoSize)  mCam.orthographicSize=orthoSize;
                mCam.enabled=true;
            }
            else
            {
                // If topLeft is inactive the camera is switched off. If either transform is null,
                // nothing is changed.
                mCam.enabled=false;
            }
		}
	}
}
