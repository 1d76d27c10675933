using System.Text;

/// <summary>
/// German articles, adjective endings and gendered text forms for the text builders. The gender
/// order puts the feminine last because German plurals take the feminine forms (die, seine, -e),
/// so index 2 also serves the plural.
/// </summary>
public static class GermanGrammar
{
	public enum eGERGenders
	{
		Masculine,
		Neuter,
		Feminine
	}

	// Nominative singular; the feminine column doubles as the plural.
	public static readonly string[] DefiniteArticles = { "der", "das", "die" };
	public static readonly string[] IndefiniteArticles = { "ein", "ein", "eine" };
	public static readonly string[] IndefiniteArticlesAccusative = { "einen", "ein", "eine" };
	public static readonly string[] IndefiniteArticlesDative = { "einem", "einem", "einer" };
	public static readonly string[] ContractedArticles = { "zum", "zum", "zur" };
	public static readonly string[] PossessiveArticles = { "sein", "sein", "seine" };
	/// <summary>Without an article before the adjective.</summary>
	public static readonly string[] AdjectiveEndingsStrong = { "er", "es", "e" };
	/// <summary>After a dative article or in the plural.</summary>
	public static readonly string[] AdjectiveEndingsWeak = { "en", "en", "en" };
	/// <summary>A plural that ends in one of these letters gets no extra ending; the first is the ending.</summary>
	public static readonly string NounEndingLetters = "s";

	/// <summary>
	/// Gender of a noun from its tag: "f"/"die" is feminine, "n"/"das" neuter, anything else
	/// masculine.
	/// </summary>
	public static eGERGenders GetGenderFromWord(string a_Tag)
	{
		string _Tag = a_Tag.Trim().ToLowerInvariant();
		if (_Tag.StartsWith("f") || _Tag == "die")
		{
			return eGERGenders.Feminine;
		}
		if (_Tag.StartsWith("n") || _Tag == "das")
		{
			return eGERGenders.Neuter;
		}
		return eGERGenders.Masculine;
	}

	/// <summary>Upper-cases the first letter of the text and of every sentence in it.</summary>
	public static string CapitalizeSentences(string a_Text)
	{
		StringBuilder _Result = new StringBuilder(a_Text);
		bool _SentenceStart = true;
		for (int i = 0; i < _Result.Length; i++)
		{
			char c = _Result[i];
			if (_SentenceStart && char.IsLetter(c))
			{
				_Result[i] = char.ToUpper(c);
				_SentenceStart = false;
			}
			else if (c == '.' || c == '!' || c == '?')
			{
				_SentenceStart = true;
			}
		}
		return _Result.ToString();
	}

	/// <summary>
	/// Picks the form for the gender from every "{male|female}" pair in the text, so "{He|She}
	/// fights" reads "She fights" for a female hero.
	/// </summary>
	public static string ApplyGenderForms(string a_Text, eGender a_Gender)
	{
		StringBuilder _Result = new StringBuilder();
		int _Position = 0;
		while (_Position < a_Text.Length)
		{
			int _Open = a_Text.IndexOf('{', _Position);
			int _Close = _Open < 0 ? -1 : a_Text.IndexOf('}', _Open);
			int _Bar = _Close < 0 ? -1 : a_Text.IndexOf('|', _Open, _Close - _Open);
			if (_Bar < 0)
			{
				_Result.Append(a_Text.Substring(_Position));
				break;
			}
			_Result.Append(a_Text, _Position, _Open - _Position);
			_Result.Append(a_Gender == eGender.Male
				? a_Text.Substring(_Open + 1, _Bar - _Open - 1)
				: a_Text.Substring(_Bar + 1, _Close - _Bar - 1));
			_Position = _Close + 1;
		}
		return _Result.ToString();
	}

	/// <summary>
	/// Joins an adjective and a noun into an item name. A noun may start with a gender tag and a
	/// bar ("f|Robe"); the tag is dropped and, in German, the adjective gets the ending of that
	/// gender.
	/// </summary>
	public static string JoinWithGenderEnding(string a_Prefix, string a_Word)
	{
		string _Word = a_Word;
		string _Ending = string.Empty;
		int _Bar = _Word.IndexOf('|');
		if (_Bar > 0 && _Bar <= 3)
		{
			if (GameSettings.CurrentLanguage == GameSettings.eLanguages.German)
			{
				_Ending = AdjectiveEndingsStrong[(int)GetGenderFromWord(_Word.Substring(0, _Bar))];
			}
			_Word = _Word.Substring(_Bar + 1);
		}
		if (string.IsNullOrEmpty(a_Prefix))
		{
			return _Word;
		}
		return a_Prefix + _Ending + " " + _Word;
	}
}
