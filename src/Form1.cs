/*
 * Builds the installer window in code, paints its themed background, and runs the install when the
 * button is clicked. BuildUi replaces the designer's placeholder with absolutely positioned
 * controls styled through UiTheme and custom control types. The install button calls
 * RunInstallAsync, which clears earlier output and hands AppendStatus to RustDeskInstallerEngine
 * as its progress callback. It then awaits the result and either fills the ID and password boxes
 * or shows the error and log path. AppendStatus moves itself onto the UI thread, so the engine may
 * call it from any thread.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace VelraLor.RemoteSupportInstaller;

public partial class Form1 : Form
{
    /// <summary>
    /// These placeholder instances keep the fields non-null until BuildUi replaces each one with
    /// the configured control.
    /// </summary>
    private GradientButton btnInstall = new();
    private GhostButton btnCopyId = new();
    private GhostButton btnCopyPassword = new();
    private ThemedLogBox txtStatus = new();
    private TextBox txtId = new();
    private TextBox txtPassword = new();
    private ThemedProgressBar progressBar = new();
    /// <summary>
    /// Holds the log path of the latest run and is reset to empty at the start of each run.
    /// </summary>
    private string latestLogPath = "";

    public Form1()
    {
        // InitializeComponent must run first because it creates the components container that
        // Dispose releases; BuildUi then overrides the size and title it set.
        InitializeComponent();
        BuildUi();
    }

    // ---------------- UI ----------------
    private void BuildUi()
    {
        SuspendLayout();
        // Clearing removes anything added earlier, so the form holds only the controls built
        // below.
        Controls.Clear();
        // Double buffering reduces flicker from the gradient and glows drawn in OnPaintBackground.
        DoubleBuffered = true;
        Text = "VelraLor Remote Agent Installer";
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(744, 705);
        Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        BackColor = UiTheme.Ink;
        ForeColor = UiTheme.Mist;

        // ----- Title motif + logo -----
        var titleLogo = new PictureBox
        {
            Left = 20,
            Top = 22,
            Width = 250,
            Height = 94,
            SizeMode = PictureBoxSizeMode.Zoom,
            BackColor = Color.Transparent,
            Image = LoadAssetImage("logo-white.png")
        };

        // Loaded at 35% opacity so it appears as a faded mark; if the file is not found, Image is
        // null and the box shows nothing.
        var logo = new PictureBox
        {
            Left = 510,
            Top = 55,
            Width = 155,
            Height = 155,
            SizeMode = PictureBoxSizeMode.Zoom,
            BackColor = Color.Transparent,
            Image = LoadAssetImage("logo-hd.png", 0.35f)
        };
        var lblTitle = new Label
        {
            Text = "Remote Support Setup",
            Font = UiTheme.Display(18f, FontStyle.Bold),
            ForeColor = UiTheme.Paper,
            BackColor = Color.Transparent,
            Left = 24,
            Top = 124,
            AutoSize = true
        };
        var lblSubtitle = new Label
        {
            Text = "This tool installs and configures remote support for this computer.",
            Font = UiTheme.Body(10f),
            ForeColor = UiTheme.Mist,
            BackColor = Color.Transparent,
            Left = 27,
            Top = 166,
            AutoSize = true
        };
        var lblDisclaimer = new Label
        {
            Text = "Only run this installer if you are receiving support from VelraLor.",
            Font = UiTheme.Body(9f, FontStyle.Italic),
            ForeColor = UiTheme.Fog,
            BackColor = Color.Transparent,
            Left = 27,
            Top = 188,
            AutoSize = true
        };

        // ----- Primary action -----
        btnInstall = new GradientButton
        {
            Text = "Install Remote Support",
            Left = 24,
            Top = 220,
            Width = 220,
            Height = 44
        };
        // The handler awaits the install so the UI thread stays responsive, and RunInstallAsync
        // disables this button so a second run cannot start meanwhile.
        btnInstall.Click += async (_, _) => await RunInstallAsync();

        progressBar = new ThemedProgressBar
        {
            Left = 24,
            Top = 282,
            Width = 690,
            Height = 18
        };

        // ----- Log section -----
        var lblStatus = MonoLabel("Setup Status", 24, 318);
        // No position or size is set here because MakeFieldWrapper places the box inside its
        // border panel.
        txtStatus = new ThemedLogBox
        {
            Font = UiTheme.Mono(9f),
            BackColor = UiTheme.Field,
            ForeColor = UiTheme.Mist
        };
        // A 690x202 wrapper gives the log box 688x200 at (1,1) inside it.
        var logWrap = MakeFieldWrapper(txtStatus, 24, 340, 690, 202);

        // ----- ID / password fields -----
        var lblId = MonoLabel("RustDesk ID / Code", 24, 554);
        txtId = MakeValueBox();
        var idWrap = MakeFieldWrapper(txtId, 24, 576, 460, 30);
        btnCopyId = new GhostButton
        {
            Text = "Copy ID",
            Left = 500,
            Top = 576,
            Width = 100,
            Height = 30
        };
        // Blank text is skipped so the clipboard is not overwritten with nothing, and
        // Clipboard.SetText rejects an empty string.
        btnCopyId.Click += (_, _) =>
        {
            if (!string.IsNullOrWhiteSpace(txtId.Text))
                Clipboard.SetText(txtId.Text);
        };

        var lblPw = MonoLabel("Temporary Password", 24, 616);
        txtPassword = MakeValueBox();
        var pwWrap = MakeFieldWrapper(txtPassword, 24, 638, 460, 30);
        btnCopyPassword = new GhostButton
        {
            Text = "Copy Password",
            Left = 500,
            Top = 638,
            Width = 130,
            Height = 30
        };
        btnCopyPassword.Click += (_, _) =>
        {
            if (!string.IsNullOrWhiteSpace(txtPassword.Text))
                Clipboard.SetText(txtPassword.Text);
        };

        // In WinForms, controls added earlier sit in front of later ones in the z-order.
        Controls.Add(logo);
        Controls.Add(titleLogo);
        Controls.Add(lblTitle);
        Controls.Add(lblSubtitle);
        Controls.Add(lblDisclaimer);
        Controls.Add(btnInstall);
        Controls.Add(progressBar);
        Controls.Add(lblStatus);
        Controls.Add(logWrap);
        Controls.Add(lblId);
        Controls.Add(idWrap);
        Controls.Add(btnCopyId);
        Controls.Add(lblPw);
        Controls.Add(pwWrap);
        Controls.Add(btnCopyPassword);

        // Passing false skips an immediate layout pass, since every control has absolute
        // coordinates.
        ResumeLayout(false);
    }

    /// <summary>
    /// Returns the first existing candidate path as a new bitmap whose alpha is multiplied by
    /// opacity clamped to 0..1, or null when no candidate exists. For example, 0.35 turns a fully
    /// opaque pixel (alpha 255) into alpha of about 89.
    /// </summary>
    private static Image? LoadAssetImage(string fileName, float opacity = 1.0f)
    {
        var baseDir = AppContext.BaseDirectory;
        var candidates = new List<string>
        {
            Path.Combine(baseDir, "Assets", fileName),
            Path.Combine(baseDir, fileName),
            Path.Combine(Environment.CurrentDirectory, "Assets", fileName)
        };

        var dir = new DirectoryInfo(baseDir);
        // i = 0 is the base directory itself, so the walk covers it and up to five parents,
        // stopping early at the root, where Parent is null.
        for (var i = 0; i < 6 && dir is not null; i++, dir = dir.Parent)
        {
            candidates.Add(Path.Combine(dir.FullName, "Assets", fileName));
        }

        // List order sets priority: the executable's Assets folder wins over its own folder, the
        // working directory and the ancestors.
        var pick = candidates.FirstOrDefault(File.Exists);
        if (pick is null)
            return null;
        var source = Image.FromFile(pick);
        try
        {
            // A new Bitmap is 32bpp ARGB and starts transparent, so the scaled alpha survives in
            // the copy.
            var bmp = new Bitmap(source.Width, source.Height);
            using var g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            // A new ColorMatrix is the identity, so only the alpha scale in Matrix33 changes.
            var matrix = new ColorMatrix
            {
                Matrix33 = Math.Max(0f, Math.Min(1f, opacity))
            };
            using var attrs = new ImageAttributes();
            attrs.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            g.DrawImage(source,
                new Rectangle(0, 0, bmp.Width, bmp.Height),
                0,
                0,
                source.Width,
                source.Height,
                GraphicsUnit.Pixel,
                attrs);
            return bmp;
        }
        finally
        {
            // Disposing the source releases the file, because Image.FromFile keeps it locked; the
            // returned copy has no tie to it.
            source.Dispose();
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        var g = e.Graphics;
        var rect = ClientRectangle;

        // The 90° angle runs the gradient vertically, from Ink2 at the top to Ink at the bottom.
        using (var bgBrush = new LinearGradientBrush(rect, UiTheme.Ink2, UiTheme.Ink, 90f))
        {
            g.FillRectangle(bgBrush, rect);
        }

        g.SmoothingMode = SmoothingMode.AntiAlias;
        // Both glows hang partly off the edges. On the 744x705 client, the top-right one is
        // centred near (684, 50) and the bottom-left one near (30, 695), with alphas of 46 and 40
        // out of 255.
        DrawGlow(g, new Rectangle(rect.Width - 280, -170, 440, 440), Color.FromArgb(46, UiTheme.Signal));
        DrawGlow(g, new Rectangle(-200, rect.Height - 240, 460, 460), Color.FromArgb(40, UiTheme.Violet));
    }

    /// <summary>
    /// The path gradient fades from the centre colour to the same colour at zero alpha on the
    /// ellipse edge, which gives a soft radial glow.
    /// </summary>
    private static void DrawGlow(Graphics g, Rectangle area, Color center)
    {
        using var path = new GraphicsPath();
        path.AddEllipse(area);
        using var brush = new PathGradientBrush(path)
        {
            CenterColor = center,
            SurroundColors = new[] { Color.FromArgb(0, center) }
        };
        g.FillPath(brush, path);
    }

    private static Label MonoLabel(string text, int left, int top) =>
        new()
        {
            Text = text.ToUpperInvariant(),
            Font = UiTheme.Mono(8f, FontStyle.Bold),
            ForeColor = UiTheme.Signal,
            BackColor = Color.Transparent,
            Left = left,
            Top = top,
            AutoSize = true
        };

    /// <summary>
    /// Multiline lets the box take the height MakeFieldWrapper gives it instead of its font-based
    /// single-line height. ReadOnly still allows selecting and copying.
    /// </summary>
    private static TextBox MakeValueBox() =>
        new()
        {
            Multiline = true,
            ReadOnly = true,
            BorderStyle = BorderStyle.None,
            Font = UiTheme.Mono(10f),
            BackColor = UiTheme.Field,
            ForeColor = UiTheme.Paper
        };

    /// <summary>
    /// Wraps an inner control with a 1px line that flips to the signal colour on focus.
    /// </summary>
    private static Panel MakeFieldWrapper(Control inner, int left, int top, int width, int height)
    {
        var wrap = new Panel
        {
            Left = left,
            Top = top,
            Width = width,
            Height = height,
            BackColor = UiTheme.Line,
            Padding = new Padding(1)
        };
        // The 1px inset on every side leaves a ring of panel colour as the border; a 460x30
        // wrapper holds a 458x28 inner box.
        inner.Location = new Point(1, 1);
        inner.Size = new Size(width - 2, height - 2);
        wrap.Controls.Add(inner);

        inner.Enter += (_, _) => wrap.BackColor = UiTheme.Signal;
        inner.Leave += (_, _) => wrap.BackColor = UiTheme.Line;
        return wrap;
    }

    /// <summary>
    /// Resets the UI, runs the engine with a marquee bar because the engine reports no percentage,
    /// and then shows the outcome. The button is disabled for the whole run and re-enabled at the
    /// end.
    /// </summary>
    private async Task RunInstallAsync()
    {
        btnInstall.Enabled = false;
        txtStatus.Clear();
        txtId.Clear();
        txtPassword.Clear();
        latestLogPath = "";

        progressBar.Style = ProgressBarStyle.Marquee;
        progressBar.Value = 0;

        AppendStatus("Starting installer...");

        var engine = new RustDeskInstallerEngine(AppendStatus);
        var result = await engine.InstallAsync();
        latestLogPath = result.LogPath;

        progressBar.Style = ProgressBarStyle.Continuous;
        // Switching back to Continuous makes the bar show a real value: full on success, empty on
        // failure.
        progressBar.Value = result.Success ? 100 : 0;

        if (result.Success)
        {
            txtId.Text = result.RustDeskId;
            txtPassword.Text = result.Password;

            MessageBox.Show(
                "Remote support setup completed successfully.",
                "Setup Complete",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );
        }
        else
        {
            // The log path is included so the user can find the detailed log after a failure.
            MessageBox.Show(
                "Setup failed.\n\n" + result.ErrorMessage + "\n\nLog:\n" + result.LogPath,
                "Setup Failed",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
        }

        btnInstall.Enabled = true;
    }

    private void AppendStatus(string message)
    {
        // Called from a worker thread, Invoke re-runs this method on the UI thread and blocks the
        // caller until the line has been appended.
        if (txtStatus.InvokeRequired)
        {
            txtStatus.Invoke(() => AppendStatus(message));
            return;
        }

        txtStatus.AppendText(message + Environment.NewLine);
        // Putting the caret at the end and scrolling keeps the newest line in view.
        txtStatus.SelectionStart = txtStatus.Text.Length;
        txtStatus.ScrollToCaret();
    }
}
