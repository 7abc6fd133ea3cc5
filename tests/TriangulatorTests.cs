/*
 * Checks that Triangulator covers an L-shaped concave outline with four clockwise triangles
 * whichever way the input winds, and returns nothing for fewer than three points.
 */
using UnityEngine;
using Xunit;

// The polygon triangulation that the fish colliders rest on.
public class TriangulatorTests
{
	static float TriangleArea(Vector2[] p, int[] t, int i)
	{
		Vector2 a = p[t[i]], b = p[t[i + 1]], c = p[t[i + 2]];
		// Half the cross product gives a signed area that is negative for clockwise order:
		// a=(0,0), b=(0,1), c=(1,0) gives (0·0−1·1)·0.5 = −0.5.
		return ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) * 0.5f;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ConcaveOutlineIsCoveredByClockwiseTriangles(bool clockwiseInput)
	{
		// An L shape of area 3, one reflex corner.
		Vector2[] points = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
		if (clockwiseInput)
			System.Array.Reverse(points);
		int[] triangles = new Triangulator(points).Triangulate();
		// Six vertices give 6−2 = 4 triangles, so 12 indices.
		Assert.Equal(12, triangles.Length);
		float total = 0;
		for (int i = 0; i < triangles.Length; i += 3) {
			float area = TriangleArea(points, triangles, i);
			Assert.True(area < 0, "each triangle is clockwise");
			total += area;
		}
		// Clockwise areas sum to minus the L's area of 3, checked to three decimals.
		Assert.Equal(-3f, total, 3);
	}

	[Fact]
	public void FewerThanThreePointsGiveNoTriangle()
	{
		Assert.Empty(new Triangulator(new[] { new Vector2(0, 0), new Vector2(1, 1) }).Triangulate());
	}
}
