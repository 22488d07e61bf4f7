/*
 * Button handlers that play a tap sound and forward to MainManager, CameraFollow, RankUpdate or
 * AdManager. The rank and skill actions do nothing while MainManager.needReConnect is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//Handles the respawn and exit button for the game over menu
public class MainButtonClick: MonoBehaviour {

	private bool isReconnecting = false;

	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void exitGame () {
		AudioFX.Instance.buttonTap ();
		MainManager mainM = Camera.main.GetComponent<MainManager> ();
		// With a reconnect pending, go straight to the title scene. Otherwise, report scores when
		// online and disconnect, and this branch loads no scene itself.
		if (mainM.needReConnect) {
			SceneManager.LoadScene("game_title", LoadSceneMode.Single);
		} else {
			if (PhotonNetwork.connected) {
				//save our records if not in offline mode
				if (!PhotonNetwork.offlineMode) {
					MenuButtonClick.reportScores (mainM.RoundWinds);
				}
				PhotonNetwork.Disconnect ();
			}
		}
	}

	public void switchRank() {
		if (Camera.main.GetComponent<MainManager>().needReConnect) {
			return;
		}
		AudioFX.Instance.buttonTap ();
		// The button is found by its full scene path. If it is missing, the tap sound still plays
		// but no switch happens.
		GameObject btRank = GameObject.Find ("/MainCanvas/Button_rank");
		if (btRank != null) {
			btRank.GetComponent<RankUpdate> ().switchRank ();
		}
	}

	public void skillHide() {
		if (Camera.main.GetComponent<MainManager>().needReConnect) {
			return;
		}
		Camera.main.GetComponent<CameraFollow> ().MyHurc.GetComponent<HurcUpdate>().skillHide();
	}

	public void skillSprint() {
		if (Camera.main.GetComponent<MainManager>().needReConnect) {
			return;
		}
		Camera.main.GetComponent<CameraFollow> ().MyHurc.GetComponent<HurcUpdate>().skillSprint();
	}

	public void continueGameOver() {
		// Prevents repeated taps from starting several reconnects. The flag is never cleared here.
		if (!isReconnecting) {
			AudioFX.Instance.buttonTap ();
			PhotonNetwork.offlineMode = false;
			Camera.main.GetComponent<MainManager> ().reConnect ();
			isReconnecting = true;
		}
	}

	public void exitGameOver() {
		AudioFX.Instance.buttonTap ();
		SceneManager.LoadScene("game_title", LoadSceneMode.Single);
	}

	public void showAdReward() {
		AudioFX.Instance.buttonTap ();
		AdManager.Instance.showAdVungle ();
	}
}
