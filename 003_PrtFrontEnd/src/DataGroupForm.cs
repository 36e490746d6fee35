/*
 * Dialog that lets the user pick a data group from the prtdatagroup table or insert a new one. On
 * load, the combo box is filled from the table and its SelectedValue is bound to the DataGroup
 * property, so the user's choice is written back into DataGroup. After the dialog closes, the
 * caller reads _IsOK to learn whether a group was chosen or added, and reads DataGroup for its
 * name.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Npgsql;

namespace PrtFrontEnd
{
    public class DataGroupForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxDataGroup;
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.TextBox textBoxDataGroup;
        private System.Windows.Forms.Button buttonAddNew;
        /// <summary>
        /// Holds DEFAULT until the binding or the add handler writes a chosen name.
        /// </summary>
        private string _DataGroup = "DEFAULT";

        /// <summary>
        /// Stays false when the window is closed without a choice, so a caller can tell a cancel
        /// from a selection.
        /// </summary>
        public bool _IsOK = false;

        private System.ComponentModel.IContainer components = null;
        public DataGroupForm()
        {
            InitializeComponent();
        }

        public string DataGroup
        {
            get
            {
                return (_DataGroup);
            }
            set
            {
                _DataGroup = value;
            }
        }


        private void DataGroupForm_Load(object sender, System.EventArgs e)
        {
            DataTable _dt = DB.GetDataTable("select datagroup from prtdatagroup order by 1");
            comboBoxDataGroup.DataSource = _dt;
            comboBoxDataGroup.DisplayMember = "datagroup";
            comboBoxDataGroup.ValueMember = "datagroup";
            // With the default update mode, the binding writes the selection into DataGroup when
            // the combo box is validated, not on every change.
            comboBoxDataGroup.DataBindings.Add("SelectedValue", this, "DataGroup");
        }

        private void buttonSelect_Click(object sender, System.EventArgs e)
        {
            // SelectedIndex is -1 when the table returned no rows or no entry is selected.
            if (comboBoxDataGroup.SelectedIndex < 0)
            {
                MessageBox.Show("Please select Data Group.","Error");
            }
            else
            {
                _IsOK = true;
                Close();
            }
        }

        private void buttonAddNew_Click(object sender, System.EventArgs e)
        {
            try
            {


                // The text box forces upper case and allows at most 30 characters, so only the
                // empty case is checked here.
                if (textBoxDataGroup.Text.Length == 0)
                {
                    MessageBox.Show("Invalid Data Group.", "Error");
                    return;
                }
                DB.Execute("insert into prtdatagroup(datagroup) values(@dg)", new NpgsqlParameter("dg", textBoxDataGroup.Text));
                // Set only after the insert succeeds. A failed insert leaves the dialog open with
                // _IsOK unchanged. DataGroup is set after Close, whose validation of the children
                // pushes the list's selection into it through the binding.
                _IsOK = true;
                
                Close();
                DataGroup = textBoxDataGroup.Text;
            }
            catch (Exception)
            {
                // Any exception from the insert ends here, whatever its cause, and the dialog
                // stays open for another try.
                MessageBox.Show("Data Group already exist or connection error.", "Error");
            }

        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires the Load event and both Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxDataGroup = new System.Windows.Forms.ComboBox();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.textBoxDataGroup = new System.Windows.Forms.TextBox();
            this.buttonAddNew = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Data Group :";
            // 
            // comboBoxDataGroup
            // 
            this.comboBoxDataGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataGroup.FormattingEnabled = true;
            this.comboBoxDataGroup.Location = new System.Drawing.Point(98, 11);
            this.comboBoxDataGroup.Name = "comboBoxDataGroup";
            this.comboBoxDataGroup.Size = new System.Drawing.Size(166, 21);
            this.comboBoxDataGroup.TabIndex = 1;
            // 
            // buttonSelect
            // 
            this.buttonSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSelect.Location = new System.Drawing.Point(270, 11);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Size = new System.Drawing.Size(75, 21);
            this.buttonSelect.TabIndex = 2;
            this.buttonSelect.Text = "SELECT";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // textBoxDataGroup
            // 
            this.textBoxDataGroup.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxDataGroup.Location = new System.Drawing.Point(98, 42);
            this.textBoxDataGroup.MaxLength = 30;
            this.textBoxDataGroup.Name = "textBoxDataGroup";
            this.textBoxDataGroup.Size = new System.Drawing.Size(166, 20);
            this.textBoxDataGroup.TabIndex = 3;
            // 
            // buttonAddNew
            // 
            this.buttonAddNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAddNew.Location = new System.Drawing.Point(270, 41);
            this.buttonAddNew.Name = "buttonAddNew";
            this.buttonAddNew.Size = new System.Drawing.Size(75, 21);
            this.buttonAddNew.TabIndex = 4;
            this.buttonAddNew.Text = "ADD NEW";
            this.buttonAddNew.UseVisualStyleBackColor = true;
            this.buttonAddNew.Click += new System.EventHandler(this.buttonAddNew_Click);
            // 
            // DataGroupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(367, 80);
            this.Controls.Add(this.buttonAddNew);
            this.Controls.Add(this.textBoxDataGroup);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.comboBoxDataGroup);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataGroupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Data Group";
            this.Load += new System.EventHandler(this.DataGroupForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
