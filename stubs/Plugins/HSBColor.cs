// Stand-in for the HSBColor helper: a colour as hue, saturation, brightness (each 0..1) and alpha, converted to and from RGB.
using System;
using UnityEngine;

public struct HSBColor
{
	public float h, s, b, a;

	public HSBColor(float h, float s, float b, float a) { this.h = h; this.s = s; this.b = b; this.a = a; }
	public HSBColor(Color color) { this = FromColor(color); }

	public static HSBColor FromColor(Color c)
	{
		float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), range = max - min;
		float hue = 0;
		if (range > 0)
		{
			// The sector (0..6) of the colour wheel, counted from red through yellow, green, cyan, blue, magenta.
			if (max == c.r) hue = (c.g - c.b) / range;
			else if (max == c.g) hue = 2 + (c.b - c.r) / range;
			else hue = 4 + (c.r - c.g) / range;
			hue /= 6;
			if (hue < 0) hue += 1;
		}
		return new HSBColor(hue, max > 0 ? range / max : 0, max, c.a);
	}

	public Color ToColor()
	{
		float sector = (h - (float)Math.Floor(h)) * 6, f = sector - (int)sector;
		float p = b * (1 - s), q = b * (1 - s * f), t = b * (1 - s * (1 - f));
		switch ((int)sector % 6)
		{
			case 0: return new Color(b, t, p, a);
			case 1: return new Color(q, b, p, a);
			case 2: return new Color(p, b, t, a);
			case 3: return new Color(p, q, b, a);
			case 4: return new Color(t, p, b, a);
			default: return new Color(b, p, q, a);
		}
	}
}
