namespace Game.Songs.Mother.Minigame
{
	using Game.Utilities;
	using UnityEngine;

	public static class AngleUtils
	{
		/// <summary>
		/// Three full turns; differences above this are folded back so the speed boost stays
		/// bounded.
		/// </summary>
		private const float MAXROTATION = 1080f;

		/// <summary>
		/// Moves a value 'current' towards 'target' with increased speed based on the distance
		/// </summary>
		/// <param name="current">The current value</param>
		/// <param name="target">The target value</param>
		/// <param name="speed">The base speed to move at</param>
		/// <param name="speedBoostThreshold">The distance threshold beyond which speed increases</param>
		/// <param name="maxSpeed">The maximum speed multiplier</param>
		/// <returns>A new value moved towards target with adaptive speed</returns>
		public static float MoveTowardsWithSpeedBoost(
			float current,
			float target,
			float speed,
			float speedBoostThreshold = 90f,
			float maxSpeed = 10f) {
			// Bring a very distant target back within a few turns of the current value
			var angleDistance = Mathf.Abs(current - target);
			// Example: current 0, target 5000 gives a distance of 5000, and the target is moved to
			// 1080 plus the remainder of 5000 by 1080, in the same direction.
			if (angleDistance > MAXROTATION) {
				target = current + Mathf.Sign(target - current) *
				         (MAXROTATION + angleDistance.DivMod(MAXROTATION));
				angleDistance = Mathf.Abs(current - target);
			}

			// Example: threshold 90, distance 450 gives a boost of 5, so one call moves 5 times
			// the base speed; beyond 900 the boost stays at maxSpeed.
			if (angleDistance > speedBoostThreshold) {
				// Speed multiplier grows with the distance, capped at maxSpeed
				var boostFactor = Mathf.Min(angleDistance / speedBoostThreshold, maxSpeed);

				return Mathf.MoveTowards(current, target, speed * boostFactor);
			}

			// Normal movement when within threshold
			return Mathf.MoveTowards(current, target, speed);
		}
	}
}
