using System;
using System.Collections.Generic;


namespace Core
{
	/// <summary>
	/// Ordinal comparison orders by UTF-16 code unit, so "Z" sorts before "a" whatever the culture.
	/// </summary>
	internal class ParamComparer : IComparer<string>
	{
		/// <summary>
		/// Compares using String.CompareOrdinal(). I don't think we need
		/// any fancy i18n rules, but if so, it can be reverted to
		/// a culture-specific CompareTo()
		/// </summary>
		public int Compare(string p1, string p2)
		{
			return string.CompareOrdinal (p1, p2);
		}
	}
}
