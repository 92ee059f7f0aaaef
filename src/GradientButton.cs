using System.Drawing.Drawing2D;

namespace VelraLor.RemoteSupportInstaller;

/// <summary>
/// The primary action button: paints its own fill as a gradient in the colours of the window's two
/// glows.
/// </summary>
internal sealed class GradientButton : Button
{
    public GradientButton()
    {
        FlatStyle = FlatStyle.Flat;
        FlatAppearance.BorderSize = 0;
        Font = UiTheme.Body(10f, FontStyle.Bold);
        ForeColor = UiTheme.Paper;
        Cursor = Cursors.Hand;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var rect = ClientRectangle;
        // The form disables the button for the whole install, so a disabled button drops its glow
        // colours and its text dims, to read plainly as unavailable.
        var (from, to, text) = Enabled
            ? (UiTheme.Violet, Color.FromArgb(0, 150, 170), UiTheme.Paper)
            : (UiTheme.Line, UiTheme.Field, UiTheme.Fog);
        using (var brush = new LinearGradientBrush(rect, from, to, 0f))
        {
            e.Graphics.FillRectangle(brush, rect);
        }
        TextRenderer.DrawText(e.Graphics, Text, Font, rect, text,
            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
}
