/*
 * The _ extension returns its text unchanged and ignores context. The translation table is keyed
 * on a text and context pair.
 */
using System.Collections.Generic;
using Impeller;

namespace IroncladWar {

public static class L {

	private struct LocString {
		public readonly string Text;
		public readonly string Context;

		public LocString(string text, string context) {
			this.Text = text;
			this.Context = context;
		}
	}
	
	private static Maybe<Dictionary<LocString, string>> TranslatedStrings;

	public static string _(this string text, string context = null) {
		return text;
	}
}
}
