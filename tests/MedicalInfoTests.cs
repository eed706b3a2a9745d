/*
 * Exercises the panel and main form against a temporary CCX file from WriteCcx and a column
 * setting from EditSetting. The cases are a load-edit-save round trip, a failed open that keeps
 * the current file, and an update that backs up before writing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Carina.CaContentParser;
using CcxEdit.Properties;
using Xunit;

namespace CcxEdit.Tests {
    public class MedicalInfoTests {
        internal static string WriteCcx() {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ccx");
            // The assertions expect items 3, 4 and 12 to be read as Sex, DateOfBirth and
            // OperatingSurgeon2; the Header element is there to show that untouched content
            // survives a save.
            File.WriteAllText(path, "<Content><Header>keep</Header><MedicalInfo>"
                + "<Item No=\"3\">F</Item><Item No=\"4\">19800214</Item><Item No=\"12\">佐藤</Item>"
                + "</MedicalInfo></Content>");
            return path;
        }

        /// <summary>
        /// PatientName is hidden, so the panel must create no control for it.
        /// </summary>
        internal static Setting EditSetting() {
            return new Setting { ColumnList = new[] {
                new ColumnAttribute { Index = ColumnIndex.OperatingSurgeon2, Type = ColumnType.Text, Visible = true },
                new ColumnAttribute { Index = ColumnIndex.Sex, Type = ColumnType.Radio4, Visible = true },
                new ColumnAttribute { Index = ColumnIndex.DateOfBirth, Type = ColumnType.Date, Visible = true },
                new ColumnAttribute { Index = ColumnIndex.PatientName, Type = ColumnType.Text, Visible = false },
            }.ToList() };
        }

        [Fact]
        public void PanelLoadsEditsAndSavesBackIntoTheMedicalInfo() {
            var medInfo = new CcpParser(WriteCcx()).MedicalInfo;
            using (var panel = new MedicalInfoPanel(EditSetting().ColumnList)) {
                // Controls[0] is the row table; the label combines the resource text with the
                // column name's trailing digit.
                Assert.Contains(panel.Controls[0].Controls.OfType<Label>(), i => i.Text == "執刀医2");
                Assert.Empty(panel.Controls.Find("PatientName", true));

                panel.LoadConfigFromParser(medInfo);
                var surgeon = (TextBox)panel.Controls.Find("OperatingSurgeon2", true)[0];
                var sex = panel.Controls.Find("Sex", true)[0].Controls.Cast<RadioButton>().ToArray();
                var birthday = (DateTimePicker)panel.Controls.Find("DateOfBirth", true)[0];
                Assert.Equal("佐藤", surgeon.Text);
                Assert.True(sex[1].Checked);
                Assert.Equal(new DateTime(1980, 2, 14), birthday.Value.Date);
                // Right after loading, the baseline equals what the controls show.
                Assert.False(panel.IsDirty());

                surgeon.Text = "鈴木";
                sex[0].Checked = true;
                // An unchecked date reads as empty, so the save writes an empty value.
                birthday.Checked = false;
                Assert.True(panel.IsDirty());
                panel.SaveConfigToParser();
                Assert.Equal("鈴木", medInfo.GetValue((int)ColumnIndex.OperatingSurgeon2));
                Assert.Equal("M", medInfo.GetValue((int)ColumnIndex.Sex));
                Assert.Equal("", medInfo.GetValue((int)ColumnIndex.DateOfBirth));
                // SaveConfigToParser does not move the baseline; only Clean does.
                Assert.True(panel.IsDirty());
                panel.Clean();
                Assert.False(panel.IsDirty());
            }
        }

        [Fact]
        public void FileThatCannotBeParsedLeavesThePresentFileOpen() {
            string ccx = WriteCcx();
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "not a ccx file");
            using (var form = new MainForm(EditSetting())) {
                Assert.True(form.OpenFile(ccx));
                // Plain text is not XML, so the parser throws and OpenFile returns false while the
                // title and values stay those of the first file.
                Assert.False(form.OpenFile(text));
                Assert.Equal(ccx, form.Text);
                Assert.Equal("佐藤", form.Controls.Find("OperatingSurgeon2", true)[0].Text);
            }
        }

        [Fact]
        public void UpdateWritesTheEditedValuesAfterABackup() {
            string ccx = WriteCcx();
            string original = File.ReadAllText(ccx);
            using (var form = new MainForm(EditSetting())) {
                form.OpenFile(ccx);
                form.Controls.Find("OperatingSurgeon2", true)[0].Text = "鈴木";
                Assert.Equal(Resources.UpdateFileSucceeded, form.UpdateFile());
                Assert.Equal(original, File.ReadAllText(ccx + ".bak"));
                // Only the edited value changes in the file, since the whole document is written
                // back unchanged apart from it.
                Assert.Equal(original.Replace("佐藤", "鈴木"), File.ReadAllText(ccx));

                File.Delete(ccx);
                form.Controls.Find("OperatingSurgeon2", true)[0].Text = "高橋";
                // With the file gone the backup copy fails, and because Save is never reached the
                // file is not recreated.
                Assert.Equal(Resources.BackupCopyFailed, form.UpdateFile());
                Assert.False(File.Exists(ccx));
            }
        }
    }
}
