namespace VelraLor.RemoteSupportInstaller;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        Application.Run(new Form1());
    }
}

internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        // Must run before any window is created, otherwise it throws InvalidOperationException.
        Application.SetCompatibleTextRenderingDefault(false);
#if NET
        // SetHighDpiMode exists only in WinForms on .NET Core 3.0 and later, not in net48 or Mono.
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}
