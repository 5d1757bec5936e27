/*
 * Tests the Driver window end to end. Each test gets a new form and tags its database rows with a
 * random eight-character mark. It reaches the database through the same TaxiConnectionString the
 * application reads. Private controls are found by reflection. Modal file dialogs and message
 * boxes are answered by a timer that ticks inside the modal loop of the button click. Parallel
 * runs are turned off because every test shares one database and the process-wide list of open
 * forms.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Taxi_Mail.Tests
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    // Drives the Driver window through its own buttons against the SQL Server stand-in, which must be running.
    public class DriverTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class per test, so each test gets its own form, and
        /// Dispose releases it.
        /// </summary>
        private Driver form = new Driver();
        /// <summary>
        /// Rows from earlier runs stay in the database, so queries filter on this random mark to
        /// see only the current test's rows.
        /// </summary>
        private string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
        private string[] boxes = { "name_DriverTextBox", "familiTextBox", "typeMachinTextBox", "modelMachinTextBox", "colorTextBox", "pelakTextBox", "commentTextBox" };

        public void Dispose()
        {
            this.form.Dispose();
        }

        [Fact]
        public void OpenShowsTheDriversInTheDatabase()
        {
            Query("INSERT INTO Driver (Name_Driver) VALUES (@v)", this.mark);
            this.form.Show();
            // Relies on the grid's second column showing Name_Driver.
            Assert.Contains(this.Grid.Rows.Cast<DataGridViewRow>(), row => this.mark.Equals(row.Cells[1].Value));
        }

        [Fact]
        public void ChoosingAPhotoCopiesItUnderImageAndShowsIt()
        {
            string photo = Path.Combine(Path.GetTempPath(), this.mark + ".jpg");
            new Bitmap(8, 8).Save(photo, System.Drawing.Imaging.ImageFormat.Jpeg);
            string folder = Application.StartupPath + "/image/";
            // Only one more file than before is required, so copies left by earlier runs do not
            // matter.
            int before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
            this.form.Show();
            OpenFileDialog dialog = Field<OpenFileDialog>(this.form, "openFileDialog1");
            // Types the path into private controls of the file dialog and presses its Open button.
            // Returning false stops the timer after this one answer.
            this.WhileModal("button2", () =>
            {
                Field<ComboBox>(dialog, "fileNameComboBox").Text = photo;
                Field<Button>(dialog, "openSaveButton").PerformClick();
                return false;
            });
            Assert.NotNull(Field<PictureBox>(this.form, "pictureBox1").Image);
            string[] copies = Directory.GetFiles(folder);
            Assert.Equal(before + 1, copies.Length);
            // The copy must be byte-for-byte the chosen file, not a re-encoded image.
            Assert.Contains(copies, copy => File.ReadAllBytes(copy).SequenceEqual(File.ReadAllBytes(photo)));
        }

        [Fact]
        public void RegisterInsertsTheDriverWithThePhoto()
        {
            this.form.Show();
            foreach (string box in this.boxes)
            {
                // Non-ASCII text, so the final grid check also shows the text surviving the trip
                // through the database.
                Field<TextBox>(this.form, box).Text = "راننده " + this.mark;
            }
            Field<PictureBox>(this.form, "pictureBox1").Image = new Bitmap(16, 16);
            Assert.Equal("اطلاعات با موفقیت به ثبت رسید", this.MessageOf("btnInsert"));
            byte[] pic = (byte[]) Query("SELECT pic FROM Driver WHERE Comment = @v", "راننده " + this.mark);
            // FF D8 is the JPEG start-of-image marker, so the stored picture must have been
            // encoded as JPEG.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, pic.Take(2).ToArray());
            Assert.All(this.boxes, box => Assert.Equal("", Field<TextBox>(this.form, box).Text));
            // Column index 7 is where the grid is expected to show Comment.
            Assert.Contains(this.Grid.Rows.Cast<DataGridViewRow>(), row => ("راننده " + this.mark).Equals(row.Cells[7].Value));
        }

        [Fact]
        public void RegisterWithAFieldOrThePhotoMissingWritesNothing()
        {
            this.form.Show();
            Field<TextBox>(this.form, "name_DriverTextBox").Text = this.mark;
            // First only the name is filled, then every box but no photo. Both attempts must be
            // refused and write nothing.
            Assert.Equal("مشخصات خود را کامل وارد نمایید", this.MessageOf("btnInsert"));
            foreach (string box in this.boxes)
            {
                Field<TextBox>(this.form, box).Text = this.mark;
            }
            Assert.Equal("مشخصات خود را کامل وارد نمایید", this.MessageOf("btnInsert"));
            Assert.Equal(0, Query("SELECT COUNT(*) FROM Driver WHERE Name_Driver = @v", this.mark));
        }

        [Fact]
        public void SaveWritesTheGridsChangesAdditionsAndDeletions()
        {
            Query("INSERT INTO Driver (Name_Driver, Famili) VALUES (@v, 'changed')", this.mark);
            Query("INSERT INTO Driver (Name_Driver, Famili) VALUES (@v, 'deleted')", this.mark);
            this.form.Show();
            DataTable table = Field<TaxiDataSet>(this.form, "taxiDataSet").Driver;
            // Sorting by Famili puts "changed" before "deleted", so rows[0] is the row to edit and
            // rows[1] the row to delete.
            DataRow[] rows = table.Select("Name_Driver = '" + this.mark + "'", "Famili");
            rows[0]["Famili"] = "edited";
            rows[1].Delete();
            // Passing null for id_Driver lets auto-increment give the row a temporary negative id.
            // The mark goes to Name_Driver and "added" to Famili.
            DataRow added = table.Rows.Add(null, this.mark, "added");
            this.Click("btnUpdate");
            Assert.Equal(1, Query("SELECT COUNT(*) FROM Driver WHERE Name_Driver = @v AND Famili = 'edited'", this.mark));
            Assert.Equal(0, Query("SELECT COUNT(*) FROM Driver WHERE Name_Driver = @v AND Famili = 'deleted'", this.mark));
            // Passes only if Update replaced the temporary negative id with the identity the
            // database assigned.
            Assert.Equal(added["id_Driver"], Query("SELECT id_Driver FROM Driver WHERE Name_Driver = @v AND Famili = 'added'", this.mark));
        }

        [Fact]
        public void DeleteRemovesTheSelectedDriverOnly()
        {
            Query("INSERT INTO Driver (Name_Driver) VALUES (@v)", this.mark);
            this.form.Show();
            DataGridViewRow row = this.Grid.Rows.Cast<DataGridViewRow>().First(candidate => this.mark.Equals(candidate.Cells[1].Value));
            this.Grid.ClearSelection();
            // With nothing selected, Delete must refuse and leave the row in place.
            Assert.Equal("شما باید یک ردیف انتخاب کنید", this.MessageOf("btnDelete"));
            Assert.Equal(1, Query("SELECT COUNT(*) FROM Driver WHERE Name_Driver = @v", this.mark));
            // The current cell is moved to another row before the target is selected. This shows
            // Delete acts on the selected row, not on the current cell.
            this.Grid.CurrentCell = this.Grid.Rows[row.Index == 0 ? 1 : 0].Cells[1];
            row.Selected = true;
            Assert.Equal("اطلاعات با موفقیت حذف شد", this.MessageOf("btnDelete"));
            Assert.Equal(0, Query("SELECT COUNT(*) FROM Driver WHERE Name_Driver = @v", this.mark));
            Assert.DoesNotContain(this.Grid.Rows.Cast<DataGridViewRow>(), candidate => this.mark.Equals(candidate.Cells[1].Value));
        }

        [Fact]
        public void CloseClosesTheWindow()
        {
            this.form.Show();
            this.Click("btnCancel");
            // Closing a form shown without ShowDialog disposes it, so IsDisposed shows the window
            // really closed.
            Assert.True(this.form.IsDisposed);
        }

        private DataGridView Grid
        {
            get
            {
                return Field<DataGridView>(this.form, "dataGridView1");
            }
        }

        /// <summary>
        /// GetField with NonPublic does not return private fields declared in base classes, so the
        /// loop climbs BaseType until one declares the name. If no class declares it, type becomes
        /// null and the loop throws.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
            {
                type = type.BaseType;
            }
            return (T) type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Opens a separate connection for each call and returns the first column of the first row,
        /// or null when there is none.
        /// </summary>
        private static object Query(string sql, string value)
        {
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["TaxiConnectionString"].ConnectionString))
            {
                SqlCommand command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@v", value);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private void Click(string button)
        {
            Field<Button>(this.form, button).PerformClick();
        }

        // Clicks the button and, while the modal box it opens runs, calls answer until it returns false.
        private void WhileModal(string button, Func<bool> answer)
        {
            // A Windows Forms timer ticks on the UI thread. Click blocks until the modal box
            // closes, and the box's own message loop runs these ticks. The timer keeps polling
            // every 100 ms while answer returns true.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += (sender, e) => timer.Enabled = answer();
                timer.Start();
                this.Click(button);
            }
        }

        private string MessageOf(string button)
        {
            string text = null;
            this.WhileModal(button, () =>
            {
                // Finds the box by its framework type name and reads the text from a private
                // field. While no box is open, returning true keeps polling. Once a box is read
                // and closed, returning false stops the timer.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.GetType().Name == "MessageBoxForm");
                text = box == null ? null : Field<string>(box, "msgbox_text");
                box?.Close();
                return box == null;
            });
            return text;
        }
    }
}
