/*
 * Draws a small horizontal progress bar with a white frame, a black border, a blue fill and the
 * percentage as a label. The bar is centered at three eighths of the screen width and at half its
 * height. Callers set or adjust current_percentage and switch drawing with setShow. OnGUI draws
 * only when show is set and Cerberus.MutedExecution() is false. Styles, textures and rects are
 * built on the first draw, inside OnGUI, where GUI.skin can be used.
 */
using UnityEngine;
using System;

public class PercentageProgressBar : MonoSingleton<PercentageProgressBar>
{ 
    public float current_percentage = 0f;//default
    private bool show = true;
    /// <summary>
    /// The value that maps to a full bar; current_percentage is scaled against it.
    /// </summary>
    private int total_size = 100;

    private GUIStyle currentStyle = null, textCurrentStyle = null, backgroundCurrentStyle = null, whiteBackgroundCurrentStyle = null;
    private Rect textCurrentRect;
    private Rect backgroundCurrentRect, whiteBackgroundCurrentRect;
    private Vector2 size = Vector2.zero, pos = Vector2.zero;

    public void setShow(bool show)
    {
        this.show = show;
    }

    public void setPercentage(float percentage)
    {
        this.current_percentage = percentage;
    }

    public void addsubPercentage(float value)
    {
        this.current_percentage += value;
    }

    public void OnGUI()
    {
        if (show && !Cerberus.MutedExecution())
        {
            InitStyles();
            GUI.Box(whiteBackgroundCurrentRect, "", whiteBackgroundCurrentStyle);
            GUI.Box(backgroundCurrentRect, "", backgroundCurrentStyle);
            // The fill width is size.x / 100 * current_percentage: on a 1920-wide screen the bar
            // is 120 px, so 25 gives a 30 px fill. Values are not clamped, so the fill grows past
            // the frame above 100 and has a negative width below 0.
            GUI.Box(new Rect(pos.x, pos.y, size.x / total_size * current_percentage, size.y), "", currentStyle);
            // Shows one decimal place, so 33.333 appears as 33.3%.
            GUI.Label(textCurrentRect, System.Math.Round((decimal)current_percentage, 1) + "%", textCurrentStyle);
        }
    }

    void InitStyles()
    {
        // If anything before currentStyle is assigned throws, the setup runs again on the next
        // draw.
        if (currentStyle == null)
        {
            try
            {
                //Calculate size of progress bar;
                size = new Vector2(Screen.width / 16f, Screen.height / 100f);
                // On 1920x1080 the bar is 120 x 10.8 and pos is (660, 534.6), which puts its
                // center at (720, 540).
                pos = new Vector2(Screen.width / 4f + Screen.width / 8f - size.x / 2f, Screen.height / 2f - size.y / 2f);

                //Label Text

                textCurrentStyle = new GUIStyle(GUI.skin.box);
                textCurrentStyle.normal.background = MakeTex(2, 2, Color.clear);
                textCurrentStyle.normal.textColor = Color.white;
                textCurrentStyle.alignment = TextAnchor.MiddleCenter;
                
                //Background black style

                backgroundCurrentStyle = new GUIStyle(GUI.skin.box);
                backgroundCurrentStyle.normal.background = MakeTex(2, 2, Color.black);

                whiteBackgroundCurrentStyle = new GUIStyle(GUI.skin.box);
                whiteBackgroundCurrentStyle.normal.background = MakeTex(2, 2, Color.white);
                
                //Progress Bar Blue style

                currentStyle = new GUIStyle();
                currentStyle.normal.background = MakeTex(2, 2, new Color(0.26f, 0.62f, 1f, 1f));

                // Frame thickness in pixels: the black rect extends 3 px past the bar on each side
                // and the white one 6 px, so each shows as a 3 px band.
                float middle_line_size = 3;
                //Preinit Rectangles sizes

                whiteBackgroundCurrentRect = new Rect(pos.x - 2 * middle_line_size, pos.y - 2 * middle_line_size, size.x + 4 * middle_line_size, size.y + 4 * middle_line_size);
                backgroundCurrentRect = new Rect(pos.x - 1 * middle_line_size, pos.y - 1 * middle_line_size, size.x + 2 * middle_line_size, size.y + 2 * middle_line_size);
                
                // A 30 px tall label, centered vertically on the bar.
                textCurrentRect = new Rect(pos.x, pos.y + size.y / 2f - 15, size.x, 30);

            }
            catch (Exception err)
            {
                MonoSingleton<ConsoleAnimateText>.Instance.LogError("PercentageProgressBar: InitStyles error ->" + err.ToString());
            }
        }
    }

    /// <summary>
    /// Fills a width-by-height texture with one color, for use as a flat GUIStyle background.
    /// </summary>
    Texture2D MakeTex(int width, int height, Color col)
    {
        Color[] pix = new Color[width * height];
        for (int i = 0; i < pix.Length; i++)
            pix[i] = col;
        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();
        return result;
    }
}
