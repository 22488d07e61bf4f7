/*
 * Runs one breakable map object in a networked room. When it spawns, it reads a type number and a
 * size from its instantiation data. From those it picks a texture, a stretch and a crash color,
 * and it parents itself to the west or east earth by its x position. While objects tagged TAG_HURC
 * overlap it, the master client drains its life every frame. At zero the master sends sendDestroy
 * to all clients, which play crash particles and award score once. Two seconds later the master
 * destroys the object over the network. The updateFinish flag stops all further work once
 * destruction starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StuffUpdate : Photon.PunBehaviour {
	/// <summary>
	/// Type number from instantiation index 0; it picks the Resources texture stuff/stuff_&lt;n&gt;
	/// and the switch case in OnPhotonInstantiate.
	/// </summary>
	private int stuffNO;
	private MainManager mainManager;
	/// <summary>
	/// Life starts at 100 and is multiplied by randScale on instantiation, so a size of 1.5 gives
	/// 150 life. initPosX is read only in Start to choose the parent.
	/// </summary>
	private float stuffLife = 100f,
	initPosX,
	randScale = 1f,
	scaleRate = 1f;
	/// <summary>
	/// Once set, Update and both trigger handlers do nothing, so life is not drained again and the
	/// RPC is not resent.
	/// </summary>
	public bool updateFinish;
	/// <summary>
	/// Overlapping storm GameObjects, held untyped and cast back on read. ArrayList.Add keeps
	/// duplicates, and OnTriggerExit's Remove takes out only one occurrence.
	/// </summary>
	private ArrayList hurcList = new ArrayList ();
	/// <summary>
	/// Gray until OnPhotonInstantiate picks a per-type color; it tints both the crash particles and
	/// the score label.
	/// </summary>
	private Color crashColor;

	void Awake(){
		GetComponent<Renderer> ().sortingLayerName = "Stuff";
		crashColor = Color.gray;
	}

	// Use this for initialization
	void Start () {
		updateFinish = false;
		// Requires MainManager on the main camera; parenting, counting and scoring all go through
		// it.
		mainManager = Camera.main.GetComponent<MainManager> ();

		initPosX = transform.position.x;
		// Negative x goes under earthWest, and x of 0 or more goes under earthEast. Because
		// worldPositionStays is false, the current position is reused as a local offset under the
		// new parent.
		transform.SetParent (initPosX < 0 ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);


		// Undone in OnDestroy, which checks mainManager because Start may never have run.
		mainManager.countObjStuff += 1;
	}

	// Update is called once per frame
	void Update () {


		if (updateFinish)
			return;

		// Only the master tracks life and decides destruction; other clients just react to the
		// RPC.
		if (PhotonNetwork.isMasterClient) {
			if (stuffLife <= 0) {
				photonView.RPC ("sendDestroy", PhotonTargets.All);
				// Set right after sending so later frames cannot send the RPC a second time.
				updateFinish = true;				
				return;
			}
			if (hurcList.Count > 0){
				// Each overlapping storm removes windSpeed/300 per frame. A windSpeed of 150 takes
				// 0.5 per frame, so 100 life lasts 200 frames under one such storm.
				for (int i = 0; i < hurcList.Count;  i++) {
					if ((GameObject)hurcList [i] != null) {
						HurcUpdate hUp = ((GameObject)hurcList [i]).GetComponent<HurcUpdate> ();
						stuffLife -= hUp.windSpeed / 300f;
					} else {
						// A destroyed storm compares equal to null. It is removed, and i is
						// stepped back so the entry that shifts into slot i is not skipped.
						hurcList.RemoveAt (i);
						--i;
					}
				}
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!updateFinish && other.gameObject.tag == "TAG_HURC") {
			hurcList.Add (other.gameObject);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (!updateFinish && other.gameObject.tag == "TAG_HURC") {
			hurcList.Remove (other.gameObject);
		}

	}

	/// <summary>
	/// Runs on every client, including the master that sent it.
	/// </summary>
	[PunRPC]
	void sendDestroy(){
		

		// Also stops Update and trigger tracking on clients that are not the master.
		updateFinish = true;		

		ParticleSystemRenderer pRender = this.GetComponentInChildren<ParticleSystemRenderer> ();

		pRender.material.color = crashColor;
		
		this.GetComponentInChildren<ParticleSystem>().Play();
		// Only the mesh is hidden; the object stays alive two more seconds while the particles
		// play.
		this.GetComponentInChildren<MeshRenderer> ().enabled = false;

		if (hurcList.Count > 0) {

			// After sorting with MainManager's comparer, only entry 0 can earn points; if that
			// entry is a destroyed storm, nobody scores.
			hurcList.Sort (new MainManager.hurcComparerClass());
					
			if ((GameObject)hurcList [0] != null) {
				PhotonView winner = ((GameObject)hurcList [0]).GetComponent<PhotonView> ();
				// Every client reaches this point, but only the client owning the winning storm's
				// PhotonView plays a sound and scores, so the points are added once.
				if (winner != null && winner.isMine) {
					// Integer Random.Range excludes its upper bound, so this yields 0 or 1 and
					// each sound has equal odds.
					if (Random.Range (0, 2) == 0)
						AudioFX.Instance.stuffBroken ();
					else
						AudioFX.Instance.stuffBrokenB ();

					// Score scales with size and is truncated: randScale 1.5 gives 180, and 1.26
					// gives 151.2, which becomes 151.
					int scorePlus = (int)(120f * randScale);					

					mainManager.addScore (scorePlus);

					// Plain Instantiate, so the label exists only on the scoring client.
					Transform t = Instantiate (mainManager.preLabelScore, transform.position, Quaternion.identity).transform;
					t.GetComponent<Text> ().text = "+" + scorePlus;
					t.GetComponent<LabelScoreUpdate> ().TextColor = crashColor;
				}
			}
		}


		// Started on every client, but only the master's coroutine destroys the object, which
		// removes it everywhere.
		StartCoroutine (needDestroy());
	}

	IEnumerator needDestroy(){
		yield return new WaitForSeconds (2f);
		if (PhotonNetwork.isMasterClient)
			PhotonNetwork.Destroy (gameObject);
	}

	void OnDestroy (){
		// mainManager is null when Start never ran, and then nothing was counted.
		if (mainManager != null)
			mainManager.countObjStuff -= 1;
	}


	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// instantiationData index 0 must box an int and index 1 a float, or these casts throw.
		stuffNO = (int)photonView.instantiationData [0];
		randScale = (float)photonView.instantiationData [1];
		GetComponent<MeshRenderer> ().materials[0].SetTexture ("_MainTex", Resources.Load<Texture> ("stuff/stuff_" + stuffNO));
		// Scaled here so larger objects take longer to break.
		stuffLife *= randScale;

		// Each type number sets a z stretch and a crash color. Numbers with no case, such as 31 to
		// 99, fall back to the same values as type 1.
		switch (stuffNO) {
		case 1: scaleRate = 1f; 		crashColor = ColorHSV.GetRandomColor (205, .19f, .87f); 	break;
		case 2: scaleRate = 0.812f; 	crashColor = ColorHSV.GetRandomColor (93, .65f, .8f); 		break;
		case 3: scaleRate = 0.867f; 	crashColor = ColorHSV.GetRandomColor (120, .1f, .66f); 		break;
		case 4: scaleRate = 0.984f; 	crashColor = ColorHSV.GetRandomColor (200, .8f, .78f); 		break;
		case 5: scaleRate = 0.867f; 	crashColor = ColorHSV.GetRandomColor (300, 0f, .82f); 		break;
		case 6: scaleRate = 0.961f; 	crashColor = ColorHSV.GetRandomColor (35, .98f, .89f); 		break;
		case 7: scaleRate = 0.828f; 	crashColor = ColorHSV.GetRandomColor (198, .8f, .98f); 		break;
		case 8: scaleRate = 0.976f; 	crashColor = ColorHSV.GetRandomColor (36, .8f, .95f); 		break;
		case 9: scaleRate = 0.703f;	 	crashColor = ColorHSV.GetRandomColor (300, .1f, .35f); 		break;
		case 10: scaleRate = 0.914f; 	crashColor = ColorHSV.GetRandomColor (330, .2f, .75f); 		break;
		case 11: scaleRate = 1f; 		crashColor = ColorHSV.GetRandomColor (29, .13f, .76f); 		break;
		case 12: scaleRate = 0.625f; 	crashColor = ColorHSV.GetRandomColor (217, .72f, .89f); 	break;
		case 13: scaleRate = 0.414f; 	crashColor = ColorHSV.GetRandomColor (207, 1f, .84f); 		break;
		case 14: scaleRate = 0.406f; 	crashColor = ColorHSV.GetRandomColor (358, .71f, .94f); 	break;
		case 15: scaleRate = 0.656f; 	crashColor = ColorHSV.GetRandomColor (357, 1f, .69f); 		break;
		case 16: scaleRate = 0.617f; 	crashColor = ColorHSV.GetRandomColor (40, .95f, .97f); 		break;
		case 17: scaleRate = 1.308f; 	crashColor = ColorHSV.GetRandomColor (23, .37f, .95f); 		break;
		case 18: scaleRate = 1.139f; 	crashColor = ColorHSV.GetRandomColor (24, .53f, .66f); 		break;
		case 19: scaleRate = 1.411f; 	crashColor = ColorHSV.GetRandomColor (201, .14f, .88f); 	break;
		case 20: scaleRate = 1.358f; 	crashColor = ColorHSV.GetRandomColor (212, .1f, .61f); 		break;
		case 21: scaleRate = 1.217f; 	crashColor = ColorHSV.GetRandomColor (33, .16f, .49f); 		break;
		case 22: scaleRate = 1.25f; 	crashColor = ColorHSV.GetRandomColor (38, .24f, .84f); 		break;
		case 23: scaleRate = 1f; 		crashColor = ColorHSV.GetRandomColor (45, .6f, .56f); 		break;
		case 24: scaleRate = 0.844f; 	crashColor = ColorHSV.GetRandomColor (11, .98f, .91f); 		break;
		case 25: scaleRate = 1f; 		crashColor = ColorHSV.GetRandomColor (41, .55f, .84f); 		break;
		case 26: scaleRate = 0.831f; 	crashColor = ColorHSV.GetRandomColor (191, .4f, 1f); 		break;
		case 27: scaleRate = 0.846f; 	crashColor = ColorHSV.GetRandomColor (24, .89f, 1f); 		break;
		case 28: scaleRate = 0.844f; 	crashColor = ColorHSV.GetRandomColor (198, .51f, .72f); 	break;
		case 29: scaleRate = 0.844f; 	crashColor = ColorHSV.GetRandomColor (173, .7f, .91f); 		break;
		case 30: scaleRate = 1.243f; 	crashColor = ColorHSV.GetRandomColor (95, .81f, .84f); 		break;
		case 100: scaleRate = 1.046f; 	crashColor = ColorHSV.GetRandomColor (19, .79f, .92f); 		break;
		case 101: scaleRate = 0.391f; 	crashColor = ColorHSV.GetRandomColor (292, 0f, .91f); 		break;
		case 102: scaleRate = 1.409f; 	crashColor = ColorHSV.GetRandomColor (216, .3f, .74f); 		break;
		case 103: scaleRate = 1.333f; 	crashColor = ColorHSV.GetRandomColor (356, .9f, .66f); 		break;
		case 104: scaleRate = 1.221f; 	crashColor = ColorHSV.GetRandomColor (358, .73f, .82f); 	break;
		case 105: scaleRate = 0.508f; 	crashColor = ColorHSV.GetRandomColor (292, 0f, .91f); 		break;
		case 106: scaleRate = 1f; 		crashColor = ColorHSV.GetRandomColor (35, .47f, .64f); 		break;
		case 107: scaleRate = 1f; 		crashColor = ColorHSV.GetRandomColor (292, 0f, .91f); 		break;
		case 108: scaleRate = 0.749f; 	crashColor = ColorHSV.GetRandomColor (32, .98f, .97f); 		break;
		case 109: scaleRate = 0.664f; 	crashColor = ColorHSV.GetRandomColor (292, 0f, .91f); 		break;
		case 110: scaleRate = 0.68f; 	crashColor = ColorHSV.GetRandomColor (292, 0f, .91f); 		break;
		case 111: scaleRate = 0.484f; 	crashColor = ColorHSV.GetRandomColor (292, 0f, .91f); 		break;
		default: 	scaleRate = 1f;		crashColor = ColorHSV.GetRandomColor(205, .19f, .87f);	break;
		}

		// x and z follow randScale and y stays 0.2, with z further multiplied by scaleRate. For
		// example, randScale 2 on type 13 gives (2, 0.2, 0.828).
		transform.localScale = new Vector3 (randScale, 0.2f, randScale * scaleRate);
	}
}
