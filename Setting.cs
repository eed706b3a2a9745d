/*
 * Holds the column list and admin password; Validate creates the list when absent and appends
 * default columns missing from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CcxEdit
{
  /// <summary>
  /// 設定ファイル（CcxEdit.xml）
  /// </summary>
  public class Setting
  {
    /// <summary>
    /// 列のリスト（表示順）
    /// </summary>
    public List<ColumnAttribute> ColumnList { get; set; }

    /// <summary>
    /// 管理者パスワード
    /// </summary>
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// 設定を検証する（足りない初期列を末尾に追加する）
    /// </summary>
    /// <param name="defaultColumnList">入力：初期リスト</param>
    public void Validate(Tuple<ColumnIndex, ColumnType, bool>[] defaultColumnList)
    {
      if (ColumnList == null)
      {
        ColumnList = new List<ColumnAttribute>();
      }

      foreach (var column in defaultColumnList)
      {
        // Matches on Index alone, so an existing column keeps its type, visibility and position;
        // new defaults go to the end in their given order.
        if (!ColumnList.Any(i => i.Index == column.Item1))
        {
          ColumnList.Add(new ColumnAttribute { Index = column.Item1, Type = column.Item2, Visible = column.Item3 });
        }
      }
    }
  }
}
