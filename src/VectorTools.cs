/*
 * Static helpers for vectors, Rigidbody2D velocity, 2D bounds overlap and conversion between
 * RectTransform spaces.
 */
using System.Text;
using UnityEngine;

public static class VectorTools
{
	public static Vector2 GetRandomVector2()
	{
		// Normalizes a random point in the square from -1 to 1 on each axis, so the directions it
		// returns are not evenly spread.
		return new Vector2(Random.value * 2f - 1f, Random.value * 2f - 1f).normalized;
	}

	public static string GetLongString(this Vector3 vector)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("(");
		stringBuilder.Append(vector.x);
		stringBuilder.Append(", ");
		stringBuilder.Append(vector.y);
		stringBuilder.Append(", ");
		stringBuilder.Append(vector.z);
		stringBuilder.Append(")");
		return stringBuilder.ToString();
	}

	public static Vector2 Rotate(this Vector2 v, float degrees)
	{
		// Rotates about the z axis, so positive degrees turn the vector counter-clockwise.
		return Quaternion.Euler(0f, 0f, degrees) * v;
	}

	public static void VelocityY(this Rigidbody2D rb, float y)
	{
		Vector2 velocity = rb.velocity;
		velocity.y = y;
		rb.velocity = velocity;
	}

	public static bool Intersects2D(this Bounds self, Bounds bounds)
	{
		bool result = false;
		// Tests overlap on x and y only, ignoring z, and touching edges count as intersecting.
		if (self.min.x <= bounds.max.x && self.max.x >= bounds.min.x && self.min.y <= bounds.max.y)
		{
			result = self.max.y >= bounds.min.y;
		}
		return result;
	}

	/// <summary>
	/// Projects the world position of from to the screen with a null camera, maps that point into
	/// to's local space, and returns it as a value in to's anchoredPosition space. If overrideRect
	/// is given, it replaces to.rect in the pivot offset.
	/// </summary>
	public static Vector2 SwitchToRectTransform(RectTransform from, RectTransform to, Rect? overrideRect = null)
	{
		Vector2 localPoint;
		Vector2 fromPivotOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
		Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(null, from.position);
		screenPoint += fromPivotOffset;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenPoint, null, out localPoint);
		Rect toRect = ((!overrideRect.HasValue) ? to.rect : overrideRect.Value);
		Vector2 toPivotOffset = new Vector2(toRect.width * to.pivot.x + toRect.xMin, toRect.height * to.pivot.y + toRect.yMin);
		return to.anchoredPosition + localPoint - toPivotOffset;
	}
}
