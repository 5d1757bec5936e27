/*
 * A Windows Forms screen for adding, listing and deleting driver records, each with a photo. The
 * grid shows the Driver table of taxiDataSet through driverBindingSource, and driverTableAdapter
 * fills that table on load and again after each insert or delete. Insert and delete do not use the
 * adapter: they run parameterized SQL on a new SqlConnection built from the TaxiConnectionString
 * setting. The edit button sends grid changes back through the adapter. A chosen photo is copied
 * into an image folder, shown in pictureBox1, and stored as JPEG bytes when a record is inserted.
 */
namespace Taxi_Mail
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class Driver : Form
    {
        private IContainer components = null;
        private TextBox name_DriverTextBox;
        private TextBox familiTextBox;
        private TextBox typeMachinTextBox;
        private TextBox modelMachinTextBox;
        private TextBox colorTextBox;
        private TextBox pelakTextBox;
        private TextBox commentTextBox;
        private Button btnCancel;
        private Button btnInsert;
        private DataGridView dataGridView1;
        private Button btnDelete;
        private Button btnUpdate;
        private Button button2;
        private PictureBox pictureBox1;
        private OpenFileDialog openFileDialog1;
        private DataGridViewTextBoxColumn idDriverDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn nameDriverDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn familiDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn typeMachinDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn modelMachinDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn colorDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn pelakDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn commentDataGridViewTextBoxColumn;
        private DataGridViewImageColumn picDataGridViewImageColumn;
        private TaxiDataSet taxiDataSet;
        private BindingSource driverBindingSource;
        private Taxi_Mail.TaxiDataSetTableAdapters.DriverTableAdapter driverTableAdapter;

        public Driver()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The grid's DataSource is detached before Fill and reattached afterwards, so the grid
        /// rebinds to the refreshed table; insert and delete repeat the same three steps.
        /// </summary>
        private void Driver_Load(object sender, EventArgs e)
        {
            this.dataGridView1.DataSource = null;
            this.driverTableAdapter.Fill(this.taxiDataSet.Driver);
            this.dataGridView1.DataSource = this.driverBindingSource;
        }

        /// <summary>
        /// Encodes the image into an in-memory stream in the given format and returns its bytes;
        /// any exception while saving is swallowed, and null is returned instead.
        /// </summary>
        private static byte[] ConvertImageToByteArray(Image imageToConvert, System.Drawing.Imaging.ImageFormat formatOfImage)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    imageToConvert.Save(stream, formatOfImage);
                    return stream.ToArray();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnInsert_Click(object sender, EventArgs e)
        {
            System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["TaxiConnectionString"].ConnectionString);
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
            // Every text box must be non-empty and a picture must be loaded, otherwise a message
            // is shown and nothing is written; text made only of spaces still passes this check.
            if ((((((this.name_DriverTextBox.Text == "") || (this.familiTextBox.Text == "")) || ((this.typeMachinTextBox.Text == "") || (this.modelMachinTextBox.Text == ""))) || ((this.colorTextBox.Text == "") || (this.pelakTextBox.Text == ""))) || ((this.commentTextBox.Text == "") || (this.pictureBox1.Image == null))))
            {
                MessageBox.Show("مشخصات خود را کامل وارد نمایید");
                return;
            }
            connection.Open();
            command.Connection = connection;
            // The photo is re-encoded as JPEG whatever its source format, and the bytes go into
            // the pic column through @img.
            command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@img", ConvertImageToByteArray(this.pictureBox1.Image, System.Drawing.Imaging.ImageFormat.Jpeg)));
            command.Parameters.AddWithValue("@name", this.name_DriverTextBox.Text);
            command.Parameters.AddWithValue("@famili", this.familiTextBox.Text);
            command.Parameters.AddWithValue("@typeMachin", this.typeMachinTextBox.Text);
            command.Parameters.AddWithValue("@modelMachin", this.modelMachinTextBox.Text);
            command.Parameters.AddWithValue("@color", this.colorTextBox.Text);
            command.Parameters.AddWithValue("@pelak", this.pelakTextBox.Text);
            command.Parameters.AddWithValue("@comment", this.commentTextBox.Text);
            command.CommandText = "INSERT INTO Driver\r\n                      (Name_Driver, Famili, TypeMachin, ModelMachin, color, Pelak, Comment,pic)                      \r\n                 VALUES(@name,@famili,@typeMachin,@modelMachin,@color,@pelak,@comment,@img)";
            // The confirmation appears only when the insert reports at least one affected row.
            if (command.ExecuteNonQuery() > 0)
            {
                MessageBox.Show("اطلاعات با موفقیت به ثبت رسید");
            }
            connection.Close();
            // Only the text fields are cleared; pictureBox1 keeps its image, so the next insert
            // can reuse the same photo.
            this.name_DriverTextBox.Text = this.familiTextBox.Text = this.typeMachinTextBox.Text = this.modelMachinTextBox.Text = this.colorTextBox.Text = this.pelakTextBox.Text = this.commentTextBox.Text = "";
            this.dataGridView1.DataSource = null;
            // Reloads the table so the new row, including its database-assigned id, appears in the
            // grid.
            this.driverTableAdapter.Fill(this.taxiDataSet.Driver);
            this.dataGridView1.DataSource = this.driverBindingSource;
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // Sends pending edits made in the bound grid's rows to the database through the table
            // adapter.
            this.driverTableAdapter.Update(this.taxiDataSet.Driver);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // SelectedRows counts only fully selected rows, so selecting just some cells takes
            // this branch and shows a message.
            if (this.dataGridView1.SelectedRows.Count == 0)
            {
                MessageBox.Show("شما باید یک ردیف انتخاب کنید");
            }
            else
            {
                System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["TaxiConnectionString"].ConnectionString);
                System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                connection.Open();
                command.Connection = connection;
                // Cell 0 is the read-only id_Driver column, by the column order set in
                // InitializeComponent; only the first selected row is deleted, and a null cell is
                // passed as DBNull, which the equality test matches to no row.
                command.Parameters.AddWithValue("@id", this.dataGridView1.SelectedRows[0].Cells[0].Value ?? DBNull.Value);
                command.CommandText = "DELETE FROM Driver\r\nWHERE     (id_Driver=@id ) ";
                if (command.ExecuteNonQuery() > 0)
                {
                    MessageBox.Show("اطلاعات با موفقیت حذف شد");
                }
                connection.Close();
                this.dataGridView1.DataSource = null;
                this.driverTableAdapter.Fill(this.taxiDataSet.Driver);
                this.dataGridView1.DataSource = this.driverBindingSource;
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The image folder under the application's startup path is created the first time
                // a photo is chosen.
                string path = Application.StartupPath + @"/image/";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Random random = new Random();
                // The copy is named with a random number from 1 to 99999 followed by the source
                // file's extension.
                string filename = random.Next(1, 100000).ToString() + "." + Path.GetExtension(this.openFileDialog1.FileName);
                File.Copy(this.openFileDialog1.FileName, path + filename);
                // The picture is loaded from the copied file, not from the file the user picked.
                this.pictureBox1.Image = Image.FromFile(path + filename);
            }
        }

        /// <summary>
        /// Disposes the designer container, which holds driverBindingSource, before the base form
        /// releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: the grid uses fixed columns whose DataPropertyName values match
        /// Driver table columns, and it is bound to driverBindingSource on the Driver member of
        /// taxiDataSet. The form is laid out right-to-left, and its Load event is wired to
        /// Driver_Load. The adapter clears the table before each Fill, so refreshes replace rows
        /// rather than duplicate them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            Label name_DriverLabel = new Label();
            Label familiLabel = new Label();
            Label typeMachinLabel = new Label();
            Label modelMachinLabel = new Label();
            Label colorLabel = new Label();
            Label pelakLabel = new Label();
            Label commentLabel = new Label();
            Label label1 = new Label();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(Driver));
            this.name_DriverTextBox = new TextBox();
            this.familiTextBox = new TextBox();
            this.typeMachinTextBox = new TextBox();
            this.modelMachinTextBox = new TextBox();
            this.colorTextBox = new TextBox();
            this.pelakTextBox = new TextBox();
            this.commentTextBox = new TextBox();
            this.btnCancel = new Button();
            this.btnInsert = new Button();
            this.dataGridView1 = new DataGridView();
            this.btnDelete = new Button();
            this.btnUpdate = new Button();
            this.button2 = new Button();
            this.pictureBox1 = new PictureBox();
            this.openFileDialog1 = new OpenFileDialog();
            this.taxiDataSet = new TaxiDataSet();
            this.driverBindingSource = new BindingSource(this.components);
            this.driverTableAdapter = new Taxi_Mail.TaxiDataSetTableAdapters.DriverTableAdapter();
            this.idDriverDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.nameDriverDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.familiDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.typeMachinDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.modelMachinDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.colorDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.pelakDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.commentDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.picDataGridViewImageColumn = new DataGridViewImageColumn();
            ((ISupportInitialize) this.dataGridView1).BeginInit();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            ((ISupportInitialize) this.taxiDataSet).BeginInit();
            ((ISupportInitialize) this.driverBindingSource).BeginInit();
            base.SuspendLayout();
            name_DriverLabel.AutoSize = true;
            name_DriverLabel.Location = new Point(0x201, 12);
            name_DriverLabel.Name = "name_DriverLabel";
            name_DriverLabel.Size = new Size(20, 13);
            name_DriverLabel.TabIndex = 3;
            name_DriverLabel.Text = "نام";
            familiLabel.AutoSize = true;
            familiLabel.Location = new Point(0x201, 0x26);
            familiLabel.Name = "familiLabel";
            familiLabel.Size = new Size(0x45, 13);
            familiLabel.TabIndex = 5;
            familiLabel.Text = "نام خانوادگی";
            typeMachinLabel.AutoSize = true;
            typeMachinLabel.Location = new Point(0x201, 0x40);
            typeMachinLabel.Name = "typeMachinLabel";
            typeMachinLabel.Size = new Size(0x27, 13);
            typeMachinLabel.TabIndex = 7;
            typeMachinLabel.Text = " ماشین";
            modelMachinLabel.AutoSize = true;
            modelMachinLabel.Location = new Point(0xd9, 12);
            modelMachinLabel.Name = "modelMachinLabel";
            modelMachinLabel.Size = new Size(0x38, 13);
            modelMachinLabel.TabIndex = 9;
            modelMachinLabel.Text = "مدل ماشین";
            colorLabel.AutoSize = true;
            colorLabel.Location = new Point(0xd9, 0x26);
            colorLabel.Name = "colorLabel";
            colorLabel.Size = new Size(0x17, 13);
            colorLabel.TabIndex = 11;
            colorLabel.Text = "رنگ";
            pelakLabel.AutoSize = true;
            pelakLabel.Location = new Point(0xd9, 0x40);
            pelakLabel.Name = "pelakLabel";
            pelakLabel.Size = new Size(0x19, 13);
            pelakLabel.TabIndex = 13;
            pelakLabel.Text = "پلاک";
            commentLabel.AutoSize = true;
            commentLabel.Location = new Point(0x202, 0xe1);
            commentLabel.Name = "commentLabel";
            commentLabel.Size = new Size(0x31, 13);
            commentLabel.TabIndex = 15;
            commentLabel.Text = "توضیحات";
            this.name_DriverTextBox.Location = new Point(0x133, 9);
            this.name_DriverTextBox.Name = "name_DriverTextBox";
            this.name_DriverTextBox.Size = new Size(200, 20);
            this.name_DriverTextBox.TabIndex = 4;
            this.familiTextBox.Location = new Point(0x133, 0x23);
            this.familiTextBox.Name = "familiTextBox";
            this.familiTextBox.Size = new Size(200, 20);
            this.familiTextBox.TabIndex = 6;
            this.typeMachinTextBox.Location = new Point(0x133, 0x3d);
            this.typeMachinTextBox.Name = "typeMachinTextBox";
            this.typeMachinTextBox.Size = new Size(200, 20);
            this.typeMachinTextBox.TabIndex = 8;
            this.modelMachinTextBox.Location = new Point(11, 9);
            this.modelMachinTextBox.Name = "modelMachinTextBox";
            this.modelMachinTextBox.Size = new Size(200, 20);
            this.modelMachinTextBox.TabIndex = 10;
            this.colorTextBox.Location = new Point(11, 0x23);
            this.colorTextBox.Name = "colorTextBox";
            this.colorTextBox.Size = new Size(200, 20);
            this.colorTextBox.TabIndex = 12;
            this.pelakTextBox.Location = new Point(11, 0x3d);
            this.pelakTextBox.Name = "pelakTextBox";
            this.pelakTextBox.Size = new Size(200, 20);
            this.pelakTextBox.TabIndex = 14;
            this.commentTextBox.Location = new Point(0xda, 0xd1);
            this.commentTextBox.Multiline = true;
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.Size = new Size(290, 0x43);
            this.commentTextBox.TabIndex = 0x10;
            this.btnCancel.Image = (Image) manager.GetObject("btnCancel.Image");
            this.btnCancel.ImageAlign = ContentAlignment.MiddleRight;
            this.btnCancel.Location = new Point(0x33, 0xf2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(0x4d, 0x19);
            this.btnCancel.TabIndex = 0x2e;
            this.btnCancel.Text = "خروج";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.btnInsert.Image = (Image) manager.GetObject("btnInsert.Image");
            this.btnInsert.ImageAlign = ContentAlignment.MiddleRight;
            this.btnInsert.Location = new Point(0x86, 0xf2);
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Size = new Size(0x4d, 0x19);
            this.btnInsert.TabIndex = 0x2d;
            this.btnInsert.Text = "ثبت";
            this.btnInsert.UseVisualStyleBackColor = true;
            this.btnInsert.Click += new EventHandler(this.btnInsert_Click);
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.idDriverDataGridViewTextBoxColumn, this.nameDriverDataGridViewTextBoxColumn, this.familiDataGridViewTextBoxColumn, this.typeMachinDataGridViewTextBoxColumn, this.modelMachinDataGridViewTextBoxColumn, this.colorDataGridViewTextBoxColumn, this.pelakDataGridViewTextBoxColumn, this.commentDataGridViewTextBoxColumn, this.picDataGridViewImageColumn });
            this.dataGridView1.DataSource = this.driverBindingSource;
            this.dataGridView1.Location = new Point(12, 0x125);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new Size(0x224, 0xdf);
            this.dataGridView1.TabIndex = 0x2f;
            this.btnDelete.Image = (Image) manager.GetObject("btnDelete.Image");
            this.btnDelete.ImageAlign = ContentAlignment.MiddleRight;
            this.btnDelete.Location = new Point(0x6a, 0x20a);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(0x4d, 0x19);
            this.btnDelete.TabIndex = 0x35;
            this.btnDelete.Text = "حذف";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnUpdate.Image = (Image) manager.GetObject("btnUpdate.Image");
            this.btnUpdate.ImageAlign = ContentAlignment.MiddleRight;
            this.btnUpdate.Location = new Point(0x17, 0x20a);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(0x4d, 0x19);
            this.btnUpdate.TabIndex = 0x34;
            this.btnUpdate.Text = "ویرایش";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            label1.AutoSize = true;
            label1.Location = new Point(0x200, 0x6c);
            label1.Name = "label1";
            label1.Size = new Size(0x44, 13);
            label1.TabIndex = 0x38;
            label1.Text = "انتخاب تصویر";
            this.button2.Location = new Point(0x86, 0x61);
            this.button2.Name = "button2";
            this.button2.Size = new Size(0x4d, 0x18);
            this.button2.TabIndex = 0x37;
            this.button2.Text = "جستجوی عکس";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            this.pictureBox1.Location = new Point(0xda, 0x5d);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0x122, 110);
            this.pictureBox1.TabIndex = 0x36;
            this.pictureBox1.TabStop = false;
            this.openFileDialog1.FileName = "openFileDialog1";
            this.taxiDataSet.DataSetName = "TaxiDataSet";
            this.taxiDataSet.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
            this.driverBindingSource.DataMember = "Driver";
            this.driverBindingSource.DataSource = this.taxiDataSet;
            this.driverTableAdapter.ClearBeforeFill = true;
            this.idDriverDataGridViewTextBoxColumn.DataPropertyName = "id_Driver";
            this.idDriverDataGridViewTextBoxColumn.HeaderText = "id_Driver";
            this.idDriverDataGridViewTextBoxColumn.Name = "idDriverDataGridViewTextBoxColumn";
            this.idDriverDataGridViewTextBoxColumn.ReadOnly = true;
            this.nameDriverDataGridViewTextBoxColumn.DataPropertyName = "Name_Driver";
            this.nameDriverDataGridViewTextBoxColumn.HeaderText = "Name_Driver";
            this.nameDriverDataGridViewTextBoxColumn.Name = "nameDriverDataGridViewTextBoxColumn";
            this.familiDataGridViewTextBoxColumn.DataPropertyName = "Famili";
            this.familiDataGridViewTextBoxColumn.HeaderText = "Famili";
            this.familiDataGridViewTextBoxColumn.Name = "familiDataGridViewTextBoxColumn";
            this.typeMachinDataGridViewTextBoxColumn.DataPropertyName = "TypeMachin";
            this.typeMachinDataGridViewTextBoxColumn.HeaderText = "TypeMachin";
            this.typeMachinDataGridViewTextBoxColumn.Name = "typeMachinDataGridViewTextBoxColumn";
            this.modelMachinDataGridViewTextBoxColumn.DataPropertyName = "ModelMachin";
            this.modelMachinDataGridViewTextBoxColumn.HeaderText = "ModelMachin";
            this.modelMachinDataGridViewTextBoxColumn.Name = "modelMachinDataGridViewTextBoxColumn";
            this.colorDataGridViewTextBoxColumn.DataPropertyName = "color";
            this.colorDataGridViewTextBoxColumn.HeaderText = "color";
            this.colorDataGridViewTextBoxColumn.Name = "colorDataGridViewTextBoxColumn";
            this.pelakDataGridViewTextBoxColumn.DataPropertyName = "Pelak";
            this.pelakDataGridViewTextBoxColumn.HeaderText = "Pelak";
            this.pelakDataGridViewTextBoxColumn.Name = "pelakDataGridViewTextBoxColumn";
            this.commentDataGridViewTextBoxColumn.DataPropertyName = "Comment";
            this.commentDataGridViewTextBoxColumn.HeaderText = "Comment";
            this.commentDataGridViewTextBoxColumn.Name = "commentDataGridViewTextBoxColumn";
            this.picDataGridViewImageColumn.DataPropertyName = "pic";
            this.picDataGridViewImageColumn.HeaderText = "pic";
            this.picDataGridViewImageColumn.Name = "picDataGridViewImageColumn";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x250, 0x22b);
            base.Controls.Add(label1);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.btnDelete);
            base.Controls.Add(this.btnUpdate);
            base.Controls.Add(this.dataGridView1);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.btnInsert);
            base.Controls.Add(name_DriverLabel);
            base.Controls.Add(this.name_DriverTextBox);
            base.Controls.Add(familiLabel);
            base.Controls.Add(this.familiTextBox);
            base.Controls.Add(typeMachinLabel);
            base.Controls.Add(this.typeMachinTextBox);
            base.Controls.Add(modelMachinLabel);
            base.Controls.Add(this.modelMachinTextBox);
            base.Controls.Add(colorLabel);
            base.Controls.Add(this.colorTextBox);
            base.Controls.Add(pelakLabel);
            base.Controls.Add(this.pelakTextBox);
            base.Controls.Add(commentLabel);
            base.Controls.Add(this.commentTextBox);
            base.Name = "Driver";
            this.RightToLeft = RightToLeft.Yes;
            this.Text = "مشخصات راننده";
            base.Load += new EventHandler(this.Driver_Load);
            ((ISupportInitialize) this.dataGridView1).EndInit();
            ((ISupportInitialize) this.pictureBox1).EndInit();
            ((ISupportInitialize) this.taxiDataSet).EndInit();
            ((ISupportInitialize) this.driverBindingSource).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
