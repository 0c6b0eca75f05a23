/// <summary>
/// Cubic easing with the usual (t, b, c, d) arguments: time, start value, change, duration.
/// </summary>
public static class Cubic {
	/// <summary>
	/// Fast at first, slowing to b + c at t = d. Not clamped: past d it goes on beyond b + c.
	/// </summary>
	public static double EaseOut(double t, double b, double c, double d) {
		t = t / d - 1;
		return c * (t * t * t + 1) + b;
	}
}
