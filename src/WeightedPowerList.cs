using System;
using System.Collections.Generic;
using System.Globalization;

public class WeightedPowerList {

	private Dictionary<string, double> weights = new Dictionary<string, double>();

	private WeightedPowerList(Dictionary<string, double> weights) {
		this.weights = weights;
	}

	private WeightedPowerList() {}

	/// <summary>
	/// Format: comma-separated "weight*name" pairs, for example "2*hammer,0.5*frenzy".
	/// </summary>
	public static WeightedPowerList parse(string text) {
		if (text == null || text.Trim().Length == 0) {
			return new WeightedPowerList();
		}

		var resulting = new Dictionary<string, double>();

		string[] parts = text.Split (',');

		foreach (string part in parts) {
			string[] valpow = part.Split('*');
			if (valpow.Length != 2) {
				throw new ArgumentException("the random custom weightings string is not valid due to a missing '*': " + text);
			}

			// double.Parse uses the invariant culture, so the decimal separator is always a dot,
			// whatever the device locale.
			double weight = double.Parse(valpow[0].Trim(), CultureInfo.InvariantCulture);
			string powername = valpow[1].Trim();

			// A repeated name keeps the last weight given.
			resulting[powername] = weight;
		}

		return new WeightedPowerList(resulting);
	}

	public static WeightedPowerList emptyList() {
		return new WeightedPowerList();
	}

	public bool has(string powername) {
		return weights.ContainsKey(powername);
	}

	public double get(string powername) {
		double value;
		if (!weights.TryGetValue(powername, out value)) {
			return 1; // default value - if no weight is defined for a power consider it 1 (normal behaviour).
		}
		
		return value;
	}
}
