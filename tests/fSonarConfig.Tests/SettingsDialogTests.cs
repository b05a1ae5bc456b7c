/*
 * Each test creates the internal dialog by reflection, fills its controls from one Settings with
 * LoadSettings, copies them into a second Settings with SaveSettings, and asserts on what arrives.
 * The first test also writes that result with ToFile and reads it back with FromFile, covering the
 * template, aggregation scheme and interface rows. The second test checks how SaveSettings treats
 * a host that contains colons and a port box that holds no number.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Fenbelix.Sensor;
using Fenbelix.Sensor.Aggregation;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using Xunit;

// The settings dialog as frmMain drives it: LoadSettings from the profile, SaveSettings back,
// then the profile written to its file. The dialog and its controls are internal, so they are
// reached by reflection.
public class SettingsDialogTests
{
    /// <summary>
    /// Resolved once by full type name, so every helper below depends on this exact name.
    /// </summary>
    static readonly Type Dialog = Assembly.Load("fSonarConfig").GetType("fSonarConfig.frmSettings");

    /// <summary>
    /// Reads a private instance field by name and casts it; a wrong name makes GetField return null
    /// and the call throw before any assertion runs.
    /// </summary>
    static T Control<T>(Form f, string name) =>
        (T)Dialog.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);

    /// <summary>
    /// Invokes a non-public instance method with one Settings argument; an exception inside it
    /// reaches the test wrapped in TargetInvocationException.
    /// </summary>
    static void Call(Form f, string method, Settings s) =>
        Dialog.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { s });

    [Fact]
    public void ProfileRoundTripsThroughTheDialogAndTheHostLosesItsPort()
    {
        var template = new V9Template(302);
        // The first three field keys are reversed, so the ordered comparison of field types
        // further down also checks that field order survives.
        template.AddFieldsRange(V9Netflow.Fields.Keys.Take(3).Reverse().ToList());
        // The host carries its own port, 9995, which differs from RemotePort 9996; the box shows
        // the host text as given, but after saving only 9996 is expected to remain.
        var saved = new Settings { CaptureMode = CaptureMode.LibPcap, CaptureAll = true, DetectNextHopAddress = false,
                                   RemoteHost = "127.0.0.1:9995", RemotePort = 9996 };
        saved.FlowExport.ExportEngine = FlowExportFormat.NetFlowV9;
        saved.FlowExport.DefaultTemplate = template;
        saved.AggregationScheme.SchemeType = AggregationSchemeType.Prefix;
        saved.Interfaces.Add("lo", new InterfaceSettings { Name = "lo", CaptureFilter = "udp", CaptureIncoming = false });
        string file = Path.GetTempFileName();

        using (var dialog = (Form)Activator.CreateInstance(Dialog))
        {
            // LoadSettings must run first, because it fills the controls that SaveSettings later
            // reads.
            Call(dialog, "LoadSettings", saved);
            Assert.Equal("127.0.0.1:9995", Control<TextBox>(dialog, "txtRemoteHost").Text);
            Assert.Equal("9996", Control<TextBox>(dialog, "txtPort").Text);
            Assert.False(Control<CheckBox>(dialog, "chkFillNextHop").Checked);
            Assert.Equal("Prefix", Control<ComboBox>(dialog, "cmbAggregationScheme").Text);
            // Only checks that the label is not empty after loading, not what it says.
            Assert.NotEqual("", Control<Label>(dialog, "lbInfo").Text);

            // A default Settings, so every value asserted later comes from the dialog's controls
            // rather than from saved.
            var result = new Settings();
            Call(dialog, "SaveSettings", result);
            result.ToFile(file);
        }

        var back = Settings.FromFile(file);
        // The file is deleted before the assertions, so a failing assertion does not leave it
        // behind.
        File.Delete(file);
        Assert.Equal("127.0.0.1", back.RemoteHost);
        Assert.Equal(9996, back.RemotePort);
        Assert.Equal(CaptureMode.LibPcap, back.CaptureMode);
        Assert.True(back.CaptureAll);
        Assert.False(back.DetectNextHopAddress);
        Assert.Equal(FlowExportFormat.NetFlowV9, back.FlowExport.ExportEngine);
        Assert.Equal(AggregationSchemeType.Prefix, back.AggregationScheme.SchemeType);
        Assert.Equal(302, back.FlowExport.DefaultTemplate.TemplateId);
        Assert.Equal(template.GetFields().Select(f => f.Type), back.FlowExport.DefaultTemplate.GetFields().Select(f => f.Type));
        // Only the checked row (the saved loopback device) is kept, with its own settings.
        Assert.Equal(new[] { "lo" }, back.Interfaces.Keys.ToArray());
        Assert.Equal("udp", back.Interfaces["lo"].CaptureFilter);
        Assert.False(back.Interfaces["lo"].CaptureIncoming);
    }

    [Fact]
    public void AnIPv6HostIsKeptWholeAndAPortThatIsNoNumberKeepsThePreviousPort()
    {
        using (var dialog = (Form)Activator.CreateInstance(Dialog))
        {
            Call(dialog, "LoadSettings", new Settings());
            Control<TextBox>(dialog, "txtRemoteHost").Text = "::1";
            Control<TextBox>(dialog, "txtPort").Text = "port";
            // "port" does not parse as a number, so the assertion expects SaveSettings to leave
            // 4739 in place rather than overwrite it.
            var result = new Settings { RemotePort = 4739 };
            Call(dialog, "SaveSettings", result);
            Assert.Equal("::1", result.RemoteHost);
            Assert.Equal(4739, result.RemotePort);
        }
    }
}
