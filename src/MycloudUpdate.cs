/*
 * Drives one cloud on the game map. It spawns at a random spot with a random heading, grows from
 * zero to a random size, then drifts with the global wind. While objects tagged TAG_HURC overlap
 * its trigger, it is pulled toward their average position and shrinks; once narrow enough it
 * collapses, destroys itself and decrements MainManager's cloud count. It is parented to the west
 * or east map half by the sign of its local x, wraps at the map edges, and is hidden when far from
 * the local player's object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MycloudUpdate : MonoBehaviour {
    /// <summary>
    /// The prefab's x/z scale ratio, so shrinking keeps the cloud's proportions.
    /// </summary>
    private float scaleRate;

    private bool needDestroy;
    private MainManager mainManager;

    /// <summary>
    /// Overlapping TAG_HURC objects, kept by the trigger callbacks; destroyed entries are purged
    /// every frame.
    /// </summary>
    System.Collections.ArrayList hurcList = new System.Collections.ArrayList();
    private float moveSpeed;

    /// <summary>
    /// Local x at the last reparent; its sign tells which map half currently owns the cloud.
    /// </summary>
    private float initPosX;

    private bool updateFinish;

    private Vector3 randScale;
    private bool cloudReady;

    private bool isFarFromMe;

    void Awake() {
    	GetComponent<Renderer>().sortingLayerName = "Cloud";
    }

	void Start () {
        needDestroy = false;
        updateFinish = false;
        cloudReady = false;
        isFarFromMe = false;

        this.scaleRate = (transform.localScale.x / transform.localScale.z);
        mainManager = Camera.main.GetComponent<MainManager> ();

        moveSpeed = UnityEngine.Random.Range (0.001f, 0.01f);

		Vector3 randomPos = new Vector3(UnityEngine.Random.Range (-MainManager.HalfEarthWidth, MainManager.HalfEarthWidth), 0.2f, UnityEngine.Random.Range (-MainManager.LimitEarthHeight, MainManager.LimitEarthHeight));
		randScale = transform.localScale;
		// This local scaleRate hides the field and sets only the target size; a factor of 4 turns
		// a 1×1×1 prefab into a 4×1×4 target.
		float scaleRate = UnityEngine.Random.Range(2f, 6f);
		randScale.x *= scaleRate;
		randScale.z *= scaleRate;
		initPosX = randomPos.x;

		// worldPositionStays false makes the random position count in the chosen half's local
		// space.
		transform.SetParent(initPosX < 0 ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
		transform.localPosition = randomPos;
		transform.localScale =  Vector3.zero;
		transform.localEulerAngles = new Vector3 (0, UnityEngine.Random.Range (0.0f, 360), 0);
	}
	
	void Update () {
        if (updateFinish) return;

		if (mainManager.mineHurc != null)
		{
			float tmpDist = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
			// The renderer is toggled only when the state changes. Far clouds also skip being
			// pulled toward hurricanes.
			if (tmpDist > MainManager.FAR_FROM_ME_DIST_STUFF) 
			{
				if (isFarFromMe == false)
				{
					GetComponent<Renderer>().enabled = false;
					isFarFromMe = true;
				}
			}
			else
			{
				if (isFarFromMe == true)
				{
					GetComponent<Renderer>().enabled = true;
                    isFarFromMe = false;
				}
			}
		}

        if (!cloudReady)
        {
            // Each frame covers 5·deltaTime of the remaining gap (about 8% at 60 fps); Lerp alone
            // never lands exactly, so V3Equal ends growth. The return skips drift and wrapping
            // while growing.
            transform.localScale = Vector3.Lerp(transform.localScale, randScale, 5.0f * Time.deltaTime);
            if (V3Equal(transform.localScale, randScale))
            {
                cloudReady = true;
            }

            return;
        }
        
        if (needDestroy)
        {
            // Moves the scale vector 0.012 toward zero each frame, regardless of frame rate.
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, 0.012f);
            if (Mathf.Approximately(transform.localScale.x, 0.0f))
            {
            	mainManager.countObjMycloud -- ;
                Destroy(this.gameObject);
                updateFinish = true;
            }
        }
        else if (isFarFromMe == false && hurcList.Count > 0)
        {
            transform.position = Vector3.MoveTowards(transform.position, findCenterPoint(hurcList), 0.01f);

            Vector3 newScale = transform.localScale;
            // The shrink grows with the overlap count, and x is weighted by scaleRate to keep
            // proportions; two overlaps with scaleRate 1 take 0.0064 off both x and z.
            newScale.x -= 0.0032f * hurcList.Count * scaleRate;
            newScale.z -= 0.0032f * hurcList.Count;
            transform.localScale = newScale;
            
            if (GetComponent<Renderer>().bounds.size.x < 1.0f)
            {
                hurcList.Clear();
                needDestroy = true;
            }
        }
        else
        {
            transform.Translate(MainManager.WindyDirection * moveSpeed, Space.World);
        }

        Vector3 lPos = transform.localPosition;
        // Wraps in the current parent's local space: passing the x or z limit jumps the cloud to
        // the opposite edge.
        if (Mathf.Abs(lPos.x) > MainManager.HalfEarthWidth)
        {
            lPos.x = (lPos.x < 0) ? MainManager.HalfEarthWidth : -MainManager.HalfEarthWidth;
            transform.localPosition = lPos;
        }
        if (Mathf.Abs(lPos.z) > MainManager.LimitEarthHeight)
        {
            lPos.z = (lPos.z < 0) ? MainManager.LimitEarthHeight : -MainManager.LimitEarthHeight;
            transform.localPosition = lPos;
        }

        if (hurcList.Count > 0)
        {
            for (int i = 0 ; i < hurcList.Count; i++)
            {
                if ((GameObject)hurcList[i] == null)
                {
                    hurcList.RemoveAt(i);
                    // Steps back after RemoveAt so that the element shifted into this slot is not
                    // skipped.
                    i--;
                }
            }
        }

		// When local x changes sign, the cloud is reparented to the other half; with
		// worldPositionStays false, its local coordinates carry over unchanged.
		if (initPosX < 0)
		{
			if (transform.localPosition.x >= 0) 
			{
				transform.SetParent(mainManager.earthEast.transform, false);
				initPosX = transform.localPosition.x;
			}
		}
		else
		{
			if (transform.localPosition.x < 0) 
			{
				transform.SetParent(mainManager.earthWest.transform, false);
				initPosX = transform.localPosition.x;
			}
		} 
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "TAG_HURC")
        {
            hurcList.Add(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.gameObject.tag == "TAG_HURC")
        {
            hurcList.Remove(other.gameObject);
        }
    }

    /// <summary>
    /// Counts as equal when the squared distance is under 0.001, that is, a distance under about
    /// 0.032.
    /// </summary>
    private bool V3Equal(Vector3 a, Vector3 b){
         return Vector3.SqrMagnitude(a - b) < 0.001f;
    }

    /// <summary>
    /// Averages the positions of the non-null entries, so objects at x 2 and 6 give x 4; with none,
    /// the cloud's own position is returned.
    /// </summary>
    private Vector3 findCenterPoint(System.Collections.ArrayList hurcList)
    {
        if (hurcList.Count == 0) return transform.position;
        else if (hurcList.Count == 1)
        {
            if ((GameObject)hurcList[0] != null)
            {
                return ((GameObject)hurcList[0]).transform.position;
            }
            else
            {
                return transform.position;
            }
        }

        float count = 0;
        Vector3 sumPoint = Vector3.zero;
        for (int i = 0; i < hurcList.Count; i++)
        {
            if ((GameObject)hurcList[i] != null)
            {
                sumPoint += ((GameObject)hurcList[i]).transform.position;
                count++;
            }
        }
        if (count > 0)
        {
            return sumPoint / count;
        }
        else
        {
            return transform.position;
        }
    }
}
