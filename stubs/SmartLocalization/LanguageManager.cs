// Stand-in for Smart Localization's LanguageManager: a plain singleton holding the current language's texts.
// The host loads a language with ChangeLanguage(code, texts), which raises OnChangeLanguage.
using System.Collections.Generic;

namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager
	{
		static LanguageManager instance;

		Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
				}
				return instance;
			}
		}

		public static bool HasInstance { get { return instance != null; } }

		public event ChangeLanguageEventHandler OnChangeLanguage;

		// Missing keys give null.
		public string GetTextValue(string key)
		{
			string value;
			return texts.TryGetValue(key, out value) ? value : null;
		}

		// Stand-in only (the host's way to load a language): makes these the current texts and tells listeners.
		public void ChangeLanguage(string languageCode, Dictionary<string, string> languageTexts)
		{
			texts = new Dictionary<string, string>(languageTexts);
			if (OnChangeLanguage != null)
			{
				OnChangeLanguage(this);
			}
		}

		// Stand-in only: drops the instance, its texts and its listeners.
		public static void Reset()
		{
			instance = null;
		}
	}
}
