/*
 * Data carriers for an install outcome with credentials and log path, a finished command's exit
 * code, output and timeout flag, and server settings.
 */
namespace VelraLor.RemoteSupportInstaller;

public sealed record InstallResult(bool Success, string RustDeskId, string Password, string LogPath, string ErrorMessage);
public sealed record CommandResult(int ExitCode, string StdOut, string StdErr, bool TimedOut);
public sealed class RustDeskServerConfig
{
    /// <summary>
    /// Each setting starts as an empty string, not null.
    /// </summary>
    public string Host { get; set; } = "";
    public string Relay { get; set; } = "";
    public string Api { get; set; } = "";
    public string Key { get; set; } = "";
}
