/*
 * Converts power types to and from their names, and maps them to interaction types and default gem
 * types. PowerManager uses fromName to turn stored and configured names into types.
 */
using System;


public static class PowerTypeExtensions {

	public static PowerType fromName(this string name) {

		if (name == null) {
			return PowerType.UNKNOWN;
		}

		// Matching is case-insensitive, so "SlideRow" and "sliderow" both give SlideRow; null and
		// unknown names give UNKNOWN.
		switch (name.ToLower()) {
			case "hammer":
				return PowerType.Hammer;
			case "bomb":
				return PowerType.Bomb;
			case "random":
				return PowerType.RANDOM;
			case "rotate2":
				return PowerType.Rotate2;
			case "rotate3":
				return PowerType.Rotate3;
			case "rotate4":
				return PowerType.Rotate4;
			case "sliderow":
				return PowerType.SlideRow;
			case "slidecolumn":
				return PowerType.SlideColumn;
			case "slidepuzzle":
				return PowerType.SlidePuzzle;
			case "frenzy":
				return PowerType.Frenzy;
			default:
				return PowerType.UNKNOWN;
		}
	}

	/// <summary>
	/// Types without a case, such as Bomb, always return false. SlidePuzzle pairs with PowerSwitch
	/// instead of a same-named interaction.
	/// </summary>
	public static bool isSameAs(this PowerType source, InteractionType type) {
		switch(source) {
			case PowerType.Rotate2:
				return type == InteractionType.PowerRotate2;
			case PowerType.Rotate3:
				return type == InteractionType.PowerRotate3;
			case PowerType.Rotate4:
				return type == InteractionType.PowerRotate4;
			case PowerType.Hammer:
				return type == InteractionType.UseHammer;
			case PowerType.Frenzy:
				return type == InteractionType.PowerFrenzy;
			case PowerType.SlideColumn:
				return type == InteractionType.PowerSlideColumn;
			case PowerType.SlidePuzzle:
				return type == InteractionType.PowerSwitch;
			case PowerType.SlideRow:
				return type == InteractionType.PowerSlideRow;
		}
		return false;
	}

	/// <summary>
	/// The three rotate sizes share one gem type. Bomb and other unlisted types give NotSet.
	/// </summary>
	public static GemType gemType(this PowerType source) {
		switch(source) {

			case PowerType.Rotate2:
			case PowerType.Rotate3:
			case PowerType.Rotate4: 
				return GemType.Type7;
			case PowerType.SlideColumn: 
				return GemType.Type3;
			case PowerType.SlideRow:
				return GemType.Type6;
			case PowerType.SlidePuzzle: 
				return GemType.Type2;
			
			
			case PowerType.Frenzy:
				return GemType.Type5;
			case PowerType.Hammer:
				return GemType.Type1;

			default:
				return GemType.NotSet;
		}
	}

}
