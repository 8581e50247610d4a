/*
 * Keeps one persistent component holding the save fields and writes them to, or reads them from,
 * save.json in the persistent data folder. The first instance to wake becomes the static control,
 * survives scene loads and reads the file; a later copy destroys its own object. Save serialises
 * the four public fields through a private mirror class, and Load copies them back, keeping the
 * field defaults when no file exists.
 */
using UnityEngine;
using System.IO;
using System.Text.Json;

/// <summary>
/// The save: level to return to, story phase, language and deaths. Read back when the game starts.
/// </summary>
public class DataControl : MonoBehaviour {

	public static DataControl control;

	public string nomLevel = string.Empty;
	public int phase = 0;
	public string languageCode = "fr";
	public int nbDeath = 0;

	private class SaveData {
		public string nomLevel { get; set; }
		public int phase { get; set; }
		public string languageCode { get; set; }
		public int nbDeath { get; set; }
	}

	private static string SavePath {
		get { return Path.Combine(Application.persistentDataPath, "save.json"); }
	}

	void Awake () {
		if (control == null) {
			control = this;
			DontDestroyOnLoad(gameObject);
			Load();
		} else if (control != this) {
			Destroy(gameObject);
		}
	}

	public void Save () {
		SaveData data = new SaveData { nomLevel = nomLevel, phase = phase, languageCode = languageCode, nbDeath = nbDeath };
		File.WriteAllText(SavePath, JsonSerializer.Serialize(data));
	}

	void Load () {
		if (!File.Exists(SavePath))
			return;
		SaveData data = JsonSerializer.Deserialize<SaveData>(File.ReadAllText(SavePath));
		nomLevel = data.nomLevel;
		phase = data.phase;
		languageCode = data.languageCode;
		nbDeath = data.nbDeath;
	}
}
