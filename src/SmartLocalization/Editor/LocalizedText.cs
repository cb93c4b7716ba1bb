/*
 * Keeps a UI Text showing the LanguageManager's string for localizedKey. Start writes the string
 * once and subscribes to language changes so it is rewritten on every switch. OnDestroy
 * unsubscribes only while a manager instance still exists.
 */
namespace SmartLocalization.Editor
{
	using UnityEngine;
	using UnityEngine.UI;
	
	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour 
	{
		private Text textObject;
		public string localizedKey = "INSERT_KEY_HERE";

		void Start()
		{
			textObject = GetComponent<Text>();
			
			LanguageManager languageManager = LanguageManager.Instance;
			languageManager.OnChangeLanguage +=  OnChangeLanguage;
			
			OnChangeLanguage(languageManager);
		}

		void OnDestroy()
		{
			if(LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}
		
		void OnChangeLanguage(LanguageManager languageManager)
		{
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
