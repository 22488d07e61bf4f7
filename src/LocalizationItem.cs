/*
 * One JSON entry pairing a lookup key with its text.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationItem {

	public string key;
	public string value;

}
