/*
 * Holds the tunnel settings parsed from a C-Plane reply, buffers log entries in memory and writes
 * them to a dated log file. Each save call adds a code letter, a timestamp and a title line, then
 * indented body lines, to one StringBuilder owned by the single clsAppLog instance. Error and
 * operation entries flush at once, while communication entries wait for the next flush. A flush
 * empties the buffer, writes it through a reused store object when logging is enabled, and after a
 * successful write deletes the first listed log file if more than three exist.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace vApp2
{
  /// <summary>
  /// CPlane の処理結果を表すクラス
  /// </summary>
  public class clsVappCplaneResult
  {
    public string name;
    public string host;
    public int port;
    public string authID;
    public string authKey;
    public string sharedKey;
    public List<Dictionary<string, object>> filter;

    /// <summary>
    /// 再定義、出力用
    /// </summary>
    /// <returns>適した文字列</returns>
    private Dictionary<string, string> descriptionDictionary()
    {
      // Builds a string view of the settings, with port converted to text; filter is left out.
      return new Dictionary<string, string>()
        {
          {"name", this.name},
          {"host", this.host},
          {"port", this.port.ToString()},
          {"authID", this.authID},
          {"authKey",this.authKey},
          {"sharedKey", this.sharedKey}
        };
    }//descriptionDictionary
  }//clsVappCplaneResult

  /// <summary>
  /// ログ管理クラス
  /// </summary>
  sealed class clsAppLog
  {
    // アプリケーション毎にログファイルは1～3つ存在する
    private const int SAVE_LOGFILE_MAX = 3;

    #region Public method

    //Singleton作成
    public static clsAppLog GetInstance { get { return _clsAppLog; } }

    /// <summary>
    /// Created eagerly; the private constructor below makes this the only instance, so every caller
    /// shares one buffer.
    /// </summary>
    private static clsAppLog _clsAppLog = new clsAppLog();
    /// <summary>
    /// Holds entries until FlushAppLog copies and clears it.
    /// </summary>
    private StringBuilder strLog = new StringBuilder();
    /// <summary>
    /// Reused on every flush; filePath, append and content are set again each time before execute.
    /// </summary>
    private clsVappLogStore logStore = new clsVappLogStore();

    private clsAppLog()
    { }

    /// <summary>
    /// エラーログを保存をする
    /// </summary>
    /// <param name="title">表題</param>
    /// <param name="log">内容</param>
    public void saveErrorLog(String title, String log = "")
    {
      this.saveLog("E", title, log);
      this.FlushAppLog();
    }
    /// <summary>
    /// 通信ログを保存をする
    /// </summary>
    /// <param name="title">表題</param>
    /// <param name="log">内容</param>
    public void saveComLog(String title, String log = "")
    {
      // Communication entries stay buffered until an error or operation log, or a direct
      // FlushAppLog call, writes them out.
      this.saveLog("C", title, log);
    }

    /// <summary>
    /// 操作ログを保存をする
    /// </summary>
    /// <param name="title">表題</param>
    /// <param name="log">内容</param>
    public void saveOpeLog(String title, String log = "")
    {
      this.saveLog("U", title, log);
      this.FlushAppLog();
    }

    /// <summary>
    /// ログを保存をする
    /// </summary>
    /// <param name="code">コード</param>
    /// <param name="title">表題</param>
    /// <param name="log">内容</param>
    private void saveLog(String code, String title, String log)
    {
      // Empty lines are dropped, so an empty or null log writes only the title line.
      String[] lines = (log ?? "").Split(new string[] { System.Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
      String timestamp = clsVappLog.getNowDate().ToString();
      // The header is the code, a colon, the timestamp, a space and the title.
      this.strLog.AppendLine(code + ":" + timestamp + " " + title);

      foreach (String line in lines)
      {
        // The indent matches the header prefix, so body lines line up under the title: with code
        // "E" and a 19-character timestamp, 19 + 1 + 1 + 1 gives 22 spaces, the same as "E:" plus
        // the timestamp plus a space.
        this.strLog.AppendLine(new String(' ', timestamp.Length + 1 + code.Length + 1) + line);
      }
    }//saveLog


    /// <summary>
    /// ログを出力する
    /// </summary>
    public void FlushAppLog()
    {
      string logContent = this.strLog.ToString();
      // The buffer is cleared before the enable check, so when logging is off the entries are
      // dropped, not kept for later.
      this.strLog.Length = 0;

      // The content goes to the debug log whether or not file logging is enabled.
      clsVappLog.VappLog(String.Format("{0} log: {1}", clsVappLog.__func(), logContent));

      if (!clsVappUserPreferences.GetInstance.enableLogging || logContent == "")
        return;

      string diretoryPath = clsVappUtils.pathCommunicationLog;
      string fileName = clsVappUtils.communicationLogFileNameWithDate(DateTime.Now);
      // The path is plain concatenation, so the directory path has to end with a separator.
      this.logStore.filePath = diretoryPath + fileName;
      clsVappLog.VappLog(String.Format("{0} logFilePath: {1}", clsVappLog.__func(), this.logStore.filePath));
      // Append mode lets successive flushes to the same dated file name add to it instead of
      // replacing it.
      this.logStore.append = true;
      this.logStore.content = logContent;
      this.logStore.execute();

      if (this.logStore.result == EnumVappLogStoreResult.Success)
      {
        // ログファイルが最大数を超えていたお古いログファイルから削除する
        List<string> listOfFullpath = clsVappUtils.listCommunicationLogs;
        // Only one file is removed per flush, so five existing files drop to four, not three.
        if (listOfFullpath.Count > SAVE_LOGFILE_MAX)
          System.IO.File.Delete(listOfFullpath[0]);
      }
    }//FlushAppLog
    #endregion
  }//clsAppLog

  internal class clsServiceCmd
  {
    public string command;

    public string result;
  }
}
