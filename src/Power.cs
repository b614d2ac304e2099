/*
 * Describes one power: its type, gem type, gem cost values and an amount both as text and parsed
 * to a float. name is the lowercase enum name, and asReadableName maps it to a display label.
 * Names it does not know come back wrapped in question marks, e.g. "?foo?".
 */
using System;

using UnityEngine;

public class Power {
		
		public string name { get; private set; }
		public PowerType type { get; private set; }
		public GemType assignedGemType { get; private set; }
		public int initialGemsNeeded { get; private set; }
		public int incrementalGemsValue { get; private set; }
		public string amount { get; private set; }
		public float finalAmount { get; set; }
		public string parameter { get; private set; }
		
		public Power(PowerType type, GemType assignedGemType, int initial, int incremental, string amount, string parameter)
		{
			this.type = type;
			this.name = type.ToString().ToLower();
			this.assignedGemType = assignedGemType;
			this.initialGemsNeeded = initial;
			this.incrementalGemsValue = incremental;
			this.amount = amount;
			float finalAmount = 0f;
			// If amount cannot be parsed, TryParse sets finalAmount to 0.
			float.TryParse(amount, out finalAmount);
			this.finalAmount = finalAmount;
			this.parameter = parameter;
		}
		
		public bool isRandom() {
			return type == PowerType.RANDOM;
		}
		
		public string asReadableName()
		{
			// The case labels must be lowercase because name is built with ToLower; "slide" and
			// "sliderow" give the same label.
			switch (name) {
				case "hammer": return "Hammer";
				case "fill" : return "Break";
				case "frenzy" : return "Frenzy";
				case "reversegravity" : return "Reverse Gravity";
				case "bomb": return "Bomb";
				case "rotate2": return "Rotate 2";
				case "rotate3": return "Rotate 3";
				case "rotate4": return "Rotate 4";
				case "rotate5": return "Rotate 5";
				case "rotate6": return "Rotate 6";
				case "slidepuzzle": return "Slide Blocker";
				case "slide": return "Slide Row";
				case "sliderow": return "Slide Row";
				case "slidecol": return "Slide Column";
				case "pausetimer": return "Time Stop";
				default: return "?" + name + "?";
			}
		}
	}
