using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;

namespace VelraLor.RemoteSupportInstaller.Tests;

public class Form1Tests
{
    [Fact]
    public void CopyButtonsCopyTheirOwnValueAndNothingWhileEmpty()
    {
        Exception? failure = null;
        // The clipboard wants an STA thread, as Program.Main gives the window.
        var thread = new Thread(() =>
        {
            try
            {
                CopyButtons();
            }
            catch (Exception ex)
            {
                failure = ex;
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (failure is not null)
            ExceptionDispatchInfo.Capture(failure).Throw();
    }

    private static void CopyButtons()
    {
        using var form = new Form1();
        form.Show();
        var copyId = Field<Button>(form, "btnCopyId");
        var copyPassword = Field<Button>(form, "btnCopyPassword");

        Clipboard.SetText("earlier");
        copyId.PerformClick();
        copyPassword.PerformClick();
        Assert.Equal("earlier", Clipboard.GetText());

        Field<TextBox>(form, "txtId").Text = "123456789";
        Field<TextBox>(form, "txtPassword").Text = "Secret12345";
        copyId.PerformClick();
        Assert.Equal("123456789", Clipboard.GetText());
        copyPassword.PerformClick();
        Assert.Equal("Secret12345", Clipboard.GetText());
    }

    private static T Field<T>(Form1 form, string name) =>
        (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
}
