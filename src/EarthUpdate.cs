/*
 * Moves this object's renderer onto the "Earth" sorting layer once at start.
 */
using UnityEngine;

public class EarthUpdate : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GetComponent<Renderer>().sortingLayerName = "Earth";
    }

    // Update is called once per frame
    void Update()
    {

    }
}
