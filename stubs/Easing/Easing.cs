// Stand-in for the small easing-function library the scripts call (Easing.Cubic): the cubic
// curves on 0..1, computed for real.
public static class Easing {
	public static class Cubic {
		public static float easeIn(float k) => k * k * k;
		public static float easeInOut(float k) {
			if ((k *= 2f) < 1f) return 0.5f * k * k * k;
			return 0.5f * ((k -= 2f) * k * k + 2f);
		}
	}
}
