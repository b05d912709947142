/*
 * Tests the diagnostics control panel against the stubbed pendant SDK, one test at a time, because
 * the tests share Application.OpenForms, the static Controller.SaveTime and the temp folder. The
 * constructor builds a fresh panel, window and folder for each test, and Dispose closes any input
 * pads still open, resets SaveTime and deletes the folder. Helpers read the panel's private fields
 * by reflection. Pads and message boxes appear later and may be raised from the save thread, so
 * Box and Pad must pump the message loop before Dismiss or Answer can click their buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.ControlPanel;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the panel as the shell hosts it: created from its attribute, installed and shown in a
/// window, with its boxes, the alpha pad and the folder browser answered through their buttons.
/// </summary>
public class PanelTests : IDisposable
{
    /// <summary>
    /// Message boxes are found by the text that a key maps to in the *.texts files; a key missing
    /// there throws KeyNotFoundException.
    /// </summary>
    private readonly TpsResourceManager _texts = new TpsResourceManager();
    private readonly Form _window = new Form { ClientSize = new System.Drawing.Size(640, 480) };
    /// <summary>
    /// "N" gives 32 hex digits with no hyphens, so each test gets its own folder. FullName has no
    /// trailing separator, which is why the tests append "/".
    /// </summary>
    private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sysdiag-" + Guid.NewGuid().ToString("N"))).FullName;
    private readonly TpsControlPanelSysDiag _panel;
    private readonly bool _installed;

    public PanelTests()
    {
        Type type = typeof(TpsControlPanelSysDiag);
        TacControlPanelInfoAttribute info = (TacControlPanelInfoAttribute)Attribute.GetCustomAttribute(type, typeof(TacControlPanelInfoAttribute));
        // The panel is created from the attribute's ClassName, not with new, so a wrong ClassName
        // fails every test.
        _panel = (TpsControlPanelSysDiag)type.Assembly.CreateInstance(info.ClassName);
        _installed = _panel.Install(null, null);
        _window.Controls.Add(_panel);
        // The window is shown but Application.Run is never called, so events run only when Pump
        // calls DoEvents.
        _window.Show();
    }

    public void Dispose()
    {
        // ToList takes a copy because closing a form removes it from OpenForms while the loop is
        // reading it.
        foreach (Form pad in Application.OpenForms.OfType<InputPad>().ToList())
        {
            pad.Close();
        }
        _window.Dispose();
        // SaveTime is static, so a test that sets it to 0 would otherwise make later saves
        // synchronous.
        Controller.SaveTime = 500;
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void OpenShowsTheDefaultPathAndTheVirtualControllerMessage()
    {
        // A trailing '/' is trimmed and then added back, so "/tmp/" and "/tmp" both give "/tmp/".
        string folder = (Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath()).TrimEnd('/') + "/";
        Assert.True(_installed);
        Assert.Equal("SysDiagnosticsData", Text("_fileNameTextBox"));
        Assert.Equal(folder, Text("_pathTextBox"));
        Assert.Equal(folder + "SysDiagnosticsData", Text("_createdAtTextBox"));
        Box("COMMON_TXT_VIRTUALCONTROLLER");
        // The action item starts disabled, which is why Save enables it before clicking.
        Assert.False(_panel.ActionItemEnabled);
    }

    [Fact]
    public void AlphaPadOkSetsTheFileName()
    {
        // ShowMe returns at once, so Pad must wait for the pad to open.
        Field<Button>("_fileNameButton").PerformClick();
        AlphaPad pad = Pad<AlphaPad>();
        Assert.Equal("SysDiagnosticsData", pad.SelectedText);
        Answer(pad, "OK", "mydiag");
        Assert.Equal("mydiag", Text("_fileNameTextBox"));
        // The created-at text is the path text with the name appended; the path already ends in
        // '/'.
        Assert.Equal(Text("_pathTextBox") + "mydiag", Text("_createdAtTextBox"));
    }

    [Fact]
    public void EmptyOrPathCharacterNamesAreRefusedByThePadAndBySave()
    {
        foreach (string name in new[] { "", "a/b" })
        {
            Field<Button>("_fileNameButton").PerformClick();
            AlphaPad pad = Pad<AlphaPad>();
            Answer(pad, "OK", name);
            Dismiss(Box("COMMON_TXT_FDLGERRFOLDER"));
            // After the error box, the pad is still open, so a bad name can be corrected or
            // cancelled.
            Assert.True(pad.Visible);
            Answer(pad, "Cancel", name);
            Assert.Equal("SysDiagnosticsData", Text("_fileNameTextBox"));

            // Setting the text box directly skips the pad, so Save's own check is what gets
            // tested.
            Field<TextBox>("_fileNameTextBox").Text = name;
            Save();
            Dismiss(Box("COMMON_TXT_FDLGERRFOLDER"));
            Assert.False(Field<TpsCtrlProgressWnd>("_progressWindow").Visible);
            Assert.True(_panel.ActionItemEnabled);
            Field<TextBox>("_fileNameTextBox").Text = "SysDiagnosticsData";
        }
    }

    [Fact]
    public void FolderBrowserOkSetsTheFolderAndCancelChangesNothing()
    {
        Field<Button>("_pathButton").PerformClick();
        GTPUFolderBrowserDialog browser = Pad<GTPUFolderBrowserDialog>();
        Assert.Equal(Directory.GetCurrentDirectory(), browser.SelectedPath);
        // A second click while the browser is open must not open another one, as Assert.Single
        // checks.
        Field<Button>("_pathButton").PerformClick();
        Assert.Single(Application.OpenForms.OfType<GTPUFolderBrowserDialog>());
        Answer(browser, "OK", _folder);
        Assert.Equal(_folder + "/", Text("_pathTextBox"));
        Assert.Equal(_folder + "/SysDiagnosticsData", Text("_createdAtTextBox"));

        Field<Button>("_pathButton").PerformClick();
        browser = Pad<GTPUFolderBrowserDialog>();
        Assert.Equal(_folder + "/", browser.SelectedPath);
        // "/" is typed before Cancel, so the path would change if Cancel applied it.
        Answer(browser, "Cancel", "/");
        Assert.Equal(_folder + "/", Text("_pathTextBox"));
        Assert.Equal(_folder + "/SysDiagnosticsData", Text("_createdAtTextBox"));
    }

    [Fact]
    public void SaveWritesTheFileAndItsSuccessMessageClosesThePanel()
    {
        PickFolder(_folder);
        Save();
        // These checks run before the save thread reports, because SaveTime is 500 ms.
        Assert.True(Field<TpsCtrlProgressWnd>("_progressWindow").Visible);
        Assert.False(_panel.ActionItemEnabled);
        Assert.False(Field<Button>("_pathButton").Enabled);
        Dismiss(Box("VIEWSD_TXT_SUCCESS"));
        Assert.True(new FileInfo(_folder + "/SysDiagnosticsData").Length > 0);
        Assert.True(_panel.IsDisposed);
    }

    [Fact]
    public void UsbDestinationIsStagedInTheMemoryDeviceAndCopied()
    {
        // A folder at the root is used because the stub Controller checks that "/" plus the first
        // path segment exists.
        string usb = "/USB-sysdiag-" + Guid.NewGuid().ToString("N");
        string staging = Path.GetTempPath() + "temp/diagnostics";
        Directory.CreateDirectory(usb);
        try
        {
            // The old content checks that the copy replaces an existing file. The stub's CopyFile
            // fails when the destination exists.
            File.WriteAllText(usb + "/SysDiagnosticsData", "older");
            PickFolder(usb);
            Save();
            Assert.True(Directory.Exists(staging));
            Dismiss(Box("VIEWSD_TXT_SUCCESS"));
            // "Time: " is the first line of the stub's diagnostics text, so a match shows the new
            // file arrived.
            Assert.StartsWith("Time: ", File.ReadAllText(usb + "/SysDiagnosticsData"));
            Assert.False(Directory.Exists(staging));
        }
        finally
        {
            Directory.Delete(usb, true);
        }
    }

    [Fact]
    public void ControllerErrorsShowTheFailureMessageAndEnableTheButtons()
    {
        // A folder that does not exist: the controller refuses the path at once.
        PickFolder(_folder + "/missing");
        Save();
        AssertFailed();
        // A folder where the file should go: the controller reports that the write failed.
        PickFolder(_folder);
        // A folder at the file's path makes File.WriteAllText throw, and the stub then reports
        // NotReady.
        Directory.CreateDirectory(_folder + "/SysDiagnosticsData");
        Save();
        AssertFailed();
        // The same, reported before SaveDiagnosticsInfo returns.
        Controller.SaveTime = 0;
        Save();
        AssertFailed();
    }

    [Fact]
    public void CancelClosesThePanelAndDisposesTheController()
    {
        _panel.Menu.CancelItem.PerformClick();
        Assert.True(_panel.IsDisposed);
        // Field<object> reads a null field value without a cast error.
        Assert.Null(Field<object>("_dclController"));
    }

    private void AssertFailed()
    {
        Dismiss(Box("VIEWSD_TXT_FAIL"));
        Assert.False(Field<TpsCtrlProgressWnd>("_progressWindow").Visible);
        Assert.True(_panel.ActionItemEnabled);
        Assert.True(Field<Button>("_pathButton").Enabled);
    }

    /// <summary>
    /// Clicks the action item, which is disabled on this virtual controller.
    /// </summary>
    private void Save()
    {
        _panel.ActionItemEnabled = true;
        // In Windows Forms, PerformClick raises Click only when the button can be selected, so a
        // disabled item would ignore it.
        _panel.Menu.ActionItem.PerformClick();
    }

    private void PickFolder(string folder)
    {
        Field<Button>("_pathButton").PerformClick();
        Answer(Pad<GTPUFolderBrowserDialog>(), "OK", folder);
    }

    private T Field<T>(string name)
    {
        // GetField finds only fields declared on TpsControlPanelSysDiag itself. A name it cannot
        // find gives null, and GetValue then throws NullReferenceException.
        return (T)typeof(TpsControlPanelSysDiag).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_panel);
    }

    private string Text(string textBox)
    {
        return Field<TextBox>(textBox).Text;
    }

    private static void Pump(Func<bool> done)
    {
        // After 10 seconds without success, the assertion fails the test with "timed out".
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            // DoEvents runs the queued messages, including callbacks marshalled from the save
            // thread; the sleep keeps the loop from spinning.
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Waits for the message box that shows the text of the key.
    /// </summary>
    private GTPUMessageBox Box(string key)
    {
        GTPUMessageBox box = null;
        // Message boxes are added to their owner, so only the panel's own controls are searched. A
        // box matches when any of its labels, caption or message, equals the key's text.
        Pump(() => (box = _panel.Controls.OfType<GTPUMessageBox>().FirstOrDefault(b => b.Controls.OfType<Label>().Any(l => l.Text == _texts.GetString(key)))) != null);
        return box;
    }

    private static void Dismiss(GTPUMessageBox box)
    {
        // The OK button is the box's only Button; clicking it disposes the box and calls the
        // panel's callback.
        box.Controls.OfType<Button>().Single().PerformClick();
    }

    private static T Pad<T>() where T : InputPad
    {
        Pump(() => Application.OpenForms.OfType<T>().Any());
        // Single fails the test if two pads of the same type are open.
        return Application.OpenForms.OfType<T>().Single();
    }

    private static void Answer(InputPad pad, string button, string text)
    {
        pad.Controls.OfType<TextBox>().Single().Text = text;
        // The button is chosen by its text, so only "OK" and "Cancel" are valid.
        pad.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
    }
}
