/*
 * Windows Forms dialog that lists the fonts SIFonts reports as stored in flash, each as a "name,
 * size" entry in a checked list. Checking or unchecking an entry adds or removes its bare name in
 * a sorted, read-only list beside it. The button closes the dialog with DialogResult.OK, and the
 * caller then reads FontList and SelectedList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Garvoria.ePad.ePadVision
{
    [System.Runtime.InteropServices.ComVisible(false)]

    class FontListDialog : Form
    {
        private ePadVision m_ePadVision;
        private List<FontEntry> origList;
        private Label label1;
        private Label label2;
        public CheckedListBox FontList;
        public ListBox SelectedList;
        private Button OK_Button;

        public FontListDialog()
        {
            InitializeComponent();

        }

        public FontListDialog(ePadVision epad)
        {
            InitializeComponent();

            //delegate the parent
            m_ePadVision = epad;
            // origList keeps the same order as the items, so item i matches origList[i].
            origList = m_ePadVision.SIFonts.GetFontListFromFlash;
            for (int i = 0; i < origList.Count; i++)
            {
                String itemtext = origList[i].name + ", " + origList[i].size;
                FontList.Items.Add(itemtext);
            }

            FontList.CheckOnClick = true;  // Allow for toggles.
        }

        //this handler will populate the final selected 
        private void FontList_ItemCheckHandler(object sender, ItemCheckEventArgs e)
        {
            // Works from the highlighted item and cuts at its last comma, so "Name, 16" gives
            // "Name"; a name that itself holds commas keeps them, because only the final size part
            // is dropped.
            string strSelected = FontList.SelectedItem.ToString();
            string strPureName = strSelected.Substring(0, strSelected.LastIndexOf(','));

            if (e.NewValue == CheckState.Checked)
            {
                SelectedList.Items.Add(strPureName);
            }
            else
            {
                // Two sizes of one font yield the same bare name twice, and Remove takes away only
                // the first match, so one copy stays.
                SelectedList.Items.Remove(strPureName);
            }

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
            this.FontList = new System.Windows.Forms.CheckedListBox();
            this.SelectedList = new System.Windows.Forms.ListBox();
            this.OK_Button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Current Font List:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(153, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(71, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Selected List:";
            // 
            // FontList
            // 
            this.FontList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FontList.FormattingEnabled = true;
            this.FontList.IntegralHeight = false;
            this.FontList.Location = new System.Drawing.Point(11, 36);
            this.FontList.Margin = new System.Windows.Forms.Padding(2);
            this.FontList.Name = "FontList";
            this.FontList.Size = new System.Drawing.Size(125, 173);
            this.FontList.TabIndex = 2;
            this.FontList.ItemCheck += new ItemCheckEventHandler(FontList_ItemCheckHandler);
            // 
            // SelectedList
            // 
            this.SelectedList.FormattingEnabled = true;
            this.SelectedList.Location = new System.Drawing.Point(156, 36);
            this.SelectedList.Margin = new System.Windows.Forms.Padding(2);
            this.SelectedList.Name = "SelectedList";
            this.SelectedList.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.SelectedList.Size = new System.Drawing.Size(125, 173);
            this.SelectedList.Sorted = true;
            this.SelectedList.TabIndex = 3;
            // 
            // OK_Button
            // 
            this.OK_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK_Button.Location = new System.Drawing.Point(101, 214);
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Size = new System.Drawing.Size(84, 55);
            this.OK_Button.TabIndex = 4;
            this.OK_Button.Text = "Delete Selected Fonts";
            this.OK_Button.UseVisualStyleBackColor = true;
            AcceptButton = OK_Button;
            // 
            // FontListDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 277);
            this.Controls.Add(this.OK_Button);
            this.Controls.Add(this.SelectedList);
            this.Controls.Add(this.FontList);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FontListDialog";
            this.Text = "Delete Font(s) from Flash";


            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
