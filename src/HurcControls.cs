/*
 * Turns touch or mouse input into a floating joystick for the storm this client owns. It writes a
 * direction and a speed scale from 0 to 1 into HurcUpdate. A press places the joystick base,
 * dragging moves the knob (clamped to the ring radius), and releasing hides it. Presses in the
 * bottom-left and bottom-right corners are left to other UI. With the auto-control preference set,
 * lifting a finger keeps the storm moving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class HurcControls : MonoBehaviour
{
	GameObject mainCanvas;
	Transform  imageCtrlHurc;
	Vector2    ctrlHurcBasePos;
    float      ctrlCircleRadius;
    float      ctrlBottomUIHeight;
    float      ctrlBottomUIWidth;
	HurcUpdate hurcUpdate;

    int        lastFingerId;	// 移动时使用的手指编号
    public PhotonView photonView;

    bool       isAuto;

    void Awake()
    {
        Input.multiTouchEnabled = true;
    }

	// Use this for initialization
	void Start()
	{
		ctrlHurcBasePos = Vector2.zero;
		lastFingerId = -1;
		hurcUpdate = transform.GetComponent<HurcUpdate>();
		mainCanvas = GameObject.Find("/MainCanvas");
		imageCtrlHurc = mainCanvas.transform.Find("Image_ctrl_hurc");
		// Ring radius in screen pixels is half the image width times its world scale; for example,
		// 200 wide at scale 1.5 gives 150.
		ctrlCircleRadius = imageCtrlHurc.lossyScale.x * (imageCtrlHurc.GetComponent<RectTransform>().rect.width / 2);
		// Corner zones measure 114 by 70 in canvas units, scaled the same way as the radius.
		ctrlBottomUIHeight = 70.0f * imageCtrlHurc.lossyScale.x;
		ctrlBottomUIWidth = 114f * imageCtrlHurc.lossyScale.x;

        isAuto = PlayerPrefs.GetInt("hurc_prefs_autocontrol", 0) == 1;
	}

	// Update is called once per frame
	void Update()
	{
        // Only the owning client steers this storm.
        if (!photonView.isMine) {
            return;
        }

		Vector2 posTouch = Vector2.zero;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
		// On mobile with no touches nothing is written, so the last speed stays.
		if (Input.touchCount > 0)
		{
			Touch[] touches = Input.touches;
			// 检查是否有开始触屏的手指，若是点在底部UI，则留下
			for (int i=0; i<touches.Length; ++i)
			{
				// Every new finger outside the corners becomes the steering finger, and its id
				// carries over to later frames.
				if (touches[i].phase == TouchPhase.Began)
				{
					if (touches[i].position.y < ctrlBottomUIHeight)
					{
						if (touches[i].position.x < ctrlBottomUIWidth) {
							continue;
						}
						if (touches[i].position.x > Screen.width - ctrlBottomUIWidth) {
							continue;
						}
					}

					lastFingerId = touches[i].fingerId;
				}
			}

			// Falls back to the last touch when the steering finger is gone.
			Touch theTouch = touches[touches.Length-1];
			// 处理手指的
			for (int i=0; i<touches.Length; ++i)
			{
				if (touches[i].fingerId == lastFingerId) {
					theTouch = touches[i];
				}
			}


			posTouch = theTouch.position;

			// 触屏点在底部UI上，关闭轮盘推杆
			if (posTouch.y < ctrlBottomUIHeight)
			{
				if (posTouch.x < ctrlBottomUIWidth || posTouch.x > Screen.width - ctrlBottomUIWidth)
				{
					if (theTouch.phase == TouchPhase.Ended) {
						imageCtrlHurc.gameObject.SetActive(false);
					}
					return;
				}
			}


			if (theTouch.phase == TouchPhase.Began) {
				imageCtrlHurc.position = posTouch;
				imageCtrlHurc.GetChild(0).position = posTouch;
				ctrlHurcBasePos = posTouch;
				imageCtrlHurc.gameObject.SetActive(true);
			}
			else
			{
				if (imageCtrlHurc.gameObject.activeSelf) {
					if (theTouch.phase == TouchPhase.Moved || theTouch.phase == TouchPhase.Stationary)
					{
						Vector2 outerRectCenter;
                        Vector2 vecTo = (ctrlHurcBasePos - posTouch);
                        float mag = vecTo.magnitude;
                        // A knob exactly on the base would make the division below use a zero
                        // distance, so speed is set to 0 instead.
                        if (Mathf.Approximately(mag, 0))
                        {
                            hurcUpdate.moveSpeedScale = 0;
								            return;
                        }
                        
                        // Clamp example: base (100,100), finger (300,100) and radius 50 give vecTo
                        // (-200,0) and a knob at (150,100).
                        if (mag > ctrlCircleRadius) {
                            outerRectCenter = ctrlHurcBasePos - vecTo / mag * ctrlCircleRadius;
                        } else {
                            outerRectCenter = posTouch;
                        }
    						
						imageCtrlHurc.GetChild(0).position = outerRectCenter;
						Vector3 moveDirection = imageCtrlHurc.GetChild(0).position - imageCtrlHurc.position;
						float distance = moveDirection.magnitude;
						Vector3 unitVec =  moveDirection / distance;
						// Screen x and y become world x and z. A knob 25 pixels out on a 50-pixel
						// radius gives a speed scale of 0.5.
						hurcUpdate.moveDirection = new Vector3(unitVec.x, 0, unitVec.y);
						hurcUpdate.moveSpeedScale = distance / ctrlCircleRadius;
					}
				}
				if (theTouch.phase == TouchPhase.Ended) {
					imageCtrlHurc.gameObject.SetActive(false);
                    // With auto control on, the last speed is kept after release.
                    if (!isAuto) {
					    hurcUpdate.moveSpeedScale = 0;
                    }
				}
			}
		}
        }
		else if (Input.GetMouseButton(0))
		{
			posTouch = Input.mousePosition;

			if (posTouch.y < ctrlBottomUIHeight) {
				if (posTouch.x < ctrlBottomUIWidth || posTouch.x > Screen.width - ctrlBottomUIWidth) {
					return;
				}
			}

			// The mouse has no Began phase, so the first held frame places the base. Knob and base
			// then coincide, and the speed scale is 0.
			if (!imageCtrlHurc.gameObject.activeSelf) {
				imageCtrlHurc.position = posTouch;
				imageCtrlHurc.GetChild(0).position = posTouch;
				ctrlHurcBasePos = posTouch;
				imageCtrlHurc.gameObject.SetActive(true);
			} else {
				Vector2 outerRectCenter;
				Vector2 vecTo = (ctrlHurcBasePos - posTouch);
				float mag= vecTo.magnitude;
				if (mag > ctrlCircleRadius) {
					outerRectCenter = ctrlHurcBasePos - vecTo / mag * ctrlCircleRadius;
				} else {
					outerRectCenter = posTouch;
				}
				imageCtrlHurc.GetChild(0).position = outerRectCenter;
			}

			Vector3 moveDirection = imageCtrlHurc.GetChild(0).position - imageCtrlHurc.position;
			float distance = moveDirection.magnitude;
			if (Mathf.Approximately(distance, 0)) {
				hurcUpdate.moveSpeedScale = 0;
				return;
			}
			Vector3 unitVec =  moveDirection / distance;
			hurcUpdate.moveDirection = new Vector3(unitVec.x, 0, unitVec.y);
			hurcUpdate.moveSpeedScale = distance / ctrlCircleRadius;
		}
		else
		{
			// With no input at all, the joystick hides and the storm stops, even with auto control
			// on.
			if (imageCtrlHurc.gameObject.activeSelf) {
				imageCtrlHurc.gameObject.SetActive(false);
			}
			hurcUpdate.moveSpeedScale = 0;
		}
	}

	bool IsPointerOverUIObject () {
		// Check mouse
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		// Reports whether any event-system raycaster hits something under the mouse.
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}
}
