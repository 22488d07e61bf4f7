/*
 * Drives a rank panel that either shows a short one-line summary ("rank_info") or a table of up to
 * six entries plus the local player's own row ("rank_detail"). switchRank starts a shrink or grow
 * animation, and Update eases the panel's RectTransform toward the target rect each frame. Update
 * also refreshes the text about once per second from MainManager's hurcList, mineHurc and
 * getMineRank. Player storms are coloured from their owner's "myColor" custom property, and robot
 * storms use the robot's own colour and name. When MainManager reports needReConnect, the
 * animation and the refresh both stop.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankUpdate : MonoBehaviour
{
    /// <summary>
    /// needHideList takes precedence in Update, so a grow requested while a shrink is still running
    /// starts only once the shrink has finished.
    /// </summary>
    private bool needHideList, needShowList;
    /// <summary>
    /// Collapsed and expanded sizes and anchored positions share the same x values. The expanded
    /// rect is 128 units taller and sits 64 units lower, so the panel grows downward while its top
    /// edge stays where it was.
    /// </summary>
    private Vector2 hideSize, hidePos, showSize, showPos;
    /// <summary>
    /// Seconds since the last text refresh. It is reset to zero after each refresh.
    /// </summary>
    private float timeCount;
    private MainManager mainManager;

    void Start()
    {
        needHideList = false;
        needShowList = false;
        hideSize = new Vector2(180.0f, 40.0f);
        hidePos = new Vector2(-120.0f, -30.0f);
        showSize = new Vector2(180.0f, 168.0f);
        showPos = new Vector2(-120.0f, -94.0f);
        timeCount = 0.0f;
        mainManager = Camera.main.GetComponent<MainManager>();
    }

    void Update()
    {
        // Returning here also stops timeCount from advancing, so the next refresh comes at least a
        // second after reconnection ends.
        if (mainManager.needReConnect)
        {
            return;
        }

        if (needHideList)
        {
            RectTransform rectList = GetComponent<RectTransform>();
            // Lerping from the current value with t = 5·deltaTime eases the panel in gradually: at
            // 60 fps t is about 0.083, so each frame covers roughly 8% of the remaining distance.
            rectList.sizeDelta = Vector2.Lerp(rectList.sizeDelta, hideSize, 5.0f * Time.deltaTime);
            rectList.anchoredPosition = Vector2.Lerp(rectList.anchoredPosition, hidePos, 5.0f * Time.deltaTime);
            // Exact equality would never be reached by this kind of easing, so the animation
            // counts as finished once both values are within V2Equal's tolerance.
            if (V2Equal(rectList.sizeDelta, hideSize) && V2Equal(rectList.anchoredPosition, hidePos))
            {
                needHideList = false;
            }
        }
        else if (needShowList)
        {
            RectTransform rectList = GetComponent<RectTransform>();
            rectList.sizeDelta = Vector2.Lerp(rectList.sizeDelta, showSize, 5.0f * Time.deltaTime);
            rectList.anchoredPosition = Vector2.Lerp(rectList.anchoredPosition, showPos, 5.0f * Time.deltaTime);
            if (V2Equal(rectList.sizeDelta, showSize) && V2Equal(rectList.anchoredPosition, showPos))
            {
                // On grow, the detail table appears only after the panel has reached full size. On
                // shrink, switchRank swaps the panels at the start instead.
                transform.Find("rank_info").gameObject.SetActive(false);
                transform.Find("rank_detail").gameObject.SetActive(true);
                needShowList = false;
            }
        }

        timeCount += Time.deltaTime;
        // The refresh needs just over one second of accumulated time, so it runs at most about
        // once per second whatever the frame rate.
        if (timeCount > 1.0f)
        {
            // Which panel is active decides what is written: the full table, or a single info
            // line.
            if (transform.Find("rank_detail").gameObject.activeSelf)
            {
                mainManager.sortHurcList();
                PhotonPlayer photonPlayer = mainManager.mineHurc.GetComponent<PhotonView>().owner;
                // The row number is the storm's index in hurcList plus one, read right after
                // sortHurcList, and the table is capped at six rows. A null entry leaves that
                // row's previous contents in place.
                for (int i = 0; i < mainManager.hurcList.Count && i < 6; i++)
                {
                    GameObject objHurc = (GameObject)mainManager.hurcList[i];
                    if (objHurc == null)
                    {
                        continue;
                    }
                    // Storms with a PhotonView are only listed while connected; otherwise the code
                    // falls through to the robot check.
                    if (PhotonNetwork.connected && objHurc.GetComponent<PhotonView>() != null)
                    {
                        photonPlayer = objHurc.GetComponent<PhotonView>().owner;
                        // With no owner the colour comes from the constant 66; otherwise the
                        // owner's "myColor" property, cast to float, is passed. Every text in the
                        // row uses this same colour.
                        Color myColor = ColorHSV.GetRandomColor(
                            (photonPlayer == null) ? 66.0f : (float)photonPlayer.CustomProperties["myColor"],
                            200.0f / 255.0f,
                            220.0f / 255.0f);
                        Transform rankTF = transform.Find("rank_detail/rank_" + (i + 1));
                        HurcUpdate hurcUpdate = objHurc.GetComponent<HurcUpdate>();

                        Image rankBG = rankTF.Find("Image").GetComponent<Image>();
                        Color tmpColor = rankBG.color;
                        // A higher background alpha (0.68 versus 0.24) makes rows whose storm has
                        // isPerfectStorm set stand out.
                        if (hurcUpdate.isPerfectStorm)
                        {
                            tmpColor.a = 0.68f;
                        }
                        else
                        {
                            tmpColor.a = 0.24f;
                        }
                        rankBG.color = tmpColor;

                        Text rankValue = rankTF.Find("Text_rno").GetComponent<Text>();
                        rankValue.text = (i + 1).ToString();
                        rankValue.color = myColor;

                        rankValue = rankTF.Find("Text_rname").GetComponent<Text>();
                        rankValue.text = (photonPlayer == null) ? " " : photonPlayer.NickName;
                        rankValue.color = myColor;

                        rankValue = rankTF.Find("Text_rspeed").GetComponent<Text>();
                        rankValue.text = ((int)hurcUpdate.windSpeed) + " mph";
                        rankValue.color = myColor;

                        rankTF.gameObject.SetActive(true);
                    }
                    else if (objHurc.GetComponent<RobotUpdate>() != null)
                    {
                        RobotUpdate robotUpdate = objHurc.GetComponent<RobotUpdate>();
                        Transform rankTF = transform.Find("rank_detail/rank_" + (i + 1));
                        Image rankBG = rankTF.Find("Image").GetComponent<Image>();
                        Color tmpColor = rankBG.color;
                        tmpColor.a = 0.24f;
                        rankBG.color = tmpColor;
                        Text rankValue = rankTF.Find("Text_rno").GetComponent<Text>();
                        rankValue.text = (i + 1).ToString();
                        rankValue.color = robotUpdate.myColor;
                        rankValue = rankTF.Find("Text_rname").GetComponent<Text>();
                        rankValue.text = robotUpdate.robotName;
                        rankValue.color = robotUpdate.myColor;
                        rankValue = rankTF.Find("Text_rspeed").GetComponent<Text>();
                        rankValue.text = ((int)robotUpdate.windSpeed) + " mph";
                        rankValue.color = robotUpdate.myColor;
                        rankTF.gameObject.SetActive(true);
                    }
                }
                // Rows rank_1 to rank_Count are filled above, so this loop hides rank_(Count+1)
                // through rank_6. For example, with three storms, rows 4 to 6 are hidden; with six
                // or more, the loop does nothing.
                for (int i = mainManager.hurcList.Count + 1; i <= 6; i++)
                {
                    Transform rankTF = transform.Find("rank_detail/rank_" + i);
                    rankTF.gameObject.SetActive(false);
                }

                // The "rank_me" row always describes mineHurc, using the same colour rule and
                // alpha choice as the table rows, with the number taken from getMineRank.
                photonPlayer = mainManager.mineHurc.GetComponent<PhotonView>().owner;
                Color rankMeColor = ColorHSV.GetRandomColor(
                    (photonPlayer == null) ? 66.0f : (float)photonPlayer.CustomProperties["myColor"],
                    200.0f / 255.0f,
                    220.0f / 255.0f);
                Transform rankMeTF = transform.Find("rank_detail/rank_me");
                HurcUpdate mineHurcUpdate = mainManager.mineHurc.GetComponent<HurcUpdate>();

                Image rankMeBG = rankMeTF.Find("Image").GetComponent<Image>();
                Color tmpMeColor = rankMeBG.color;
                if (mineHurcUpdate.isPerfectStorm)
                {
                    tmpMeColor.a = 0.68f;
                }
                else
                {
                    tmpMeColor.a = 0.24f;
                }
                rankMeBG.color = tmpMeColor;
               
                Text rankMeValue = rankMeTF.Find("Text_rno").GetComponent<Text>();
                rankMeValue.text = mainManager.getMineRank().ToString();
                rankMeValue.color = rankMeColor;
                rankMeValue = rankMeTF.Find("Text_rname").GetComponent<Text>();
                rankMeValue.text = (photonPlayer == null) ? " " : photonPlayer.NickName;
                rankMeValue.color = rankMeColor;
                rankMeValue = rankMeTF.Find("Text_rspeed").GetComponent<Text>();
                rankMeValue.text = ((int)mineHurcUpdate.windSpeed) + " mph";
                rankMeValue.color = rankMeColor;
            }
            else if (PhotonNetwork.offlineMode)
            {
                transform.Find("rank_info/Text_info").GetComponent<Text>().text =
                    (MenuNet.GameMode == 2) ? LocalizationManager.instance.GetLocalizedValue("rank_survival") : LocalizationManager.instance.GetLocalizedValue("rank_offline");
            }
            else
            {
                // Online, the info line reads "rank / total", for example "3 / 8" with rank 3
                // among eight storms in hurcList.
                transform.Find("rank_info/Text_info").GetComponent<Text>().text = 
                    mainManager.getMineRank() + " / " + mainManager.hurcList.Count;
            }
            timeCount = 0.0f;
        }
    }

    /// <summary>
    /// Hiding swaps the panels right away and then shrinks. Showing only starts the grow, and
    /// Update swaps the panels once it finishes.
    /// </summary>
    public void switchRank()
    {
        if (transform.Find("rank_detail").gameObject.activeSelf)
        {
            transform.Find("rank_detail").gameObject.SetActive(false);
            transform.Find("rank_info").gameObject.SetActive(true);
            needHideList = true;
        }
        else
        {
            needShowList = true;
        }
    }

    /// <summary>
    /// Compares squared distance, so the threshold of 0.1 means the points are within about 0.316
    /// units of each other.
    /// </summary>
    private bool V2Equal(Vector2 a, Vector2 b)
    {
        return Vector2.SqrMagnitude(a - b) < 0.1f;
    }
}
