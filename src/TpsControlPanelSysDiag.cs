/*
 * Saves the controller's system diagnostics to a file whose name and folder the user picks. The
 * name box and folder box are joined into the read-only target box, and the Action item passes
 * that path to the controller's SaveDiagnosticsInfo. Targets starting with "/USB" are first
 * written to a staging folder on the memory device and copied to the chosen path once the save
 * succeeds. The result comes back through the controller's SystemDiagnosticsFinished event. That
 * event is hooked for each save, unhooked when a final status arrives and handed to the UI thread
 * with Invoke. orgSavedPath and tempDirectoryUsed carry the target from the Action click to that
 * final update.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using TextBox = System.Windows.Forms.TextBox;
using Label = System.Windows.Forms.Label;

namespace DRAVEVIO.Robotics.Tps.ControlPanel
{
    /// <summary>
    /// Control panel dialog that saves the system diagnostics of the controller
    /// to a file in a selectable folder.
    /// </summary>
    [TacControlPanelInfoAttribute("VIEWCPSD_TXT_CONTROL", "VIEWCPSD_TXT_COMMENT",
                                "TpsControlPanelSysDiag.dll",
                                "DRAVEVIO.Robotics.Tps.ControlPanel.TpsControlPanelSysDiag",
                                ImagePath ="tpu-diagnostic32.png",
                                EnabledInSysFail=true)]
    [TacAttribute(TacContainerType.Tool)]
    public class TpsControlPanelSysDiag : GTPUMasterDialog_Input1, ITacSetup
    {
        /// <summary>
        /// Values compared against the controller's diagnostics status and against
        /// GeneralException.HResult. Only DiagnosticsInProgress keeps the finished-event
        /// subscription alive; any other status ends the save.
        /// </summary>
        private const int DiagnosticsSuccessful = 294912;
        private const int DiagnosticsInProgress = 294914;
        /// <summary>
        /// StorageDeviceNotReady is matched both as an exception HResult in ActionItem_Click and as
        /// a final event status in _SystemDiagnosticsFinishedUpdate. StorageDeviceInvalidPath is
        /// matched only as an exception HResult.
        /// </summary>
        private const int StorageDeviceNotReady = -1073414146;
        private const int StorageDeviceInvalidPath = -1073478139;

        /// <summary>
        /// Supplies every localized caption, message text and image the dialog shows.
        /// </summary>
        TpsResourceManager _tpsRM;
        /// <summary>
        /// Name of the file the controller writes inside TEMPDIR for a USB target; it is copied to
        /// orgSavedPath after success.
        /// </summary>
        private const string TEMPFILENAME = "tempdiag";
        /// <summary>
        /// Full target path captured when Action is clicked, before savePath is rewritten. The copy
        /// after a staged USB save goes here.
        /// </summary>
        private string orgSavedPath = string.Empty;
        /// <summary>
        /// Set when a USB target sent the save to TEMPDIR. The finished update reads it to decide
        /// whether a copy is needed, and clears it only after a successful copy.
        /// </summary>
        private bool tempDirectoryUsed = false;

        /// <summary>
        /// The name of the file where the diagnostics data will be saved
        /// </summary>
        private TextBox _fileNameTextBox;
        /// <summary>
        /// The path to the folder where the diagnostics data will be saved
        /// </summary>
        private TextBox _pathTextBox;
        /// <summary>
        /// Stores the full filename containing the path 
        /// </summary>
        private TextBox _createdAtTextBox;
        /// <summary>
        /// Captions placed above the name, folder and target text boxes.
        /// </summary>
        private Label _fileNameLabel;
        private Label _pathLabel;
        private Label _createdAtLabel;
        /// <summary>
        /// The alphabet dialog handler
        /// </summary>
        private Button _fileNameButton;
        /// <summary>
        /// Path dialog handler
        /// </summary>
        private Button _pathButton;

        /// <summary>
        /// Store the selected Path
        /// </summary>
        private GTPUFolderBrowserDialog _browserDlg;

        // DCL classes

        private FileSystem _dclFileSystem;
        /// <summary>
        /// Used both to list storage devices and to start the save. Its SystemDiagnosticsFinished
        /// event delivers the outcome.
        /// </summary>
        private Controller _dclController;
        /// <summary>
        /// Progress panel added to MainPanel. It is shown while a save runs and hidden when the
        /// save ends or fails to start.
        /// </summary>
        private TpsCtrlProgressWnd _progressWindow;
        

        /// <summary>
        /// Write-only switch that sets the Action item and both browse buttons together. A save
        /// keeps them off so no second save or target change can start until a result or error
        /// re-enables them.
        /// </summary>
        private bool ButtonsEnabled
        {
            set
            {
                ActionItemEnabled = value;
                _fileNameButton.Enabled = value;
                _pathButton.Enabled = value;
            }
        }
        /// <summary>
        /// Staging folder on the controller for USB saves, set in the constructor. It is deleted
        /// and recreated before each USB save and removed after the copy.
        /// </summary>
        private string TEMPDIR=string.Empty;
        /// <summary>
        /// Name of the first storage device of type Memory. TEMPDIR is built from it.
        /// </summary>
        private string _memoryDeviceName=string.Empty;
        /// <summary>
        /// Storage device list read once in the constructor and used only to find the memory
        /// device.
        /// </summary>
        List<StorageDeviceInfo> _storageDevices;
        /// <summary>
        /// The constructor of the class
        /// </summary>
        public TpsControlPanelSysDiag()
        {
            // Order matters here. The resource manager and file system must exist before
            // InitializeComponent, because it reads localized text and the TEMP variable. The base
            // dialog's labels are adjusted first.
            try
            {
                _tpsRM = new TpsResourceManager();
                _dclFileSystem = new FileSystem();
                _dclController = new Controller();
                LabelItem.Visible = false;
                LabelItemType.Visible = false;
                LabelDescription.Height = LabelDescription.Height * 2;
                LabelDescription.Text = _tpsRM.GetString("VIEWSD_TXT_WELCOME");
                LabelAction.Text = _tpsRM.GetString("VIEWSD_TXT_ACTION");
                InitializeComponent();
                // The loop stops at the first Memory device, so any later memory devices are
                // ignored.
                _storageDevices = _dclController.GetStorageDevices();                
                foreach (StorageDeviceInfo info in _storageDevices)
                {
                    if (info.Type == StorageDeviceType.Memory)
                    {
                        _memoryDeviceName=info.Name.ToString();
                        break;
                    }
                }
                // TEMPDIR is built from the name of the first Memory storage device. If no such
                // device is listed, _memoryDeviceName stays empty and the folder starts at
                // "/temp/diagnostics/".
                TEMPDIR=_memoryDeviceName+"/temp/diagnostics/";
                // On any platform other than Windows CE, a virtual-controller notice is shown and
                // the Action item is disabled. A save can therefore only be started on WinCE.
                if (Environment.OSVersion.Platform != PlatformID.WinCE)
                {
                    GTPUMessageBox.Show(this, null, _tpsRM.GetString("COMMON_TXT_VIRTUALCONTROLLER"), _tpsRM.GetString("COMMON_TXT_SYSINFOCAPTION"), System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxButtons.OK);
                    ActionItemEnabled = false;
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                // GeneralException from the robotics library is passed to ReThrowException, and
                // any other exception to GenerateException. Most methods below follow the same
                // pattern.
                ExceptionHelp.ReThrowException(this, "TpsControlPanelSysDiag", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "TpsControlPanelSysDiag", ex);
            }
        }

        /// <summary>
        /// Closes the dialog through CloseMe. Its (object, EventArgs) signature lets it be attached
        /// as an event handler.
        /// </summary>
        private void _messageOK(object sender, EventArgs e)
        {
             CloseMe();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check makes a repeated Dispose call do nothing. The finished handler
            // is unhooked before the controller is disposed, so the event no longer points at this
            // dialog.
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        if (_dclController != null)
                        {
                            _dclController.SystemDiagnosticsFinished -= new Controller.SystemDiagnosticsEventHandler(this._dclController_SystemDiagnosticsFinished);
                            _dclController.Dispose();
                            _dclController = null;
                        }
                        if (_dclFileSystem != null)
                        {
                            _dclFileSystem.Dispose();
                            _dclFileSystem = null;
                        }
                    }
                    // Called only inside the IsDisposed check, so the base dialog is disposed at
                    // most once through this override.
                    base.Dispose(disposing);
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "Dispose", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "Dispose", ex);
            }
        }

        /// <summary>
        /// This methods creates the necessary components and
        /// sets up the dialog for user interaction
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                int OFFSET = 40;

                Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
                ActionItemEnabled = true;
                CancelItemEnabled = true;
                Icon = _tpsRM.GetImage("tpu-diagnostic16.png");

                ///
                /// Progress dialog
                ///			
                _progressWindow = new TpsCtrlProgressWnd();
                _progressWindow.Text = _tpsRM.GetString("VIEWSD_TXT_TITLE");
                _progressWindow.WaitText = _tpsRM.GetString("VIEWSD_TXT_PROGRESSWND_WAIT");
                _progressWindow.ActionText = _tpsRM.GetString("VIEWSD_TXT_PROGRESSWND_ACTION");
                _progressWindow.Location = new System.Drawing.Point((Width - _progressWindow.Width) / 2, 20);
                _progressWindow.Hide();

                ///
                /// Three labels and buttons
                ///
                _pathLabel = new Label();
                _fileNameLabel = new Label();
                _createdAtLabel = new Label();
                _pathLabel.Font = TpsFont.Font10b;
                _fileNameLabel.Font = TpsFont.Font10b;
                _createdAtLabel.Font = TpsFont.Font10b;
                _pathLabel.Size = new System.Drawing.Size(430, 24);
                _fileNameLabel.Size = new System.Drawing.Size(430, 24);
                _createdAtLabel.Size = new System.Drawing.Size(430, 24);

                _pathTextBox = new TextBox();
                _pathTextBox.Font = TpsFont.Font13;
                _pathTextBox.Size = new System.Drawing.Size(430, 24);
                _fileNameTextBox = new TextBox();
                _fileNameTextBox.Font = TpsFont.Font13;
                _fileNameTextBox.Size = _pathTextBox.Size;
                _createdAtTextBox = new TextBox();
                _createdAtTextBox.Font = TpsFont.Font13;
                _createdAtTextBox.ReadOnly = true;
                _createdAtTextBox.Size = new System.Drawing.Size(540, 24);

                MainPanel.Controls.Add(_pathTextBox);
                MainPanel.Controls.Add(_fileNameTextBox);
                MainPanel.Controls.Add(_createdAtTextBox);

                string temp = _dclFileSystem.GetEnvironmentVariable("TEMP");
                if (!temp.EndsWith("/"))
                {
                    temp = temp + "/";
                }
                _pathTextBox.Text = temp;

                _pathButton = new Button();
                _pathButton.Name = "BacResFileBrwBtn";
                _pathButton.Font = TpsFont.Font14b;
                _pathButton.Text = "...";
                _pathButton.Size = new System.Drawing.Size(110, _pathTextBox.Height);
                _pathButton.Click += new EventHandler(this._pathButton_Click);

                _fileNameButton = new Button();
                _fileNameButton.Name = "BacResAlphaPadBtn";
                _fileNameButton.Font = TpsFont.Font14b;
                _fileNameButton.Text = _tpsRM.GetString("COMMON_TXT_FDLGABC");
                _fileNameButton.Size = _pathButton.Size;
                _fileNameButton.Click += new EventHandler(this._fileNameButton_Click);

                _fileNameLabel.Location = new System.Drawing.Point(OFFSET, 20);
                _fileNameTextBox.Location = new System.Drawing.Point(OFFSET, _fileNameLabel.Bottom);
                _fileNameButton.Location = new System.Drawing.Point(_fileNameTextBox.Right, _fileNameTextBox.Top);

                _pathLabel.Location = new System.Drawing.Point(OFFSET, _fileNameTextBox.Bottom + 10);
                _pathTextBox.Location = new System.Drawing.Point(OFFSET, _pathLabel.Bottom);
                _pathButton.Location = new System.Drawing.Point(_pathTextBox.Right, _pathTextBox.Top);

                _createdAtLabel.Location = new System.Drawing.Point(OFFSET, _pathTextBox.Bottom + 10);
                _createdAtTextBox.Location = new System.Drawing.Point(OFFSET, _createdAtLabel.Bottom);

                _fileNameLabel.Text = _tpsRM.GetString("VIEWSD_TXT_FILENAME");
                _createdAtLabel.Text = _tpsRM.GetString("VIEWSD_TXT_CREATEDAT");
                _pathLabel.Text = _tpsRM.GetString("VIEWSD_TXT_FOLDER");

                _updateTextBoxes();

                MainPanel.Controls.Add(_progressWindow);
                MainPanel.Controls.Add(_pathButton);
                MainPanel.Controls.Add(_fileNameButton);
                MainPanel.Controls.Add(_fileNameLabel);
                MainPanel.Controls.Add(_createdAtLabel);
                MainPanel.Controls.Add(_pathLabel);
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "InitializeComponent", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }

        }


        #region ITacSetup Members

        /// <summary>
        /// We must have the install/uninstall methods since we
        /// are implementing the ITacSetup interface
        /// </summary>
        public void Uninstall()
        {
        }
        /// <summary>
        /// No setup work is done; Install reports success and Uninstall is empty.
        /// </summary>
        public bool Install(System.Object tafSite, System.Object initData)
        {
            return true;
        }

        #endregion

        #region Dialog event handlers

        /// <summary>
        /// This method handles the basic actions for dialog buttons
        /// For each button the parent class's method (for CancelItem
        /// and ActionItem) must be overridden (if any action is to be taken
        /// upon clicking).
        /// </summary>
        protected override void ActionItem_Click(object sender, System.EventArgs e)
        {
            // The name must be non-empty and free of the characters _validFileName rejects,
            // otherwise an error box appears and nothing starts. The path actually saved to is the
            // read-only target box, not the name box.
            try
            {
                if (_validFileName(_fileNameTextBox.Text) && _fileNameTextBox.Text != string.Empty)
                {
                    // Keeps the user's target before savePath may be redirected to the staging
                    // folder.
                    orgSavedPath  = _createdAtTextBox.Text;
                    string savePath = _createdAtTextBox.Text;
                    tempDirectoryUsed = false ;
                    // Buttons are disabled and the progress panel is shown before the controller
                    // call. Each failure branch below turns them back on, and so does the finished
                    // update on success.
                    ButtonsEnabled = false;

                    _launchProgressDialog();
                    try
                    {
                        // A target beginning with "/USB" is written to ctrl:TEMPDIR/tempdiag
                        // first. For example, with memory device "MEM", TEMPDIR is
                        // "MEM/temp/diagnostics/" and savePath becomes
                        // "ctrl:MEM/temp/diagnostics//tempdiag".
                        if (_createdAtTextBox.Text.StartsWith("/USB"))
                        {
                            savePath = string.Format("ctrl:{0}/{1}", TEMPDIR,TEMPFILENAME);
                            tempDirectoryUsed = true;
                            using (FileSystem fileSystem = new FileSystem())
                            {
                                // Any existing staging folder is removed and a fresh one created,
                                // so nothing left from an earlier run remains beside the new file.
                                if (fileSystem.DirectoryExists(TEMPDIR))
                                {
                                    fileSystem.RemoveDirectory(TEMPDIR);
                                }
                                fileSystem.CreateDirectory(TEMPDIR);
                            }                            
                        }
                        else
                        {
                            // Other targets get a "ctrl:" prefix unless they already have one. For
                            // example, "/data/SysDiagnosticsData" becomes
                            // "ctrl:/data/SysDiagnosticsData".
                            if (!_createdAtTextBox.Text.StartsWith("ctrl:"))
                            {
                                savePath = string.Format("ctrl:{0}", _createdAtTextBox.Text);
                            }
                        }
                        // The handler is hooked before the save starts so a status raised during
                        // or right after the call reaches it. The handler unhooks itself on a
                        // final status, so each started save adds one subscription.
                        _dclController.SystemDiagnosticsFinished += new Controller.SystemDiagnosticsEventHandler(this._dclController_SystemDiagnosticsFinished);
                        _dclController.SaveDiagnosticsInfo(savePath);
                    }
                    catch (DRAVEVIO.Robotics.GeneralException dclEx)
                    {
                        // When the save fails to start, the subscription is removed again so the
                        // next attempt does not register the handler twice.
                        _dclController.SystemDiagnosticsFinished -= new Controller.SystemDiagnosticsEventHandler(this._dclController_SystemDiagnosticsFinished);
                        // Not-ready and invalid-path errors are handled the same way. The UI is
                        // restored and a failure message is shown. Any other controller error
                        // restores the UI and is rethrown.
                        if (dclEx.HResult == StorageDeviceNotReady)
                        {
                            _closeProgressDialog();
                            ButtonsEnabled = true;
                            GTPUMessageBox.Show(this, null, _tpsRM.GetString("VIEWSD_TXT_FAIL"), _tpsRM.GetString("VIEWSD_TXT_TITLE"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
                            MainPanel.Invalidate();
                            ExceptionHelp.TraceHandledSystemExceptions(this, "ActionItem_Click", dclEx);
                        }
                        else
                        if (dclEx.HResult == StorageDeviceInvalidPath)
                        {
                            _closeProgressDialog();
                            ButtonsEnabled = true;
                            GTPUMessageBox.Show(this, null, _tpsRM.GetString("VIEWSD_TXT_FAIL"), _tpsRM.GetString("VIEWSD_TXT_TITLE"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
                            MainPanel.Invalidate();
                            ExceptionHelp.TraceHandledSystemExceptions(this, "ActionItem_Click", dclEx);
                        }
                        else
                        {
                            // Any other controller error restores the buttons and progress panel
                            // before it is rethrown, so the dialog is not left locked.
                            _closeProgressDialog();
                            ButtonsEnabled = true;
                            ExceptionHelp.ReThrowException(this, "ActionItem_Click", dclEx);
                        }
                    }
                }
                else
                {
                    // The same resource string serves as both message and caption.
                    GTPUMessageBox.Show(this, null, _tpsRM.GetString("COMMON_TXT_FDLGERRFOLDER"), _tpsRM.GetString("COMMON_TXT_FDLGERRFOLDER"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
                }

            }
            catch (SystemException ex)
            {
                // Any SystemException raised in the checks, setup or failure handling above is
                // passed to HandleException.
                ExceptionHelp.HandleException(this, "ActionItem_Click", ex);
            }
        }

        /// <summary>
        /// This methos handles the cancel action dialog button
        /// </summary>
        protected override void CancelItem_Click(object sender, System.EventArgs e)
        {
            // Only the base class closes the dialog. Failures are routed to HandleException
            // instead of escaping the click.
            try
            {
                // rethrow to parent class to close dialog
                base.CancelItem_Click(sender, e);
            }
            catch (SystemException ex)
            {
                ExceptionHelp.HandleException(this, "CancelItem_Click", ex);
            }
        }

        /// <summary>
        /// Method for the _fileNameButton button in the dialog.
        /// Opens the alphapad for user input on the name of
        /// the file for storing the diagnostics data in
        /// </summary>
        private void _fileNameButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The pad starts with the current name. _OnAlphapadClosing validates the text on
                // OK, and _OnAlphapadClosed copies it back into the name box.
                AlphaPad cAlphaPad = new AlphaPad();
                cAlphaPad.SelectedText = _fileNameTextBox.Text;
                cAlphaPad.Enabled = true;
                cAlphaPad.Text = _tpsRM.GetString("VIEWSD_TXT_FDLGTITLE");
                cAlphaPad.Closing += new System.ComponentModel.CancelEventHandler(this._OnAlphapadClosing);
                cAlphaPad.Closed += new EventHandler(this._OnAlphapadClosed);
                cAlphaPad.ShowMe(this);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_OnCmdAlphapadClick", ex);
            }
        }

        /// <summary>
        /// Method for the _pathButton button in the dialog.
        /// Opens the path dialog for user input on the folder of
        /// the file for storing the diagnostics data in
        /// </summary>
        private void _pathButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                // A browser is created only when none is open. _pathDialogClosed disposes it and
                // clears the field, so clicks while one is open do nothing.
                if (null == _browserDlg)
                {
                    _browserDlg = new GTPUFolderBrowserDialog();
                    // Opens at the file system's CurrentDirectory, which _pathDialogClosed updates
                    // on OK. The next browse therefore starts where the last one ended, even
                    // though the folder box initially shows TEMP.
                    _browserDlg.InitialDirectory = _dclFileSystem.CurrentDirectory;
                    _browserDlg.SelectedPath = _dclFileSystem.CurrentDirectory;
                    _browserDlg.Title = _tpsRM.GetString("COMMON_TXT_FDLGOPENDIRTITLE");
                    _browserDlg.Closed += new System.EventHandler(this._pathDialogClosed);
                    _browserDlg.ShowMe(this);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_pathButton_Click", ex);
            }
        }

        /// <summary>
        /// This method handles the OK and abort result from the path dialog
        /// </summary>
        private void _pathDialogClosed(object sender, System.EventArgs e)
        {
            try
            {
                string selectedPath = string.Empty;
                if (null != _browserDlg)
                {

                    if (_browserDlg.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        selectedPath = _browserDlg.SelectedPath;
                        // A trailing slash is added so the folder and name join correctly. For
                        // example, "/data" plus "SysDiagnosticsData" gives
                        // "/data/SysDiagnosticsData".
                        if (!selectedPath.EndsWith("/"))
                        {
                            selectedPath = selectedPath + "/";
                        }
                        _dclFileSystem.CurrentDirectory = selectedPath;
                        _pathTextBox.Text = selectedPath;
                        _createdAtTextBox.Text = string.Format("{0}{1}", _pathTextBox.Text, _fileNameTextBox.Text);
                    }
                    // Runs on both OK and cancel. Clearing the field lets _pathButton_Click create
                    // a new browser next time.
                    try
                    {
                        if (null != _browserDlg)
                            _browserDlg.Dispose();
                        _browserDlg = null;
                    }
                    catch (Exception exf)
                    {
                        ExceptionHelp.HandleException(this, "_pathDialogClosed", exf);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_pathDialogClosed", ex);
            }
        }

        #endregion


        #region Alphapad event handlers

        /// <summary>
        /// This method validates the file name when the alfa-pad dialog is
        /// closed with OK and keeps the dialog open if the name is not valid
        /// </summary>
        private void _OnAlphapadClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                AlphaPad alphaPad = (AlphaPad)sender;
                // Only OK results are checked; cancel closes without validation. Setting e.Cancel
                // keeps the pad open so the user can correct the name.
                if (alphaPad.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    if (!(_validFileName(alphaPad.SelectedText)) || alphaPad.SelectedText == string.Empty)
                    {
                        GTPUMessageBox.Show(this, null, _tpsRM.GetString("COMMON_TXT_FDLGERRFOLDER"), _tpsRM.GetString("VIEWSD_TXT_TITLE"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_OnAlphapadClosing", ex);
            }
        }
        private void _OnAlphapadClosed(object sender, System.EventArgs e)
        {
            try
            {
                AlphaPad alphaPad = (AlphaPad)sender;
                // Closed follows a Closing that allowed the close, so on OK the text has already
                // passed validation. The target path is rebuilt from the current folder and the
                // new name. The pad is disposed whatever the result.
                if (alphaPad.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    _fileNameTextBox.Text = alphaPad.SelectedText;
                    _createdAtTextBox.Text = string.Format("{0}{1}", _pathTextBox.Text, _fileNameTextBox.Text);
                }
                alphaPad.Dispose();
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_OnAlphapadClosed", ex);
            }
        }

        #endregion

        #region Other private methods

        /// <summary>
        /// This method checks for unvalid characters in the file name parameter.
        /// A valid name must not have any of the characters \ / : * ? " &lt; &gt; |
        /// </summary>
        /// <param name="fileName">The file name to be crosschecked</param>
        /// <returns>true if the file was valid otherwise false</returns>
        private bool _validFileName(string fileName)
        {
            // Starts true, and each forbidden character found sets it false; the checks do not
            // stop early. For example, "diag:1" returns false. An empty name passes here, so
            // callers test emptiness separately.
            bool ok = true;
            try
            {
                if (fileName.IndexOf("\\") != -1) ok = false;
                if (fileName.IndexOf("/") != -1) ok = false;
                if (fileName.IndexOf(":") != -1) ok = false;
                if (fileName.IndexOf("*") != -1) ok = false;
                if (fileName.IndexOf("?") != -1) ok = false;
                if (fileName.IndexOf("\"") != -1) ok = false;
                if (fileName.IndexOf("<") != -1) ok = false;
                if (fileName.IndexOf(">") != -1) ok = false;
                if (fileName.IndexOf("|") != -1) ok = false;
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_validFileName", ex);
            }
            return ok;
        }


        /// <summary>
        /// This method handles the status events of the diagnostics save on the controller
        /// and passes a final status on to the user interface thread
        /// </summary>
        private void _dclController_SystemDiagnosticsFinished(object sender, Controller.SystemDiagnosticsEventArgs e)
        {
            try
            {
                // The event can report DiagnosticsInProgress, which is ignored. Any other status
                // unhooks the handler and runs the update on the dialog's thread through Invoke,
                // which waits until the update returns.
                if ((int)e.Status != DiagnosticsInProgress)
                {
                    _dclController.SystemDiagnosticsFinished -= new Controller.SystemDiagnosticsEventHandler(this._dclController_SystemDiagnosticsFinished);
                    Invoke(new EventHandler(_SystemDiagnosticsFinishedUpdate), new object[] { this, e });
                   
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_dclController_SystemDiagnosticsFinished", ex);
            }
        }

        private void _SystemDiagnosticsFinishedUpdate(object sender, EventArgs e)
        {
            try
            {
                // The buttons and progress panel are restored for every final status before
                // branching on its value.
                Controller.SystemDiagnosticsEventArgs ev = (Controller.SystemDiagnosticsEventArgs)e;
                
                ButtonsEnabled = true;
                _closeProgressDialog();
                if ((int)ev.Status == DiagnosticsSuccessful)
                {
                    // For a staged USB save, tempdiag is copied from TEMPDIR to orgSavedPath,
                    // replacing an existing file, and then the staging folder is removed. If any
                    // step throws, a failure box is shown and orgSavedPath and tempDirectoryUsed
                    // keep their values.
                    if (tempDirectoryUsed)
                    {
                        try
                        {
                            string file = string.Format("{0}/{1}", TEMPDIR, TEMPFILENAME);
                            using (FileSystem fileSystem = new FileSystem())
                            {
                                if (fileSystem.FileExists(orgSavedPath))
                                {
                                    fileSystem.RemoveFile(orgSavedPath);
                                }
                                fileSystem.CopyFile(file, orgSavedPath);
                                fileSystem.RemoveDirectory(TEMPDIR);
                            }
                            orgSavedPath = string.Empty;
                            tempDirectoryUsed = false;
                            // Closing this success box runs _onSuccessMessageBoxClosed.
                            GTPUMessageBox.Show(this, _onSuccessMessageBoxClosed, _tpsRM.GetString("VIEWSD_TXT_SUCCESS"), _tpsRM.GetString("VIEWSD_TXT_TITLE"), System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxButtons.OK);
                            MainPanel.Invalidate();
                        }
                        catch (System.Exception)
                        {
                            GTPUMessageBox.Show(this, null, _tpsRM.GetString("VIEWSD_TXT_FAIL"), _tpsRM.GetString("VIEWSD_TXT_TITLE"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
                            MainPanel.Invalidate();
                        }
                    }
                    else
                    {
                        GTPUMessageBox.Show(this, _onSuccessMessageBoxClosed, _tpsRM.GetString("VIEWSD_TXT_SUCCESS"), _tpsRM.GetString("VIEWSD_TXT_TITLE"), System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxButtons.OK);
                        MainPanel.Invalidate();
                    }
                }
                else if ((int)ev.Status == StorageDeviceNotReady)
                {
                    // Statuses other than DiagnosticsSuccessful and StorageDeviceNotReady show no
                    // message, though the buttons and progress panel are still restored above.
                    GTPUMessageBox.Show(this, null, _tpsRM.GetString("VIEWSD_TXT_FAIL"), _tpsRM.GetString("VIEWSD_TXT_TITLE"), System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
                    MainPanel.Invalidate();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_SystemDiagnosticsFinishedUpdate", ex);
            }
        }

        /// <summary>
        /// Calls the base dialog's ActionItem_Click rather than the override, so closing the
        /// success box does not start another save.
        /// </summary>
        private void _onSuccessMessageBoxClosed(object sender, MessageBoxEventArgs e)
        {
            try
            {
                base.ActionItem_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_SystemDiagnosticsFinishedUpdate", ex);
            }
        }

        /// <summary>
        /// This method launches the progress dialog
        /// </summary>
        private void _launchProgressDialog()
        {
            try
            {
                // BringToFront puts the progress panel above the other MainPanel controls, and
                // Invalidate makes the panel redraw.
                _progressWindow.BringToFront();
                _progressWindow.Show();
                MainPanel.Invalidate();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_launchProgressDialog", ex);
            }
        }
        /// <summary>
        /// This method closes the progress dialog (if any is opened)
        /// </summary>
        private void _closeProgressDialog()
        {
            try
            {
                // Hiding a panel that is already hidden is harmless, so every failure path can
                // call this.
                _progressWindow.Hide();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_closeProgressDialog", ex);
            }
        }

        /// <summary>
        /// Sets the default name and rebuilds the target path. InitializeComponent calls it after
        /// placing TEMP in the folder box, so a TEMP of "/tmp/" gives "/tmp/SysDiagnosticsData".
        /// </summary>
        private void _updateTextBoxes()
        {
            _fileNameTextBox.Text = "SysDiagnosticsData";
            _createdAtTextBox.Text = string.Format("{0}{1}", _pathTextBox.Text, _fileNameTextBox.Text);
        }

        /// <summary>
        /// Joins the three zero-padded parts with no separator, so month 3 and day 7 contribute
        /// "0307".
        /// </summary>
        private string _formatDate(int year, int month, int day)
        {
            string date = string.Empty;
            try
            {
                date = _formatInteger(year) + _formatInteger(month) + _formatInteger(day);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_formatDate", ex);
            }
            return date;
        }

        private string _formatInteger(int integer)
        {
            string temp = string.Empty;
            try
            {
                // Values below 10 get a leading zero. For example, 7 gives "07" while 12 stays
                // "12".
                if (integer < 10)
                {
                    temp = "0" + integer.ToString();
                }
                else
                {
                    temp = integer.ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_formatDate", ex);
            }
            return temp;
        }
        #endregion

    }
}
