/*
 * Matches a tutorial type against a name, ignoring case, by comparing the lowercased name with one
 * fixed key per type.
 */
using System;

using UnityEngine;

public static class TutorialTypeExtensions
{
	public static bool equals(this TutorialType source, string obj)
	{
		if(obj == null)
			return false;
		
		if(obj.GetType() != typeof(string))
			return false;

		// ToLower without arguments uses the current culture; for example, "MatchL" becomes
		// "matchl" and matches TutorialMatchL.
		string convertedObject = obj.ToLower();

		switch(source)
		{
			// Types without a case here, such as GameFirstStartIntroduction, never match any
			// string.
			default:
				return false;

			case TutorialType.TutorialFrenzy:
				return "frenzy".Equals(convertedObject);

			case TutorialType.TutorialMatchL:
				return "matchl".Equals(convertedObject);

			case TutorialType.TutorialMatchT:
				return "matcht".Equals(convertedObject);

			case TutorialType.TutorialMatchX:
				return "matchx".Equals(convertedObject);

			case TutorialType.TutorialRotate2:
				return "rotate2".Equals(convertedObject);

			case TutorialType.TutorialRotate3:
				return "rotate3".Equals(convertedObject);
				
			case TutorialType.TutorialRotate4:
				return "rotate4".Equals(convertedObject);

			case TutorialType.TutorialSlideColumn:
				return "slidecolumn".Equals(convertedObject);

			case TutorialType.TutorialSlidePuzzle:
				return "slidepuzzle".Equals(convertedObject);

			case TutorialType.TutorialSlideRow:
				return "sliderow".Equals(convertedObject);

			case TutorialType.TutorialHammer:
				return "hammer".Equals(convertedObject);
		}

	}
}
