/*
 * Checks that Validate keeps a partly filled column list and appends the missing defaults, and
 * that LoginForm accepts only the stored password and changes it only when both boxes agree.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CcxEdit.Properties;
using Xunit;

// Mono's Windows Forms is not safe to drive from two threads at once: a run hung when test classes ran in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CcxEdit.Tests {
    public class SettingTests {
        [Fact]
        public void PartialFileKeepsItsColumnsAndGainsTheMissingDefaults() {
            const string xml = "<Setting><ColumnList>"
                + "<ColumnAttribute><Index>Department</Index><Type>Text</Type><Visible>true</Visible></ColumnAttribute>"
                + "<ColumnAttribute><Index>Sex</Index><Type>Radio4</Type><Visible>false</Visible></ColumnAttribute>"
                + "</ColumnList></Setting>";
            var setting = (Setting)new XmlSerializer(typeof(Setting)).Deserialize(new StringReader(xml));

            // Sex is already present, so its default (Text, visible) is ignored; ID and
            // DateOfBirth are missing and get appended.
            setting.Validate(new[] {
                Tuple.Create(ColumnIndex.ID, ColumnType.Text, true),
                Tuple.Create(ColumnIndex.Sex, ColumnType.Text, true),
                Tuple.Create(ColumnIndex.DateOfBirth, ColumnType.Text, false),
            });

            // Columns from the file keep their order and come first, followed by the new defaults
            // in the order given.
            Assert.Equal(new[] { ColumnIndex.Department, ColumnIndex.Sex, ColumnIndex.ID, ColumnIndex.DateOfBirth },
                setting.ColumnList.Select(c => c.Index).ToArray());
            Assert.Equal(ColumnType.Radio4, setting.ColumnList[1].Type);
            Assert.False(setting.ColumnList[1].Visible);
            Assert.False(setting.ColumnList[3].Visible);
        }

        [Fact]
        public void LoginChecksThePasswordAndChangeNeedsItTwice() {
            var setting = new Setting { Password = "secret" };
            string message;
            // Login mode compares against setting.Password and does not change it.
            using (var login = new LoginForm(setting, false)) {
                login.Controls.Find("Password", true)[0].Text = "wrong";
                Assert.False(login.CheckInput(out message));
                Assert.Equal(Resources.PasswordInvalid, message);
                login.Controls.Find("Password", true)[0].Text = "secret";
                Assert.True(login.CheckInput(out message));
            }
            // The same Setting object is passed to the change dialog, so the password it stores
            // shows through setting.Password.
            using (var change = new LoginForm(setting, true)) {
                change.Controls.Find("Password", true)[0].Text = "new";
                change.Controls.Find("Confirm", true)[0].Text = "other";
                Assert.False(change.CheckInput(out message));
                Assert.Equal(Resources.PasswordNotSame, message);
                // A mismatch leaves the stored password untouched.
                Assert.Equal("secret", setting.Password);
                change.Controls.Find("Confirm", true)[0].Text = "new";
                // Once both boxes agree, CheckInput itself writes the new password into the
                // setting and returns the changed message.
                Assert.True(change.CheckInput(out message));
                Assert.Equal(Resources.PasswordChanged, message);
                Assert.Equal("new", setting.Password);
            }
        }
    }
}
