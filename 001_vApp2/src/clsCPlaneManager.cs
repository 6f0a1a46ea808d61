/*
 * Runs the client side of a C-Plane sign-in over a stream from clsVappStreamFactory: a QUERY IP
 * exchange, then the F1 to F8 requests and responses. Each step is built or parsed by its own
 * factory or reader, and all of them share one clsVappCPlaneContext. startCPlane opens the stream,
 * then loops over cplaneSequenceRun, which picks the next step from seqNo; each step moves seqNo
 * forward until it reaches 8. Results reach the owner through the inherited delegate fields.
 * Failure and timeout reporting is guarded by the stream factory's cancel flag, so it runs at most
 * once and is skipped after a user cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;



namespace vApp2 {
	/// <summary>
	/// CPlaneマネージャーデリゲートクラス
	/// </summary>
	public class clsCPlaneManagerDelegate {
		/// <summary>
		/// 正常に実行完了したことを通知する。
		/// </summary>
		public delegateMngDidSuccess cPlaneManagerDidSuccess;
		
		/// <summary>
		/// 異常終了したことを通知。
		/// </summary>
		public delegateMngDidFailure cPlaneManagerDidFailure;
		
		/// <summary>
		/// シーケンスをキャンセルしたことを通知する。
		/// </summary>
		public delegateMngDidCancel cPlaneManagerDidCancel;
		
		/// <summary>
		/// Raised after F1 and each later request is written, and after the F2, F5 and F8 responses
		/// and any unexpected response are read, so the owner can follow progress step by step.
		/// </summary>
		public delegateMngDidEndSequence cPlaneManagerDidEndSequence;
		
		public clsCPlaneManagerDelegate(){
		}
	}
	
	/// <summary>
	/// Cプレーン開始処理クラス
	/// </summary>
	public class clsCPlaneManager : clsCPlaneManagerDelegate {
		/// <summary>
		/// In seconds; it is multiplied by 1000 for the one-shot sequence timer, so 32 gives 32000
		/// ms.
		/// </summary>
		public double cPlaneSequenceTimeout = 32d;
		public const string kCPlaneStatusCode200OK = "200";
		public const string kCPlaneStatusCode403Forbidden = "403";
		public const string kCPlaneStatusCode404NotFound = "404";
		public const string kCPlaneStatusCode486BusyHere = "486";
		public const string kCPlaneStatusCode407ProxyAuthorizationRequired = "407";
		
		public string userid;
		public string passwd;
		public string userAgent;
		public CancellationToken cancelToken;
		public double connectTimeout;
		/// <summary>
		/// Last step reached: -3 before anything is sent, -1 once QUERY IP is written, then the F
		/// number of the latest request or response. cplaneSequenceRun reads it to choose the next
		/// step, and startCPlane stops at 8.
		/// </summary>
		public int seqNo;
		/// <summary>
		/// startCPlane sets this to Success, and a step overwrites it on failure; startCPlane
		/// checks it after each step and quits once it is not Success.
		/// </summary>
		public EnumCPlaneManagerResult result;
		public string statusCode;
		public StringBuilder connectLog;
		public Dictionary<string, object> uplaneDic;
		public System.Threading.Timer seqTimer;
		public clsVappCPlaneContext cplaneContext;
		public string toF6;
		public Dictionary<string, string> authenticate;
		
		// request(F1,3,4,7) rawData insertion
		public bool enableInsertionForRequest;
		public string dummyDataForRequest;
		
		/// <summary>
		/// 使用するストリームファクトリ - ストリームを生成するのに利用する。
		/// </summary>
		public clsVappStreamFactory StreamFactory;
		
		/// <summary>
		/// 初期化
		/// </summary>
		public clsCPlaneManager(string userid, string passwd){
			this.connectLog = new StringBuilder();
			this.userid = userid;
			this.passwd = passwd;
			// Passed to the stream factory when the stream is opened, so a change must be made
			// before startCPlane to take effect.
			this.connectTimeout = 32d;
			// Reads the insertion settings here, so they are fixed before initParametersByHost
			// copies them into the context.
			loadConfig();
		}
		
		/// <summary>
		/// ストリームを開く
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		private void openStreamToHost(string host, int port){
			bool isEnable = clsVappUserPreferences.GetInstance.hardwareAuthenticationIsEnabled;
			
			// Logs the user, server, platform and insertion settings once per start; the hardware
			// authentication flag is read only for this log.
			clsAppLog.GetInstance.saveComLog("C-Plane Connect start",
			                               "UserID: " + this.userid + "\n" +
			                               "VNG server: " + host + "\n" +
			                               "OS: " + clsVappUtils.systemPlatformString + " " +
			                               clsVappUtils.systemVersionString + "\n" +
			                               "Connection settings for WindowsOS10: " + this.enableInsertionForRequest + "\n" +
			                               "Hardware Authentication: " + isEnable);
			// Rebuilds the context and resets seqNo to -3 and statusCode to null, so each start
			// begins again at QUERY IP.
			this.initParametersByHost(host);
			
			this.StreamFactory = new clsVappStreamFactory(host, port, this.connectTimeout);
			this.StreamFactory.createStreamToHostNamed();
			
			// ストリームが生成できなかったら -1.
			if(this.StreamFactory.Stream == null){
				clsVappLog.VappLog(clsVappLog.__func() + " Stream allocation error!");
				// The failure is reported through the result field, not a return value;
				// startCPlane checks result right after this method returns.
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				this.processOnFailure();
				return;
			}
		}
		
		/// <summary>
		/// 開始 - これを起こして処理する。
		/// </summary>
		/// <returns>正常に開始できたかどうか。</returns>
		public bool startCPlane(string host, int port){
			try{
				this.result = EnumCPlaneManagerResult.Success;
				this.openStreamToHost(host, port);
				if(this.result != EnumCPlaneManagerResult.Success){ return false; }
				// Each turn runs one step chosen by seqNo. A step sets result when it fails, and
				// seqNo reaching 8 after the F8 read ends the loop with true.
				for(;;){
					this.cplaneSequenceRun(this.StreamFactory.Stream);
					if(this.result != EnumCPlaneManagerResult.Success){ return false; }
					if(this.seqNo == 8){ break; }
				}
			}catch(SocketException){
				// A socket error is reported as Timeout through timeoutConnection, which does
				// nothing if the user has already cancelled.
				this.timeoutConnection();
				return false;
			}catch(CplaneException ex){
				this.result = ex.CplaneResult;
				this.processOnFailure();
				return false;
			}catch(OperationCanceledException){
				// Returns without raising any delegate; the cancel delegate is raised by cancel()
				// itself.
				return false;
			}catch(AggregateException ex){
				// If any inner exception is a cancellation, the whole aggregate is treated as a
				// cancel; otherwise it becomes ConnectionFailure.
				foreach(var inter in ex.InnerExceptions){
					if(inter is OperationCanceledException){
						return false;
					}
				}
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				this.processOnFailure();
				return false;
			}
			return true;
		}

		/// <summary>
		/// ホストに接続するためのパラメータを初期化する。
		/// </summary>
		/// <param name="host"></param>
		private void initParametersByHost(string host){
			var context = new clsVappCPlaneContext(this.userid, this.passwd);
			context.vncType = EnumVappCPlaneVNCType.Windows;
			context.enableInsertionForRequest = this.enableInsertionForRequest;
			context.dummyDataForRequest = this.dummyDataForRequest;
			context.userAgent = this.userAgent;
			context.status = EnumCPlaneStatus.Success;
			this.cplaneContext = context;
			this.seqNo = -3;
			this.statusCode = null;
		}

		/// <summary>
		/// QUERY IP要求
		/// </summary>
		private void writeStreamQueryIP(){
			this.seqNo = -1;
			string request = "QUERY IP";
			byte[] request_bytes = Encoding.UTF8.GetBytes(request);
			clsVappLog.VappLog(Environment.NewLine + "send SIP : " + clsVappLog.__func() + " :" + Environment.NewLine + request);
			
			// The timer is created once per sequence and never re-armed, so the 32 s deadline
			// covers the whole exchange from QUERY IP to F8, not each step. Its callback runs on a
			// thread-pool thread, and processOnEnd stops it.
			seqTimer = new System.Threading.Timer(timeoutCPlane, null,
			                                      Convert.ToInt32(cPlaneSequenceTimeout) * 1000,
			                                      Timeout.Infinite);
			
			this.StreamFactory.WriteRequest(request_bytes);
		}
		
		
		private void sendEndOfSequenceToDelegate(){
			if(this.cPlaneManagerDidEndSequence == null){
				return;
			}
			this.cPlaneManagerDidEndSequence(this);
		}
		
		/// <summary>
		/// QUERY IP応答
		/// </summary>
		/// <param name="stream"></param>
		private void readStreamAnswerIP(SslStream stream){
			clsVappCPlaneContext ctx = this.cplaneContext;
			this.seqNo = 0;
			var resReader = new clsVappCPlaneAnswerIPReader();
			resReader.initWithCPlaneContext(ctx, this.StreamFactory);
			EnumCPlaneResult seqResult = resReader.execute();
			// Only Success goes on to F1 within this same call. NoData and every other result end
			// the sequence as ConnectionFailure, differing only in the log text.
			switch(seqResult){
			    case EnumCPlaneResult.Success:
                    this.writeStreamF1();
				    break;
                case EnumCPlaneResult.NoData:
                    this.result = EnumCPlaneManagerResult.ConnectionFailure;
                    clsAppLog.GetInstance.saveComLog("C-Plane AnswerIP", "No Data.");
                    this.processOnFailure();
                    break;
                default:
                    this.result = EnumCPlaneManagerResult.ConnectionFailure;
                    clsAppLog.GetInstance.saveComLog("C-Plane AnswerIP", "Could not get IP or Port.");
                    this.processOnFailure();
                    break;
			}
		}
		
		/// <summary>
		/// Sent straight after a good QUERY IP answer, leaving seqNo at 1 so the next loop turn
		/// reads F2.
		/// </summary>
		private void writeStreamF1(){
			clsVappLog.LOG_METHOD();
			this.seqNo = 1;
			var factoryF1 = new clsVappCPlaneF1RequestFactory();
			factoryF1.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			byte[] request_bytes = factoryF1.create();
			clsAppLog.GetInstance.saveComLog("C-Plane F1", factoryF1.logSendMessage);
			this.StreamFactory.WriteRequest(request_bytes);
			this.sendEndOfSequenceToDelegate();
		}
		
		/// <summary>
		/// F2応答の読み込み
		/// </summary>
		/// <param name="stream"></param>
		private void readStreamF2(SslStream stream){
			clsVappLog.LOG_METHOD();
			this.seqNo = 2;
			var f2ResponseReader = new clsVappCPlaneF2ResponseReader();
			f2ResponseReader.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			EnumCPlaneResult seqResult = f2ResponseReader.execute();
			clsAppLog.GetInstance.saveComLog("C-Plane F2", f2ResponseReader.logRecvString);
			// Kept on every path so the owner can read the server's code after a failure callback.
			this.statusCode = f2ResponseReader.statusCode;
			// Three results are handled below. Any other result leaves seqNo at 2 and result
			// unchanged, so the next loop turn falls to readStreamOther.
			if(seqResult == EnumCPlaneResult.Success){
				// These challenge values are what writeStreamF4 later reads by key.
				this.authenticate = f2ResponseReader.authenticate;
				this.sendEndOfSequenceToDelegate();
				this.writeStreamF3();
				return;
			}
			if(seqResult == EnumCPlaneResult.NoData){
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), "No Data.");
				this.processOnFailure();
				return;
			}
			if(seqResult == EnumCPlaneResult.Failure){
				this.result = this.resultForCplaneStatusCode(this.statusCode);
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), "Failed F2 " + this.statusCode);
				
				// On Failure the code is mapped to a result and F3 is still written;
				// processOnFailure then closes the stream and raises the failure delegate.
				this.sendEndOfSequenceToDelegate();
				this.writeStreamF3();
				
				this.processOnFailure();
			}
		}
		
		/// <summary>
		/// F3要求の送信
		/// </summary>
		private void writeStreamF3(){
			clsVappLog.LOG_METHOD();
			// seqNo 3 makes the next loop turn call writeStreamF4.
			this.seqNo = 3;
			var factoryF3 = new clsVappCPlaneF3RequestFactory();
			factoryF3.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			byte[] request_bytes = factoryF3.create();
			
			clsAppLog.GetInstance.saveComLog("C-Plane F3", factoryF3.logSendMessage);
			this.StreamFactory.WriteRequest(request_bytes);
			this.sendEndOfSequenceToDelegate();
		}

		/// <summary>
		/// F4要求の送信
		/// </summary>
		private void writeStreamF4(){
			clsVappLog.LOG_METHOD();
			this.seqNo = 4;
			this.cplaneContext.makeBranch();
			var factoryF4 = new clsVappCPlaneF4RequestFactory();
			factoryF4.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			// Requires authenticate, filled by a successful F2 read, to hold realm, nonce and qop;
			// a missing key makes the Dictionary indexer throw KeyNotFoundException.
			factoryF4.realm = this.authenticate["realm"];
			factoryF4.nonce = this.authenticate["nonce"];
			factoryF4.qop = this.authenticate["qop"];
			byte[] request_bytes = factoryF4.create();
			clsAppLog.GetInstance.saveComLog("C-Plane F4", factoryF4.logSendMessage);
			this.StreamFactory.WriteRequest(request_bytes);
			this.sendEndOfSequenceToDelegate();
		}

		/// <summary>
		/// F5応答の読み込み
		/// </summary>
		private void readStreamF5(SslStream stream){
			clsVappLog.LOG_METHOD();
			this.seqNo = 5;
			var f5ResponseReader = new clsVappCPlaneF5ResponseReader();
			f5ResponseReader.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			EnumCPlaneResult seqResult = f5ResponseReader.execute();
			clsAppLog.GetInstance.saveComLog("C-Plane F5", f5ResponseReader.logRecvString);
			this.statusCode = f5ResponseReader.statusCode;
			// toF6 and the progress event are taken before the result is checked, so both happen
			// on every path, NoData included.
			this.toF6 = f5ResponseReader.toF6;
			this.sendEndOfSequenceToDelegate();
			// Results other than the three handled here leave seqNo at 5, which the dispatcher
			// sends to readStreamOther.
			if(seqResult == EnumCPlaneResult.Success){
				// uplaneDic is stored only on Success and feeds both F6 and F7.
				this.uplaneDic = f5ResponseReader.uplaneDic;
				this.writeStreamF6();
				return;
			}
			if(seqResult == EnumCPlaneResult.NoData){
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), "No Data.");
				this.processOnFailure();
				return;
			}
			if(seqResult == EnumCPlaneResult.Failure){
				this.result = this.resultForCplaneStatusCode(this.statusCode);
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), "Failed F5 " + this.statusCode);
				
				// On Failure, F6 is still written with the stored toF6 before the stream is closed
				// and the failure is reported.
				this.writeStreamF6();
				
				this.processOnFailure();
			}
		}
		
		/// <summary>
		/// F6要求の送信
		/// </summary>
		private void writeStreamF6(){
			clsVappLog.LOG_METHOD();
			this.seqNo = 6;
			var factoryF6 = new clsVappCPlaneF6RequestFactory();
			factoryF6.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			factoryF6.toF6 = this.toF6;
			factoryF6.uplaneDic = this.uplaneDic;
			byte[] request_bytes = factoryF6.create();

			clsAppLog.GetInstance.saveComLog("C-Plane F6", factoryF6.logSendMessage);
			this.StreamFactory.WriteRequest(request_bytes);
			this.sendEndOfSequenceToDelegate();
		}

		private void writeStreamF7(){
			clsVappLog.LOG_METHOD();
			// seqNo 7 makes the next turn read F8, the last response.
			this.seqNo = 7;
			this.cplaneContext.makeBranch();
			var factoryF7 = new clsVappCPlaneF7RequestFactory();
			factoryF7.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			factoryF7.toF6 = this.toF6;
			factoryF7.uplaneDic = this.uplaneDic;
			byte[] request_bytes = factoryF7.create();
			clsAppLog.GetInstance.saveComLog("C-Plane F7", factoryF7.logSendMessage);
			this.StreamFactory.WriteRequest(request_bytes);
			this.sendEndOfSequenceToDelegate();
		}
		
		/// <summary>
		/// F8応答の読み込み
		/// </summary>
		private void readStreamF8(SslStream stream){
			clsVappLog.LOG_METHOD();
			this.seqNo = 8;
			var reader = new clsVappCPlaneF8ResponseReader();
			reader.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			EnumCPlaneResult seqResult = reader.execute();
			clsAppLog.GetInstance.saveComLog("C-Plane F8", reader.logRecvString);
			this.statusCode = reader.statusCode;
			// No data is logged and reported as ConnectionFailure, without the success callback.
			if(seqResult == EnumCPlaneResult.NoData){
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), "No Data.");
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				this.processOnFailure();
				return;
			}
				
			// Any result other than NoData, Failure included, closes the stream and then raises
			// the success delegate, while statusCode still carries the reader's code. seqNo is now
			// 8, so startCPlane leaves its loop.
			this.processOnEnd();
			this.sendEndOfSequenceToDelegate();
			
			if(this.cPlaneManagerDidSuccess == null){
				return;
			}
			this.cPlaneManagerDidSuccess(this);
		}
		/// <summary>
		/// その他の応答
		/// </summary>
		private void readStreamOther(SslStream stream){
			clsVappLog.LOG_METHOD();
			var reader = new clsVappCPlaneOtherResponseReader();
			reader.initWithCPlaneContext(this.cplaneContext, this.StreamFactory);
			// Reached only for seqNo values that have no step in the dispatcher; both branches set
			// ConnectionFailure and differ only in what is logged.
			if(reader.execute() == EnumCPlaneResult.Failure){
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), reader.logRecvString);
			}else{
				this.result = EnumCPlaneManagerResult.ConnectionFailure;
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), "No Data.");
			}
			this.sendEndOfSequenceToDelegate();
			this.processOnFailure();
		}
		
		/// <summary>
		/// C-Planeシーケンス実行
		/// </summary>
		/// <param name="stream"></param>
		private void cplaneSequenceRun(SslStream stream){
			// A full run takes seven loop turns: -3 sends QUERY IP (seqNo -1); -1 reads the answer
			// and sends F1 (0, then 1); 1 reads F2 and sends F3 (2, then 3); 3 sends F4 (4); 4
			// reads F5 and sends F6 (5, then 6); 6 sends F7 (7); 7 reads F8 (8).
			switch(this.seqNo){
				case -3:
					this.writeStreamQueryIP();
					break;
				case -1:
					this.readStreamAnswerIP(stream);
					break;
				case 1:
					this.readStreamF2(stream);
					break;
				case 3:
					this.writeStreamF4();
					break;
				case 4:
					this.readStreamF5(stream);
					break;
				case 6:
					this.writeStreamF7();
					break;
				case 7:
					this.readStreamF8(stream);
					break;
				default:
					this.readStreamOther(stream);
					break;
			}
		}

		/// <summary>
		/// 終了時の処理
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void processOnEnd(){
			// The Synchronized attribute locks this instance, the same monitor processOnFailure
			// takes with lock(this), so the timer thread and the worker cannot stop and close at
			// the same time.
			if(seqTimer != null){
				// The timer is stopped before it is disposed by the empty using block. Nulling the
				// field makes a second call skip this part, while the stream close below runs and
				// is logged on each call.
				seqTimer.Change(-1, -1);
				
				using(seqTimer){
				}
				seqTimer=null;
			}
			if(this.StreamFactory != null){
				this.StreamFactory.StreamClose();
				clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0:D}", this.seqNo), "Stream Close.");
			}
		}

		/// <summary>
		/// Status-codeからC-Plane manager resultを出力する。
		/// </summary>
		/// <param name="statusCode"></param>
		/// <returns></returns>
		private EnumCPlaneManagerResult resultForCplaneStatusCode(string statusCode){
			// Example: "404" gives UserNotFound, while null or an unlisted code such as "500"
			// falls to default and gives ConnectionFailure.
			EnumCPlaneManagerResult result = EnumCPlaneManagerResult.ConnectionFailure;
			switch(statusCode){
				case kCPlaneStatusCode200OK:
					result = EnumCPlaneManagerResult.Success;
					break;
				case kCPlaneStatusCode403Forbidden:
					result = EnumCPlaneManagerResult.UserForbidden;
					break;
				case kCPlaneStatusCode404NotFound:
					result = EnumCPlaneManagerResult.UserNotFound;
					break;
				case kCPlaneStatusCode407ProxyAuthorizationRequired:
					result = EnumCPlaneManagerResult.UserAuthFailure;
					break;
				case kCPlaneStatusCode486BusyHere:
					result = EnumCPlaneManagerResult.ServerIsBusy;
					break;
				default:
					result = EnumCPlaneManagerResult.ConnectionFailure;
					break;
			}
			return result;
		}

		/// <summary>
		/// Beastの緩和機能のデフォルト性質を返す。
		/// </summary>
		/// <returns></returns>
		private bool beastMitigationIsEnabledByDefault()
        {
            return false;
        }

		/// <summary>
		/// タスクキャンセル
		/// </summary>
		private void taskCancel(){
			this.processOnEnd();
			clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0:D}", this.seqNo), "Operation was canceled by the user.");
			if(this.cPlaneManagerDidCancel == null){
				return;
			}
			this.cPlaneManagerDidCancel(this);
		}

		/// <summary>
		/// C-Planeのキャンセル
		/// </summary>
		public void cancel(){
			// The cancel flag is set first, so later processOnFailure and timeoutConnection calls
			// return early and only the cancel delegate reports. StreamFactory must already exist,
			// so this is valid only after startCPlane has begun.
			this.StreamFactory.cancel();
			this.taskCancel();
		}
		
		/// <summary>
		/// 接続がタイムアウトしたことを報告する。
		/// </summary>
		public void timeoutConnection(){
			if(this.StreamFactory.isCancel()){ return; }
			this.cplaneContext.status = EnumCPlaneStatus.Failure;
			this.result = EnumCPlaneManagerResult.Timeout;
			clsAppLog.GetInstance.saveComLog("C-Plane Startup", "Connection Timeout.");
			this.processOnFailure();
		}
		
		/// <summary>
		/// C-Planeの応答がタイムアウトした時の処理
		/// </summary>
		/// <param name="stateInfo"></param>
		private void timeoutCPlane(object stateInfo){
			// Runs on a thread-pool thread when the sequence deadline passes; processOnFailure
			// then closes the stream and reports Timeout unless failure or cancel was already
			// handled.
			this.cplaneContext.status = EnumCPlaneStatus.Failure;
			this.result = EnumCPlaneManagerResult.Timeout;
			clsAppLog.GetInstance.saveComLog(String.Format("C-Plane F{0}", this.seqNo), "C-Plane Timeout.");
			this.processOnFailure();
		}
		
		/// <summary>
		/// 失敗時の処理
		/// </summary>
		private void processOnFailure(){
			// This guard makes failure handling run once: the first call sets the cancel flag
			// through StreamFactory.cancel(), under a lock, as the timer thread and the worker can
			// both get here.
			lock(this){
				if(this.StreamFactory.isCancel()){ return; }
				this.processOnEnd();
				this.StreamFactory.cancel();
			}
			// The delegate is raised after the lock is released, so a handler runs without holding
			// the instance's monitor.
			if(this.cPlaneManagerDidFailure == null){ return; }
			this.cPlaneManagerDidFailure(this);
		}
		
		private void loadConfig()
        {
            // The casts below require InsertDummyDataIntoRequest to be a bool and
            // DummyDataForRequest a string in the template; any other type makes the cast throw
            // InvalidCastException and the constructor fail.
            var config = clsXMLReader.JsonToDictionary(clsVappUtils.loadTemplateWithFilename("app_config.json"));
            clsVappLog.VappLog("app_config.json: " + config);
            // This local shadows the field and only supplies the default used when no saved
            // preference exists.
            bool enableInsertionForRequest = (bool)config["InsertDummyDataIntoRequest"];
            dummyDataForRequest = (string)config["DummyDataForRequest"];

            // beastMitigationIsEnabledByDefault returns false, so the else branch runs and
            // insertion stays off whatever the config or the saved preference holds.
            if (this.beastMitigationIsEnabledByDefault())
            {
                var setting = clsVappUserPreferences.GetInstance;

                if (setting.enableCplaneDataInsertionDataExists)
                {
                    this.enableInsertionForRequest = setting.enableCplaneDataInsertion;
                }
                else
                {
                    this.enableInsertionForRequest = enableInsertionForRequest;
                }
            }
            else
            {
                this.enableInsertionForRequest = false;
            }

            clsVappLog.VappLog("InsertDummyDataIntoRequest@config:" + enableInsertionForRequest + ", " + "enableByteInsertion:" + this.enableInsertionForRequest + ", dummyData: " + dummyDataForRequest);
        }
	}
}
