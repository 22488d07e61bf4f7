/*
 * Top-level JSON shape: the array of localization entries.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationData {

	public LocalizationItem[] items;

}
