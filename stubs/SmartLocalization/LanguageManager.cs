// Small working replacement of the SmartLocalization asset's LanguageManager: reads the game's texts from Languages/<code>.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SmartLocalization
{
	/// <summary>
	/// The language file is UTF-8 text, one <c>key=value</c> a line, split at the first '='.
	/// Blank lines and lines starting with '#' are skipped; "\n" in a value is a line break.
	/// A missing key gives null, as the asset does for a key it does not know.
	/// </summary>
	public class LanguageManager
	{
		/// <summary>The game's own language, loaded when Instance is first read.</summary>
		public const string DefaultLanguage = "fr";

		static LanguageManager instance;

		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
					instance.ChangeLanguage(DefaultLanguage);
				}
				return instance;
			}
		}

		/// <summary>The code of the language loaded last, or null if none could be read.</summary>
		public string LoadedLanguage { get; private set; }

		/// <summary>
		/// Loads Languages/&lt;code&gt;.txt from the program's folder. A code with no file keeps the
		/// texts already loaded.
		/// </summary>
		public void ChangeLanguage(string languageCode)
		{
			if (string.IsNullOrEmpty(languageCode)) return;
			string path = Path.Combine(AppContext.BaseDirectory, "Languages", languageCode + ".txt");
			if (!File.Exists(path))
			{
				Console.WriteLine("LanguageManager: no language file " + path);
				return;
			}

			texts.Clear();
			foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
			{
				string line = raw.TrimEnd('\r');
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				int eq = line.IndexOf('=');
				if (eq <= 0) continue;
				string key = line.Substring(0, eq).Trim();
				texts[key] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			LoadedLanguage = languageCode;
		}

		public string GetTextValue(string key)
		{
			string value;
			return key != null && texts.TryGetValue(key, out value) ? value : null;
		}
	}
}
