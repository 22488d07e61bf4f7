/*
 * Keeps one instance alive across scenes, loads a JSON file from streaming assets into a
 * key-to-text dictionary and answers lookups. Unknown keys return a placeholder string. The
 * dictionary is null until LoadLocalizedText runs, so lookups must wait until GetIsReady returns
 * true.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class LocalizationManager : MonoBehaviour
{

	public static LocalizationManager instance;
	private Dictionary<string, string> localizedText;
	private bool isReady = false;

	private string missingTextString = "MISSTEXT";

	void Awake()
	{
		
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy (gameObject);
		}

		DontDestroyOnLoad (gameObject);
	}

	public void LoadLocalizedText(string fileName)
	{
		localizedText = new Dictionary<string, string>();
		string filePath = Path.Combine(Application.streamingAssetsPath, fileName);
		string dataAsJson;

		//read data from file in Android
		if (Application.platform == RuntimePlatform.Android)
		{

			WWW reader = new WWW(filePath);
			// On Android, streaming assets are read through WWW rather than File, and this loop
			// blocks until the read finishes.
			while (!reader.isDone) { }

			dataAsJson = reader.text;
		} else {
			dataAsJson = File.ReadAllText (filePath);
		}

		LocalizationData loadedData = JsonUtility.FromJson<LocalizationData> (dataAsJson);

		for (int i = 0; i < loadedData.items.Length; i++) {
			// Dictionary.Add throws if a key appears twice in the file.
			localizedText.Add (loadedData.items [i].key, loadedData.items [i].value);
		}
		isReady = true;
	}

	public string GetLocalizedValue(string key)
	{
		string result = missingTextString;
		if (localizedText.ContainsKey(key)) {
			result = localizedText [key];
		}
		return result;
	}

	public bool GetIsReady(){
		return isReady;
	}

}
