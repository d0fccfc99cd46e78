using UnityEngine;

public static class DisplayMetricsUtil {
    /// <summary>
    /// Density-independent pixels to pixels: 160 dpi is one pixel a dp.
    /// </summary>
    public static float DpToPixel(float dp){
        return dp * Screen.dpi / 160;
    }
}
