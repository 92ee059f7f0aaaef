namespace VelraLor.RemoteSupportInstaller;

/// <summary>
/// A progress bar drawn in the theme: a Field track with a Signal fill. Style and Value keep their
/// ProgressBar meaning.
/// </summary>
internal sealed class ThemedProgressBar : ProgressBar
{
    // A user-painted bar gets no native marquee animation, so this timer moves the block itself.
    private readonly System.Windows.Forms.Timer marqueeTimer = new() { Interval = 30 };
    private int marqueeOffset;

    public ThemedProgressBar()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        marqueeTimer.Tick += (_, _) =>
        {
            if (Style != ProgressBarStyle.Marquee)
                return;
            // The block starts fully left of the track and leaves it fully to the right.
            marqueeOffset = (marqueeOffset + 6) % (Width + Width / 4);
            Invalidate();
        };
        marqueeTimer.Start();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        using (var track = new SolidBrush(UiTheme.Field))
        {
            g.FillRectangle(track, ClientRectangle);
        }
        using var fill = new SolidBrush(UiTheme.Signal);
        if (Style == ProgressBarStyle.Marquee)
        {
            var block = Width / 4;
            g.FillRectangle(fill, marqueeOffset - block, 0, block, Height);
        }
        else
        {
            var span = Math.Max(1, Maximum - Minimum);
            g.FillRectangle(fill, 0, 0, Width * (Value - Minimum) / span, Height);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            marqueeTimer.Dispose();
        base.Dispose(disposing);
    }
}
