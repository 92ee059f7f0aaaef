namespace VelraLor.RemoteSupportInstaller;

/// <summary>
/// The Setup Status box: multiline and scrollable, so that every status line shows and
/// AppendText with ScrollToCaret keeps the newest one in view; read-only because only the installer
/// writes to it.
/// </summary>
internal sealed class ThemedLogBox : TextBox
{
    public ThemedLogBox()
    {
        Multiline = true;
        ReadOnly = true;
        BorderStyle = BorderStyle.None;
        ScrollBars = ScrollBars.Vertical;
    }
}
