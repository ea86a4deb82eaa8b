using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Each test runs the Civil 3D stand-in in a folder of its own: the subassembly's static constructor runs once per process.
public class ProxyTests
{
    const string Values = " IP_Carriageway_Example_P02 f9ef09c7bf2d4626a7c771bb17dd44da 13.4.2119.0";
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    string Template => Path.Combine(dir, "ProxyDllTemplate.tpl");
    string Proxy => Path.Combine(dir, "f9ef09c7bf2d4626a7c771bb17dd44da_Proxy.dll");

    public ProxyTests()
    {
        foreach (string file in new[] { "Civil3D.exe", "ProxyDllTemplate.tpl", "IP_Carriageway_Example_P02.dll" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(dir, file));
    }

    string RunHost()
    {
        var start = new ProcessStartInfo("mono", "Civil3D.exe IP_Carriageway_Example_P02.dll")
        { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        using (Process host = Process.Start(start))
            return host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
    }

    [Fact]
    public void FirstLoadWritesProxyAndForwardsCallsInHostOrder()
    {
        Assert.False(File.Exists(Proxy));
        string calls = string.Concat(new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" }.Select(call => call + Values + "\n"));
        Assert.Equal(calls, RunHost());
        Assert.True(File.Exists(Proxy));
    }

    [Fact]
    public void ProxyIsCompiledAgainOnlyWhenTemplateIsNewer()
    {
        RunHost();
        File.WriteAllText(Template, File.ReadAllText(Template).Replace("\"Draw\"", "\"Redraw\""));
        File.SetLastWriteTime(Template, File.GetLastWriteTime(Proxy).AddMinutes(-1));
        Assert.DoesNotContain("Redraw", RunHost());
        File.SetLastWriteTime(Template, DateTime.Now.AddMinutes(1));
        Assert.Contains("Redraw" + Values, RunHost());
        File.Delete(Template);
        Assert.Contains("Redraw" + Values, RunHost());
    }

    [Fact]
    public void TemplateThatDoesNotCompileStopsTheLoad()
    {
        File.WriteAllText(Template, "not C#");
        string output = RunHost();
        Assert.Contains("Failed to compile assembly from source!", output);
        Assert.DoesNotContain(Values, output);
    }
}
