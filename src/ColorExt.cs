/*
 * Supplies the SVG named colours as static UnityEngine.Color properties, a case-insensitive lookup
 * of those colours by name, and conversion between RGB and HSV. ByName finds colours by reflecting
 * over this class's own public static properties, so each such property must yield a Color, and a
 * new one becomes reachable by name without any registration. asHSV and fromHSV work as a pair for
 * hue in [0, 360) with saturation and value in [0, 1]. asHSV reports hue -1 for greys, and fromHSV
 * ignores hue whenever saturation is 0, so a grey passes through both unchanged. Every member is
 * static and recomputes its result on each call; nothing is shared between calls.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static so that asHSV can be declared as an extension method on Color; the class holds no fields,
/// so no state carries between calls.
/// </summary>
public static class ColorExt
{
#region Names as found in SVG specification
    /// <summary>
    /// Each getter builds the Color anew on every read, and Color is a struct, so a caller that
    /// edits the returned value changes only its own copy. Every entry in this region has alpha 1.
    /// </summary>
    public static Color Pink                      { get { return new Color( 1.000f, 0.7529412f, 0.79607844f, 1.000f ); } }
    public static Color LightPink                 { get { return new Color( 1.000f, 0.7137255f, 0.75686276f, 1.000f ); } }
    public static Color HotPink                   { get { return new Color( 1.000f, 0.4117647f, 0.7058824f, 1.000f ); } }
    public static Color DeepPink                  { get { return new Color( 1.000f, 0.078431375f, 0.5764706f, 1.000f ); } }
    public static Color PaleVioletRed             { get { return new Color( 0.85882354f, 0.4392157f, 0.5764706f, 1.000f ); } }
    public static Color MediumVioletRed           { get { return new Color( 0.78039217f, 0.08235294f, 0.52156866f, 1.000f ); } }
    public static Color LightSalmon               { get { return new Color( 1.000f, 0.627451f, 0.47843137f, 1.000f ); } }
    public static Color Salmon                    { get { return new Color( 0.98039216f, 0.5019608f, 0.44705883f, 1.000f ); } }
    public static Color DarkSalmon                { get { return new Color( 0.9137255f, 0.5882353f, 0.47843137f, 1.000f ); } }
    public static Color LightCoral                { get { return new Color( 0.9411765f, 0.5019608f, 0.5019608f, 1.000f ); } }
    public static Color IndianRed                 { get { return new Color( 0.8039216f, 0.36078432f, 0.36078432f, 1.000f ); } }
    public static Color Crimson                   { get { return new Color( 0.8627451f, 0.078431375f, 0.23529412f, 1.000f ); } }
    public static Color FireBrick                 { get { return new Color( 0.69803923f, 0.13333334f, 0.13333334f, 1.000f ); } }
    public static Color DarkRed                   { get { return new Color( 0.54509807f, 0.000f, 0.000f, 1.000f ); } }
    public static Color Red                       { get { return new Color( 1.000f, 0.000f, 0.000f, 1.000f ); } }
    public static Color OrangeRed                 { get { return new Color( 1.000f, 0.27058825f, 0.000f, 1.000f ); } }
    public static Color Tomato                    { get { return new Color( 1.000f, 0.3882353f, 0.2784314f, 1.000f ); } }
    public static Color Coral                     { get { return new Color( 1.000f, 0.49803922f, 0.3137255f, 1.000f ); } }
    public static Color DarkOrange                { get { return new Color( 1.000f, 0.54901963f, 0.000f, 1.000f ); } }
    public static Color Orange                    { get { return new Color( 1.000f, 0.64705884f, 0.000f, 1.000f ); } }
    public static Color Gold                      { get { return new Color( 1.000f, 0.84313726f, 0.000f, 1.000f ); } }
    public static Color Yellow                    { get { return new Color( 1.000f, 1.000f, 0.000f, 1.000f ); } }
    public static Color LightYellow               { get { return new Color( 1.000f, 1.000f, 0.8784314f, 1.000f ); } }
    public static Color LemonChiffon              { get { return new Color( 1.000f, 0.98039216f, 0.8039216f, 1.000f ); } }
    public static Color LightGoldenrodYellow      { get { return new Color( 0.98039216f, 0.98039216f, 0.8235294f, 1.000f ); } }
    public static Color PapayaWhip                { get { return new Color( 1.000f, 0.9372549f, 0.8352941f, 1.000f ); } }
    public static Color Moccasin                  { get { return new Color( 1.000f, 0.89411765f, 0.70980394f, 1.000f ); } }
    public static Color PeachPuff                 { get { return new Color( 1.000f, 0.85490197f, 0.7254902f, 1.000f ); } }
    public static Color PaleGoldenrod             { get { return new Color( 0.93333334f, 0.9098039f, 0.6666667f, 1.000f ); } }
    public static Color Khaki                     { get { return new Color( 0.9411765f, 0.9019608f, 0.54901963f, 1.000f ); } }
    public static Color DarkKhaki                 { get { return new Color( 0.7411765f, 0.7176471f, 0.41960785f, 1.000f ); } }
    public static Color Cornsilk                  { get { return new Color( 1.000f, 0.972549f, 0.8627451f, 1.000f ); } }
    public static Color BlanchedAlmond            { get { return new Color( 1.000f, 0.92156863f, 0.8039216f, 1.000f ); } }
    public static Color Bisque                    { get { return new Color( 1.000f, 0.89411765f, 0.76862746f, 1.000f ); } }
    public static Color NavajoWhite               { get { return new Color( 1.000f, 0.87058824f, 0.6784314f, 1.000f ); } }
    public static Color Wheat                     { get { return new Color( 0.9607843f, 0.87058824f, 0.7019608f, 1.000f ); } }
    public static Color BurlyWood                 { get { return new Color( 0.87058824f, 0.72156864f, 0.5294118f, 1.000f ); } }
    public static Color Tan                       { get { return new Color( 0.8235294f, 0.7058824f, 0.54901963f, 1.000f ); } }
    public static Color RosyBrown                 { get { return new Color( 0.7372549f, 0.56078434f, 0.56078434f, 1.000f ); } }
    public static Color SandyBrown                { get { return new Color( 0.95686275f, 0.6431373f, 0.3764706f, 1.000f ); } }
    public static Color Goldenrod                 { get { return new Color( 0.85490197f, 0.64705884f, 0.1254902f, 1.000f ); } }
    public static Color DarkGoldenrod             { get { return new Color( 0.72156864f, 0.5254902f, 0.043137256f, 1.000f ); } }
    public static Color Peru                      { get { return new Color( 0.8039216f, 0.52156866f, 0.24705882f, 1.000f ); } }
    public static Color Chocolate                 { get { return new Color( 0.8235294f, 0.4117647f, 0.11764706f, 1.000f ); } }
    public static Color SaddleBrown               { get { return new Color( 0.54509807f, 0.27058825f, 0.07450981f, 1.000f ); } }
    public static Color Sienna                    { get { return new Color( 0.627451f, 0.32156864f, 0.1764706f, 1.000f ); } }
    public static Color Brown                     { get { return new Color( 0.64705884f, 0.16470589f, 0.16470589f, 1.000f ); } }
    public static Color Maroon                    { get { return new Color( 0.5019608f, 0.000f, 0.000f, 1.000f ); } }
    public static Color DarkOliveGreen            { get { return new Color( 0.33333334f, 0.41960785f, 0.18431373f, 1.000f ); } }
    public static Color Olive                     { get { return new Color( 0.5019608f, 0.5019608f, 0.000f, 1.000f ); } }
    public static Color OliveDrab                 { get { return new Color( 0.41960785f, 0.5568628f, 0.13725491f, 1.000f ); } }
    public static Color YellowGreen               { get { return new Color( 0.6039216f, 0.8039216f, 0.19607843f, 1.000f ); } }
    public static Color LimeGreen                 { get { return new Color( 0.19607843f, 0.8039216f, 0.19607843f, 1.000f ); } }
    /// <summary>
    /// Lime is the full-intensity green. Green further down is about half intensity, unlike
    /// UnityEngine.Color.green, which is (0, 1, 0), so code that switches palettes will see a
    /// darker green there.
    /// </summary>
    public static Color Lime                      { get { return new Color( 0.000f, 1.000f, 0.000f, 1.000f ); } }
    public static Color LawnGreen                 { get { return new Color( 0.4862745f, 0.9882353f, 0.000f, 1.000f ); } }
    public static Color Chartreuse                { get { return new Color( 0.49803922f, 1.000f, 0.000f, 1.000f ); } }
    public static Color GreenYellow               { get { return new Color( 0.6784314f, 1.000f, 0.18431373f, 1.000f ); } }
    public static Color SpringGreen               { get { return new Color( 0.000f, 1.000f, 0.49803922f, 1.000f ); } }
    public static Color MediumSpringGreen         { get { return new Color( 0.000f, 0.98039216f, 0.6039216f, 1.000f ); } }
    public static Color LightGreen                { get { return new Color( 0.5647059f, 0.93333334f, 0.5647059f, 1.000f ); } }
    public static Color PaleGreen                 { get { return new Color( 0.59607846f, 0.9843137f, 0.59607846f, 1.000f ); } }
    public static Color DarkSeaGreen              { get { return new Color( 0.56078434f, 0.7372549f, 0.56078434f, 1.000f ); } }
    public static Color MediumSeaGreen            { get { return new Color( 0.23529412f, 0.7019608f, 0.44313726f, 1.000f ); } }
    public static Color SeaGreen                  { get { return new Color( 0.18039216f, 0.54509807f, 0.34117648f, 1.000f ); } }
    public static Color ForestGreen               { get { return new Color( 0.13333334f, 0.54509807f, 0.13333334f, 1.000f ); } }
    public static Color Green                     { get { return new Color( 0.000f, 0.5019608f, 0.000f, 1.000f ); } }
    public static Color DarkGreen                 { get { return new Color( 0.000f, 0.39215687f, 0.000f, 1.000f ); } }
    public static Color MediumAquamarine          { get { return new Color( 0.400f, 0.8039216f, 0.6666667f, 1.000f ); } }
    /// <summary>
    /// Aqua and Cyan hold identical channel values, so ByName gives the same colour for either
    /// name, whichever property the reflection lookup meets first.
    /// </summary>
    public static Color Aqua                      { get { return new Color( 0.000f, 1.000f, 1.000f, 1.000f ); } }
    public static Color Cyan                      { get { return new Color( 0.000f, 1.000f, 1.000f, 1.000f ); } }
    public static Color LightCyan                 { get { return new Color( 0.8784314f, 1.000f, 1.000f, 1.000f ); } }
    public static Color PaleTurquoise             { get { return new Color( 0.6862745f, 0.93333334f, 0.93333334f, 1.000f ); } }
    public static Color Aquamarine                { get { return new Color( 0.49803922f, 1.000f, 0.83137256f, 1.000f ); } }
    public static Color Turquoise                 { get { return new Color( 0.2509804f, 0.8784314f, 0.8156863f, 1.000f ); } }
    public static Color MediumTurquoise           { get { return new Color( 0.28235295f, 0.81960785f, 0.800f, 1.000f ); } }
    public static Color DarkTurquoise             { get { return new Color( 0.000f, 0.80784315f, 0.81960785f, 1.000f ); } }
    public static Color LightSeaGreen             { get { return new Color( 0.1254902f, 0.69803923f, 0.6666667f, 1.000f ); } }
    public static Color CadetBlue                 { get { return new Color( 0.37254903f, 0.61960787f, 0.627451f, 1.000f ); } }
    public static Color DarkCyan                  { get { return new Color( 0.000f, 0.54509807f, 0.54509807f, 1.000f ); } }
    public static Color Teal                      { get { return new Color( 0.000f, 0.5019608f, 0.5019608f, 1.000f ); } }
    public static Color LightSteelBlue            { get { return new Color( 0.6901961f, 0.76862746f, 0.87058824f, 1.000f ); } }
    public static Color PowderBlue                { get { return new Color( 0.6901961f, 0.8784314f, 0.9019608f, 1.000f ); } }
    public static Color LightBlue                 { get { return new Color( 0.6784314f, 0.84705883f, 0.9019608f, 1.000f ); } }
    public static Color SkyBlue                   { get { return new Color( 0.5294118f, 0.80784315f, 0.92156863f, 1.000f ); } }
    public static Color LightSkyBlue              { get { return new Color( 0.5294118f, 0.80784315f, 0.98039216f, 1.000f ); } }
    public static Color DeepSkyBlue               { get { return new Color( 0.000f, 0.7490196f, 1.000f, 1.000f ); } }
    public static Color DodgerBlue                { get { return new Color( 0.11764706f, 0.5647059f, 1.000f, 1.000f ); } }
    public static Color CornflowerBlue            { get { return new Color( 0.39215687f, 0.58431375f, 0.92941177f, 1.000f ); } }
    public static Color SteelBlue                 { get { return new Color( 0.27450982f, 0.50980395f, 0.7058824f, 1.000f ); } }
    public static Color RoyalBlue                 { get { return new Color( 0.25490198f, 0.4117647f, 0.88235295f, 1.000f ); } }
    public static Color Blue                      { get { return new Color( 0.000f, 0.000f, 1.000f, 1.000f ); } }
    public static Color MediumBlue                { get { return new Color( 0.000f, 0.000f, 0.8039216f, 1.000f ); } }
    public static Color DarkBlue                  { get { return new Color( 0.000f, 0.000f, 0.54509807f, 1.000f ); } }
    public static Color Navy                      { get { return new Color( 0.000f, 0.000f, 0.5019608f, 1.000f ); } }
    public static Color MidnightBlue              { get { return new Color( 0.09803922f, 0.09803922f, 0.4392157f, 1.000f ); } }
    public static Color White                     { get { return new Color( 1.000f, 1.000f, 1.000f, 1.000f ); } }
    public static Color Snow                      { get { return new Color( 1.000f, 0.98039216f, 0.98039216f, 1.000f ); } }
    public static Color Honeydew                  { get { return new Color( 0.9411765f, 1.000f, 0.9411765f, 1.000f ); } }
    public static Color MintCream                 { get { return new Color( 0.9607843f, 1.000f, 0.98039216f, 1.000f ); } }
    public static Color Azure                     { get { return new Color( 0.9411765f, 1.000f, 1.000f, 1.000f ); } }
    public static Color AliceBlue                 { get { return new Color( 0.9411765f, 0.972549f, 1.000f, 1.000f ); } }
    public static Color GhostWhite                { get { return new Color( 0.972549f, 0.972549f, 1.000f, 1.000f ); } }
    public static Color WhiteSmoke                { get { return new Color( 0.9607843f, 0.9607843f, 0.9607843f, 1.000f ); } }
    public static Color Seashell                  { get { return new Color( 1.000f, 0.9607843f, 0.93333334f, 1.000f ); } }
    public static Color Beige                     { get { return new Color( 0.9607843f, 0.9607843f, 0.8627451f, 1.000f ); } }
    public static Color OldLace                   { get { return new Color( 0.99215686f, 0.9607843f, 0.9019608f, 1.000f ); } }
    public static Color FloralWhite               { get { return new Color( 1.000f, 0.98039216f, 0.9411765f, 1.000f ); } }
    public static Color Ivory                     { get { return new Color( 1.000f, 1.000f, 0.9411765f, 1.000f ); } }
    public static Color AntiqueWhite              { get { return new Color( 0.98039216f, 0.92156863f, 0.84313726f, 1.000f ); } }
    public static Color Linen                     { get { return new Color( 0.98039216f, 0.9411765f, 0.9019608f, 1.000f ); } }
    public static Color LavenderBlush             { get { return new Color( 1.000f, 0.9411765f, 0.9607843f, 1.000f ); } }
    public static Color MistyRose                 { get { return new Color( 1.000f, 0.89411765f, 0.88235295f, 1.000f ); } }
    public static Color Gainsboro                 { get { return new Color( 0.8627451f, 0.8627451f, 0.8627451f, 1.000f ); } }
    public static Color LightGray                 { get { return new Color( 0.827451f, 0.827451f, 0.827451f, 1.000f ); } }
    public static Color Silver                    { get { return new Color( 0.7529412f, 0.7529412f, 0.7529412f, 1.000f ); } }
    public static Color DarkGray                  { get { return new Color( 0.6627451f, 0.6627451f, 0.6627451f, 1.000f ); } }
    /// <summary>
    /// Differs from UnityEngine.Color.gray, which uses 0.5 per channel, so the two greys are not
    /// interchangeable in equality checks.
    /// </summary>
    public static Color Gray                      { get { return new Color( 0.5019608f, 0.5019608f, 0.5019608f, 1.000f ); } }
    public static Color DimGray                   { get { return new Color( 0.4117647f, 0.4117647f, 0.4117647f, 1.000f ); } }
    public static Color LightSlateGray            { get { return new Color( 0.46666667f, 0.53333336f, 0.600f, 1.000f ); } }
    public static Color SlateGray                 { get { return new Color( 0.4392157f, 0.5019608f, 0.5647059f, 1.000f ); } }
    public static Color DarkSlateGray             { get { return new Color( 0.18431373f, 0.30980393f, 0.30980393f, 1.000f ); } }
    /// <summary>
    /// Black is also what ByName returns for an unknown name, so a caller cannot tell a miss apart
    /// from an explicit request for black.
    /// </summary>
    public static Color Black                     { get { return new Color( 0.000f, 0.000f, 0.000f, 1.000f ); } }
#endregion

    /// <summary>
    /// Matches the name against property names, ignoring case under the invariant culture, so
    /// "darkred", "DarkRed" and "DARKRED" all return DarkRed. A null or unmatched name does not
    /// throw here; it falls through to Black.
    /// </summary>
    public static Color ByName( string name )
    {
        // Reflection enumerates every public static property of ColorExt on each call, with no
        // cache, so each lookup pays that cost. FlattenHierarchy adds nothing, because a static
        // class has only object as its base.
        System.Reflection.PropertyInfo[] properties = typeof(ColorExt).GetProperties( (System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy) );
        foreach ( System.Reflection.PropertyInfo property in properties )
        {
            // String.Equals with a StringComparison returns false for a null argument, so a null
            // name never matches and ends at Black.
            if ( property.Name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) )
            {
                // The null target reads a static property. The unboxing cast assumes every public
                // static property here is a Color, so a property of any other type would throw
                // InvalidCastException once its name was requested.
                return (Color)(property.GetValue( null, null ));
            }
        }
        // Reached for a null, empty or misspelled name.
        return ColorExt.Black;
    }

    // Convert the RGB-color to HSV-space, where V = max(R, G, B), S = [V-min(R, G, B)]/V, and H depends on whether V is R, G, or B.
    public static void asHSV( this Color source, out float hue, out float saturation, out float value )
    {
        // Mathf's params overloads take only the three colour channels, so alpha plays no part in
        // the conversion and is not returned.
        float min = Mathf.Min( source.r, source.g, source.b );
        float max = Mathf.Max( source.r, source.g, source.b );
        // Value is simply the brightest channel; for example, (0.2, 0.6, 0.4) gives value 0.6.
        value = max;

        // Delta is the spread between the brightest and dimmest channels. In the example it is 0.6
        // - 0.2 = 0.4, giving saturation 0.4 / 0.6 ≈ 0.667.
        float delta = max - min;

        // Guards the division by max.
        if ( max != 0.0f )
            saturation = delta / max;
        else
        {
            // r = g = b = 0, s = 0, v = undefined.
            saturation = 0.0f;
            // Hue -1 is a marker rather than an angle, so callers must test for it before treating
            // hue as degrees; value has already been set to max before this point.
            hue = -1.0f;
            return;
        }

        // A grey with a non-zero value has no hue either, so it gets the same -1 marker.
        if ( delta == 0.0f )
        {
            hue = -1.0f;
            return;
        }

        // When two channels tie for max, the earlier test wins, so red takes precedence over green
        // and green over blue. Pure greys (delta 0) have already returned above, so delta is
        // non-zero here.
        if ( source.r == max )
        {
            // Between Magenta and Yellow, H is [-60..60] degrees where Magenta = -60 degrees, Yellow = 60 degrees.
            hue = ( source.g - source.b ) / delta;
        }
        else if ( source.g == max )
        {
            // Between Yellow and Cyan, H is [60..180] degrees where Yellow = 60 degrees, Cyan = 180 degrees.
            hue = 2.0f + ( source.b - source.r ) / delta;
        }
        else // source.b == max
        {
            // Between Cyan and Magenta, H is [180..300] degrees where Cyan = 180 degrees, Magenta = 300 degrees.
            hue = 4.0f + ( source.r - source.g ) / delta;
        }

        // Convert 'hue' to degrees.
        hue = hue * 60.0f;
        // Only the red branch can give a negative result, when blue exceeds green: (1, 0, 0.5)
        // gives (0 - 0.5) / 1 * 60 = -30, which wraps to 330. Finishing the earlier example, green
        // is max, so hue = (2 + (0.4 - 0.2) / 0.4) * 60 = 150.
        if ( hue < 0.0f ) hue += 360.0f;
    }

    // 'Given H in [0..360] degrees and S,V in [0..1]'
    public static Color fromHSV( float hue, float saturation, float value )
    {
        // Zero saturation means a grey, where hue has no meaning. This early return also lets the
        // -1 hue that asHSV gives greys come back without indexing a sector.
        if ( saturation == 0.0f )
        {
            // The three-argument constructor sets alpha to 1, as do all the returns below, so a
            // caller must reapply any alpha it took from a source colour.
            return new Color( value, value, value );
        }

        // Splits the colour circle into six 60-degree sectors; a hue of 150 becomes 2.5.
        hue = hue / 60.0f;
        // Floor gives the sector index, 2 for 2.5, and hf below gives the position inside that
        // sector, 0.5.
        int hueIndex = (int)Mathf.Floor( hue );
        float hf = hue - hueIndex;
        // p is the lowest channel in every sector; for V 0.6 and S 0.667 it is 0.6 * 0.333 ≈ 0.2.
        float p = value * ( 1.0f - saturation );
        // q falls from value toward p as hf goes from 0 to 1, for sectors where the third channel
        // is decreasing.
        float q = value * ( 1.0f - saturation * hf );
        // t rises from p toward value as hf grows; for the example, t = 0.6 * (1 - 0.667 * 0.5) ≈
        // 0.4.
        float t = value * ( 1.0f - saturation * ( 1.0f - hf ) );

        // Each case puts value in one channel and p in another, and slides the third with q or t.
        // Case 2 yields (p, value, t) = (0.2, 0.6, 0.4), recovering the colour traced through
        // asHSV.
        switch ( hueIndex )
        {
            case 0:
                return new Color( value, t, p );
            case 1:
                return new Color( q, value, p );
            case 2:
                return new Color( p, value, t );
            case 3:
                return new Color( p, q, value );
            case 4:
                return new Color( t, p, value );
            // Sector 5, from 300 to 360 degrees, lands here, together with any index outside 0 to
            // 4.
            default:
                return new Color( value, p, q );
        }
    }
}
