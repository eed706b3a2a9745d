/*
 * Hosts the editing panel and ties it to one open CCX file at a time. Dropping a file first asks
 * whether unsaved edits may be lost, then OpenFile parses it and loads its medical info into the
 * panel. The Update button confirms and calls UpdateFile, which pushes changed values into the
 * parser, copies the file to a .bak and saves. Closing the form or dropping another file asks for
 * confirmation only while the panel reports changes against its clean baseline.
 */
using Carina.CaContentParser;
using CcxEdit.Properties;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace CcxEdit
{
  /// <summary>
  /// メイン画面（CCXファイルをドロップして医療情報を編集する）
  /// </summary>
  internal class MainForm : Form
  {
    /// <summary>
    /// ロガーオブジェクト
    /// </summary>
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// 医療情報パネル
    /// </summary>
    private readonly MedicalInfoPanel _panel;

    /// <summary>
    /// 開いているCCXファイル（なければnull）
    /// </summary>
    private CcpParser _parser;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="setting">入力：設定ファイル</param>
    public MainForm(Setting setting)
    {
      Text = Resources.CaptionPleaseDrop;
      ClientSize = new System.Drawing.Size(520, 640);
      AllowDrop = true;

      _panel = new MedicalInfoPanel(setting.ColumnList) { Dock = DockStyle.Fill };
      Controls.Add(_panel);
      var updateButton = new Button { Text = Resources.ButtonUpdate, Dock = DockStyle.Bottom };
      updateButton.Click += UpdateButton_Click;
      Controls.Add(updateButton);
    }

    /// <summary>
    /// 更新ボタン（確認してからファイルに書き込む）
    /// </summary>
    private void UpdateButton_Click(object sender, EventArgs e)
    {
      // Without an open file the button does nothing, so UpdateFile can rely on _parser being set.
      if (_parser == null || !Confirm(Resources.CanUpdateParser))
      {
        return;
      }
      MessageBox.Show(this, UpdateFile(), Text);
    }

    /// <summary>
    /// 編集した値をファイルに書き込む（先に .bak へバックアップする）
    /// </summary>
    /// <returns>表示するメッセージ</returns>
    internal string UpdateFile()
    {
      // Edits go into the in-memory document before the backup; if the copy or save then fails,
      // Clean is skipped, so the panel stays dirty and a later update writes the same changes
      // again.
      _panel.SaveConfigToParser();
      try
      {
        // Overwrites any earlier backup; if the copy fails the method returns before Save, so the
        // file on disk is left as it was.
        File.Copy(_parser.FilePath, _parser.FilePath + ".bak", true);
      }
      catch (Exception ex)
      {
        _logger.ErrorFormat("backup copy exception : {0}", ex.ToString());
        return Resources.BackupCopyFailed;
      }
      try
      {
        _parser.Save();
      }
      catch (Exception ex)
      {
        _logger.ErrorFormat("update file exception : {0}", ex.ToString());
        return Resources.UpdateFileFailed;
      }
      _panel.Clean();
      return Resources.UpdateFileSucceeded;
    }

    /// <summary>
    /// ファイルのドラッグ
    /// </summary>
    protected override void OnDragEnter(DragEventArgs e)
    {
      base.OnDragEnter(e);
      // Only file drops are accepted; anything else shows the no-drop cursor and does not reach
      // OnDragDrop.
      e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
    }

    /// <summary>
    /// ファイルのドロップ
    /// </summary>
    protected override void OnDragDrop(DragEventArgs e)
    {
      base.OnDragDrop(e);
      var files = e.Data.GetData(DataFormats.FileDrop) as string[];
      if (files == null || files.Length == 0 || !CanDiscard())
      {
        return;
      }
      // Only the first of several dropped files is opened; the discard question comes before
      // parsing, so declining keeps the current file.
      if (!OpenFile(files[0]))
      {
        MessageBox.Show(this, Resources.FileParseFailed, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// 画面を閉じる（変更があれば破棄を確認する）
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      e.Cancel = !CanDiscard();
    }

    /// <summary>
    /// 変更を破棄してよいか（変更がなければ確認しない）
    /// </summary>
    /// <returns>true:破棄してよい, false:破棄しない</returns>
    private bool CanDiscard()
    {
      return !_panel.IsDirty() || Confirm(Resources.CanDiscardParser);
    }

    /// <summary>
    /// はい／いいえで確認する
    /// </summary>
    /// <param name="message">入力：確認するメッセージ</param>
    /// <returns>true:はい, false:いいえ</returns>
    private bool Confirm(string message)
    {
      return MessageBox.Show(this, message, Resources.CaptionConfirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }

    /// <summary>
    /// CCXファイルを開いてパネルに表示する
    /// </summary>
    /// <param name="path">入力：ファイルのパス</param>
    /// <returns>true:成功, false:失敗（開いているファイルはそのまま）</returns>
    internal bool OpenFile(string path)
    {
      CcpParser parser;
      try
      {
        parser = new CcpParser(path);
      }
      catch (Exception ex)
      {
        _logger.ErrorFormat("parse exception : {0}", ex.ToString());
        return false;
      }

      // The field, panel and title change only after parsing succeeded, so a failed open keeps the
      // previous file in place; loading also resets the panel's clean baseline.
      _parser = parser;
      _panel.LoadConfigFromParser(_parser.MedicalInfo);
      Text = path;
      return true;
    }
  }
}
