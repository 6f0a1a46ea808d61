namespace vApp2 {
    /// <summary>
    /// 接続コントローラーデリゲートクラス
    /// </summary>
    public class clsVappConnectionControllerDelegate {
        /// <summary>
        /// C-Planeが完了したことを通知する。
        /// </summary>
        public delegateDidFinishCPlane connectionControllerDidFinishCPlane;
        /// <summary>
        /// 失敗を伝える。
        /// </summary>
        public delegateFailed connectionControllerFailed;
        /// <summary>
        /// 接続が取り消されたことを通知するデリゲート。
        /// </summary>
        public delegateDidCancel connectionControllerDidCancel;
        /// <summary>
        /// 接続シーケンスの進捗状態を報告する。
        /// </summary>
        public delegateProgress connectionControllerProgress;
        /// <summary>
        /// ネットワークが切断されたことを通知する。
        /// </summary>
        public delegateDidNetworkDisconnect connectionNetworkDisconnect;
        
        /// <summary>
        /// Every delegate is left null; the owner must assign the ones it needs.
        /// </summary>
        public clsVappConnectionControllerDelegate(){
        }
    }
}
