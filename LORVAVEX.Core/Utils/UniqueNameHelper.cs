using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LORVAVEX.Core.Utils
{
	static public class UniqueNameHelper
	{
		/// <summary>
		/// Given a name and a set of names that are already present, returns a variant of the name,
		/// followed by " (2)", " (3)"... that is unique.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="presentNames"></param>
		/// <returns></returns>
		static public string GenerateSafeName(string name, ISet<string> presentNames)
		{
			// Matches a trailing " (N)" suffix so that "Name (5)" continues the sequence from 5.
			var r = new Regex(pattern: @"^(.*) \(([0-9]+)\)$", options: RegexOptions.Multiline);
			var match = r.Match(name);

			string rawName;
			int startCoeff;

			// We preprocess the name if it has the form "Whatever Name (5)" to give "Whatever Name (6)",
			// element of a sequence
			if (match.Success && match.Groups[1].Success && match.Groups[2].Success)
			{
				rawName = match.Groups[1].Value;
				// Can throw OverflowException when the digits exceed the int range.
				startCoeff = int.Parse(match.Groups[2].Value);
			}
			else
			{
				rawName = name;
				startCoeff = 1;
			}

			// If the preprocessed name doesn't exist already, then it's unique and we're done,
			if (!presentNames.Contains(rawName))
				return rawName;

			// Otherwise try to create a new name with ever-increasing suffix " (N)"
			// until a non-existing name has been found.
			for (var i = startCoeff + 1; i < Int32.MaxValue; i++)
			{
				var newName = String.Format("{0} ({1})", rawName, i);
				if (!presentNames.Contains(newName))
					return newName;
			}

			// Reached only if every suffix up to Int32.MaxValue is taken.
			throw new InvalidOperationException("Error 115d");
		}
	}
}
