/*
 * Starts the Windows Forms application and keeps its settings across runs. It first configures
 * log4net from a config file in the shared application data folder, redirecting one named rolling
 * file appender to a log file in that folder. It then deserializes the settings XML from the same
 * folder and validates it against the default column list. It runs the main form, or a login
 * dialog before it when skipping is off, and serializes the settings back once the form closes.
 * Logging is set up before loading so that load errors are recorded.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CcxEdit
{
  /// <summary>
  /// メインクラス
  /// </summary>
  static class Program
  {
    /// <summary>
    /// ロガーオブジェクト
    /// </summary>
    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// C:\ProgramData
    /// </summary>
    private static readonly string ProgramDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

    /// <summary>
    /// EVSATOR\MIR Browser
    /// </summary>
    private static readonly string SettingFolderName = Path.Combine("EVSATOR", "MIR Browser");
    /// <summary>
    /// C:\ProgramData\EVSATOR\MIR Browser
    /// </summary>
    private static readonly string SettingFolderPath = Path.Combine(ProgramDataPath, SettingFolderName);

    /// <summary>
    /// CcxEdit.xml
    /// </summary>
    private static readonly string SettingFileName = "CcxEdit.xml";
    /// <summary>
    /// C:\ProgramData\EVSATOR\MIR Browser\CcxEdit.xml
    /// </summary>
    private static readonly string SettingFilePath = Path.Combine(SettingFolderPath, SettingFileName);

    /// <summary>
    /// log4net.config
    /// </summary>
    private static readonly string LogConfigFileName = "log4net.config";
    /// <summary>
    /// C:\ProgramData\EVSATOR\MIR Browser\log4net.config
    /// </summary>
    private static readonly string LogConfigFilePath = Path.Combine(SettingFolderPath, LogConfigFileName);

    /// <summary>
    /// Log
    /// </summary>
    private static readonly string LogFolderName = "Log";

    /// <summary>
    /// CcxEdit.log
    /// </summary>
    private static readonly string LogFileName = "CcxEdit.log";
    /// <summary>
    /// C:\ProgramData\EVSATOR\MIR Browser\Log\CcxEdit.log
    /// </summary>
    private static readonly string LogFilePath = Path.Combine(SettingFolderPath, LogFolderName, LogFileName);

    /// <summary>
    /// パスワード入力をスキップするか
    /// </summary>
    private static readonly bool IsSkipPassword = true;

    /// <summary>
    /// 初期リスト
    /// </summary>
    private static readonly Tuple<ColumnIndex, ColumnType, bool>[] DefaultColumnList = new Tuple<ColumnIndex, ColumnType, bool>[]
    {
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ID, ColumnType.Text, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ReceiptDivision, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.PrescriptionNumber, ColumnType.Text, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.PatientID, ColumnType.PatientID, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.PatientName, ColumnType.PatientName, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.PatientNameKana, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.Sex, ColumnType.Text, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.DateOfBirth, ColumnType.Text, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.PrescriptionDate, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.PrescriptionValidityPeriod, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.InspectionDate, ColumnType.Text, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.InspectionTime, ColumnType.Text, true),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.InspectionDateTimeUtc, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.InspectionMethod, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.Confirmation2, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.Confirmation3, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction1, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction2, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction3, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction4, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction5, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction6, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction7, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction8, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction9, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.ProcessingFunction10, ColumnType.Text, false),
      new Tuple<ColumnIndex, ColumnType, bool>(ColumnIndex.Stored, ColumnType.Text, false),
    };

    /// <summary>
    /// メイン
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
      // throws if a window already exists.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      // ログを設定する
      LogConfiguration();

      // 設定ファイル読込
      Setting setting;
      // The return value is ignored because LoadSetting returns true on every path and always
      // supplies a validated Setting, even when the file is missing or unreadable.
      LoadSetting(out setting);

      // IsSkipPassword is a readonly true, so the main form opens directly; the login branch runs
      // only if that value is changed to false.
      if (IsSkipPassword)
      {
        Application.Run(new MainForm(setting));
      }
      else
      {
        // ログイン画面
        using (LoginForm loginForm = new LoginForm(setting, false))
        {
          // Any dialog result other than OK ends the program without the main form, but the
          // settings are still saved afterwards.
          if (loginForm.ShowDialog() == DialogResult.OK)
          {
            // メイン処理を開始
            Application.Run(new MainForm(setting));
          }
        }
      }

      // 設定ファイル保存
      SaveSetting(setting);
    }

    /// <summary>
    /// ログを設定する（設定ファイル内の出力ファイル名を追加する）
    /// </summary>
    private static void LogConfiguration()
    {
      // 設定ファイルの情報を取得
      XmlConfigurator.Configure(LogManager.GetRepository(), new FileInfo(LogConfigFilePath));

      // 出力ファイル名を追加
      foreach (var i in _logger.Logger.Repository.GetAppenders())
      {
        // The name match ignores case. Only an appender with this name that is also a
        // RollingFileAppender gets the new path; every other appender keeps the file from its
        // config.
        if (string.Compare(i.Name, "CcxEditFileAppender", true) == 0)
        {
          var appender = i as log4net.Appender.RollingFileAppender;
          if (appender != null)
          {
            // Changing File on an already configured appender has no effect until ActivateOptions
            // is called, which reopens output at the new path.
            appender.File = LogFilePath;
            appender.ActivateOptions();
          }
        }
      }

      // The separator line marks where each run begins in the shared log file.
      _logger.Info("################################################################################");
      _logger.Info("CcxEdit start");

    }

    /// <summary>
    /// 設定ファイル読込
    /// </summary>
    /// <param name="setting">出力：設定ファイル</param>
    /// <returns>true:成功, false:失敗</returns>
    private static bool LoadSetting(out Setting setting)
    {
      // A default Setting is created first, so a missing file or a failed deserialization still
      // leaves a usable object.
      setting = new Setting();

      try
      {
        if (File.Exists(SettingFilePath))
        {
          // FileShare.ReadWrite lets the read succeed while another process holds the file open
          // for writing.
          using (FileStream fs = new FileStream(SettingFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          {
            XmlSerializer xs = new XmlSerializer(typeof(Setting));
            // If Deserialize throws, this assignment never happens and setting keeps the default
            // object created above.
            setting = (Setting)xs.Deserialize(fs);
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions are only logged, so a corrupt file falls back to defaults without telling the
        // user.
        _logger.ErrorFormat("deserialization exception : {0}", ex.ToString());
      }
      finally
      {
        // Validate runs in finally so that a deserialized Setting and a fallback default are both
        // checked against DefaultColumnList before use.
        setting.Validate(DefaultColumnList);
      }

      // The documented false result is never produced; failures surface only in the log.
      return true;
    }

    /// <summary>
    /// 設定ファイル保存
    /// </summary>
    /// <param name="setting">入力：設定ファイル</param>
    /// <returns>true:成功, false:失敗</returns>
    private static bool SaveSetting(Setting setting)
    {
      try
      {
        // CreateDirectory also creates the missing parent folders and does nothing if the folder
        // exists, so the first save on a new machine succeeds.
        Directory.CreateDirectory(SettingFolderPath);
        XmlSerializer xs = new XmlSerializer(typeof(Setting));
        // FileMode.Create truncates an existing settings file before the new XML is written.
        using (FileStream fs = new FileStream(SettingFilePath, FileMode.Create))
        {
          xs.Serialize(fs, setting);
        }
      }
      catch (Exception ex)
      {
        // A save failure is logged and otherwise swallowed, and true is still returned below.
        _logger.ErrorFormat("serialization exception : {0}", ex.ToString());
      }

      return true;
    }
  }
}
