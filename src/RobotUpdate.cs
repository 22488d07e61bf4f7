/*
 * Runs a computer-controlled storm that reuses HurcUpdate's fields and growth constants. Start
 * registers it in MainManager.hurcList, creates its on-screen name label, picks a texture, parents
 * it to the west or east earth half and starts a coroutine that changes its heading at random
 * intervals. Each Update hides or shows the storm depending on its distance from the player's
 * storm, then chases or flees that storm when it is in range. Update also wraps and clamps the
 * position, moves the storm, and grows or shrinks it from the clouds, storms and land listed in
 * objList, which the trigger callbacks keep filled. When addWindSpeed drives the wind down to the
 * minimum, playerGameOver hides the storm, and it is destroyed a second later; OnDestroy then
 * removes its label and its hurcList entry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RobotUpdate : HurcUpdate
{
    /// <summary>
    /// True while the player's storm is within robotSensitivity. While it is set, autoMove stops
    /// overriding the heading and the speed scale is not re-rolled.
    /// </summary>
    private bool isHunting;

    public string robotName { get; set; }
    /// <summary>
    /// Detection radius in world units, rolled between 5 and 12 in Awake, within which the robot
    /// reacts to the player's storm.
    /// </summary>
    public float robotSensitivity { get; set; }
    /// <summary>
    /// Upper bound for the speed scale rolled when a chase or flight begins; the lower bound is
    /// 0.2.
    /// </summary>
    public float robotMaxSpeedScale { get; set; }

    void Awake()
    {
        rotateSpeed = HURC_MAX_RSPEED;
        moveSpeed = HURC_MAX_MSPEED;
        moveSpeedScale = 0.0f;
        psuTimestamp = 0.0f;
        lastPsuScaleX = HURC_MIN_SIZE;
        moveDirection = Vector3.zero;
        // Starts just above the minimum wind, up to 0.1 higher, so robots differ slightly from the
        // first frame.
        windSpeed = HURC_WINDS_MIN + Random.Range(0.0f, 0.1f);
        isGameOver = false;
        rotateDirection = Vector3.up;
        hurcProperty = Vector3.zero;
        needSlowdown = false;
        slowdownPos = Vector3.zero;
        netPosition = Vector3.zero;
        netScaleX = 0.0f;
        isFirstNetUpdate = true;
        isHunting = false;
        isFighting = true;
        isFarFromMe = false;
        // Movement and slowdown use this fixed 1/60 s step instead of Time.deltaTime, so a robot
        // moves the same distance per frame whatever the frame rate. Rotation uses Time.deltaTime.
        avgDeltaTime = 1.0f / 60.0f;
        robotName = HurcNameSet.NAMES[Random.Range(0, HurcNameSet.NAMES.Length)];
        if (!PhotonNetwork.offlineMode)
        {
            // Online, the name is wrapped in '#' characters, so robot entries read differently
            // from player nicknames in the label and rank table.
            robotName = "#" + robotName + "#";
        }
        robotSensitivity = Random.Range(5.0f, 12.0f);
        robotMaxSpeedScale = 0.68f;
        // The integer Random.Range excludes its upper bound, so the order falls between 555555 and
        // 666665 and two robots rarely share a draw order.
        GetComponent<Renderer>().sortingOrder = Random.Range(555555, 666666);
        GetComponent<Renderer>().sortingLayerName = "Hurricane";
    }

    void Start()
    {
        mainManager = Camera.main.GetComponent<MainManager>();
        earthWest = GameObject.Find("/earth_west");
        earthEast = GameObject.Find("/earth_east");
        labelName = Instantiate(preLabelName, Vector3.zero, Quaternion.identity).transform;
        labelName.SetParent(GameObject.Find("/MainCanvas/Name_layer").transform, false);
        Vector3 worldPos = transform.position;
        worldPos.z += 0.56f;
        Vector2 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        labelName.position = screenPos;

        myColor = ColorHSV.GetRandomColor(Random.Range(0.0f, 359.0f), 200.0f / 255.0f, 220.0f / 255.0f);
        labelName.GetComponent<Text>().color = myColor;
        labelName.GetComponent<Text>().text = robotName;
        mainManager.hurcList.Add(this.gameObject);
        wavePS = transform.GetChild(0).GetComponent<ParticleSystem>();
        // The integer range 2 to 7 excludes 7, so the texture loaded below is one of "hur_2" to
        // "hur_6".
        hurcNO = Random.Range(2, 7);
        GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", Resources.Load<Texture>("hur_" + hurcNO));
        // A storm flagged as northern gets its texture mirrored vertically and spins in the
        // opposite direction.
        if (isInitNorth)
        {
            GetComponent<MeshRenderer>().materials[0].SetTextureScale("_MainTex", new Vector2(1.0f, -1.0f));
            rotateDirection = Vector3.down;
        }
        else
        {
            GetComponent<MeshRenderer>().materials[0].SetTextureScale("_MainTex", new Vector2(1.0f, 1.0f));
            rotateDirection = Vector3.up;
        }
        initPosX = transform.position.x;
        // initPosX records which earth half is the parent: negative x means west. Passing false
        // keeps the local position values unchanged under the new parent.
        transform.SetParent(initPosX < 0 ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
        ParticleSystem.EmissionModule em = wavePS.emission;
        em.enabled = true;
        moveDirection = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
        moveSpeedScale = Random.Range(0.0f, 1.0f);
        // autoMove runs for the object's lifetime. Stopping its loop depends on the object being
        // destroyed.
        StartCoroutine(autoMove());
    }

    IEnumerator autoMove()
    {
        while (true)
        {
            // Waits 5 to 20 s between changes. If the robot is hunting when the wait ends, that
            // change is skipped and a new wait begins.
            yield return new WaitForSeconds(Random.Range(5.0f, 20.0f));
            if (isHunting)
            {
                continue;
            }
            // The heading components are each rolled in -1 to 1 and not normalized, so the
            // heading's length also scales the distance covered per frame.
            moveDirection = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
            moveSpeedScale = Random.Range(0.0f, 1.0f);
        }
    }

    void Update()
    {
        if (isGameOver)
        {
            return;
        }
        if (mainManager.mineHurc != null)
        {
            float diff = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);

            // The flag makes the hide and show happen once per crossing of the distance limit, not
            // every frame.
            if (diff > MainManager.FAR_FROM_ME_DIST_HURC)
            {
                if (!isFarFromMe)
                {
                    GetComponent<Renderer>().enabled = false;
                    transform.GetChild(0).gameObject.SetActive(false);
                    labelName.gameObject.SetActive(false);
                    isFarFromMe = true;
                }
            }
            else
            {
                if (isFarFromMe)
                {
                    GetComponent<Renderer>().enabled = true;
                    transform.GetChild(0).gameObject.SetActive(true);
                    Vector3 worldPos = transform.position;
                    worldPos.z += 0.56f;
                    Vector2 screenPos = Camera.main.WorldToScreenPoint(worldPos);
                    // The label is moved to the current screen position before it is re-enabled,
                    // so it does not appear at the spot where it was hidden.
                    labelName.position = screenPos;
                    labelName.gameObject.SetActive(true);
                    isFarFromMe = false;
                }
            }

            // While the player's storm has isSkillHide set, robots stop reacting to it, even
            // inside their sensitivity radius.
            if (mainManager.mineHurc.GetComponent<HurcUpdate>().isSkillHide)
            {
                isHunting = false;
            }
            else
            {
                if (diff < robotSensitivity)
                {
                    // Inside 1.6 units the heading is not recomputed, so the robot keeps the last
                    // chase or flee direction while still counting as hunting.
                    if (diff > 1.6f)
                    {
                        Vector3 vdiff = mainManager.mineHurc.transform.position - transform.position;
                        float length = vdiff.magnitude;
                        // A robot with stronger wind heads straight at the player's storm and
                        // otherwise moves directly away; equal wind counts as weaker. Dividing by
                        // the length gives a unit heading.
                        if (windSpeed > mainManager.mineHurc.GetComponent<HurcUpdate>().windSpeed)
                        {
                            moveDirection = vdiff / length;
                        }
                        else
                        {
                            moveDirection = vdiff / length * -1.0f;
                        }
                        // The speed scale is rolled only on the frame hunting starts and then kept
                        // for the rest of the chase.
                        if (!isHunting)
                        {
                            moveSpeedScale = Random.Range(0.2f, robotMaxSpeedScale);
                        }
                    }
                    isHunting = true;
                }
                else
                {
                    isHunting = false;
                }
            }
        }
        else
        {
            isHunting = false;
        }
        
        Vector3 localPos = transform.localPosition;
        if (Mathf.Abs(localPos.x) > MainManager.HalfEarthWidth)
        {
            // Wraps x across the map edge by the amount it overshot. For example, with a half
            // width of 10, x = 10.3 becomes -9.7 and x = -10.3 becomes 9.7.
            localPos.x = localPos.x < 0 ? (MainManager.HalfEarthWidth - (Mathf.Abs(localPos.x) - MainManager.HalfEarthWidth)) :
                (-MainManager.HalfEarthWidth + (Mathf.Abs(localPos.x) - MainManager.HalfEarthWidth));
            transform.localPosition = localPos;
        }

        if (Mathf.Abs(localPos.z) > MainManager.LimitEarthHeight)
        {
            // z is clamped at the limit and does not wrap, so the storm stops at the top and
            // bottom edges.
            localPos.z = localPos.z < 0 ? -MainManager.LimitEarthHeight : MainManager.LimitEarthHeight;
            transform.localPosition = localPos;
        }

        // When the local x crosses zero, the storm is reparented to the other earth half, and
        // initPosX takes the new sign so the swap happens once per crossing.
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
        if (moveSpeedScale > 0.0f)
        {
            transform.Translate(moveDirection * moveSpeedScale * moveSpeed * avgDeltaTime, Space.World);
            // slowdownPos is a point ahead of the storm by the heading times the speed scale, used
            // for the glide below. A target beyond the horizontal edge disables the glide.
            slowdownPos = transform.localPosition + moveDirection * (1.0f * moveSpeedScale);
            if (Mathf.Abs(slowdownPos.x) <= MainManager.HalfEarthWidth)
            {
                needSlowdown = true;
            }
            else
            {
                needSlowdown = false;
            }
        }
        else if (needSlowdown)
        {
            // This glide runs only while the speed scale is zero and eases the storm toward
            // slowdownPos until V3Equal reports arrival.
            transform.localPosition = Vector3.Lerp(transform.localPosition, slowdownPos, moveSpeed * avgDeltaTime);
            if (V3Equal(transform.localPosition, slowdownPos))
            {
                needSlowdown = false;
            }
        }
        // Growth is recomputed every frame from everything currently overlapping, and the summed
        // change is applied once through addWindSpeed.
        if (objList.Count > 0)
        {
            float addSpeed = 0.0f;
            bool firstLandFlag = true;
            for (int i = 0; i < objList.Count; i++)
            {
                GameObject objCollider = (GameObject)objList[i];
                if (objCollider != null)
                {
                    if (objCollider.tag == "TAG_CLOUD")
                    {
                        addSpeed += HURC_GROWTH_CLOUD_OVER;
                    }
                    else if (objCollider.tag == "TAG_HURC")
                    {
                        HurcUpdate otherUpdate = objCollider.GetComponent<HurcUpdate>();
                        // A storm at or below the minimum wind no longer counts. It is dropped
                        // from the list, and the index is stepped back so the next entry is not
                        // skipped.
                        if (otherUpdate.windSpeed > HURC_WINDS_GONE)
                        {
                            if (windSpeed > otherUpdate.windSpeed)
                            {
                                float pvp = hurcProperty.y * hurcProperty.z;
                                float pvpE = otherUpdate.hurcProperty.y * otherUpdate.hurcProperty.z;
                                if (pvp > pvpE)
                                {
                                    // Absorbing a weaker storm: gain is 0.1 times max(other wind /
                                    // 100, 1), scaled up by the product gap. E.g. other at 150,
                                    // pvp - pvpE = 1: 0.1 * 1.5 * 2 = 0.3.
                                    addSpeed += 0.1f * Mathf.Max((otherUpdate.windSpeed / 100.0f), 1.0f) * (pvp - pvpE + 1.0f);
                                }
                                else
                                {
                                    // If the weaker storm has the larger property product, the
                                    // gain is divided by the gap instead. E.g. other at 150 with a
                                    // gap of 1: 0.1 × 1.5 / 2 = 0.075.
                                    addSpeed += 0.1f * Mathf.Max((otherUpdate.windSpeed / 100.0f), 1.0f) / (pvpE - pvp + 1.0f);
                                }
                            }
                            else if (windSpeed < otherUpdate.windSpeed)
                            {
                                float pvp = hurcProperty.y * hurcProperty.z;
                                float pvpE = otherUpdate.hurcProperty.y * otherUpdate.hurcProperty.z;
                                if (pvp < pvpE)
                                {
                                    // A weaker robot loses wind scaled by its own wind, not the
                                    // other's. E.g. own wind 80 gives max(0.8, 1) = 1, and a
                                    // product gap of 1 gives -0.1 × 1 × 2 = -0.2.
                                    addSpeed -= 0.1f * Mathf.Max((windSpeed / 100.0f), 1.0f) * (pvpE - pvp + 1.0f);
                                }
                                else
                                {
                                    // When the robot has the larger product, the loss is divided
                                    // by the gap plus one, so a product lead softens the loss.
                                    addSpeed -= 0.1f * Mathf.Max((windSpeed / 100.0f), 1.0f) / (pvp - pvpE + 1.0f);
                                }
                            }
                        }
                        else
                        {
                            objList.RemoveAt(i);
                            // Stepping the index back after RemoveAt keeps the entry that moved
                            // into this slot from being skipped.
                            i--;
                        }
                    }
                    else if (objCollider.tag == "TAG_LAND" && firstLandFlag)
                    {
                        addSpeed -= HURC_GROWTH_LAND / 2.0f;
                        firstLandFlag = false;
                    }
                }
                else
                {
                    objList.RemoveAt(i);
                    i--;
                }
            }
            addWindSpeed(addSpeed);
        }

        // Rotation, wave-effect updates and label tracking all stop while the storm is hidden for
        // being far from the player.
        if (!isFarFromMe)
        {
            transform.Rotate(rotateDirection * rotateSpeed * Time.deltaTime);

            psuTimestamp += Time.deltaTime;
            if (psuTimestamp > 2.0f)
            {
                // The particle settings are recomputed at most every 2 s and only after the scale
                // has changed. The timer keeps running until a change occurs.
                if (lastPsuScaleX != transform.localScale.x)
                {
                    if (windSpeed <= HURC_WINDS_OVER)
                    {
                        // psuBase runs 0 to 1 across the minimum-to-over size range, so psuRate
                        // runs 1 to 3; above the over threshold psuRate continues from 3 to 5,
                        // keeping the wave effect continuous where the ranges meet.
                        float psuBase = (transform.localScale.x - HURC_MIN_SIZE) / (HURC_OVER_SIZE - HURC_MIN_SIZE);
                        float psuRate = 1.0f + 2.0f * psuBase;
                        ParticleSystem ps = wavePS;
                        ParticleSystem.MainModule main = ps.main;
                        main.startSpeed = 0.4f * psuRate;
                        ParticleSystem.MinMaxCurve size = main.startSize;
                        size.constantMin = 3.0f * psuRate;
                        size.constantMax = 4.0f * psuRate;
                        main.startSize = size;
                        main.maxParticles = (int)(20.0f * psuRate);
                        ParticleSystem.EmissionModule em = ps.emission;
                        em.rateOverTime = 12.0f * psuRate;
                        ParticleSystem.ShapeModule sm = ps.shape;
                        sm.radius = 0.4f * psuRate;
                    }
                    else
                    {
                        float psuBase = (transform.localScale.x - HURC_OVER_SIZE) / (HURC_MAX_SIZE - HURC_OVER_SIZE);
                        float psuRate = 3.0f + 2.0f * psuBase;
                        ParticleSystem ps = wavePS;
                        ParticleSystem.MainModule main = ps.main;
                        main.startSpeed = 0.4f * psuRate;
                        ParticleSystem.MinMaxCurve size = main.startSize;
                        size.constantMin = 3.0f * psuRate;
                        size.constantMax = 4.0f * psuRate;
                        main.startSize = size;
                        // Fixed at 60, which equals 20 × 3, the value the lower range reaches at
                        // its top end.
                        main.maxParticles = 60;
                        ParticleSystem.EmissionModule em = ps.emission;
                        em.rateOverTime = 12.0f * psuRate;
                        ParticleSystem.ShapeModule sm = ps.shape;
                        sm.radius = 0.4f * psuRate;
                    }
                    lastPsuScaleX = transform.localScale.x;
                    psuTimestamp = 0.0f;
                }
            }

            Vector3 worldPos = transform.position;
            worldPos.z += 0.56f;
            Vector2 screenPos = Camera.main.WorldToScreenPoint(worldPos);
            labelName.position = screenPos;
        }
    }

    void OnDestroy()
    {
        if (labelName && labelName.gameObject != null)
        {
            Destroy(labelName.gameObject);
        }
        if (mainManager != null)
        {
            mainManager.hurcList.Remove(this.gameObject);
        }
    }

    /// <summary>
    /// Hides the base method. The wind is clamped between HURC_WINDS_GONE and HURC_WINDS_MAX, and
    /// then the scale and speeds are adjusted by the same fraction of their range that value is of
    /// the wind band.
    /// </summary>
    public new void addWindSpeed(float value)
    {
        windSpeed = Mathf.Min((windSpeed + value), HURC_WINDS_MAX);
        windSpeed = Mathf.Max(windSpeed, HURC_WINDS_GONE);
        if (windSpeed >= HURC_WINDS_MAX)
        {
            // Reaching the cap returns before any rescaling, so the step that hits the maximum
            // leaves size and speeds unchanged.
            return;
        }
        if (windSpeed <= HURC_WINDS_GONE)
        {
            playerGameOver();
            return;
        }
        // The band is chosen from the wind after the increment, so a step that crosses
        // HURC_WINDS_OVER is scaled entirely at the upper band's rates. E.g. a value one tenth of
        // the lower band's width grows the scale by one tenth of (OVER_SIZE − MIN_SIZE).
        if (windSpeed <= HURC_WINDS_OVER)
        {
            float delta = value / (HURC_WINDS_OVER - HURC_WINDS_MIN);
            float newScale = delta * (HURC_OVER_SIZE - HURC_MIN_SIZE) + transform.localScale.x;
            transform.localScale = new Vector3(newScale, 1.0f, newScale);
            rotateSpeed -= delta * (HURC_MAX_RSPEED - HURC_OVER_RSPEED);
            moveSpeed -= delta * (HURC_MAX_MSPEED - HURC_OVER_MSPEED);
        }
        else
        {
            float delta = value / (HURC_WINDS_MAX - HURC_WINDS_OVER);
            float newScale = delta * (HURC_MAX_SIZE - HURC_OVER_SIZE) + transform.localScale.x;
            transform.localScale = new Vector3(newScale, 1.0f, newScale);
            rotateSpeed -= delta * (HURC_OVER_RSPEED - HURC_MIN_RSPEED);
            moveSpeed -= delta * (HURC_OVER_MSPEED - HURC_MIN_MSPEED);
        }
    }

    /// <summary>
    /// isGameOver stops Update right away. The particle system on the second child plays while the
    /// storm's mesh and waves are hidden.
    /// </summary>
    private void playerGameOver()
    {
        isGameOver = true;
        GetComponent<MeshRenderer>().enabled = false;
        ParticleSystem.EmissionModule em = wavePS.emission;
        em.enabled = false;
        transform.GetChild(1).GetComponent<ParticleSystem>().Play();
        StartCoroutine(needDisconnect());
    }

    /// <summary>
    /// The one-second delay lets that effect play before the object is destroyed. The robot count
    /// is decremented here, before OnDestroy removes the hurcList entry.
    /// </summary>
    private IEnumerator needDisconnect()
    {
        yield return new WaitForSeconds(1.0f);
        mainManager.countObjRobot--;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Sets size and speeds absolutely from the wind instead of adjusting them. E.g. a wind halfway
    /// between MIN and OVER gives delta 0.5 and a scale midway between MIN_SIZE and OVER_SIZE.
    /// </summary>
    public void setWindSpeed(float winds)
    {
        windSpeed = Mathf.Min(winds, HURC_WINDS_MAX);

        if (windSpeed <= HURC_WINDS_OVER)
        {
            float delta = (windSpeed - HURC_WINDS_MIN) / (HURC_WINDS_OVER - HURC_WINDS_MIN);
            netScaleX = delta * (HURC_OVER_SIZE - HURC_MIN_SIZE) + HURC_MIN_SIZE;
            transform.localScale = new Vector3(netScaleX, 1.0f, netScaleX);
            rotateSpeed = HURC_MAX_RSPEED - delta * (HURC_MAX_RSPEED - HURC_OVER_RSPEED);
            moveSpeed = HURC_MAX_MSPEED - delta * (HURC_MAX_MSPEED - HURC_OVER_MSPEED);
        }
        else
        {
            float delta = (windSpeed - HURC_WINDS_OVER) / (HURC_WINDS_MAX - HURC_WINDS_OVER);
            netScaleX = delta * (HURC_MAX_SIZE - HURC_OVER_SIZE) + HURC_OVER_SIZE;
            transform.localScale = new Vector3(netScaleX, 1.0f, netScaleX);
            rotateSpeed = HURC_OVER_RSPEED - delta * (HURC_OVER_RSPEED - HURC_MIN_RSPEED);
            moveSpeed = HURC_OVER_MSPEED - delta * (HURC_OVER_MSPEED - HURC_MIN_MSPEED);
        }
    }

    /// <summary>
    /// objList may hold the same object more than once if entered repeatedly, and OnTriggerExit
    /// removes one occurrence per exit.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "TAG_CLOUD" || other.gameObject.tag == "TAG_HURC" || other.gameObject.tag == "TAG_LAND")
        {
            objList.Add(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "TAG_CLOUD" || other.gameObject.tag == "TAG_HURC" || other.gameObject.tag == "TAG_LAND")
        {
            objList.Remove(other.gameObject);
        }
    }

    void OnTriggerStay(Collider other)
    {
        
    }
}
