namespace VelraLor.RemoteSupportInstaller;

/// <summary>
/// A flat secondary button: no fill of its own over the window, a 1px border that turns to the
/// signal colour while the mouse is over it.
/// </summary>
internal sealed class GhostButton : Button
{
    public GhostButton()
    {
        FlatStyle = FlatStyle.Flat;
        BackColor = UiTheme.Ink;
        ForeColor = UiTheme.Mist;
        Font = UiTheme.Body(9f);
        FlatAppearance.BorderSize = 1;
        FlatAppearance.BorderColor = UiTheme.Line;
        FlatAppearance.MouseOverBackColor = UiTheme.Ink;
        FlatAppearance.MouseDownBackColor = UiTheme.Field;
        Cursor = Cursors.Hand;
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        FlatAppearance.BorderColor = UiTheme.Signal;
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        FlatAppearance.BorderColor = UiTheme.Line;
        base.OnMouseLeave(e);
    }
}
