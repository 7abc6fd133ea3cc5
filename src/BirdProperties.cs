/*
 * Splits each entry of a bird's "colours" list into an eight-character colour code and an integer
 * suffix, and keeps the two results in parallel lists at the same index. The other constructors
 * either keep the defaults or take lists from the caller.
 */
using System.Collections;
using System.Collections.Generic;

public class BirdProperties
{
    public int eggType;
    public IList colorsWithPlpls;
    public IList colors = new List<string>();
    public IList<int> colorsPlpl = new List<int>();

    public BirdProperties(IDictionary properties)
    {
        eggType = util.Util.OptInt(properties, "egg_type", 1);
        colorsWithPlpls = (IList) properties["colours"];
        var colorLength = 8;
        // Example: "AB12CD34" gives colour "AB12CD34" and suffix 0, while "AB12CD3407" gives
        // "AB12CD34" and 7. A suffix that is not an integer makes int.Parse throw.
        for (var i = 0; i < colorsWithPlpls.Count; i++)
        {
            var colorString = colorsWithPlpls[i].ToString();
            if (colorString.Length > colorLength)
            {
                colors.Add(colorString.Substring(0, colorLength));
                colorsPlpl.Add(int.Parse(colorString.Substring(colorLength, colorString.Length - colorLength)));
            }
            else
            {
                colorsPlpl.Add(0);
                colors.Add(colorString);
            }
        }
    }

    public BirdProperties()
    {
    }

    public BirdProperties(IList colors, IList<int> colorsPlpl, int eggType = 0)
    {
        this.colors = colors;
        this.eggType = eggType;
        this.colorsPlpl = colorsPlpl;
    }
}
