using Xunit;

namespace VelraLor.RemoteSupportInstaller.Tests;

// Runs the engine as Form1 does, against stubs/rustdesk.exe copied beside the test assembly. The
// tests of one class run one at a time, so they may share ProgramFiles and the files beside it.
public class RustDeskInstallerEngineTests : IDisposable
{
    private readonly string programFiles = Path.Combine(Path.GetTempPath(), "rsi-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string installer = Path.Combine(AppContext.BaseDirectory, "rustdesk.exe");
    private readonly List<string> lines = new();

    public RustDeskInstallerEngineTests()
    {
        Directory.CreateDirectory(programFiles);
        Environment.SetEnvironmentVariable("ProgramFiles", programFiles);
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "server-config.json"),
            "{ \"Host\": \"support.example.test\", \"Relay\": \"\", \"Key\": \"Key+123=\" }");
    }

    public void Dispose() => Directory.Delete(programFiles, true);

    private Task<InstallResult> Install() => new RustDeskInstallerEngine(lines.Add).InstallAsync();

    [Fact]
    public async Task InstallAppliesTheSettingsAndReturnsTheClientsIdAndPassword()
    {
        var result = await Install();

        Assert.True(result.Success, result.ErrorMessage);
        var state = Path.Combine(programFiles, "RustDesk");
        Assert.Equal(File.ReadAllText(Path.Combine(state, "id")).Trim(), result.RustDeskId);
        Assert.Equal(File.ReadAllText(Path.Combine(state, "password")).Trim(), result.Password);
        Assert.Matches("^[A-Za-z0-9]{10,}$", result.Password);
        Assert.Equal(new[] { "custom-rendezvous-server=support.example.test", "key=Key+123=" },
            File.ReadAllLines(Path.Combine(state, "options")));
        var log = File.ReadAllText(result.LogPath);
        Assert.NotEmpty(lines);
        Assert.All(lines, line => Assert.Contains(line, log));
    }

    [Fact]
    public async Task MissingInstallerFailsNamingIt()
    {
        File.Move(installer, installer + ".away");
        try
        {
            var result = await Install();

            Assert.False(result.Success);
            Assert.Contains("installer not found: " + installer, result.ErrorMessage);
            Assert.True(File.Exists(result.LogPath));
        }
        finally
        {
            File.Move(installer + ".away", installer);
        }
    }

    [Fact]
    public async Task FailingCommandFailsWithItsExitCodeAndError()
    {
        // With ProgramFiles below a plain file, the installer cannot make its folder.
        var plainFile = Path.Combine(programFiles, "plain");
        File.WriteAllText(plainFile, "");
        Environment.SetEnvironmentVariable("ProgramFiles", plainFile);

        var result = await Install();

        Assert.False(result.Success);
        Assert.Contains("RustDesk installer failed with exit code 1: mkdir", result.ErrorMessage);
        Assert.True(File.Exists(result.LogPath));
    }
}
