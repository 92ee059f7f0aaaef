namespace VelraLor.RemoteSupportInstaller;

/// <summary>
/// The installer window's palette and fonts, shared by Form1 and the themed controls so that they
/// stay one look.
/// </summary>
internal static class UiTheme
{
    // Ink2 is a little lighter than Ink: the window fades from Ink2 at the top to Ink at the bottom.
    public static readonly Color Ink = Color.FromArgb(10, 13, 27);
    public static readonly Color Ink2 = Color.FromArgb(25, 31, 56);
    public static readonly Color Mist = Color.FromArgb(184, 195, 214);
    public static readonly Color Paper = Color.FromArgb(246, 248, 252);
    public static readonly Color Fog = Color.FromArgb(112, 122, 146);
    // The cyan of the top-right glow.
    public static readonly Color Signal = Color.FromArgb(69, 237, 242);
    // The violet of the bottom-left glow.
    public static readonly Color Violet = Color.FromArgb(73, 41, 154);
    public static readonly Color Field = Color.FromArgb(15, 19, 37);
    public static readonly Color Line = Color.FromArgb(50, 58, 88);

    // Segoe UI and Consolas are on every Windows; elsewhere (Mono on Linux) a missing family falls
    // back to a default one.
    public static Font Display(float size, FontStyle style) => new("Segoe UI Semibold", size, style);

    public static Font Body(float size, FontStyle style = FontStyle.Regular) => new("Segoe UI", size, style);

    public static Font Mono(float size, FontStyle style = FontStyle.Regular) => new("Consolas", size, style);
}
