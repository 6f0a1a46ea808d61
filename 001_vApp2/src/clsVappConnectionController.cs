/*
 * Sets up a connection in two stages. First it exchanges with a C-Plane manager, whose success
 * callback parses tunnel host, port, credentials and filter rules into cplaneResult. Then it
 * resolves that host, creates the VPN entry if it is missing, dials, and adds split-tunnel routes.
 * Outcomes reach the caller only through the connectionController delegate fields, since
 * startConnection runs off the UI thread. After a full success, a network address change starts a
 * one-shot timer that pings the tunnel host and raises connectionNetworkDisconnect if the VPN is
 * down or the ping fails. closeVpnConnection unhooks that watcher and hangs up.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

namespace vApp2
{
  /// <summary>
  /// ネットワーク接続を制御するクラス
  /// </summary>
  public class clsVappConnectionController : clsVappConnectionControllerDelegate
  {
    /// <summary>
    /// The caller sets these before startConnection; a null or empty host, or a port of 0, fails
    /// initialisation.
    /// </summary>
    public string accountName, userId, password, host;
    public int port;
    private string serverName;
    private clsCPlaneManager cPlaneManager;
    public clsVappCplaneResult cplaneResult;
    /// <summary>
    /// Set true only at the end of a fully successful startConnection, and cleared by
    /// startConnection and closeVpnConnection; the network watcher acts only while it is true.
    /// </summary>
    public bool ConnectedStatus;
    /// <summary>
    /// Records whether closeVpnConnection was asked to mark the disconnect as an operation; while
    /// it is true the watcher neither starts nor reports.
    /// </summary>
    private bool OperationDisconnect;
    /// <summary>
    /// Non-null while a check is pending, which stops a second check being scheduled.
    /// </summary>
    private Timer networkTimer;
    #region Public method

    /// <summary>
    /// 初期化
    /// </summary>
    public clsVappConnectionController()
    {
      // Removing a handler that was never added does nothing; the handler is attached only at the
      // end of startConnection.
      NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
    }

    /// <summary>
    /// ネットワークの状態の変化
    /// </summary>
    private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
    {
      if ((ConnectedStatus) && (networkTimer == null) && (!OperationDisconnect))
      {
        TimerCallback tc = new TimerCallback(NetworkObserverTimer);
        networkTimer = new Timer(tc);
        // One-shot: the due time comes from settings and the period is Infinite, so the callback
        // runs once.
        networkTimer.Change(Properties.Settings.Default.NetworkChangeTimer, Timeout.Infinite);
      }
    }

    private void NetworkObserverTimer(Object state)
    {
      bool Detection = false;
      // Stops the timer so it cannot fire again while this check runs.
      networkTimer.Change(Timeout.Infinite, Timeout.Infinite);
      if ((ConnectedStatus) && (!OperationDisconnect))
      {
        // Detection stays false if the VPN is not connected, the ping does not succeed, or Send
        // throws.
        if (clsVpnManagement.isVpnConnect(userId))
        {
          string Address = cplaneResult.host;
          using var pingOut = new Ping();
          try
          {
            var reply = pingOut.Send(Address);
            if (reply.Status == IPStatus.Success) Detection = true;
          }
          catch
          {
          }
        }
        // The disconnect event is raised only when the VPN or the tunnel host is unreachable.
        if (Detection == false)
        {
          if (connectionNetworkDisconnect != null) connectionNetworkDisconnect(this);
        }
      }
      // The timer is disposed and cleared so the next address change can schedule a new check.
      networkTimer.Dispose();
      networkTimer = null;
    }


    /// <summary>
    /// 接続のスタート処理
    /// このメソッドはスレッドのため、
    /// ユーザーインターフェースのパーツを直接操作してはいけない
    /// </summary>
    public void startConnection()
    {
      // Both flags are reset so a restart does not inherit the previous session's state.
      this.ConnectedStatus = false;
      this.OperationDisconnect = false;
      //起動バーションの記録
      clsAppLog.GetInstance.saveComLog("Build CLR Version : " + Assembly.GetExecutingAssembly().ImageRuntimeVersion);
      clsAppLog.GetInstance.saveComLog("Run   CLR Version : " + RuntimeEnvironment.GetSystemVersion());

      // The manager is created before the validation below, so the init error log can include it.
      this.cPlaneManager = new clsCPlaneManager(this.userId, this.password);

      if ((this.host == null) || (this.host.Length == 0) || (this.port == 0))
      {
        //不正な変数
        clsVappLog.VappLog(String.Format("{0} Init error. man: {1} host: {2} port: {3:D}",
            clsVappLog.__func(), cPlaneManager, host, port));
        cPlaneManagerInitializationFail();
        return;
      };

      // Set C-Plane Command's User-Agent
      System.Diagnostics.FileVersionInfo fileVersion =
        System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
      // The user agent is the configured prefix followed by this assembly's file version.
      this.cPlaneManager.userAgent = String.Format("{0}{1}", clsVappPreferences.cplaneUserAgent, fileVersion.FileVersion);

      // All four callbacks are attached before startCPlane so that none of its results are missed.
      this.cPlaneManager.cPlaneManagerDidSuccess = this.cPlaneManagerDidSuccess;
      this.cPlaneManager.cPlaneManagerDidFailure = this.cPlaneManagerDidFailure;
      this.cPlaneManager.cPlaneManagerDidEndSequence = this.cPlaneManagerDidEndSequence;
      this.cPlaneManager.cPlaneManagerDidCancel = this.cPlaneManagerDidCancel;

      //接続処理
      if (cPlaneManager.startCPlane(this.host, this.port) == false)
      {
        clsAppLog.GetInstance.saveErrorLog("C-Plane Failure!");
        return;
      }
      clsAppLog.GetInstance.saveComLog("C-Plane Success!");
      // startVpnConnection reads cplaneResult, which cPlaneManagerDidSuccess fills in.
      if (startVpnConnection() == false) return;

      sendCPlaneProgress(1.0f);
      if (this.connectionControllerDidFinishCPlane != null) this.connectionControllerDidFinishCPlane(this);
      // Clearing the manager makes chancel a no-op once the connection is up.
      this.cPlaneManager = null;
      ConnectedStatus = true;
      // The watcher is attached only after a full success.
      NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
    }//startConnection


    /// <summary>
    /// ユーザーインターフェースに処理失敗を伝える
    /// </summary>
    public void sendCPlaneDidFailureWithResult(EnumCPlaneManagerResult result)
    {
      if (connectionControllerFailed != null) this.connectionControllerFailed(this, result);
    }//sendCPlaneDidFailureWithResult

    /// <summary>
    /// CPlaneManagerの初期化に失敗
    /// </summary>
    public void cPlaneManagerInitializationFail()
    {
      clsVappLog.VappLog(String.Format("{0} start", clsVappLog.__func()));
      clsAppLog.GetInstance.saveComLog("C-Plane Failure", "CPlaneManager initialize error.");
      this.sendCPlaneDidFailureWithResult(EnumCPlaneManagerResult.ConnectionFailure);
    }//cPlaneManagerInitializationFail

    /// <summary>
    /// CPlaneManagerの処理が成功
    /// </summary>
    public void cPlaneManagerDidSuccess(clsCPlaneManager manager)
    {
      clsAppLog.GetInstance.FlushAppLog();

      String svname = clsXMLReader.retrieveForPath(manager.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.Cug.Description").ToString();
      clsVappLog.VappLog(String.Format("svname: {0}", svname));
      // The description arrives URL-encoded, so it is decoded before the name is compared and
      // stored.
      svname = clsVappTextUtils.decodeURL(svname);
      clsVappLog.VappLog(String.Format("svname: {0}", svname));

      String host = clsXMLReader.retrieveForPath(manager.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.DstVNS.IPv4").ToString();
      String port = clsXMLReader.retrieveForPath(manager.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.DstVNS.Port").ToString();
      String authID = clsXMLReader.retrieveForPath(manager.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.Auth.ID").ToString();
      String authKey = clsXMLReader.retrieveForPath(manager.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.Auth.Key").ToString();
      String sharedKey = clsXMLReader.retrieveForPath(manager.uplaneDic, "VNAP.Node.VNCInfo.Tunnel.Crypt.SharedKey").ToString();

      object filterObj = clsXMLReader.retrieveForPath(manager.uplaneDic, "VNAP.Node.VNCInfo.Filter");

      List<Dictionary<string, object>> Filter = null;
      // Normalises the filter: a list is kept as it is, a single dictionary becomes a one-item
      // list, and anything else leaves null, which skips routing.
      if (filterObj is List<Dictionary<string, object>>) Filter = (List<Dictionary<string, object>>)filterObj;
      else if (filterObj is Dictionary<string, object>)
      {
        Filter = new List<Dictionary<string, object>>();
        Filter.Add((Dictionary<string, object>)filterObj);
      }

      //設定値の書き換え
      //NGの場合はroom_descriptionを置換する
      if (svname == Properties.Settings.Default.CPLANE_DEFAULT_CUG_DESCRIPTION)
      {
        svname = Properties.Settings.Default.CPLANE_SUBSTITUTE_CUG_DESCRIPTION;
      }

      this.cplaneResult = new clsVappCplaneResult();
      this.cplaneResult.authID = authID;
      this.cplaneResult.authKey = authKey;
      this.cplaneResult.name = svname;
      this.cplaneResult.host = host;
      // Int32.Parse throws FormatException if the port text is not numeric.
      this.cplaneResult.port = Int32.Parse(port);
      this.cplaneResult.sharedKey = sharedKey;
      this.cplaneResult.filter = Filter;

      this.serverName = svname;
    }//cPlaneManagerDidSuccess

    /// <summary>
    /// CPlaneManagerの処理が失敗
    /// </summary>
    private void cPlaneManagerDidFailure(clsCPlaneManager manager)
    {
      clsAppLog.GetInstance.FlushAppLog();
      EnumCPlaneManagerResult result = manager.result;
      this.cPlaneManager = null;
      this.sendCPlaneDidFailureWithResult(result);
    }//cPlaneManagerDidFailure


    /// <summary>
    /// キャンセル
    /// </summary>
    public void cPlaneManagerDidCancel(clsCPlaneManager manager)
    {
      clsAppLog.GetInstance.FlushAppLog();
      cPlaneManager = null;
      this.sendCanceled();
    }//cPlaneManagerDidCancel

    /// <summary>
    /// CPlaneManagerの処理が終了
    /// </summary>
    public void cPlaneManagerDidEndSequence(clsCPlaneManager manager)
    {
      // Progress counts nine sequence steps: seqNo 3 gives about 0.33, and startConnection sends
      // 1.0 at the end.
      sendCPlaneProgress((float)manager.seqNo / 9.0f);
    }//cPlaneManagerDidEndSequence


    /// <summary>
    /// 処理の中断
    /// </summary>
    public void chancel()
    {
      if (cPlaneManager != null) cPlaneManager.cancel();
    }//chancel

    #endregion

    #region Private method

    //処理の中断
    private void sendCanceled()
    {
      if (this.connectionControllerDidCancel != null) this.connectionControllerDidCancel(this);
    }//sendCanceled

    //処理経過を伝える
    private void sendCPlaneProgress(float progress)
    {
      if (this.connectionControllerProgress != null) this.connectionControllerProgress(this, progress);
    }//sendCPlaneProgress

    /// <summary>
    /// VPN の生成、接続
    /// </summary>
    private bool startVpnConnection()
    {
      bool isSuccess = true;
      string cugAddress = "";

      try
      {
        // Takes the first DNS address; an empty result throws IndexOutOfRangeException, which the
        // general catch reports as VpnConnectFailure.
        cugAddress = System.Net.Dns.GetHostAddresses(cplaneResult.host)[0].ToString();

        // Cancellation is checked again after the log flush, so a cancel arriving in between skips
        // creating the entry. A cancel clears cPlaneManager, which counts as cancelled.
        if (cPlaneManager?.StreamFactory.isCancel() == false && !clsVpnManagement.IsVpnConnection(userId, cugAddress))
        {
          clsAppLog.GetInstance.FlushAppLog();
          if (cPlaneManager?.StreamFactory.isCancel() == false)
          {
            clsVpnManagement.createVpnConnection(userId, cugAddress, cplaneResult.sharedKey);
          }
        }

        if (isSuccess && (cPlaneManager?.StreamFactory.isCancel() == false))
        {
          // Any non-zero result from dialling is treated as a failed connection.
          int result = clsVpnManagement.connectVpn(userId, cplaneResult.authID, cplaneResult.authKey);

          if (result != 0)
          {
            this.sendCPlaneDidFailureWithResult(EnumCPlaneManagerResult.VpnConnectFailure);
            isSuccess = false;
          }
          else if (!setRouting())
          {
            // If routes cannot be added, the tunnel is hung up before the failure is reported.
            clsVpnManagement.disconnectVpn(userId);
            this.sendCPlaneDidFailureWithResult(EnumCPlaneManagerResult.VpnConnectFailure);
            isSuccess = false;
          }
          else if (cPlaneManager?.StreamFactory.isCancel() != false)
          {
            // Cancelled while dialling: the cancel was reported already, so only hang up.
            clsVpnManagement.disconnectVpn(userId);
            isSuccess = false;
          }
        }
        else
        {
          // Cancelled before dialling: the cancel was reported already.
          isSuccess = false;
        }
      }
      catch (System.Security.SecurityException)
      {
        // A security exception is reported as VpnSecurityFailure; any other exception below is
        // reported as VpnConnectFailure.
        clsAppLog.GetInstance.saveComLog("Security Failur : " + userId + "/" + cugAddress);
        this.sendCPlaneDidFailureWithResult(EnumCPlaneManagerResult.VpnSecurityFailure);
        isSuccess = false;
      }
      catch (Exception)
      {
        clsAppLog.GetInstance.saveComLog("Failur : " + userId + "/" + cugAddress);
        this.sendCPlaneDidFailureWithResult(EnumCPlaneManagerResult.VpnConnectFailure);
        isSuccess = false;
      }
      // Runs on every path, including the exception paths, so buffered communication entries are
      // written out.
      clsAppLog.GetInstance.FlushAppLog();
      return isSuccess;

    }//startVpnConnection

    /// <summary>
    /// ルーティング情報設定
    /// </summary>
    /// <returns>設定できたかどうか</returns>
    private bool setRouting()
    {
      // Routes are added only when filter rules exist and split tunnelling is enabled; otherwise
      // this returns true without adding any.
      if (cplaneResult.filter != null && Properties.Settings.Default.VpnSplitTunneling)
      {
        foreach (Dictionary<string, dynamic> filer in cplaneResult.filter)
        {
          Dictionary<string, dynamic> layer3 = filer["Layer3"];

          // Rules whose Accept value is "Deny" are skipped; those without an Accept key are added.
          if (layer3.ContainsKey("Accept") && layer3["Accept"] == "Deny") continue;


          // The first non-zero status stops the loop and returns false; routes already added in
          // earlier passes stay in place.
          dynamic ret = clsService.ServiceAddRoute(userId, layer3["IPv4"], layer3["Netmask"]);
          if (ret != 0)
          {
            clsAppLog.GetInstance.saveComLog(
              String.Format("Route Add Failur : {0}/{1}/{2}", userId, (object)layer3["IPv4"], (object)layer3["Netmask"]),
              String.Format("status={0}", (object)ret));
            return false;
          }

          clsAppLog.GetInstance.saveComLog(
            String.Format("Route Add Success : {0}/{1}/{2}", userId, (object)layer3["IPv4"], (object)layer3["Netmask"]));
        }
      }

      return true;
    }

    /// <summary>
    /// VPN を切断
    /// </summary>
    public void closeVpnConnection(bool Operation)
    {
      // Unhooking first means the address change caused by hanging up cannot schedule a watcher
      // check.
      NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;

      if (ConnectedStatus)
      {
        // The Operation flag is recorded only when a connection was up; otherwise this call
        // changes nothing.
        this.OperationDisconnect = Operation;
        clsVpnManagement.disconnectVpn(userId);
       ConnectedStatus = false;
      }
    }//closeVpnConnection

    #endregion
  }//clsVappConnectionController
}
