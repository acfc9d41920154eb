/*
 * Exposes the default language tag under an English language name.
 */
namespace com.prideren.omne.om
{
	/// <summary> language names</summary>
	public static class OMAppNames
	{
		public const string OM_APP_NAME_lang_english = OMTags.DEFAULT_LANGUAGE;
	}
}
