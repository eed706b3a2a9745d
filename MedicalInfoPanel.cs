/*
 * Builds one label-and-control row per visible column and keeps, for each row, an Editor that
 * reads and writes the control's value as the string stored in the medical info.
 * LoadConfigFromParser fills the controls and records the baseline, IsDirty compares against it,
 * SaveConfigToParser writes only differing values, and Clean moves the baseline after a save.
 * LoadConfigFromParser has to run before SaveConfigToParser, which writes into the medical info it
 * received.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Carina.CaContentParser;
using CcxEdit.Properties;

namespace CcxEdit {
    /// <summary>
    /// 医療情報の編集パネル（表示する列ごとに1行）
    /// </summary>
    internal class MedicalInfoPanel : UserControl, IPanel {
        private const string DateFormat = "yyyyMMdd";
        private static readonly string[] SexValues = { "M", "F", "O", "U" };

        /// <summary>
        /// GetValue and SetValue are closures over the row's control. CleanValue starts empty,
        /// which matches an empty text box, unchecked radios and an unchecked date, so a fresh
        /// panel is not dirty.
        /// </summary>
        private class Editor {
            public ColumnIndex Index;
            public Func<string> GetValue;
            public Action<string> SetValue;
            public string CleanValue = string.Empty;
        }

        private readonly List<Editor> _editors = new List<Editor>();
        private CcpMedicalInfo _medInfo;

        public MedicalInfoPanel(IEnumerable<ColumnAttribute> columns) {
            AutoScroll = true;
            var table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
            // The two-column table fills row by row, so each label is followed by its control;
            // hidden columns get neither a row nor an editor.
            foreach (var column in columns.Where(i => i.Visible)) {
                table.Controls.Add(new Label { Text = GetLabel(column.Index), AutoSize = true, Anchor = AnchorStyles.Left });
                var editor = new Editor { Index = column.Index };
                table.Controls.Add(CreateControl(column, editor));
                _editors.Add(editor);
            }
            Controls.Add(table);
        }

        /// <summary>
        /// 列名（OperatingSurgeon2 なら「執刀医」+2、文字列のない列はその名前）
        /// </summary>
        private static string GetLabel(ColumnIndex index) {
            string name = index.ToString();
            // Trailing digits are split off for the resource lookup: OperatingSurgeon2 looks up
            // OperatingSurgeon and appends "2", while Sex has no digits and gets an empty suffix.
            string baseName = name.TrimEnd("0123456789".ToCharArray());
            string text = Resources.ResourceManager.GetString(baseName);
            return text == null ? name : text + name.Substring(baseName.Length);
        }

        private static Control CreateControl(ColumnAttribute column, Editor editor) {
            switch (column.Type) {
                case ColumnType.Radio4:
                    var group = new FlowLayoutPanel { Name = column.Index.ToString(), AutoSize = true };
                    var buttons = new[] { Resources.Male, Resources.Female, Resources.Other, Resources.Unknown }
                        .Select(text => new RadioButton { Text = text, AutoSize = true }).ToArray();
                    group.Controls.AddRange(buttons);
                    editor.GetValue = () => {
                        int checkedIndex = Array.FindIndex(buttons, i => i.Checked);
                        return checkedIndex < 0 ? string.Empty : SexValues[checkedIndex];
                    };
                    editor.SetValue = value => {
                        for (int i = 0; i < buttons.Length; i++) {
                            // Buttons follow SexValues order, so "F" checks the second; a value
                            // outside the array unchecks all of them, and GetValue then returns
                            // empty.
                            buttons[i].Checked = SexValues[i] == value;
                        }
                    };
                    return group;
                case ColumnType.Date:
                    var picker = new DateTimePicker { Name = column.Index.ToString(), ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short };
                    editor.GetValue = () => picker.Checked ? picker.Value.ToString(DateFormat, CultureInfo.InvariantCulture) : string.Empty;
                    editor.SetValue = value => {
                        DateTime date;
                        // Only an exact yyyyMMdd string checks the box, e.g. "19800214" gives 14
                        // February 1980; anything else leaves it unchecked and reads back as
                        // empty.
                        picker.Checked = DateTime.TryParseExact(value, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                        if (picker.Checked) {
                            picker.Value = date;
                        }
                    };
                    return picker;
                default:
                    var textBox = new TextBox { Name = column.Index.ToString(), Width = 300 };
                    editor.GetValue = () => textBox.Text;
                    editor.SetValue = value => textBox.Text = value;
                    return textBox;
            }
        }

        public void LoadConfigFromParser(CcpMedicalInfo medInfo) {
            _medInfo = medInfo;
            foreach (var editor in _editors) {
                editor.SetValue(medInfo.GetValue((int)editor.Index));
            }
            // The baseline is taken from the controls, not from the file, so a stored value a
            // control cannot show (say a date in another format) becomes an empty baseline and is
            // left in the file unless that row is edited.
            Clean();
        }

        public bool IsDirty() {
            return _editors.Any(i => i.GetValue() != i.CleanValue);
        }

        public void Clean() {
            foreach (var editor in _editors) {
                editor.CleanValue = editor.GetValue();
            }
        }

        /// <summary>
        /// 変更された値だけを医療情報に書き戻す（読めなかった値を消さないため）
        /// </summary>
        public void SaveConfigToParser() {
            foreach (var editor in _editors.Where(i => i.GetValue() != i.CleanValue)) {
                _medInfo.SetValue((int)editor.Index, editor.GetValue());
            }
        }
    }
}
