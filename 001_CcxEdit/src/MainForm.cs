using CcxEdit.Properties;
using System.Windows.Forms;

namespace CcxEdit
{
  /// <summary>
  /// メイン画面
  /// </summary>
  internal class MainForm : Form
  {
    /// <summary>
    /// 設定ファイル
    /// </summary>
    private readonly Setting _setting;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="setting">入力：設定ファイル</param>
    public MainForm(Setting setting)
    {
      _setting = setting;

      Text = Resources.CaptionPleaseDrop;
      ClientSize = new System.Drawing.Size(520, 640);
    }
  }
}
