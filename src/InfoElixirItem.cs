/*
 * Displays one elixir. Init looks the elixir up by id, picks the background, middle and foreground
 * sprites by its group id, sets the name, and tints the middle sprite with the elixir's colour.
 * For group 1 elixirs, Update calls GlowMiddleSprite every frame to swing the hue back and forth
 * around its starting value. Any exception in Update is caught and logged, including the one
 * thrown before Init has set elixirData.
 */
using System;
using data;
using UnityEngine;
using util;

public class InfoElixirItem : MonoBehaviour
{
    public UISprite elixirBg;
    public UISprite elixirBgMiddle;
    public UISprite elixirBF;
    public UILabel name;

    //glow part
    public HSBColor color;
    /// <summary>
    /// Hue change per frame, and the full width of the swing: the hue moves from baseHue - 0.05 to
    /// baseHue + 0.05.
    /// </summary>
    public static readonly float glowDif = 0.005f;
    public static readonly float glowRange = 0.1f;
    public float dif;
    public float baseHue;
    /// <summary>
    /// Unwrapped hue offset used only for the bounds test, so the swing keeps working when color.h
    /// wraps past 0 or 1.
    /// </summary>
    private float curHue;
    private bool up;
    private ElixirData elixirData;

    void Start()
    {
    }

    public void Init(int elixirId)
    {
        ElixirData elixir = Util.GetElixirDataById(elixirId);
        elixirData = elixir;
        elixirBg.spriteName = StringsConstants.elixir_bg_name + elixir.groupId;
        elixirBF.spriteName = StringsConstants.elixir_fg_name + elixir.groupId;
        elixirBgMiddle.spriteName = StringsConstants.elixir_color_name + elixir.groupId;
        name.text = elixir.name;
        color = new HSBColor(Util.GetElixirColor(elixir.id));
        elixirBgMiddle.color = color.ToColor();
        baseHue = curHue = color.h;
        dif = glowDif;
        up = true;
    }

    /// <summary>
    /// Example: baseHue 0.3 rises by 0.005 per call until curHue reaches about 0.35, then falls
    /// until it reaches about 0.25. With baseHue 0.98, color.h wraps from just above 1 to near 0
    /// while curHue climbs on to 1.03.
    /// </summary>
    public void AddHue()
    {
        if (up)
        {
            color.h += dif;
            
            curHue += dif;
            if (curHue >= baseHue + glowRange / 2)
            {
                up = false;
            }            
            if (color.h > 1)
            {
                color.h -= 1;
            }
        }
        else
        {
            color.h -= dif;

            curHue -= dif;
            if (curHue <= baseHue - glowRange / 2)
            {
                up = true;
            }
            if (color.h < 0)
            {
                color.h += 1;
            }
        }
    }

    public void GlowMiddleSprite()
    {
        AddHue();
        elixirBgMiddle.color = color.ToColor();
    }

    void Update()
    {
        try
        {
            if (elixirData.groupId == 1)
            {
                GlowMiddleSprite();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

}
