/*
 * Shows a modal password dialog that either checks the typed text against Setting.Password or, in
 * change mode, stores a new password once it has been typed twice alike. The OK button, also fired
 * by Enter, calls CheckInput and shows any message it returns. It sets DialogResult.OK only when
 * the input is accepted, which closes a dialog shown modally. Change mode writes into the shared
 * Setting object; saving that object is up to its owner.
 */
using CcxEdit.Properties;
using System;
using System.Windows.Forms;

namespace CcxEdit
{
  /// <summary>
  /// ログイン画面（パスワード変更画面）
  /// </summary>
  internal class LoginForm : Form
  {
    /// <summary>
    /// 設定ファイル
    /// </summary>
    private readonly Setting _setting;

    /// <summary>
    /// パスワード変更か
    /// </summary>
    private readonly bool _isChange;

    /// <summary>
    /// パスワード
    /// </summary>
    private readonly TextBox _passwordTextBox = new TextBox { Name = "Password", UseSystemPasswordChar = true, Width = 260 };

    /// <summary>
    /// パスワード（確認用、変更時のみ）
    /// </summary>
    private readonly TextBox _confirmTextBox = new TextBox { Name = "Confirm", UseSystemPasswordChar = true, Width = 260 };

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="setting">入力：設定ファイル</param>
    /// <param name="isChange">入力：true:パスワード変更, false:ログイン</param>
    public LoginForm(Setting setting, bool isChange)
    {
      _setting = setting;
      _isChange = isChange;

      Text = Resources.EnterAdminPassword;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MaximizeBox = false;
      MinimizeBox = false;

      var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
      layout.Controls.Add(new Label { Text = Resources.EnterAdminPassword, AutoSize = true });
      layout.Controls.Add(_passwordTextBox);
      // The confirm box is only added in change mode, and the client height grows from 120 to 150
      // to make room for it.
      if (_isChange)
      {
        layout.Controls.Add(_confirmTextBox);
      }
      var okButton = new Button { Text = "OK" };
      okButton.Click += OkButton_Click;
      layout.Controls.Add(okButton);
      Controls.Add(layout);
      AcceptButton = okButton;
      ClientSize = new System.Drawing.Size(300, _isChange ? 150 : 120);
    }

    /// <summary>
    /// OKボタン
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
      string message;
      bool isAccepted = CheckInput(out message);
      if (message != null)
      {
        MessageBox.Show(this, message, Text);
      }
      // On rejection DialogResult stays unset, so the dialog stays open for another try; in change
      // mode the success message is shown before it closes.
      if (isAccepted)
      {
        DialogResult = DialogResult.OK;
      }
    }

    /// <summary>
    /// 入力を確認する（変更時は設定ファイルにパスワードを保存する）
    /// </summary>
    /// <param name="message">出力：表示するメッセージ（なければnull）</param>
    /// <returns>true:閉じてよい, false:入力し直し</returns>
    internal bool CheckInput(out string message)
    {
      message = null;
      if (!_isChange)
      {
        // Exact, case-sensitive comparison; as Password defaults to an empty string, an empty box
        // logs in while no password has been set.
        if (_passwordTextBox.Text == _setting.Password)
        {
          return true;
        }
        message = Resources.PasswordInvalid;
        return false;
      }

      // Two empty boxes also match, which stores an empty password.
      if (_passwordTextBox.Text != _confirmTextBox.Text)
      {
        message = Resources.PasswordNotSame;
        return false;
      }
      _setting.Password = _passwordTextBox.Text;
      message = Resources.PasswordChanged;
      return true;
    }
  }
}
