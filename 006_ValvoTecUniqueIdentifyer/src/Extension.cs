/*
 * Joins two arrays, returning the other array itself when either side is null.
 */
using System.Linq;
using System.Security.Cryptography;


namespace ValvoTec.UniqueIdentifyer
{
	public static class Extension
	{
		public static T[] Concatenate<T>(this T[] first, T[] second)
		{
			// Both null yields null.
			if (first == null)
				return second;
			if (second == null)
				return first;
			return first.Concat(second).ToArray();
		}
	}
}
