/*
 * Reads a help config whose word list arrives as a JSON string nested inside the JSON, and returns
 * those words translated.
 */
using System.Collections.Generic;

namespace Base {
	public class ExploreHelpConfig {
		
		private List<string> wordList;
		/// <summary>
		/// Builds a fresh translated list on each read, so every access repeats the lookups and no
		/// caller shares a list.
		/// </summary>
		public List<string> languageWordList { get {
				List<string> list = new List<string>();
				for (int i=0; i<wordList.Count; i++) {
					list.Add(LanguageTool.GetText(wordList[i]));
				}
				return list;
			}
		}

		public int ID {get; private set;}

		public ExploreHelpConfig(JsonValue json) {
			ID = json.Get("id").GetInt();
			JsonValue words = JsonUtility.ToObjectFromJS(json.Get("words").GetString());
			wordList = new List<string>();
			for (int i=0; i<words.GetLength(); i++) {
				wordList.Add(words.Get(i).GetString());
			}
		}
	}
}
