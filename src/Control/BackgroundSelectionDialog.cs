/*
 * Windows Forms dialog for choosing one background image from a folder and the LCD position it is
 * drawn at. OK loads the selected file into SelectedImage and sets ImagePixelRange: X and Y from
 * the two number boxes, Width and Height from the image, cut to what fits on the 480x272 LCD from
 * that position.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Garvoria.ePad.ePadVision;

namespace Garvoria.Control
{
    [System.Runtime.InteropServices.ComVisible(false)]

    class BackgroundSelectionDialog : Form
    {
        private const int LcdWidth = 480;
        private const int LcdHeight = 272;

        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox txtFolder;
        private Button btnBrowse;
        private ListBox lstImages;
        private NumericUpDown numX;
        private NumericUpDown numY;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The selected image, loaded when OK is pressed.
        /// </summary>
        public Image SelectedImage { get; private set; }

        /// <summary>
        /// Where the image goes on the LCD, set when OK is pressed.
        /// </summary>
        public LCDPixelRange ImagePixelRange { get; private set; }

        /// <summary>
        /// The folder the listed images are in.
        /// </summary>
        public string SelectedPath
        {
            get { return txtFolder.Text; }
        }

        public BackgroundSelectionDialog(string folder)
        {
            InitializeComponent();

            ShowFolder(ImageBrowserDialog.StartFolder(folder));
        }

        private void ShowFolder(string folder)
        {
            txtFolder.Text = folder;
            lstImages.Items.Clear();
            btnOK.Enabled = false;
            foreach (string name in ImageBrowserDialog.ImageFiles(folder))
                lstImages.Items.Add(name);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            string folder = ImageBrowserDialog.BrowseFolder(this, txtFolder.Text);
            if (folder != null)
                ShowFolder(folder);
        }

        private void lstImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = lstImages.SelectedIndex >= 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string name = (string)lstImages.SelectedItem;
            Image image;
            try
            {
                image = Image.FromFile(Path.Combine(SelectedPath, name));
            }
            catch (Exception ex)
            {
                // Not a readable image: say so and keep the dialog open.
                MessageBox.Show("Cannot load " + name + ": " + ex.Message, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            int x = (int)numX.Value;
            int y = (int)numY.Value;
            LCDPixelRange range = new LCDPixelRange();
            range.X = (Int16)x;
            range.Y = (Int16)y;
            range.Width = (Int16)Math.Min(image.Width, LcdWidth - x);
            range.Height = (Int16)Math.Min(image.Height, LcdHeight - y);

            SelectedImage = image;
            ImagePixelRange = range;
            DialogResult = DialogResult.OK;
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
            this.label4 = new System.Windows.Forms.Label();
            this.txtFolder = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lstImages = new System.Windows.Forms.ListBox();
            this.numX = new System.Windows.Forms.NumericUpDown();
            this.numY = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numY)).BeginInit();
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
            this.txtFolder.Size = new System.Drawing.Size(171, 20);
            this.txtFolder.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(234, 10);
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
            this.label2.Size = new System.Drawing.Size(145, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Select the background image:";
            // 
            // lstImages
            // 
            this.lstImages.FormattingEnabled = true;
            this.lstImages.IntegralHeight = false;
            this.lstImages.Location = new System.Drawing.Point(12, 60);
            this.lstImages.Name = "lstImages";
            this.lstImages.Size = new System.Drawing.Size(297, 160);
            this.lstImages.Sorted = true;
            this.lstImages.TabIndex = 4;
            this.lstImages.SelectedIndexChanged += new System.EventHandler(this.lstImages_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 235);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "X:";
            // 
            // numX
            // 
            this.numX.Location = new System.Drawing.Point(35, 233);
            this.numX.Maximum = new decimal(new int[] {
            479,
            0,
            0,
            0});
            this.numX.Name = "numX";
            this.numX.Size = new System.Drawing.Size(60, 20);
            this.numX.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(115, 235);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Y:";
            // 
            // numY
            // 
            this.numY.Location = new System.Drawing.Point(138, 233);
            this.numY.Maximum = new decimal(new int[] {
            271,
            0,
            0,
            0});
            this.numY.Name = "numY";
            this.numY.Size = new System.Drawing.Size(60, 20);
            this.numY.TabIndex = 8;
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(153, 270);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(234, 270);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // BackgroundSelectionDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(321, 305);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.numY);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.numX);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lstImages);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtFolder);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackgroundSelectionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Background Image";
            ((System.ComponentModel.ISupportInitialize)(this.numX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numY)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
