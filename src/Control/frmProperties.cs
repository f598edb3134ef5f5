/*
 * Shows a tabbed settings dialog for an ePad-vision device through the vision instance passed to
 * the constructor. On opening, the form reads the device's current ink, region, background,
 * report-rate, screen-saver, font and version values into the controls. Edits only mark the form
 * dirty. OK or Apply writes every control back to the instance and calls SaveSettings, while
 * Cancel closes without writing. Image, font, calibration and restore-defaults buttons act on the
 * device at once, outside Apply. The screen saver is stopped while the form is open and resumed in
 * FormClosing, and a calibration mode locks the buttons and the window's close item until it is
 * aborted or a success notification arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using Garvoria.ePad.ePadVision;
using Garvoria.ePad.ePadCore;

namespace Garvoria.Control
{
    /// <summary>
    /// Every handler dereferences m_VisionInstance, so the constructor argument must be a live
    /// instance. The first statement after InitializeComponent uses it.
    /// </summary>
    internal class frmProperties : Form
    {

        #region  enums declaration
       
        /// <summary>
        /// The values equal the item positions in cmbInkEnabled ("Always On", "Always Off", "Auto
        /// Clear"), so casts to int are used directly as SelectedIndex. Reordering either the enum
        /// or the combo items breaks the mapping in both SetInkProp and the save code.
        /// </summary>
        private enum InkTrailsMode
        {
            AlwaysOn = 0,
            AlwaysOff = 1,
            AutoClear= 2,
        };
        #endregion  enums declaration

          #region Static Members Definition

        // Used to disabled the close button
        internal const uint MF_BYPOSITION = 0x400;
        /// <summary>
        /// These are values for EnableMenuItem's uEnable. No MF_BYPOSITION bit is combined with
        /// them, so the item is named by command ID, which is why SwitchCalibrationMode first looks
        /// that ID up by position.
        /// </summary>
        internal const uint MF_ENABLED = 0x0;
        internal const uint MF_GRAYED = 0x1;
        internal const uint MF_DISABLED = 0x2;

        #endregion Static Members Definition

        #region Other external functions definition

         /// <summary>
         /// Returns the command ID of the item at a zero-based position in a menu.
         /// </summary>
         [DllImport("user32.dll")]
        static extern uint GetMenuItemID(IntPtr hMenu, uint nPos);

        [DllImport("user32.dll")]
        static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        /// <summary>
        /// With bRevert false, returns a handle to the window's own copy of the system menu, which
        /// can then be modified.
        /// </summary>
        [DllImport("User32")]
        private extern static IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        /// <summary>
        /// Receives the system-menu handle returned by GetSystemMenu, not a window handle, and
        /// returns how many items it has.
        /// </summary>
        [DllImport("User32")]
        private extern static int GetMenuItemCount(IntPtr hWnd);

        #endregion Other external functions definition

        #region member variables

        /// <summary>
        /// True from the start of calibration until Abort or a successful calibration event.
        /// tabSwitching reads it to pin the Advanced tab, and WidgetDataHandler reads it to decide
        /// whether a success event should leave the mode.
        /// </summary>
        private bool IsCalibrating;
        /// <summary>
        /// Index of the image last requested for preview. btnSSImagesView_Click sets it to -1 so
        /// the first increment in ShowNextSSImage gives 0.
        /// </summary>
        private int SSPreviewIndex = 0;

        #endregion member variables

        #region private members

        // Whether settings were changed since the last apply operation
        private bool IsDirty = false;

        // Remember the Apply button's state before Calibration switches it on and off
        private bool ApplyBtnStatus = false;

        /// <summary>
        /// Replaced by SetFont with the device's RAM font list; only the entries' names go into
        /// SIFinRam.
        /// </summary>
        private List<FontEntry> ramlist;

        /// <summary>
        /// Replaced by SetFont with the device's flash font list. The delete and download handlers
        /// clear it before calling SetFont again.
        /// </summary>
        private List<FontEntry> flashlist;

        #endregion private members

        #region Vision instance

        /// <summary>
        /// The source of every Set* read, the target of every OK/Apply write, and the publisher of
        /// the notification event that ends calibration.
        /// </summary>
        private ePad.ePadVision.ePadVision m_VisionInstance;

        #endregion Vision instance

        #region VS designer code 

        /// <summary>
        /// Owns the ImageList and Timer created in InitializeComponent, which are released in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TabControl tabMain;
        private TabPage tbpgDisplay;
        private TabPage tbpgQuality;
        private GroupBox grpInkProperties;
        private TabPage tbpgAbout;
        private NumericUpDown numInkAutoSeconds;
        private Label lblInkAutoSeconds;
        private Label lblInkColor;
        private NumericUpDown numInkWidth;
        private Label lblInkWidth;
        private GroupBox grpInkRegion;
        private NumericUpDown numInkRegionHeight;
        private Label lblInkRegionHeight;
        private NumericUpDown numInkRegionWidth;
        private Label lblInkRegionWidth;
        private NumericUpDown numInkRegionLeft;
        private Label lblInkRegionLeft;
        private NumericUpDown numInkRegionTop;
        private Label lblInkRegionTop;
        private Button btnOK;
        private Button btnCancel;
        private Button btnApply;
        private GroupBox grpReportsPerSecond;
        private RadioButton rad400RPS;
        private RadioButton rad200RPS;
        private RadioButton rad100RPS;
        private GroupBox grpCalibration;
        private Label lblCalibrationMessage;
        private Button btnCalibration;
        private ComboBox cmbInkEnabled;
        private Label lblInkAutoAfter;
        private GroupBox grpBackgroundProperties;
        private Label lblBrightnessLevel;
        private Label lblBackgroundColor;
        private TrackBar tracBrightnessLevel;
        private Button btnCopyAboutInfo;
        private Label lblMemUsg400RPS;
        private Label lblMemUsg200RPS;
        private Label lblMemUsg100RPS;
        private Label lblMemoryUsage;
        private ListView lvAbout;
        private Label lblBrightnesLevelHigh;
        private Label lblBrightnessLevelMid;
        private Label lblBrightnessLevelLow;
        /// <summary>
        /// The chosen colour is read through the Color property, and its Changed event is routed to
        /// GenericControl_Changed.
        /// </summary>
        private CustomControls.ColorButton colbtnInkColor;
        private CustomControls.ColorButton colbtnBackgroundColor;
        private TabPage tbpgScreenSaver;
        private ImageList imglstSSImages;
        private GroupBox grpSSSettings;
        private Label lblSSImageTransition;
        private GroupBox grpSSImages;
        private NumericUpDown numSSWaitSeconds;
        private ComboBox cmbSSImageTransition;
        private CheckBox chkSSStartWhenIdle;
        private Label lblSSWaitSeconds;
        private CheckBox chkSSStartWhenNotInUse;
        private Button btnSSImagesLoad;
        private Label lblSSImageInterval;
        private Label lblSSImageIntervalSeconds;
        /// <summary>
        /// Seconds between screen-saver images (1 to 60). The preview timer interval is taken from
        /// the device value saved from this control, not from the control itself.
        /// </summary>
        private NumericUpDown numlblSSImageInterval;
        private Button btnSSImagesView;
        private Label lblSSImagesRepository;
        private ComboBox cmbSSImagesRepository;
        private Button btnBackgroundImageLoad;
        private Label lblSSStartAfter;
        private GroupBox groupDefaults;
        private Button RestoreDefButton;
        private Label lblRestoreMessage;
        /// <summary>
        /// Drives the preview slideshow. It runs only while the preview message box is open, and
        /// FormClosing also stops it.
        /// </summary>
        private Timer tmrSSPreview;
        private TabPage tbpgFont;
        private GroupBox groupBox2;
        private GroupBox RAMGroup;
        private Label label1;
        private ListBox SIFinRam;
        private Button purgefontsBtn;
        private Label SpaceInRam;
        private Label SpaceInFlash;
        private ListBox SIFinFlash;
        private Label label2;
        private Button DownloadFonts;
        private Button DeleteFontsBtn;
        /// <summary>
        /// Hidden by default; it is shown only while fonts are downloading, to give the time
        /// estimate.
        /// </summary>
        private Label status;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on the disposing path, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Pairs with the subscription in the constructor.
            if (disposing && (m_VisionInstance != null))
            {
                // A new delegate over the same target and method compares equal to the one added
                // in the constructor, so this removes that subscription.
                m_VisionInstance.NotificationDataEvent -= new EventDataDelegate(WidgetDataHandler);
            }
            // The base form is disposed after the components and the event link.
            base.Dispose(disposing);
        }

        /// <summary>
        /// VS Designer code to initialize the GUI
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProperties));
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tbpgScreenSaver = new System.Windows.Forms.TabPage();
            this.grpSSSettings = new System.Windows.Forms.GroupBox();
            this.numSSWaitSeconds = new System.Windows.Forms.NumericUpDown();
            this.chkSSStartWhenNotInUse = new System.Windows.Forms.CheckBox();
            this.chkSSStartWhenIdle = new System.Windows.Forms.CheckBox();
            this.lblSSWaitSeconds = new System.Windows.Forms.Label();
            this.lblSSStartAfter = new System.Windows.Forms.Label();
            this.grpSSImages = new System.Windows.Forms.GroupBox();
            this.lblSSImagesRepository = new System.Windows.Forms.Label();
            this.cmbSSImagesRepository = new System.Windows.Forms.ComboBox();
            this.btnSSImagesView = new System.Windows.Forms.Button();
            this.lblSSImageInterval = new System.Windows.Forms.Label();
            this.lblSSImageIntervalSeconds = new System.Windows.Forms.Label();
            this.btnSSImagesLoad = new System.Windows.Forms.Button();
            this.numlblSSImageInterval = new System.Windows.Forms.NumericUpDown();
            this.lblSSImageTransition = new System.Windows.Forms.Label();
            this.cmbSSImageTransition = new System.Windows.Forms.ComboBox();
            this.tbpgDisplay = new System.Windows.Forms.TabPage();
            this.grpBackgroundProperties = new System.Windows.Forms.GroupBox();
            this.btnBackgroundImageLoad = new System.Windows.Forms.Button();
            this.colbtnBackgroundColor = new CustomControls.ColorButton();
            this.lblBrightnesLevelHigh = new System.Windows.Forms.Label();
            this.lblBrightnessLevelMid = new System.Windows.Forms.Label();
            this.lblBrightnessLevelLow = new System.Windows.Forms.Label();
            this.tracBrightnessLevel = new System.Windows.Forms.TrackBar();
            this.lblBrightnessLevel = new System.Windows.Forms.Label();
            this.lblBackgroundColor = new System.Windows.Forms.Label();
            this.grpInkRegion = new System.Windows.Forms.GroupBox();
            this.numInkRegionHeight = new System.Windows.Forms.NumericUpDown();
            this.lblInkRegionHeight = new System.Windows.Forms.Label();
            this.numInkRegionWidth = new System.Windows.Forms.NumericUpDown();
            this.lblInkRegionWidth = new System.Windows.Forms.Label();
            this.numInkRegionLeft = new System.Windows.Forms.NumericUpDown();
            this.lblInkRegionLeft = new System.Windows.Forms.Label();
            this.numInkRegionTop = new System.Windows.Forms.NumericUpDown();
            this.lblInkRegionTop = new System.Windows.Forms.Label();
            this.grpInkProperties = new System.Windows.Forms.GroupBox();
            this.colbtnInkColor = new CustomControls.ColorButton();
            this.numInkAutoSeconds = new System.Windows.Forms.NumericUpDown();
            this.lblInkAutoAfter = new System.Windows.Forms.Label();
            this.cmbInkEnabled = new System.Windows.Forms.ComboBox();
            this.numInkWidth = new System.Windows.Forms.NumericUpDown();
            this.lblInkWidth = new System.Windows.Forms.Label();
            this.lblInkColor = new System.Windows.Forms.Label();
            this.lblInkAutoSeconds = new System.Windows.Forms.Label();
            this.tbpgQuality = new System.Windows.Forms.TabPage();
            this.groupDefaults = new System.Windows.Forms.GroupBox();
            this.RestoreDefButton = new System.Windows.Forms.Button();
            this.lblRestoreMessage = new System.Windows.Forms.Label();
            this.grpCalibration = new System.Windows.Forms.GroupBox();
            this.btnCalibration = new System.Windows.Forms.Button();
            this.lblCalibrationMessage = new System.Windows.Forms.Label();
            this.grpReportsPerSecond = new System.Windows.Forms.GroupBox();
            this.lblMemUsg400RPS = new System.Windows.Forms.Label();
            this.lblMemUsg200RPS = new System.Windows.Forms.Label();
            this.lblMemUsg100RPS = new System.Windows.Forms.Label();
            this.lblMemoryUsage = new System.Windows.Forms.Label();
            this.rad400RPS = new System.Windows.Forms.RadioButton();
            this.rad200RPS = new System.Windows.Forms.RadioButton();
            this.rad100RPS = new System.Windows.Forms.RadioButton();
            this.tbpgFont = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.status = new System.Windows.Forms.Label();
            this.DownloadFonts = new System.Windows.Forms.Button();
            this.DeleteFontsBtn = new System.Windows.Forms.Button();
            this.SpaceInFlash = new System.Windows.Forms.Label();
            this.SIFinFlash = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.RAMGroup = new System.Windows.Forms.GroupBox();
            this.purgefontsBtn = new System.Windows.Forms.Button();
            this.SpaceInRam = new System.Windows.Forms.Label();
            this.SIFinRam = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbpgAbout = new System.Windows.Forms.TabPage();
            this.lvAbout = new System.Windows.Forms.ListView();
            this.btnCopyAboutInfo = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.imglstSSImages = new System.Windows.Forms.ImageList(this.components);
            this.tmrSSPreview = new System.Windows.Forms.Timer(this.components);
            this.tabMain.SuspendLayout();
            this.tbpgScreenSaver.SuspendLayout();
            this.grpSSSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSSWaitSeconds)).BeginInit();
            this.grpSSImages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numlblSSImageInterval)).BeginInit();
            this.tbpgDisplay.SuspendLayout();
            this.grpBackgroundProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tracBrightnessLevel)).BeginInit();
            this.grpInkRegion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionTop)).BeginInit();
            this.grpInkProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numInkAutoSeconds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkWidth)).BeginInit();
            this.tbpgQuality.SuspendLayout();
            this.groupDefaults.SuspendLayout();
            this.grpCalibration.SuspendLayout();
            this.grpReportsPerSecond.SuspendLayout();
            this.tbpgFont.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.RAMGroup.SuspendLayout();
            this.tbpgAbout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tbpgScreenSaver);
            this.tabMain.Controls.Add(this.tbpgDisplay);
            this.tabMain.Controls.Add(this.tbpgQuality);
            this.tabMain.Controls.Add(this.tbpgFont);
            this.tabMain.Controls.Add(this.tbpgAbout);
            this.tabMain.Location = new System.Drawing.Point(1, 2);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(294, 297);
            this.tabMain.TabIndex = 0;
            this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabSwitching);
            // 
            // tbpgScreenSaver
            // 
            this.tbpgScreenSaver.Controls.Add(this.grpSSSettings);
            this.tbpgScreenSaver.Controls.Add(this.grpSSImages);
            this.tbpgScreenSaver.Location = new System.Drawing.Point(4, 22);
            this.tbpgScreenSaver.Name = "tbpgScreenSaver";
            this.tbpgScreenSaver.Size = new System.Drawing.Size(286, 271);
            this.tbpgScreenSaver.TabIndex = 4;
            this.tbpgScreenSaver.Text = "Screen Saver";
            this.tbpgScreenSaver.UseVisualStyleBackColor = true;
            // 
            // grpSSSettings
            // 
            this.grpSSSettings.Controls.Add(this.numSSWaitSeconds);
            this.grpSSSettings.Controls.Add(this.chkSSStartWhenNotInUse);
            this.grpSSSettings.Controls.Add(this.chkSSStartWhenIdle);
            this.grpSSSettings.Controls.Add(this.lblSSWaitSeconds);
            this.grpSSSettings.Controls.Add(this.lblSSStartAfter);
            this.grpSSSettings.Location = new System.Drawing.Point(6, 6);
            this.grpSSSettings.Name = "grpSSSettings";
            this.grpSSSettings.Size = new System.Drawing.Size(274, 95);
            this.grpSSSettings.TabIndex = 0;
            this.grpSSSettings.TabStop = false;
            this.grpSSSettings.Text = "Settings";
            // 
            // numSSWaitSeconds
            // 
            this.numSSWaitSeconds.Location = new System.Drawing.Point(167, 39);
            this.numSSWaitSeconds.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numSSWaitSeconds.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSSWaitSeconds.Name = "numSSWaitSeconds";
            this.numSSWaitSeconds.Size = new System.Drawing.Size(40, 20);
            this.numSSWaitSeconds.TabIndex = 2;
            this.numSSWaitSeconds.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numSSWaitSeconds.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numSSWaitSeconds.ValueChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // chkSSStartWhenNotInUse
            // 
            this.chkSSStartWhenNotInUse.AutoSize = true;
            this.chkSSStartWhenNotInUse.Location = new System.Drawing.Point(9, 68);
            this.chkSSStartWhenNotInUse.Name = "chkSSStartWhenNotInUse";
            this.chkSSStartWhenNotInUse.Size = new System.Drawing.Size(228, 17);
            this.chkSSStartWhenNotInUse.TabIndex = 4;
            this.chkSSStartWhenNotInUse.Text = "Start immediately when device is not in use";
            this.chkSSStartWhenNotInUse.UseVisualStyleBackColor = true;
            this.chkSSStartWhenNotInUse.CheckedChanged += new System.EventHandler(this.ScreenSaverEnabled_Changed);
            // 
            // chkSSStartWhenIdle
            // 
            this.chkSSStartWhenIdle.AutoSize = true;
            this.chkSSStartWhenIdle.Checked = true;
            this.chkSSStartWhenIdle.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSSStartWhenIdle.Location = new System.Drawing.Point(9, 19);
            this.chkSSStartWhenIdle.Name = "chkSSStartWhenIdle";
            this.chkSSStartWhenIdle.Size = new System.Drawing.Size(190, 17);
            this.chkSSStartWhenIdle.TabIndex = 0;
            this.chkSSStartWhenIdle.Text = "Start when device is awaiting input";
            this.chkSSStartWhenIdle.UseVisualStyleBackColor = true;
            this.chkSSStartWhenIdle.CheckedChanged += new System.EventHandler(this.ScreenSaverEnabled_Changed);
            // 
            // lblSSWaitSeconds
            // 
            this.lblSSWaitSeconds.AutoSize = true;
            this.lblSSWaitSeconds.Location = new System.Drawing.Point(212, 43);
            this.lblSSWaitSeconds.Name = "lblSSWaitSeconds";
            this.lblSSWaitSeconds.Size = new System.Drawing.Size(47, 13);
            this.lblSSWaitSeconds.TabIndex = 3;
            this.lblSSWaitSeconds.Text = "seconds";
            // 
            // lblSSStartAfter
            // 
            this.lblSSStartAfter.AutoSize = true;
            this.lblSSStartAfter.Location = new System.Drawing.Point(30, 43);
            this.lblSSStartAfter.Name = "lblSSStartAfter";
            this.lblSSStartAfter.Size = new System.Drawing.Size(135, 13);
            this.lblSSStartAfter.TabIndex = 1;
            this.lblSSStartAfter.Text = "and no input is received for";
            // 
            // grpSSImages
            // 
            this.grpSSImages.Controls.Add(this.lblSSImagesRepository);
            this.grpSSImages.Controls.Add(this.cmbSSImagesRepository);
            this.grpSSImages.Controls.Add(this.btnSSImagesView);
            this.grpSSImages.Controls.Add(this.lblSSImageInterval);
            this.grpSSImages.Controls.Add(this.lblSSImageIntervalSeconds);
            this.grpSSImages.Controls.Add(this.btnSSImagesLoad);
            this.grpSSImages.Controls.Add(this.numlblSSImageInterval);
            this.grpSSImages.Controls.Add(this.lblSSImageTransition);
            this.grpSSImages.Controls.Add(this.cmbSSImageTransition);
            this.grpSSImages.Location = new System.Drawing.Point(6, 107);
            this.grpSSImages.Name = "grpSSImages";
            this.grpSSImages.Size = new System.Drawing.Size(274, 159);
            this.grpSSImages.TabIndex = 1;
            this.grpSSImages.TabStop = false;
            this.grpSSImages.Text = "Screen Saver Images";
            // 
            // lblSSImagesRepository
            // 
            this.lblSSImagesRepository.Location = new System.Drawing.Point(7, 23);
            this.lblSSImagesRepository.Name = "lblSSImagesRepository";
            this.lblSSImagesRepository.Size = new System.Drawing.Size(104, 13);
            this.lblSSImagesRepository.TabIndex = 0;
            this.lblSSImagesRepository.Text = "Store images on:";
            this.lblSSImagesRepository.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            this.lblSSImagesRepository.Visible = false;
            // 
            // cmbSSImagesRepository
            // 
            this.cmbSSImagesRepository.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSSImagesRepository.FormattingEnabled = true;
            this.cmbSSImagesRepository.Items.AddRange(new object[] {
            "Device",
            "Host"});
            this.cmbSSImagesRepository.Location = new System.Drawing.Point(116, 19);
            this.cmbSSImagesRepository.Name = "cmbSSImagesRepository";
            this.cmbSSImagesRepository.Size = new System.Drawing.Size(121, 21);
            this.cmbSSImagesRepository.TabIndex = 1;
            this.cmbSSImagesRepository.Visible = false;
            this.cmbSSImagesRepository.SelectedIndexChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // btnSSImagesView
            // 
            this.btnSSImagesView.Location = new System.Drawing.Point(189, 130);
            this.btnSSImagesView.Name = "btnSSImagesView";
            this.btnSSImagesView.Size = new System.Drawing.Size(72, 23);
            this.btnSSImagesView.TabIndex = 8;
            this.btnSSImagesView.Text = "Preview";
            this.btnSSImagesView.UseVisualStyleBackColor = true;
            this.btnSSImagesView.Click += new System.EventHandler(this.btnSSImagesView_Click);
            // 
            // lblSSImageInterval
            // 
            this.lblSSImageInterval.Location = new System.Drawing.Point(3, 77);
            this.lblSSImageInterval.Name = "lblSSImageInterval";
            this.lblSSImageInterval.Size = new System.Drawing.Size(108, 13);
            this.lblSSImageInterval.TabIndex = 4;
            this.lblSSImageInterval.Text = "Change image every";
            this.lblSSImageInterval.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // lblSSImageIntervalSeconds
            // 
            this.lblSSImageIntervalSeconds.AutoSize = true;
            this.lblSSImageIntervalSeconds.Location = new System.Drawing.Point(170, 77);
            this.lblSSImageIntervalSeconds.Name = "lblSSImageIntervalSeconds";
            this.lblSSImageIntervalSeconds.Size = new System.Drawing.Size(47, 13);
            this.lblSSImageIntervalSeconds.TabIndex = 6;
            this.lblSSImageIntervalSeconds.Text = "seconds";
            // 
            // btnSSImagesLoad
            // 
            this.btnSSImagesLoad.Location = new System.Drawing.Point(12, 130);
            this.btnSSImagesLoad.Name = "btnSSImagesLoad";
            this.btnSSImagesLoad.Size = new System.Drawing.Size(155, 23);
            this.btnSSImagesLoad.TabIndex = 7;
            this.btnSSImagesLoad.Text = "Select Images...";
            this.btnSSImagesLoad.UseVisualStyleBackColor = true;
            this.btnSSImagesLoad.Click += new System.EventHandler(this.btnSSImagesLoad_Click);
            // 
            // numlblSSImageInterval
            // 
            this.numlblSSImageInterval.Location = new System.Drawing.Point(116, 73);
            this.numlblSSImageInterval.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numlblSSImageInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numlblSSImageInterval.Name = "numlblSSImageInterval";
            this.numlblSSImageInterval.Size = new System.Drawing.Size(48, 20);
            this.numlblSSImageInterval.TabIndex = 5;
            this.numlblSSImageInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numlblSSImageInterval.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numlblSSImageInterval.ValueChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // lblSSImageTransition
            // 
            this.lblSSImageTransition.Location = new System.Drawing.Point(7, 50);
            this.lblSSImageTransition.Name = "lblSSImageTransition";
            this.lblSSImageTransition.Size = new System.Drawing.Size(104, 13);
            this.lblSSImageTransition.TabIndex = 2;
            this.lblSSImageTransition.Text = "Image transition:";
            this.lblSSImageTransition.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            this.lblSSImageTransition.Visible = false;
            // 
            // cmbSSImageTransition
            // 
            this.cmbSSImageTransition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSSImageTransition.FormattingEnabled = true;
            this.cmbSSImageTransition.Items.AddRange(new object[] {
            "Mosaic",
            "Top-Down"});
            this.cmbSSImageTransition.Location = new System.Drawing.Point(116, 46);
            this.cmbSSImageTransition.Name = "cmbSSImageTransition";
            this.cmbSSImageTransition.Size = new System.Drawing.Size(121, 21);
            this.cmbSSImageTransition.TabIndex = 3;
            this.cmbSSImageTransition.Visible = false;
            this.cmbSSImageTransition.SelectedIndexChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // tbpgDisplay
            // 
            this.tbpgDisplay.Controls.Add(this.grpBackgroundProperties);
            this.tbpgDisplay.Controls.Add(this.grpInkRegion);
            this.tbpgDisplay.Controls.Add(this.grpInkProperties);
            this.tbpgDisplay.Location = new System.Drawing.Point(4, 22);
            this.tbpgDisplay.Name = "tbpgDisplay";
            this.tbpgDisplay.Padding = new System.Windows.Forms.Padding(3);
            this.tbpgDisplay.Size = new System.Drawing.Size(286, 271);
            this.tbpgDisplay.TabIndex = 0;
            this.tbpgDisplay.Text = "Display";
            this.tbpgDisplay.UseVisualStyleBackColor = true;
            // 
            // grpBackgroundProperties
            // 
            this.grpBackgroundProperties.Controls.Add(this.btnBackgroundImageLoad);
            this.grpBackgroundProperties.Controls.Add(this.colbtnBackgroundColor);
            this.grpBackgroundProperties.Controls.Add(this.lblBrightnesLevelHigh);
            this.grpBackgroundProperties.Controls.Add(this.lblBrightnessLevelMid);
            this.grpBackgroundProperties.Controls.Add(this.lblBrightnessLevelLow);
            this.grpBackgroundProperties.Controls.Add(this.tracBrightnessLevel);
            this.grpBackgroundProperties.Controls.Add(this.lblBrightnessLevel);
            this.grpBackgroundProperties.Controls.Add(this.lblBackgroundColor);
            this.grpBackgroundProperties.Location = new System.Drawing.Point(6, 161);
            this.grpBackgroundProperties.Name = "grpBackgroundProperties";
            this.grpBackgroundProperties.Size = new System.Drawing.Size(274, 105);
            this.grpBackgroundProperties.TabIndex = 2;
            this.grpBackgroundProperties.TabStop = false;
            this.grpBackgroundProperties.Text = "Background Settings";
            // 
            // btnBackgroundImageLoad
            // 
            this.btnBackgroundImageLoad.Location = new System.Drawing.Point(60, 76);
            this.btnBackgroundImageLoad.Name = "btnBackgroundImageLoad";
            this.btnBackgroundImageLoad.Size = new System.Drawing.Size(155, 23);
            this.btnBackgroundImageLoad.TabIndex = 7;
            this.btnBackgroundImageLoad.Text = "Select Background Image...";
            this.btnBackgroundImageLoad.UseVisualStyleBackColor = true;
            this.btnBackgroundImageLoad.Click += new System.EventHandler(this.btnBackgroundImageLoad_Click);
            // 
            // colbtnBackgroundColor
            // 
            this.colbtnBackgroundColor.Automatic = "";
            this.colbtnBackgroundColor.Color = System.Drawing.Color.White;
            this.colbtnBackgroundColor.Location = new System.Drawing.Point(127, 15);
            this.colbtnBackgroundColor.MoreColors = "More Colors...";
            this.colbtnBackgroundColor.Name = "colbtnBackgroundColor";
            this.colbtnBackgroundColor.Size = new System.Drawing.Size(47, 19);
            this.colbtnBackgroundColor.TabIndex = 1;
            this.colbtnBackgroundColor.UseVisualStyleBackColor = true;
            this.colbtnBackgroundColor.Changed += new System.EventHandler(this.GenericControl_Changed);
            // 
            // lblBrightnesLevelHigh
            // 
            this.lblBrightnesLevelHigh.AutoSize = true;
            this.lblBrightnesLevelHigh.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBrightnesLevelHigh.Location = new System.Drawing.Point(234, 64);
            this.lblBrightnesLevelHigh.Name = "lblBrightnesLevelHigh";
            this.lblBrightnesLevelHigh.Size = new System.Drawing.Size(13, 9);
            this.lblBrightnesLevelHigh.TabIndex = 6;
            this.lblBrightnesLevelHigh.Text = "10";
            // 
            // lblBrightnessLevelMid
            // 
            this.lblBrightnessLevelMid.AutoSize = true;
            this.lblBrightnessLevelMid.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBrightnessLevelMid.Location = new System.Drawing.Point(174, 64);
            this.lblBrightnessLevelMid.Name = "lblBrightnessLevelMid";
            this.lblBrightnessLevelMid.Size = new System.Drawing.Size(9, 9);
            this.lblBrightnessLevelMid.TabIndex = 5;
            this.lblBrightnessLevelMid.Text = "5";
            this.lblBrightnessLevelMid.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblBrightnessLevelLow
            // 
            this.lblBrightnessLevelLow.AutoSize = true;
            this.lblBrightnessLevelLow.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBrightnessLevelLow.Location = new System.Drawing.Point(125, 64);
            this.lblBrightnessLevelLow.Name = "lblBrightnessLevelLow";
            this.lblBrightnessLevelLow.Size = new System.Drawing.Size(9, 9);
            this.lblBrightnessLevelLow.TabIndex = 4;
            this.lblBrightnessLevelLow.Text = "1";
            // 
            // tracBrightnessLevel
            // 
            this.tracBrightnessLevel.AutoSize = false;
            this.tracBrightnessLevel.LargeChange = 2;
            this.tracBrightnessLevel.Location = new System.Drawing.Point(120, 41);
            this.tracBrightnessLevel.Minimum = 1;
            this.tracBrightnessLevel.Name = "tracBrightnessLevel";
            this.tracBrightnessLevel.Size = new System.Drawing.Size(130, 20);
            this.tracBrightnessLevel.TabIndex = 3;
            this.tracBrightnessLevel.Value = 1;
            this.tracBrightnessLevel.ValueChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // lblBrightnessLevel
            // 
            this.lblBrightnessLevel.Location = new System.Drawing.Point(9, 44);
            this.lblBrightnessLevel.Name = "lblBrightnessLevel";
            this.lblBrightnessLevel.Size = new System.Drawing.Size(105, 17);
            this.lblBrightnessLevel.TabIndex = 2;
            this.lblBrightnessLevel.Text = "Brightness Level:";
            this.lblBrightnessLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBackgroundColor
            // 
            this.lblBackgroundColor.Location = new System.Drawing.Point(9, 14);
            this.lblBackgroundColor.Name = "lblBackgroundColor";
            this.lblBackgroundColor.Size = new System.Drawing.Size(105, 20);
            this.lblBackgroundColor.TabIndex = 0;
            this.lblBackgroundColor.Text = "Background Color:";
            this.lblBackgroundColor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // grpInkRegion
            // 
            this.grpInkRegion.Controls.Add(this.numInkRegionHeight);
            this.grpInkRegion.Controls.Add(this.lblInkRegionHeight);
            this.grpInkRegion.Controls.Add(this.numInkRegionWidth);
            this.grpInkRegion.Controls.Add(this.lblInkRegionWidth);
            this.grpInkRegion.Controls.Add(this.numInkRegionLeft);
            this.grpInkRegion.Controls.Add(this.lblInkRegionLeft);
            this.grpInkRegion.Controls.Add(this.numInkRegionTop);
            this.grpInkRegion.Controls.Add(this.lblInkRegionTop);
            this.grpInkRegion.Location = new System.Drawing.Point(6, 87);
            this.grpInkRegion.Name = "grpInkRegion";
            this.grpInkRegion.Size = new System.Drawing.Size(274, 68);
            this.grpInkRegion.TabIndex = 1;
            this.grpInkRegion.TabStop = false;
            this.grpInkRegion.Text = "Ink Region";
            // 
            // numInkRegionHeight
            // 
            this.numInkRegionHeight.Location = new System.Drawing.Point(202, 42);
            this.numInkRegionHeight.Maximum = new decimal(new int[] {
            272,
            0,
            0,
            0});
            this.numInkRegionHeight.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numInkRegionHeight.Name = "numInkRegionHeight";
            this.numInkRegionHeight.Size = new System.Drawing.Size(48, 20);
            this.numInkRegionHeight.TabIndex = 7;
            this.numInkRegionHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numInkRegionHeight.Value = new decimal(new int[] {
            272,
            0,
            0,
            0});
            this.numInkRegionHeight.ValueChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // lblInkRegionHeight
            // 
            this.lblInkRegionHeight.Location = new System.Drawing.Point(146, 42);
            this.lblInkRegionHeight.Name = "lblInkRegionHeight";
            this.lblInkRegionHeight.Size = new System.Drawing.Size(50, 20);
            this.lblInkRegionHeight.TabIndex = 6;
            this.lblInkRegionHeight.Text = "Height:";
            this.lblInkRegionHeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numInkRegionWidth
            // 
            this.numInkRegionWidth.Location = new System.Drawing.Point(59, 42);
            this.numInkRegionWidth.Maximum = new decimal(new int[] {
            480,
            0,
            0,
            0});
            this.numInkRegionWidth.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numInkRegionWidth.Name = "numInkRegionWidth";
            this.numInkRegionWidth.Size = new System.Drawing.Size(48, 20);
            this.numInkRegionWidth.TabIndex = 3;
            this.numInkRegionWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numInkRegionWidth.Value = new decimal(new int[] {
            480,
            0,
            0,
            0});
            this.numInkRegionWidth.ValueChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // lblInkRegionWidth
            // 
            this.lblInkRegionWidth.Location = new System.Drawing.Point(6, 42);
            this.lblInkRegionWidth.Name = "lblInkRegionWidth";
            this.lblInkRegionWidth.Size = new System.Drawing.Size(47, 20);
            this.lblInkRegionWidth.TabIndex = 2;
            this.lblInkRegionWidth.Text = "Width:";
            this.lblInkRegionWidth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numInkRegionLeft
            // 
            this.numInkRegionLeft.Location = new System.Drawing.Point(59, 16);
            this.numInkRegionLeft.Maximum = new decimal(new int[] {
            479,
            0,
            0,
            0});
            this.numInkRegionLeft.Name = "numInkRegionLeft";
            this.numInkRegionLeft.Size = new System.Drawing.Size(48, 20);
            this.numInkRegionLeft.TabIndex = 1;
            this.numInkRegionLeft.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numInkRegionLeft.ValueChanged += new System.EventHandler(this.numInkRegionLeft_ValueChanged);
            // 
            // lblInkRegionLeft
            // 
            this.lblInkRegionLeft.Location = new System.Drawing.Point(3, 16);
            this.lblInkRegionLeft.Name = "lblInkRegionLeft";
            this.lblInkRegionLeft.Size = new System.Drawing.Size(50, 20);
            this.lblInkRegionLeft.TabIndex = 0;
            this.lblInkRegionLeft.Text = "Left:";
            this.lblInkRegionLeft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numInkRegionTop
            // 
            this.numInkRegionTop.Location = new System.Drawing.Point(202, 16);
            this.numInkRegionTop.Maximum = new decimal(new int[] {
            271,
            0,
            0,
            0});
            this.numInkRegionTop.Name = "numInkRegionTop";
            this.numInkRegionTop.Size = new System.Drawing.Size(48, 20);
            this.numInkRegionTop.TabIndex = 5;
            this.numInkRegionTop.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numInkRegionTop.ValueChanged += new System.EventHandler(this.numInkRegionTop_ValueChanged);
            // 
            // lblInkRegionTop
            // 
            this.lblInkRegionTop.Location = new System.Drawing.Point(146, 16);
            this.lblInkRegionTop.Name = "lblInkRegionTop";
            this.lblInkRegionTop.Size = new System.Drawing.Size(50, 20);
            this.lblInkRegionTop.TabIndex = 4;
            this.lblInkRegionTop.Text = "Top:";
            this.lblInkRegionTop.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // grpInkProperties
            // 
            this.grpInkProperties.Controls.Add(this.colbtnInkColor);
            this.grpInkProperties.Controls.Add(this.numInkAutoSeconds);
            this.grpInkProperties.Controls.Add(this.lblInkAutoAfter);
            this.grpInkProperties.Controls.Add(this.cmbInkEnabled);
            this.grpInkProperties.Controls.Add(this.numInkWidth);
            this.grpInkProperties.Controls.Add(this.lblInkWidth);
            this.grpInkProperties.Controls.Add(this.lblInkColor);
            this.grpInkProperties.Controls.Add(this.lblInkAutoSeconds);
            this.grpInkProperties.Location = new System.Drawing.Point(6, 6);
            this.grpInkProperties.Name = "grpInkProperties";
            this.grpInkProperties.Size = new System.Drawing.Size(274, 75);
            this.grpInkProperties.TabIndex = 0;
            this.grpInkProperties.TabStop = false;
            this.grpInkProperties.Text = "Ink Settings";
            // 
            // colbtnInkColor
            // 
            this.colbtnInkColor.Automatic = "";
            this.colbtnInkColor.Color = System.Drawing.Color.Blue;
            this.colbtnInkColor.Location = new System.Drawing.Point(59, 49);
            this.colbtnInkColor.MoreColors = "Custom Colors...";
            this.colbtnInkColor.Name = "colbtnInkColor";
            this.colbtnInkColor.Size = new System.Drawing.Size(47, 19);
            this.colbtnInkColor.TabIndex = 5;
            this.colbtnInkColor.UseVisualStyleBackColor = true;
            this.colbtnInkColor.Changed += new System.EventHandler(this.GenericControl_Changed);
            // 
            // numInkAutoSeconds
            // 
            this.numInkAutoSeconds.Location = new System.Drawing.Point(149, 19);
            this.numInkAutoSeconds.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numInkAutoSeconds.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numInkAutoSeconds.Name = "numInkAutoSeconds";
            this.numInkAutoSeconds.Size = new System.Drawing.Size(44, 20);
            this.numInkAutoSeconds.TabIndex = 2;
            this.numInkAutoSeconds.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numInkAutoSeconds.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numInkAutoSeconds.ValueChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // lblInkAutoAfter
            // 
            this.lblInkAutoAfter.AutoSize = true;
            this.lblInkAutoAfter.Location = new System.Drawing.Point(117, 24);
            this.lblInkAutoAfter.Name = "lblInkAutoAfter";
            this.lblInkAutoAfter.Size = new System.Drawing.Size(28, 13);
            this.lblInkAutoAfter.TabIndex = 1;
            this.lblInkAutoAfter.Text = "&after";
            // 
            // cmbInkEnabled
            // 
            this.cmbInkEnabled.FormattingEnabled = true;
            this.cmbInkEnabled.Items.AddRange(new object[] {
            "Always On",
            "Always Off",
            "Auto Clear"});
            this.cmbInkEnabled.Location = new System.Drawing.Point(32, 19);
            this.cmbInkEnabled.Name = "cmbInkEnabled";
            this.cmbInkEnabled.Size = new System.Drawing.Size(79, 21);
            this.cmbInkEnabled.TabIndex = 0;
            this.cmbInkEnabled.SelectedIndexChanged += new System.EventHandler(this.cmbInkEnabled_SelectedIndexChanged);
            // 
            // numInkWidth
            // 
            this.numInkWidth.Location = new System.Drawing.Point(202, 48);
            this.numInkWidth.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numInkWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numInkWidth.Name = "numInkWidth";
            this.numInkWidth.Size = new System.Drawing.Size(44, 20);
            this.numInkWidth.TabIndex = 7;
            this.numInkWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numInkWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numInkWidth.ValueChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // lblInkWidth
            // 
            this.lblInkWidth.Location = new System.Drawing.Point(158, 48);
            this.lblInkWidth.Name = "lblInkWidth";
            this.lblInkWidth.Size = new System.Drawing.Size(38, 20);
            this.lblInkWidth.TabIndex = 6;
            this.lblInkWidth.Text = "Width:";
            this.lblInkWidth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblInkColor
            // 
            this.lblInkColor.Location = new System.Drawing.Point(19, 48);
            this.lblInkColor.Name = "lblInkColor";
            this.lblInkColor.Size = new System.Drawing.Size(34, 20);
            this.lblInkColor.TabIndex = 4;
            this.lblInkColor.Text = "Color:";
            this.lblInkColor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblInkAutoSeconds
            // 
            this.lblInkAutoSeconds.AutoSize = true;
            this.lblInkAutoSeconds.Location = new System.Drawing.Point(196, 24);
            this.lblInkAutoSeconds.Name = "lblInkAutoSeconds";
            this.lblInkAutoSeconds.Size = new System.Drawing.Size(47, 13);
            this.lblInkAutoSeconds.TabIndex = 3;
            this.lblInkAutoSeconds.Text = "seconds";
            // 
            // tbpgQuality
            // 
            this.tbpgQuality.Controls.Add(this.groupDefaults);
            this.tbpgQuality.Controls.Add(this.grpCalibration);
            this.tbpgQuality.Controls.Add(this.grpReportsPerSecond);
            this.tbpgQuality.Location = new System.Drawing.Point(4, 22);
            this.tbpgQuality.Name = "tbpgQuality";
            this.tbpgQuality.Padding = new System.Windows.Forms.Padding(3);
            this.tbpgQuality.Size = new System.Drawing.Size(286, 271);
            this.tbpgQuality.TabIndex = 1;
            this.tbpgQuality.Text = "Advanced";
            this.tbpgQuality.UseVisualStyleBackColor = true;
            // 
            // groupDefaults
            // 
            this.groupDefaults.Controls.Add(this.RestoreDefButton);
            this.groupDefaults.Controls.Add(this.lblRestoreMessage);
            this.groupDefaults.Location = new System.Drawing.Point(6, 194);
            this.groupDefaults.Name = "groupDefaults";
            this.groupDefaults.Size = new System.Drawing.Size(274, 73);
            this.groupDefaults.TabIndex = 3;
            this.groupDefaults.TabStop = false;
            this.groupDefaults.Text = "Restore Factory Defaults ";
            // 
            // RestoreDefButton
            // 
            this.RestoreDefButton.Location = new System.Drawing.Point(88, 46);
            this.RestoreDefButton.Name = "RestoreDefButton";
            this.RestoreDefButton.Size = new System.Drawing.Size(97, 21);
            this.RestoreDefButton.TabIndex = 2;
            this.RestoreDefButton.Text = "Restore Defaults";
            this.RestoreDefButton.UseVisualStyleBackColor = true;
            this.RestoreDefButton.Click += new System.EventHandler(this.RestoreDefButton_Click);
            // 
            // lblRestoreMessage
            // 
            this.lblRestoreMessage.AutoSize = true;
            this.lblRestoreMessage.Location = new System.Drawing.Point(6, 16);
            this.lblRestoreMessage.Name = "lblRestoreMessage";
            this.lblRestoreMessage.Size = new System.Drawing.Size(219, 26);
            this.lblRestoreMessage.TabIndex = 4;
            this.lblRestoreMessage.Text = "This option will reset all settings to the factory\r\ndefault values.";
            // 
            // grpCalibration
            // 
            this.grpCalibration.Controls.Add(this.btnCalibration);
            this.grpCalibration.Controls.Add(this.lblCalibrationMessage);
            this.grpCalibration.Location = new System.Drawing.Point(6, 114);
            this.grpCalibration.Name = "grpCalibration";
            this.grpCalibration.Size = new System.Drawing.Size(274, 74);
            this.grpCalibration.TabIndex = 1;
            this.grpCalibration.TabStop = false;
            this.grpCalibration.Text = "Calibration";
            // 
            // btnCalibration
            // 
            this.btnCalibration.Location = new System.Drawing.Point(100, 47);
            this.btnCalibration.Name = "btnCalibration";
            this.btnCalibration.Size = new System.Drawing.Size(75, 21);
            this.btnCalibration.TabIndex = 1;
            this.btnCalibration.Text = "&Start";
            this.btnCalibration.UseVisualStyleBackColor = true;
            this.btnCalibration.Click += new System.EventHandler(this.btnCalibration_Click);
            // 
            // lblCalibrationMessage
            // 
            this.lblCalibrationMessage.Location = new System.Drawing.Point(6, 16);
            this.lblCalibrationMessage.Name = "lblCalibrationMessage";
            this.lblCalibrationMessage.Size = new System.Drawing.Size(264, 33);
            this.lblCalibrationMessage.TabIndex = 0;
            this.lblCalibrationMessage.Text = "To calibrate the device, click the \'Start\' button below \r\nand follow the instruct" +
                "ions on the device\'s screen.";
            // 
            // grpReportsPerSecond
            // 
            this.grpReportsPerSecond.Controls.Add(this.lblMemUsg400RPS);
            this.grpReportsPerSecond.Controls.Add(this.lblMemUsg200RPS);
            this.grpReportsPerSecond.Controls.Add(this.lblMemUsg100RPS);
            this.grpReportsPerSecond.Controls.Add(this.lblMemoryUsage);
            this.grpReportsPerSecond.Controls.Add(this.rad400RPS);
            this.grpReportsPerSecond.Controls.Add(this.rad200RPS);
            this.grpReportsPerSecond.Controls.Add(this.rad100RPS);
            this.grpReportsPerSecond.Location = new System.Drawing.Point(6, 6);
            this.grpReportsPerSecond.Name = "grpReportsPerSecond";
            this.grpReportsPerSecond.Size = new System.Drawing.Size(274, 102);
            this.grpReportsPerSecond.TabIndex = 0;
            this.grpReportsPerSecond.TabStop = false;
            this.grpReportsPerSecond.Text = "Reports Per Second";
            // 
            // lblMemUsg400RPS
            // 
            this.lblMemUsg400RPS.Location = new System.Drawing.Point(153, 80);
            this.lblMemUsg400RPS.Name = "lblMemUsg400RPS";
            this.lblMemUsg400RPS.Size = new System.Drawing.Size(30, 17);
            this.lblMemUsg400RPS.TabIndex = 10;
            this.lblMemUsg400RPS.Text = "Most";
            this.lblMemUsg400RPS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMemUsg200RPS
            // 
            this.lblMemUsg200RPS.Location = new System.Drawing.Point(153, 58);
            this.lblMemUsg200RPS.Name = "lblMemUsg200RPS";
            this.lblMemUsg200RPS.Size = new System.Drawing.Size(52, 17);
            this.lblMemUsg200RPS.TabIndex = 9;
            this.lblMemUsg200RPS.Text = "Moderate";
            this.lblMemUsg200RPS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMemUsg100RPS
            // 
            this.lblMemUsg100RPS.Location = new System.Drawing.Point(153, 36);
            this.lblMemUsg100RPS.Name = "lblMemUsg100RPS";
            this.lblMemUsg100RPS.Size = new System.Drawing.Size(33, 17);
            this.lblMemUsg100RPS.TabIndex = 8;
            this.lblMemUsg100RPS.Text = "Least";
            this.lblMemUsg100RPS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMemoryUsage
            // 
            this.lblMemoryUsage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMemoryUsage.Location = new System.Drawing.Point(135, 16);
            this.lblMemoryUsage.Name = "lblMemoryUsage";
            this.lblMemoryUsage.Size = new System.Drawing.Size(79, 13);
            this.lblMemoryUsage.TabIndex = 7;
            this.lblMemoryUsage.Text = "Storage Size";
            // 
            // rad400RPS
            // 
            this.rad400RPS.AutoSize = true;
            this.rad400RPS.Location = new System.Drawing.Point(54, 80);
            this.rad400RPS.Name = "rad400RPS";
            this.rad400RPS.Size = new System.Drawing.Size(43, 17);
            this.rad400RPS.TabIndex = 2;
            this.rad400RPS.TabStop = true;
            this.rad400RPS.Text = "&400";
            this.rad400RPS.UseVisualStyleBackColor = true;
            this.rad400RPS.CheckedChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // rad200RPS
            // 
            this.rad200RPS.AutoSize = true;
            this.rad200RPS.Location = new System.Drawing.Point(54, 58);
            this.rad200RPS.Name = "rad200RPS";
            this.rad200RPS.Size = new System.Drawing.Size(43, 17);
            this.rad200RPS.TabIndex = 1;
            this.rad200RPS.TabStop = true;
            this.rad200RPS.Text = "&200";
            this.rad200RPS.UseVisualStyleBackColor = true;
            this.rad200RPS.CheckedChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // rad100RPS
            // 
            this.rad100RPS.AutoSize = true;
            this.rad100RPS.Location = new System.Drawing.Point(54, 36);
            this.rad100RPS.Name = "rad100RPS";
            this.rad100RPS.Size = new System.Drawing.Size(43, 17);
            this.rad100RPS.TabIndex = 0;
            this.rad100RPS.TabStop = true;
            this.rad100RPS.Text = "&100";
            this.rad100RPS.UseVisualStyleBackColor = true;
            this.rad100RPS.CheckedChanged += new System.EventHandler(this.GenericControl_Changed);
            // 
            // tbpgFont
            // 
            this.tbpgFont.Controls.Add(this.groupBox2);
            this.tbpgFont.Controls.Add(this.RAMGroup);
            this.tbpgFont.Location = new System.Drawing.Point(4, 22);
            this.tbpgFont.Name = "tbpgFont";
            this.tbpgFont.Size = new System.Drawing.Size(286, 271);
            this.tbpgFont.TabIndex = 5;
            this.tbpgFont.Text = "Font";
            this.tbpgFont.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.status);
            this.groupBox2.Controls.Add(this.DownloadFonts);
            this.groupBox2.Controls.Add(this.DeleteFontsBtn);
            this.groupBox2.Controls.Add(this.SpaceInFlash);
            this.groupBox2.Controls.Add(this.SIFinFlash);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(10, 131);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(265, 137);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Flash";
            // 
            // status
            // 
            this.status.AutoSize = true;
            this.status.Location = new System.Drawing.Point(16, 114);
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(35, 13);
            this.status.TabIndex = 5;
            this.status.Text = "label3";
            this.status.Visible = false;
            // 
            // DownloadFonts
            // 
            this.DownloadFonts.Location = new System.Drawing.Point(147, 83);
            this.DownloadFonts.Name = "DownloadFonts";
            this.DownloadFonts.Size = new System.Drawing.Size(101, 28);
            this.DownloadFonts.TabIndex = 4;
            this.DownloadFonts.Text = "Download Fonts...";
            this.DownloadFonts.UseVisualStyleBackColor = true;
            this.DownloadFonts.Click += new System.EventHandler(this.DownloadFonts_Click);
            // 
            // DeleteFontsBtn
            // 
            this.DeleteFontsBtn.Location = new System.Drawing.Point(19, 83);
            this.DeleteFontsBtn.Name = "DeleteFontsBtn";
            this.DeleteFontsBtn.Size = new System.Drawing.Size(92, 28);
            this.DeleteFontsBtn.TabIndex = 3;
            this.DeleteFontsBtn.Text = "Delete Fonts...";
            this.DeleteFontsBtn.UseVisualStyleBackColor = true;
            this.DeleteFontsBtn.Click += new System.EventHandler(this.DeleteFonts_Click);
            // 
            // SpaceInFlash
            // 
            this.SpaceInFlash.AutoSize = true;
            this.SpaceInFlash.Location = new System.Drawing.Point(14, 52);
            this.SpaceInFlash.Name = "SpaceInFlash";
            this.SpaceInFlash.Size = new System.Drawing.Size(242, 13);
            this.SpaceInFlash.TabIndex = 2;
            this.SpaceInFlash.Text = "Total Space: 4000 KB  Available Space: 3000 KB";
            // 
            // SIFinFlash
            // 
            this.SIFinFlash.AllowDrop = true;
            this.SIFinFlash.FormattingEnabled = true;
            this.SIFinFlash.Location = new System.Drawing.Point(108, 24);
            this.SIFinFlash.Name = "SIFinFlash";
            this.SIFinFlash.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.SIFinFlash.Size = new System.Drawing.Size(151, 17);
            this.SIFinFlash.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(99, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Current SIF font list:";
            // 
            // RAMGroup
            // 
            this.RAMGroup.Controls.Add(this.purgefontsBtn);
            this.RAMGroup.Controls.Add(this.SpaceInRam);
            this.RAMGroup.Controls.Add(this.SIFinRam);
            this.RAMGroup.Controls.Add(this.label1);
            this.RAMGroup.Location = new System.Drawing.Point(10, 12);
            this.RAMGroup.Name = "RAMGroup";
            this.RAMGroup.Size = new System.Drawing.Size(266, 107);
            this.RAMGroup.TabIndex = 0;
            this.RAMGroup.TabStop = false;
            this.RAMGroup.Text = "RAM";
            // 
            // purgefontsBtn
            // 
            this.purgefontsBtn.Location = new System.Drawing.Point(79, 72);
            this.purgefontsBtn.Name = "purgefontsBtn";
            this.purgefontsBtn.Size = new System.Drawing.Size(125, 29);
            this.purgefontsBtn.TabIndex = 4;
            this.purgefontsBtn.Text = "Purge All Fonts";
            this.purgefontsBtn.UseVisualStyleBackColor = true;
            this.purgefontsBtn.Click += new System.EventHandler(this.purgefonts_Click);
            // 
            // SpaceInRam
            // 
            this.SpaceInRam.AutoSize = true;
            this.SpaceInRam.Location = new System.Drawing.Point(11, 46);
            this.SpaceInRam.Name = "SpaceInRam";
            this.SpaceInRam.Size = new System.Drawing.Size(242, 13);
            this.SpaceInRam.TabIndex = 3;
            this.SpaceInRam.Text = "Total Space: 4000 KB  Available Space: 1000 KB";
            // 
            // SIFinRam
            // 
            this.SIFinRam.AllowDrop = true;
            this.SIFinRam.FormattingEnabled = true;
            this.SIFinRam.Location = new System.Drawing.Point(108, 19);
            this.SIFinRam.Name = "SIFinRam";
            this.SIFinRam.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.SIFinRam.Size = new System.Drawing.Size(151, 17);
            this.SIFinRam.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Current SIF font list:";
            // 
            // tbpgAbout
            // 
            this.tbpgAbout.Controls.Add(this.lvAbout);
            this.tbpgAbout.Controls.Add(this.btnCopyAboutInfo);
            this.tbpgAbout.Location = new System.Drawing.Point(4, 22);
            this.tbpgAbout.Name = "tbpgAbout";
            this.tbpgAbout.Size = new System.Drawing.Size(286, 271);
            this.tbpgAbout.TabIndex = 3;
            this.tbpgAbout.Text = "About";
            this.tbpgAbout.UseVisualStyleBackColor = true;
            // 
            // lvAbout
            // 
            this.lvAbout.BackColor = System.Drawing.SystemColors.Control;
            this.lvAbout.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvAbout.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvAbout.FullRowSelect = true;
            this.lvAbout.GridLines = true;
            this.lvAbout.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvAbout.HideSelection = false;
            this.lvAbout.Location = new System.Drawing.Point(0, 0);
            this.lvAbout.Name = "lvAbout";
            this.lvAbout.Size = new System.Drawing.Size(286, 230);
            this.lvAbout.TabIndex = 0;
            this.lvAbout.UseCompatibleStateImageBehavior = false;
            this.lvAbout.View = System.Windows.Forms.View.Details;
            // 
            // btnCopyAboutInfo
            // 
            this.btnCopyAboutInfo.Location = new System.Drawing.Point(85, 236);
            this.btnCopyAboutInfo.Name = "btnCopyAboutInfo";
            this.btnCopyAboutInfo.Size = new System.Drawing.Size(117, 23);
            this.btnCopyAboutInfo.TabIndex = 1;
            this.btnCopyAboutInfo.Text = "&Copy to Clipboard";
            this.btnCopyAboutInfo.UseVisualStyleBackColor = true;
            this.btnCopyAboutInfo.Click += new System.EventHandler(this.btnCopyAboutInfo_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(99, 303);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(57, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOKCancelApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(162, 303);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(57, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnOKCancelApply_Click);
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Enabled = false;
            this.btnApply.Location = new System.Drawing.Point(225, 303);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(57, 23);
            this.btnApply.TabIndex = 3;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnOKCancelApply_Click);
            // 
            // imglstSSImages
            // 
            this.imglstSSImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstSSImages.ImageStream")));
            this.imglstSSImages.TransparentColor = System.Drawing.Color.Transparent;
            this.imglstSSImages.Images.SetKeyName(0, "garvoria.bmp");
            this.imglstSSImages.Images.SetKeyName(1, "island.bmp");
            this.imglstSSImages.Images.SetKeyName(2, "magnum_resize_8bit.bmp");
            this.imglstSSImages.Images.SetKeyName(3, "pool_orig.jpg");
            this.imglstSSImages.Images.SetKeyName(4, "beacon.bmp");
            this.imglstSSImages.Images.SetKeyName(5, "Callaria 1.jpg");
            // 
            // tmrSSPreview
            // 
            this.tmrSSPreview.Tick += new System.EventHandler(this.tmrSSPreview_Tick);
            // 
            // frmProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 330);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProperties";
            this.Text = "ePad-vision Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmProperties_FormClosing);
            this.tabMain.ResumeLayout(false);
            this.tbpgScreenSaver.ResumeLayout(false);
            this.grpSSSettings.ResumeLayout(false);
            this.grpSSSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSSWaitSeconds)).EndInit();
            this.grpSSImages.ResumeLayout(false);
            this.grpSSImages.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numlblSSImageInterval)).EndInit();
            this.tbpgDisplay.ResumeLayout(false);
            this.grpBackgroundProperties.ResumeLayout(false);
            this.grpBackgroundProperties.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tracBrightnessLevel)).EndInit();
            this.grpInkRegion.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkRegionTop)).EndInit();
            this.grpInkProperties.ResumeLayout(false);
            this.grpInkProperties.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numInkAutoSeconds)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numInkWidth)).EndInit();
            this.tbpgQuality.ResumeLayout(false);
            this.groupDefaults.ResumeLayout(false);
            this.groupDefaults.PerformLayout();
            this.grpCalibration.ResumeLayout(false);
            this.grpReportsPerSecond.ResumeLayout(false);
            this.grpReportsPerSecond.PerformLayout();
            this.tbpgFont.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.RAMGroup.ResumeLayout(false);
            this.RAMGroup.PerformLayout();
            this.tbpgAbout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion VS designer code

        #region Constructors and destructors definition

        /// <summary>
        /// frmProperties constructor
        /// </summary>
        /// <param name="visionInstance"></param>
        public frmProperties(ePad.ePadVision.ePadVision visionInstance)
        {
            // Only ePadException is caught, and it is thrown again, so a device read failure
            // reaches the caller instead of producing a form. Other exceptions propagate
            // unchanged.
            try
            {
                //Enable XP look and feel
                Application.EnableVisualStyles();
                
                // Automatic VS generated Initialization of the GUI
                InitializeComponent();

                // Initialize the vision instance
                m_VisionInstance = visionInstance;
                // The screen saver is stopped for the life of the dialog;
                // frmProperties_FormClosing calls Resume.
                m_VisionInstance.ScreenSaver.Stop();
                // This subscribes through the parameter, which is the same object just stored.
                // WidgetDataHandler uses the event to leave calibration mode on success.
                visionInstance.NotificationDataEvent += new EventDataDelegate(WidgetDataHandler);

                // Associate Ok and Cancel buttons to [enter] and [esc] keys
                this.AcceptButton = btnOK;
                // Esc clicks btnCancel, which goes through btnOKCancelApply_Click and closes the
                // form without saving.
                this.CancelButton = btnCancel;
                
                //Build the about info
                lvAbout.Columns.Add("",1);
                // The first column is 1 pixel wide and every item's text is "", so the field
                // labels and values land in the right-aligned second column and the left-aligned
                // third column.
                lvAbout.Columns.Add("Field",100,HorizontalAlignment.Right);
                lvAbout.Columns.Add("Value",185,HorizontalAlignment.Left);
                // Groups are added in the order Device, Software, General, and
                // btnCopyAboutInfo_Click walks them in that same order.
                ListViewGroup grpDevInfo = lvAbout.Groups.Add("Dev", "Device Info");
                // The firmware info is fetched once here; the About tab is not refreshed later.
                DeviceFWInfo devInfo = m_VisionInstance.FWInfo;
                // The high byte and the low byte are each printed in hex, followed by the build
                // number. For example, BcdRevision 0x0123 (291) with BuildNum 7 gives 291/256=1
                // and 291%256=0x23, so the text is "1.23 R7".
                string fwVersion = string.Format ("{0:x}.{1:x2} R{2}", devInfo.BcdRevision / 256, devInfo.BcdRevision % 256, devInfo.BuildNum);
                lvAbout.Items.Add(new ListViewItem(new string[]{"","Firmware Version:",fwVersion}, grpDevInfo));
                // The serial number is shown exactly as the instance returns it.
                string serialNumber = m_VisionInstance.SerialNumber;
                lvAbout.Items.Add(new ListViewItem(new string[] {"","Serial Number:",serialNumber}, grpDevInfo));
                ListViewGroup grpSWInfo = lvAbout.Groups.Add("SW", "Software Info");                
                // The version string is read from the file version resource of the executing
                // assembly's file.
                string swVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
                lvAbout.Items.Add(new ListViewItem(new string[] { "", "Software Version:", swVersion }, grpSWInfo));
                ListViewGroup grpGenInfo = lvAbout.Groups.Add("General", "General Info");
                // Reads the LegalCopyright field from the same version resource.
                string copyright = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).LegalCopyright.ToString();
                lvAbout.Items.Add(new ListViewItem(new string[] { "", "Copyright:", copyright }, grpGenInfo));

                // Populate the controls with existing values
                SetInkProp();
                // Left is set inside SetInkRegion before Width, and Top before Height, because
                // their ValueChanged handlers lower the Maximum of Width and Height. A device
                // width or height above that new Maximum makes the Value setter throw.
                SetInkRegion();

                // Each setter below fires its control's change handler, which calls
                // SetIsDirty(true); the SetIsDirty(false) after SetFont clears that so Apply
                // starts disabled.
                SetBKColor();
                // An unknown report rate makes SetReportRate throw ePadException, which the catch
                // below passes on.
                SetReportRate();
                // Screen-saver settings are first reloaded from the device's default repository
                // inside this call.
                SetScreenSaver();

                //set font values
                SetFont();
                
                // Indicated no dirty controls yet
                SetIsDirty(false);
                
                // Indicated that we're not calibrating yet
                IsCalibrating=false;
            }
            catch (ePadException e)
            {
                // The exception reaches whoever is constructing the form.
                throw e;
            }
        }

        #endregion Constructors and destructors definition

        #region GUI helper functions definition

        /// <summary>
        /// Updates the ink settings GUI
        /// </summary>
        private void SetInkProp()
        {
            // Enabled == ShowInkTrails & Timeout == IT_TIMEOUT_PEN_REMOVED(0)
            
            // Find out if 'Auto Clear'
            int sec = m_VisionInstance.InkRegion.InkTrailsTimeout;                       
            // Maps the two device values to one combo choice. ShowInkTrails true with timeout 3
            // gives Auto Clear; true with 0 gives Always On; false gives Always Off whatever the
            // timeout is. A negative timeout with trails shown also gives Always On.
            bool showInkTrails = m_VisionInstance.InkRegion.ShowInkTrails;
            if (showInkTrails)
            {
                // Setting SelectedIndex fires cmbInkEnabled_SelectedIndexChanged, which enables
                // the seconds controls only for Auto Clear.
                if (sec > 0)                
                    cmbInkEnabled.SelectedIndex = (int)InkTrailsMode.AutoClear;
                else
                    cmbInkEnabled.SelectedIndex = (int)InkTrailsMode.AlwaysOn;
            }
            else
                cmbInkEnabled.SelectedIndex = (int)InkTrailsMode.AlwaysOff;

            // Set the number of seconds
            if (sec.Equals(0))
                sec = 5;
            // The control allows 1 to 60, so a timeout of 0 (no auto clear) is shown as 5. That 5
            // is only sent back to the device if the user then picks Auto Clear.
            numInkAutoSeconds.Value = sec;  

            // Set ink color            
            colbtnInkColor.Color = Color.FromArgb (
                m_VisionInstance.InkRegion.PenColor.Alpha,
                m_VisionInstance.InkRegion.PenColor.Red,
                m_VisionInstance.InkRegion.PenColor.Green,
                m_VisionInstance.InkRegion.PenColor.Blue);
            
            // Set ink width                    
            numInkWidth.Value = m_VisionInstance.InkRegion.PenWidth;
        }

        /// <summary>
        /// Updates the ink region settings GUI
        /// </summary>
        private void SetInkRegion()
        {

            // Region values must fit the designer ranges: Left 0 to 479, Top 0 to 271, Width 30 to
            // 480 minus Left, and Height 20 to 272 minus Top.
            numInkRegionLeft.Value = m_VisionInstance.InkRegion.Left;            
            numInkRegionTop.Value = m_VisionInstance.InkRegion.Top;
            numInkRegionWidth.Value = m_VisionInstance.InkRegion.Width;
            numInkRegionHeight.Value = m_VisionInstance.InkRegion.Height;          
        }

        /// <summary>
        /// Updates the Background color GUI
        /// </summary>
        private void SetBKColor()
        { 
            // The LCDColor bytes are copied one for one into a System.Drawing colour, alpha
            // included. The save code copies them back the same way.
            colbtnBackgroundColor.Color = Color.FromArgb(
                m_VisionInstance.SignaturePad.BackgroundColor.Alpha,
                m_VisionInstance.SignaturePad.BackgroundColor.Red,
                m_VisionInstance.SignaturePad.BackgroundColor.Green,
                m_VisionInstance.SignaturePad.BackgroundColor.Blue);
          
            // Set slider
            tracBrightnessLevel.Value=m_VisionInstance.SignaturePad.BacklightLevel;
        }


        /// <summary>
        /// Updates the report rate GUI
        /// </summary>
        private void SetReportRate()
        {
            // Populate report rate options
            ReportRateIndicator RptRate = m_VisionInstance.SignaturePad.RptRate;

            // The radio buttons share one group box, so checking one clears the others. Each
            // change also fires GenericControl_Changed.
            switch (RptRate)
            {
                case ReportRateIndicator.RPT100PS:
                    rad100RPS.Checked = true;
                    break;
                case ReportRateIndicator.RPT200PS:
                    rad200RPS.Checked = true;
                    break;
                case ReportRateIndicator.RPT400PS:
                    rad400RPS.Checked = true;
                    break;
                // Any rate outside the three listed is treated as invalid rather than left
                // unchecked.
                default:
                    throw new ePadException(HERROR.F_INVALIDVALUE);
            }
        }

        /// <summary>
        /// Updates the screen saver settings GUI
        /// </summary>
        private void SetScreenSaver()
        {

            // Load the default repository
            m_VisionInstance.ScreenSaver.RetrieveSettings(m_VisionInstance.ScreenSaver.DefaultRepository);


            // Display the appropriate screen saver controls
            chkSSStartWhenIdle.Checked = m_VisionInstance.ScreenSaver.Enabled;
            // Both checkbox setters fire ScreenSaverEnabled_Changed, which enables or disables the
            // wait-time controls.
            chkSSStartWhenNotInUse.Checked = m_VisionInstance.ScreenSaver.EnableStandAlone;
            // The control allows 1 to 60 seconds; a device timeout outside that range makes this
            // setter throw.
            numSSWaitSeconds.Value = m_VisionInstance.ScreenSaver.TimeOut;
                    
            // Display the screen saver settings
            numlblSSImageInterval.Value = m_VisionInstance.ScreenSaver.Interval;   
            // The combo items follow the enums, which start at 1. Any mode other than MOSAIC is
            // drawn top-down, so it shows as Top-Down.
            cmbSSImagesRepository.SelectedIndex = (int)m_VisionInstance.ScreenSaver.DefaultRepository - 1;
            cmbSSImageTransition.SelectedIndex = m_VisionInstance.ScreenSaver.DisplayMode == ImageDisplayMode.MOSAIC ? 0 : 1;
            
        }
        
        /// <summary>
        /// Set the value
        /// </summary>
        private void SetFont()
        {
            // Display the SIF settings
            string flashSpaceText = String.Format("Total Space: {0} KB   Available Space: {1} KB",
                m_VisionInstance.TotalFlashSpace, m_VisionInstance.AvailableStorageSpace);

            // The flash line uses AvailableStorageSpace and the RAM line uses AvailableRAMSpace;
            // all values are printed as the instance returns them, labelled KB.
            string ramSpaceText = String.Format("Total Space: {0} KB   Available Space: {1} KB ",
                m_VisionInstance.TotalRAMSpace, m_VisionInstance.AvailableRAMSpace);

            SpaceInFlash.Text = flashSpaceText;
            SpaceInRam.Text = ramSpaceText;
            // Both list boxes are cleared before refilling, because SetFont is called again after
            // each purge, delete or download.
            SIFinRam.Items.Clear();
            // The field is replaced by the instance's list, so earlier references to the old list
            // are no longer used here.
            ramlist = m_VisionInstance.SIFonts.GetFontListFromRAM;
            foreach (FontEntry ramfont in ramlist)
            {
                SIFinRam.Items.Add(ramfont.name);
            }

            SIFinFlash.Items.Clear();

            // This replaces the flashlist that the delete and download handlers cleared just
            // before calling SetFont.
            flashlist = m_VisionInstance.SIFonts.GetFontListFromFlash;
            foreach (FontEntry flashfont in flashlist)
            {
                SIFinFlash.Items.Add(flashfont.name);
            }
            //purge button status set based on fonts in ram
            if (SIFinRam.Items.Count == 0)
            {
                // Purge is only possible when the RAM list has at least one font.
                purgefontsBtn.Enabled = false;
            }
            else
            {
                purgefontsBtn.Enabled = true;
            }

            //delete button status set based on fonts in flash
            if (SIFinFlash.Items.Count == 0)
            {
                // Delete is only possible when the flash list has at least one font.
                DeleteFontsBtn.Enabled = false;
            }
            else
            {
                DeleteFontsBtn.Enabled = true;
            }

        }
        
        /// <summary>
        /// Programs the copy to clipboard operation 
        /// </summary>
        private void btnCopyAboutInfo_Click(object sender, EventArgs e)
        {
            // Builds plain text with one header line per group, one indented line per item and a
            // blank line between groups. Because the first subitem is "", each line starts with
            // three spaces, for example "   Firmware Version: 1.23 R7".
            string aboutInfo = "";           
            foreach (ListViewGroup group in lvAbout.Groups)
            {
                // The group header text, such as "Device Info", becomes its own line.
                aboutInfo += group.Header + "\n";
                foreach (ListViewItem item in group.Items)
                {
                    string lineItem = "  ";
                    foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                        lineItem = lineItem + subItem.Text + " ";
                    // TrimEnd removes only the trailing space added after the last subitem; the
                    // leading indent stays.
                    aboutInfo = aboutInfo + lineItem.TrimEnd() + "\n";
                }
                aboutInfo += "\n";              
            }
            // The final TrimEnd drops the blank line left after the last group.
            Clipboard.SetText(aboutInfo.TrimEnd());
        }

        /// <summary>
        /// Programs the change in ink behavior
        /// </summary>
        private void cmbInkEnabled_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only Auto Clear uses a timeout. A typed value that matches no item gives
            // SelectedIndex -1, which disables these controls; on save, -1 counts as trails on
            // with timeout 0.
            bool enabled = cmbInkEnabled.SelectedIndex.Equals((int)InkTrailsMode.AutoClear);
            lblInkAutoAfter.Enabled = enabled;
            lblInkAutoSeconds.Enabled = enabled;
            numInkAutoSeconds.Enabled = enabled;

            SetIsDirty(true);
        }

        /// <summary>
        /// Programs ink left from change in region left property 
        /// </summary>
        private void numInkRegionLeft_ValueChanged(object sender, EventArgs e)
        {
            // Keeps Left plus Width within 480. For example, Left 100 gives a Width maximum of
            // 380; if Width was 480, the control lowers it to 380, which fires its own change
            // event.
            numInkRegionWidth.Maximum = 480 - numInkRegionLeft.Value;            
            SetIsDirty(true);
        }

        /// <summary>
        /// Programs the ink height from change in the region top property
        /// </summary>
        private void numInkRegionTop_ValueChanged(object sender, EventArgs e)
        {
            // Keeps Top plus Height within 272. For example, Top 72 lets Height go up to 200.
            numInkRegionHeight.Maximum = 272 - numInkRegionTop.Value;            
            SetIsDirty(true);
        }
        
        /// <summary>
        /// Generic function to respond to changing controls by enabling the thea Apply button
        /// </summary>
        private void GenericControl_Changed(object sender, EventArgs e)
        {
            SetIsDirty(true);
        }


        /// <summary>
        /// Programs the click on the group of buttons OK, Cancel, Apply
        /// </summary>
        private void btnOKCancelApply_Click(object sender, EventArgs e)
        {
            // The shared handler tells the three buttons apart by reference equality with the
            // sender.
            bool apply = btnApply.Equals(sender);
            bool okay = btnOK.Equals(sender);
            bool cancel = btnCancel.Equals(sender);

            // OK and Apply write the whole form; there is no per-control diff, so unchanged values
            // are written again.
            if (okay || apply)
            {
                // Save Ink Region properties
                InkRegion inkRegion = new InkRegion();
                // A fresh InkRegion is built from the controls and assigned as a whole, with
                // Enabled forced on.
                inkRegion.Enabled = true;

                int selectedInd = cmbInkEnabled.SelectedIndex;
                // This reverses SetInkProp: any choice other than Always Off shows trails, and
                // only Auto Clear gets a non-zero timeout.
                inkRegion.ShowInkTrails = !selectedInd.Equals((int)InkTrailsMode.AlwaysOff);
                if (selectedInd.Equals((int)InkTrailsMode.AutoClear))
                    inkRegion.InkTrailsTimeout = (short)numInkAutoSeconds.Value;
                else
                    inkRegion.InkTrailsTimeout = 0;

                // The colour bytes are copied one by one, the reverse of SetInkProp.
                inkRegion.PenColor.Alpha = colbtnInkColor.Color.A;
                inkRegion.PenColor.Red = colbtnInkColor.Color.R;
                inkRegion.PenColor.Green = colbtnInkColor.Color.G;
                inkRegion.PenColor.Blue = colbtnInkColor.Color.B;
                // Decimal-to-short casts are within range, because every spin box maximum is at
                // most 480.
                inkRegion.PenWidth = (short) numInkWidth.Value;                
                inkRegion.Left = (short)numInkRegionLeft.Value;
                inkRegion.Top = (short)numInkRegionTop.Value;
                inkRegion.Width = (short)numInkRegionWidth.Value;
                inkRegion.Height = (short)numInkRegionHeight.Value;
                // The whole region is assigned here; the instance receives it in one property set.
                m_VisionInstance.InkRegion = inkRegion;

                // Save Background Properties
                LCDColor lcdColor = new LCDColor();
                // The reverse of SetBKColor.
                lcdColor.Alpha = colbtnBackgroundColor.Color.A;
                lcdColor.Red = colbtnBackgroundColor.Color.R;
                lcdColor.Green = colbtnBackgroundColor.Color.G;
                lcdColor.Blue = colbtnBackgroundColor.Color.B;
                m_VisionInstance.SignaturePad.BackgroundColor = lcdColor;
                // The TrackBar range is 1 to 10, so the byte cast cannot overflow.
                m_VisionInstance.SignaturePad.BacklightLevel = (byte)tracBrightnessLevel.Value;
                ReportRateIndicator orgRPS = m_VisionInstance.SignaturePad.RptRate;

                // Save report rate
                if (rad100RPS.Checked)
                    m_VisionInstance.SignaturePad.RptRate = ReportRateIndicator.RPT100PS;
                else if (rad200RPS.Checked)
                    m_VisionInstance.SignaturePad.RptRate = ReportRateIndicator.RPT200PS;
                else if (rad400RPS.Checked)
                    m_VisionInstance.SignaturePad.RptRate = ReportRateIndicator.RPT400PS;

                // Save screen saver                
                m_VisionInstance.ScreenSaver.Enabled = chkSSStartWhenIdle.Checked;
                m_VisionInstance.ScreenSaver.EnableStandAlone = chkSSStartWhenNotInUse.Checked;
                m_VisionInstance.ScreenSaver.TimeOut = (int)numSSWaitSeconds.Value;
                // The reverse of the -1 in SetScreenSaver: index 0 stores enum value 1 and index 1
                // stores value 2.
                m_VisionInstance.ScreenSaver.DefaultRepository = (Repository)(cmbSSImagesRepository.SelectedIndex + 1);
                // Index 0 (Mosaic) stores value 1 and index 1 (Top-Down) stores value 2, so any
                // non-Mosaic mode read earlier is saved as value 2.
                m_VisionInstance.ScreenSaver.DisplayMode = (ImageDisplayMode)(cmbSSImageTransition.SelectedIndex + 1);
                m_VisionInstance.ScreenSaver.Interval = (short)numlblSSImageInterval.Value;
                // The repository is written only after every screen-saver property above has been
                // set.
                m_VisionInstance.ScreenSaver.StoreSettings(m_VisionInstance.ScreenSaver.DefaultRepository);

                // Write changes to the ini file
                m_VisionInstance.SaveSettings();  
              
                // Reset GUI control modification indicator
                SetIsDirty(false);
            }

            // Cancel closes without writing, but anything already written by Apply stays. If a
            // save above throws, OK does not reach Close.
            if (okay || cancel)
                this.Close();
        }

        /// <summary>
        /// Programs the calibration button click
        /// </summary>
        private void btnCalibration_Click(object sender, EventArgs e)
        {
            // One button both starts and aborts; its text shows which action comes next.
            SwitchCalibrationMode();
        }

        /// <summary>
        /// Indicates we're in calibration mode
        /// </summary>
        private void SwitchCalibrationMode()
        {  
            // The flag decides which way to toggle, so starting and leaving always alternate.
            if (IsCalibrating)
            {
                // Switch back out of Calibration mode
                btnCalibration.Text = "Start";
                RestoreDefButton.Enabled = true;
                rad100RPS.Enabled = true;
                rad200RPS.Enabled = true;
                rad400RPS.Enabled = true;
                // Restores the Apply state saved when calibration started, so edits made before
                // calibration can still be applied.
                btnApply.Enabled = ApplyBtnStatus;
                btnCancel.Enabled = true;
                btnOK.Enabled = true;

                // Finds the last item of the window's system menu and toggles it by command ID. In
                // the standard window menu that item is Close, so this also governs the title-bar
                // close button.
                IntPtr hSysMenu = GetSystemMenu(this.Handle, false);
                int cnt = GetMenuItemCount(hSysMenu);
                uint id = GetMenuItemID(hSysMenu, (uint)(cnt - 1));
                EnableMenuItem(hSysMenu, id, MF_ENABLED);

                // Processes pending messages so the re-enabled buttons repaint before the device
                // call.
                Application.DoEvents();
                IsCalibrating = false;
                m_VisionInstance.SignaturePad.CancelCalibration();
            }
            else
            {
                // Switch into Calibration mode
                btnCalibration.Text = "Abort";
                RestoreDefButton.Enabled = false;
                rad100RPS.Enabled = false;
                rad200RPS.Enabled = false;
                rad400RPS.Enabled = false;
                // Apply's state is remembered here and put back when calibration ends.
                ApplyBtnStatus = btnApply.Enabled;
                btnApply.Enabled = false;
                btnCancel.Enabled = false;
                btnOK.Enabled = false;

                IntPtr hSysMenu = GetSystemMenu(this.Handle, false);
                int cnt = GetMenuItemCount(hSysMenu);
                uint id = GetMenuItemID(hSysMenu, (uint)(cnt - 1));
                EnableMenuItem(hSysMenu, id, MF_DISABLED);

                // Lets the disabled buttons repaint before DoCalibration is called.
                Application.DoEvents();
                IsCalibrating = true;
                m_VisionInstance.SignaturePad.DoCalibration();
            }
            // The flag is set before the device call, so it matches the buttons even if
            // DoCalibration or CancelCalibration throws. After a failed start, Abort leaves the
            // calibration mode.
        }

        /// <summary>
        /// Method invoked when any widget event occurs
        /// </summary>
        /// <param name="widgetID"></param>
        /// <param name="widgetType"></param>
        /// <param name="eventCode"></param>
        /// <param name="data"></param>
        private void WidgetDataHandler(byte widgetID, EventType widgetType, EventCode eventCode, byte[] data)
        {
            // Only a successful calibration event is acted on; every other widget event is ignored
            // here.
            if (widgetType.Equals(EventType.CALIBRATION) && eventCode.Equals(EventCode.CAL_SUCCEED))
            {
                // Checking the flag stops a success event that arrives after Abort from switching
                // the form back into calibration mode.
                if (IsCalibrating)
                    SwitchCalibrationMode();                
            }            
        }
        
        /// <summary>
        /// Programs the screen saver image transition change operation
        /// </summary>
        private void cmbSSImageTransition_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_VisionInstance.ScreenSaver.DisplayMode = (ImageDisplayMode)cmbSSImageTransition.SelectedValue;
        }

        /// <summary>
        /// Programs the screen saver image load operation
        /// </summary>
        private void btnSSImagesLoad_Click(object sender, EventArgs e)
        {
            // get the path specified in the registry if it exists
            string strLastImageFolder = "";
            // Stays null if the registry key can't be opened, which skips the registry write and
            // Close calls later on.
            RegistryKey RegKey = null;
            try
            {
                RegKey = Registry.LocalMachine;
                // The subkey under HKLM is opened for writing. If it is missing, OpenSubKey
                // returns null, GetValue then throws, and the catch leaves the folder empty and
                // RegKey null.
                RegKey = RegKey.OpenSubKey("SOFTWARE\\TordaVo",true);
                strLastImageFolder = (string)RegKey.GetValue("ScreenSaverImages");
                // A stored folder that no longer exists is treated as having no stored folder.
                if (strLastImageFolder == null)
                    strLastImageFolder = "";
                else if (!Directory.Exists(strLastImageFolder))
                    strLastImageFolder = "";
            }
            catch
            {
                strLastImageFolder = "";
            }

            // browse for images
            ImageBrowserDialog dlgBrowser = new ImageBrowserDialog(strLastImageFolder);
            // Nothing is sent to the device unless the browser returns OK.
            DialogResult ret = dlgBrowser.ShowDialog();
            if (ret.Equals(DialogResult.OK))
            {
                // Lets the form repaint where the closed browser dialog was, before the wait
                // cursor and the transfer window appear.
                Application.DoEvents();
                Cursor.Current = Cursors.WaitCursor;

                // The transfer window is modeless, so the form is disabled until the finally block
                // turns it back on.
                ImageTransfer transferDlg = new ImageTransfer(dlgBrowser.SelectedImages.Count);
                Enabled = false;
                transferDlg.Show(this);
                transferDlg.Update();

                try
                {
                    // delete all images from device
                    int imgCnt = m_VisionInstance.ScreenSaver.ImageCount;
                    // Every existing device image is deleted, from the highest index down to 0,
                    // before the new set is added.
                    for (int Cnt = imgCnt - 1; Cnt >= 0; Cnt--)
                        m_VisionInstance.ScreenSaver.DeleteImage(Cnt);

                    // load new images
                    ImageConverter convImgToByte = new ImageConverter();
                    // Advances only when AddImage succeeds, so failed images leave no gaps. For
                    // example, if the second of three images fails, the other two are stored at 0
                    // and 1.
                    int nextImageIndex = 0;
                    foreach (Image picImage in dlgBrowser.SelectedImages)
                    {
                        // Each image is converted to bytes with ImageConverter before it is sent.
                        Byte[] picBytes = (Byte[])convImgToByte.ConvertTo(picImage, typeof(Byte[]));

                        try
                        {
                            m_VisionInstance.ScreenSaver.AddImage(nextImageIndex, picBytes);
                        }
                        catch (ePadException)
                        {
                            // An image the device rejects with ePadException is skipped; other
                            // exception types end the whole transfer.
                            continue;
                        }
                        nextImageIndex++;
                    }

                    // Save the seetings in the default repository
                    try
                    {
                        // A storage failure is reported in a message box and does not stop the
                        // cleanup below.
                        m_VisionInstance.ScreenSaver.StoreSettings(m_VisionInstance.ScreenSaver.DefaultRepository);
                    }
                    catch (Exception ex)
                    {
                       MessageBox.Show("Loading the images to device failed because of " + ex.Message.ToString() +
                            " Please reselect screen saver images.", "ePad-vision Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // The screen saver is stopped again before the images are freed.
                    m_VisionInstance.ScreenSaver.Stop();

                    // Free the images in the device CRAM
                    imgCnt = m_VisionInstance.ScreenSaver.ImageCount;
                    for (int Cnt = imgCnt - 1; Cnt >= 0; Cnt--)
                        m_VisionInstance.ScreenSaver.DeleteImage(Cnt);
                }
                catch
                {
                    // The key is closed on failure because the rethrow skips the Close at the end
                    // of the method; the finally block still restores the form.
                    if (RegKey != null)
                        RegKey.Close();
                    throw;
                }
                finally
                {
                    Enabled = true;
                    transferDlg.Close();
                    Cursor.Current = Cursors.Default;
                }

                // save path to folder just browsed in the registry
                try
                {
                    // Only an uppercase letter followed by a colon marks a drive piece. For
                    // example, "C:\Pics\Set" splits into "C:", "Pics" and "Set"; the match is at
                    // 0, so it rebuilds as "C:\Pics\Set". A lowercase "c:" path is stored
                    // unchanged.
                    Regex r = new Regex(@"([A-Z]:)");
                    bool IsPartOfDrivePath = false;
                    string strNewFolder = dlgBrowser.SelectedPath;

                    // look in the path pieces to see if there's any drive specification in it (like C: or F: or F:)
                    string[] strPathPieces = strNewFolder.Split(new char[] { '\\' });
                    int partNum;
                    for (partNum = 0; partNum < strPathPieces.Length; partNum++)
                    {
                        IsPartOfDrivePath = r.IsMatch(strPathPieces[partNum]);
                        if (IsPartOfDrivePath) break;
                    }

                    // if a drive was specified, substitute only the first letter for the drive separated by a colon
                    if (IsPartOfDrivePath)
                    {
                        // Any pieces before the drive piece are dropped. For example,
                        // "\\?\C:\Pics" splits into "", "", "?", "C:" and "Pics", and becomes
                        // "C:\Pics".
                        string DrivePart = strPathPieces[partNum];
                        int idx_of_colon = DrivePart.LastIndexOf(':');
                        // Takes the single character just before the last colon in the piece, so a
                        // piece like "AB:" becomes "B:".
                        strNewFolder = DrivePart[idx_of_colon - 1] + ":";

                        // finish putting the string back together
                        for (int partCnt = partNum + 1; partCnt < strPathPieces.Length; partCnt++)
                        {
                            strNewFolder = strNewFolder + "\\" + strPathPieces[partCnt];
                        }
                     }

                    // The registry is written only when the folder changed and the key was opened.
                    // The empty catch below means a failure to remember the folder never fails the
                    // click.
                    if (strNewFolder != strLastImageFolder)
                    {
                        if (RegKey != null)
                            RegKey.SetValue("ScreenSaverImages", strNewFolder);
                    }
                }
                catch
                {
                }
            }
            // This closes the key on every normal exit, whether or not the dialog returned OK.
            if (RegKey != null)
                RegKey.Close();
        }

        /// <summary>
        /// Programs the background image load operation
        /// </summary>
        private void btnBackgroundImageLoad_Click(object sender, EventArgs e)
        {
            // get the path specified in the registry if it exists
            string strLastImageFolder = "";
            RegistryKey RegKey = null;
            try
            {
                // Same lookup as the screen-saver handler, but the folder is stored under its own
                // value name.
                RegKey = Registry.LocalMachine;
                RegKey = RegKey.OpenSubKey("SOFTWARE\\TordaVo",true);
                strLastImageFolder = (string)RegKey.GetValue("BackGroundImages");
                if (strLastImageFolder == null)
                    strLastImageFolder = "";
                else if (!Directory.Exists(strLastImageFolder))
                    strLastImageFolder = "";
            }
            catch
            {
                strLastImageFolder = "";
            }

            // browse for background image
            BackgroundSelectionDialog dlgBrowser = new BackgroundSelectionDialog(strLastImageFolder);
            DialogResult ret = dlgBrowser.ShowDialog();
            if (ret.Equals(DialogResult.OK))
            {
                ImageConverter convImgToByte = new ImageConverter();
                // The selected image is converted before the transfer window appears.
                Byte[] picBytes = (Byte[])convImgToByte.ConvertTo(dlgBrowser.SelectedImage, typeof(Byte[]));

                Cursor.Current = Cursors.WaitCursor;
                // The transfer window is sized for a single image.
                ImageTransfer transferDlg = new ImageTransfer(1);
                Enabled = false;
                transferDlg.Show(this);
                transferDlg.Update();

                try
                {
                    // The dialog supplies both the pixel range and the image bytes, and they are
                    // sent in one call.
                    m_VisionInstance.SignaturePad.SetBackgroundImage(dlgBrowser.ImagePixelRange, picBytes);
                }
                catch
                {
                    // As in the screen-saver handler, the key is closed before the exception
                    // propagates.
                    if (RegKey != null)
                        RegKey.Close();
                    throw;
                }
                finally
                {
                    Enabled = true;
                    transferDlg.Close();
                    Cursor.Current = Cursors.Default;
                }

                // save path to folder just browsed in the registry
                try
                {
                    // Same drive-letter normalization as the screen-saver handler, with the same
                    // results for the same paths.
                    Regex r = new Regex(@"([A-Z]:)");
                    bool IsPartOfDrivePath = false;
                    string strNewFolder = dlgBrowser.SelectedPath;
                    // look in the path pieces to see if there's any drive specification in it (like C: or F: or F:)
                    string[] strPathPieces = strNewFolder.Split(new char[] { '\\' });
                    int partNum;
                    for (partNum = 0; partNum < strPathPieces.Length; partNum++)
                    {
                        IsPartOfDrivePath = r.IsMatch(strPathPieces[partNum]);
                        if (IsPartOfDrivePath) break;
                    }

                    // if a drive was specified, substitute only the first letter for the drive separated by a colon
                    if (IsPartOfDrivePath)
                    {
                        string DrivePart = strPathPieces[partNum];
                        int idx_of_colon = DrivePart.LastIndexOf(':');
                        strNewFolder = DrivePart[idx_of_colon - 1] + ":";

                        // finish putting the string back together
                        for (int partCnt = partNum + 1; partCnt < strPathPieces.Length; partCnt++)
                        {
                            strNewFolder = strNewFolder + "\\" + strPathPieces[partCnt];
                        }
                    }

                    // Written only when changed and when the key was opened; errors are swallowed
                    // by the empty catch.
                    if (strNewFolder != strLastImageFolder)
                    {
                        if (RegKey != null)
                            RegKey.SetValue("BackGroundImages", strNewFolder);
                    }
                }
                catch
                {
                }
            }
            if (RegKey != null)
                RegKey.Close();
        }

        /// <summary>
        /// Programs the control of the screen saver images group
        /// </summary>
        private void ScreenSaverEnabled_Changed(object sender, EventArgs e)
        {
            // The wait-time controls stay usable if either start option is checked; with both
            // unchecked they are disabled.
            bool enabled = chkSSStartWhenIdle.Checked || chkSSStartWhenNotInUse.Checked;
            lblSSWaitSeconds.Enabled = enabled;
            numSSWaitSeconds.Enabled = enabled;
            lblSSStartAfter.Enabled = enabled;

            SetIsDirty(true);
        }

        /// <summary>
        /// Programs the restore defaults button click operation
        /// </summary>
        private void RestoreDefButton_Click(object sender, EventArgs e)
        {
            // Nothing is reset unless the user answers Yes.
            DialogResult result = MessageBox.Show("This action will restore the factory defaults for the ePad-vision hardware and software. Do you want to continue?",
                "ePad-vision Settings: Restore Defaults", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result.Equals(DialogResult.Yes))
            {
                // Notice that DESKTOPCOLORS is in the code because it was always setting the background to white         
                DeviceDefaults dftMask = DeviceDefaults.RPTREATE | DeviceDefaults.INKREGION | DeviceDefaults.BACKLIGHT | DeviceDefaults.DESKTOPCOLORS;
                // The device and the screen saver are reset immediately, not deferred to Apply.
                m_VisionInstance.ResetDefaults(DeviceDefaults.SCRSAVER | dftMask);
                // The local screen-saver object is reset as well, so the StoreSettings call below
                // writes the default values.
                m_VisionInstance.ScreenSaver.Reset();

                // save screen saver settings to the default repository
                try
                {
                    // A failure here is reported in a message box, and the form is still reloaded
                    // below.
                    m_VisionInstance.ScreenSaver.StoreSettings(m_VisionInstance.ScreenSaver.DefaultRepository);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Storing the screen saver defaults failed because of " + ex.Message.ToString(),
                        "ePad-vision Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // The controls are reloaded from the device, which discards any unapplied edits.
                // SetFont is not called here.
                SetInkProp();
                SetInkRegion();
                SetReportRate();
                SetBKColor();
                SetScreenSaver();

                // The controls now match the device, so nothing is pending and Apply is disabled.
                SetIsDirty(false);
            }
        }


        /// <summary>
        /// Programs the screen sever images view
        /// </summary>
        private void btnSSImagesView_Click(object sender, EventArgs e)
        {
            // The ink region is disabled for the preview and re-enabled with the same object
            // afterwards.
            InkRegion ink = m_VisionInstance.SignaturePad.InkRegion;
            ink.Enabled =false;
            m_VisionInstance.SignaturePad.InkRegion = ink;
            // The interval is converted from seconds to milliseconds; for example, 10 gives 10000
            // ms. The 1 to 60 range keeps it above zero, as the timer requires.
            this.tmrSSPreview.Interval = m_VisionInstance.ScreenSaver.Interval * 1000;
            // Starting at -1 makes the first call show image 0.
            SSPreviewIndex = -1;
            // A false result means image 0 could not be shown, and that case is treated as having
            // no images.
            if (ShowNextSSImage())
            {
                // The timer keeps ticking while the modal message box pumps messages, so the
                // images keep cycling until OK is clicked.
                tmrSSPreview.Start();
                MessageBox.Show("The ePad-vision device is now displaying the screen saver images.\n\nClick OK to stop. ", "Screen Saver Preview", MessageBoxButtons.OK);
                tmrSSPreview.Stop();            
                // The pad is refreshed after the slideshow stops.
                m_VisionInstance.SignaturePad.Refresh();
            }
            else
                MessageBox.Show("No screen saver images found.", "Screen Saver Preview", MessageBoxButtons.OK);
            // The ink region is re-enabled on both paths.
            ink.Enabled=true;
            m_VisionInstance.SignaturePad.InkRegion = ink;
        }

        /// <summary>
        /// Programs the screen saver images timer tick operation
        /// </summary>
        private void tmrSSPreview_Tick(object sender, EventArgs e)
        {
            // The result is ignored, because wrapping around is handled inside ShowNextSSImage.
            ShowNextSSImage();
        }

        /// <summary>
        /// Programs the screen saver images preview operation
        /// </summary>
        private bool ShowNextSSImage()
        {
            bool ret = true;
            // Any failure to show the requested index is taken as the end of the list.
            SSPreviewIndex++;
            try
            {
                m_VisionInstance.ScreenSaver.ImagePreview(SSPreviewIndex);
            }
            catch 
            {
                // wrap to the beginning only if not referring to the first image to avoid an infinite loop 
                if (SSPreviewIndex != 0)
                {
                    // Wraps around. For example, with three images, index 3 fails, the index is
                    // reset to -1 and the recursive call shows image 0. The result of that call is
                    // not used, so a wrap returns true.
                    SSPreviewIndex = -1;
                    ShowNextSSImage();
                }
                
                // otherwise, return false to indicate a failure to view the first image (i.e. there are no images)
                else
                   ret = false;
            }
            // Returns false only when index 0 itself fails.
            return ret; 
         }


       
        #endregion Event driven methods
        
         #region System Event Handlers

        /// <summary>
        /// Programs the close in form closing event
        /// </summary>
        private void frmProperties_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This runs on every close path, including Esc and the title bar, and undoes the Stop
            // from the constructor.
            tmrSSPreview.Stop();
            m_VisionInstance.ScreenSaver.Resume();
        }

        #endregion System Event Handlers
        
         #region SetIsDirty Handler

        /// <summary>
        /// Sets if any of the options has changed so that the Apply button will be enabled
        /// </summary>
        /// <param name="value"></param>
        private void SetIsDirty(bool value)
        {
            // Apply's enabled state always mirrors the flag; this is the only method that writes
            // the flag.
            IsDirty = value;
            btnApply.Enabled = IsDirty;
        }

        #endregion SetIsDirty Handler

         
        #region Implementation Details

        /// <summary>
        /// Enable tab switching based on the IsCalibrating in progress, before switching to another tab
        /// </summary>
        private void tabSwitching(object sender, System.EventArgs e)
        {
           
            // SelectedIndexChanged fires after the switch, so the Advanced tab is put back.
            // Selecting the tab that is already current raises no new event, so this does not
            // loop.
            if(IsCalibrating)
            {
                tabMain.SelectedTab = tbpgQuality;
                return;
            }
        }

        private void purgefonts_Click(object sender, EventArgs e)
        {
            // The prompt text is set through the dialog's label1 field.
            ConfirmDlg dlg = new ConfirmDlg();
            dlg.Text = "Purge all fonts confirm dialog";
            dlg.label1.Text = "Please confirm that all the fonts in the RAM\n\n will be purged?";
            dlg.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = dlg.ShowDialog();

            // Only an OK result deletes anything.
            if (DialogResult.OK == result)
            {

                // Called with a null font name; SetFont then re-reads both lists and the button
                // states from the device.
                m_VisionInstance.SIFonts.DeleteSIF(null, 2);
                SetFont();
            }
        }

        private void DeleteFonts_Click(object sender, EventArgs e)
        {
            // The dialog builds its own list from the instance; its SelectedList holds the names
            // chosen for deletion.
            FontListDialog fdlg = new FontListDialog(m_VisionInstance);
            fdlg.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = fdlg.ShowDialog();
            if (result.Equals(DialogResult.OK))
            {
                ConfirmDlg dlg = new ConfirmDlg();
                // A count of zero only shows an informational dialog.
                if (fdlg.SelectedList.Items.Count > 0)
                {
                    dlg.label1.Text = "Please confirm that " + fdlg.SelectedList.Items.Count + " fonts to be deleted\n\n from ePad-vision external Flash device";
                    dlg.Text = "Delete fonts confirm dialog";
                    // The wait cursor is set before the confirmation dialog opens.
                    Cursor.Current = Cursors.WaitCursor;
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    result = dlg.ShowDialog();

                    if (DialogResult.OK == result)
                    {


                        //Delete from FLASH
                        for (int i = 0; i < fdlg.SelectedList.Items.Count; i++)
                        {
                            // A failure on one font is swallowed, so the remaining fonts are still
                            // attempted.
                            try
                            {
                                // The list shows bare names, so the ".sif" extension is added back
                                // for the device call.
                                string dlfont = fdlg.SelectedList.Items[i].ToString() + ".sif";
                                m_VisionInstance.SIFonts.DeleteSIF(dlfont, 1);
                            }
                            catch
                            {
                            }
                        }
                        // The dialog's list and flashlist are cleared, and SetFont re-reads the
                        // device.
                        fdlg.FontList.Items.Clear();
                        flashlist.Clear();
                        SetFont();
                    }
                    // The cursor is reset on both the confirmed and the cancelled path.
                    Cursor.Current = Cursors.Default;
                }
                else
                {
                    // The result of this dialog is not used.
                    dlg.label1.Text = "No font to be deleted from ePad-vision\n\n external Flash device";
                    dlg.Text = "Delete fonts confirm dialog";
                    Cursor.Current = Cursors.WaitCursor;
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    result = dlg.ShowDialog();
                }
            }
        }

        private void DownloadFonts_Click(object sender, EventArgs e)
        {
            DownloadFontDialog downdlg = new DownloadFontDialog(m_VisionInstance);
            downdlg.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = downdlg.ShowDialog();
            // Nothing happens unless the dialog returns OK with at least one font listed.
            if (result.Equals(DialogResult.OK) && downdlg.downlist.Items.Count > 0)
            {

                Cursor.Current = Cursors.WaitCursor;
                // Allows 20 seconds per font; for example, 3 fonts give "up to 60 seconds".
                status.Text = "This may take up to " + downdlg.downlist.Items.Count * 20 + " seconds to complete";
                status.Visible = true;
                // Repaints now so the status text is visible before the blocking download loop
                // starts.
                this.Refresh();
                for (int i = 0; i < downdlg.downlist.Items.Count; i++)
                {
                    // Builds the full path from the dialog's folder, the listed name and ".sif".
                    string dlfont = downdlg.defDir + "\\" + downdlg.downlist.Items[i] + ".sif";
                    try
                    {
                        // Download failures are swallowed per font, so one bad file doesn't stop
                        // the rest.
                        m_VisionInstance.SIFonts.DownloadSIF(dlfont, 0, 1);
                    }
                    catch
                    {
                    }
                }
                // The lists are refreshed from the device after the downloads, whether or not any
                // of them succeeded.
                flashlist.Clear();
                SetFont();
                Cursor.Current = Cursors.Default;
                // The status text is hidden again, and Refresh repaints the form at once.
                status.Visible = false;
                this.Refresh();
            }
        }
        #endregion internal members
    }
}
