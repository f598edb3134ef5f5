/*
 * Windows Forms dialog for choosing the .sif font files to download to the device. The .sif files
 * of one folder are listed by name without the extension; Add and Remove move a name between that
 * list and downlist. After OK the caller downloads defDir + "\" + name + ".sif" for each name in
 * downlist.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Garvoria.ePad.ePadVision;

namespace Garvoria.Control
{
    [System.Runtime.InteropServices.ComVisible(false)]

    class DownloadFontDialog : Form
    {
        private ePadVision m_ePadVision;
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox txtFolder;
        private Button btnBrowse;
        private ListBox fontlist;
        private Button btnAdd;
        private Button btnRemove;
        public ListBox downlist;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The folder the listed font files are in.
        /// </summary>
        public string defDir;

        public DownloadFontDialog(ePadVision epad)
        {
            InitializeComponent();

            m_ePadVision = epad;
            ShowFolder(Directory.GetCurrentDirectory());
        }

        private void ShowFolder(string folder)
        {
            defDir = folder;
            txtFolder.Text = folder;
            fontlist.Items.Clear();
            // downlist names are only valid for defDir, so a new folder starts an empty choice.
            downlist.Items.Clear();
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetExtension(file).ToLowerInvariant() == ".sif")
                    fontlist.Items.Add(Path.GetFileNameWithoutExtension(file));
            }
        }

        private static void MoveSelected(ListBox from, ListBox to)
        {
            object item = from.SelectedItem;
            if (item == null)
                return;
            from.Items.Remove(item);
            to.Items.Add(item);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            string folder = ImageBrowserDialog.BrowseFolder(this, defDir);
            if (folder != null)
                ShowFolder(folder);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            MoveSelected(fontlist, downlist);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            MoveSelected(downlist, fontlist);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.fontlist = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.downlist = new System.Windows.Forms.ListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Folder:";
            // 
            // txtFolder
            // 
            this.txtFolder.Location = new System.Drawing.Point(57, 12);
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.ReadOnly = true;
            this.txtFolder.Size = new System.Drawing.Size(231, 20);
            this.txtFolder.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(294, 10);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Fonts in folder:";
            // 
            // fontlist
            // 
            this.fontlist.FormattingEnabled = true;
            this.fontlist.IntegralHeight = false;
            this.fontlist.Location = new System.Drawing.Point(12, 60);
            this.fontlist.Name = "fontlist";
            this.fontlist.Size = new System.Drawing.Size(141, 160);
            this.fontlist.Sorted = true;
            this.fontlist.TabIndex = 4;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(159, 100);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(63, 23);
            this.btnAdd.TabIndex = 5;
            this.btnAdd.Text = "Add >";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(159, 130);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(63, 23);
            this.btnRemove.TabIndex = 6;
            this.btnRemove.Text = "< Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(225, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Fonts to download:";
            // 
            // downlist
            // 
            this.downlist.FormattingEnabled = true;
            this.downlist.IntegralHeight = false;
            this.downlist.Location = new System.Drawing.Point(228, 60);
            this.downlist.Name = "downlist";
            this.downlist.Size = new System.Drawing.Size(141, 160);
            this.downlist.Sorted = true;
            this.downlist.TabIndex = 8;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(213, 232);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(294, 232);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DownloadFontDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(381, 267);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.downlist);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.fontlist);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadFontDialog";
            this.ShowInTaskbar = false;
            this.Text = "Download Font(s) to Flash";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
