/*
 * Keeps a GameSocket connection to the game server, tracks whether that link is alive, and turns
 * each received text packet into calls on the game's managers and UI. DoConnect opens the socket
 * and moves the state to GSAccept. After that, DoUpdate is called once per frame: it checks the
 * link, pumps the socket and drains queued messages. The first character of each message is read
 * as a type byte and the next as a kind byte, and RevMessage uses both to choose a handler. Each
 * received message refreshes m_LastRevTime. A long silence leads to a one-byte keep-alive and then
 * to a Broken state with a warning dialog. Server-sent disconnect reasons are stored in
 * StringShowMsg so that later dialog can show them.
 */
using System;
using Game.Logic;
using UnityEngine;
using System.Net.Sockets;
using System.Text;
using Game.Type.Role;
using Game.Data;
using static Game.Logic.UIHandle;
using Game.Type;
using Systems = CSystemFlagManager;
using Game.Utility;
using GameClient.Function.NpcStore;

namespace Game.Connect
{
    /// <summary>
    /// Unity calls Awake and OnDestroy on this component, but the per-frame work is in the public
    /// DoUpdate. That method is not a Unity message, so nothing is polled or dispatched unless
    /// another component calls it.
    /// </summary>
    public class CConnect : MonoBehaviour
    {
        /// <summary>
        /// Holds the Time.time value, in seconds since startup, taken when RevMessage last ran.
        /// UpdateConnectState measures both the keep-alive interval and the disconnect timeout from
        /// this value.
        /// </summary>
        private float m_LastRevTime;

        /// <summary>
        /// NotStart means no connection has been made, or DoDisconnect left the socket disabled.
        /// GSAccept is set once DoConnect finds the socket enabled. Connected is set after the
        /// first received message has been dispatched. Broken is set when UpdateConnectState
        /// detects a lost link. Only GSAccept and Connected let DoUpdate pump the socket.
        /// </summary>
        internal enum E_ConnectStatus { NotStart, GSAccept, Connected, Broken }

        /// <summary>
        /// Backing field for FConnState; it starts as NotStart, so DoUpdate does nothing before the
        /// first successful DoConnect.
        /// </summary>
        private E_ConnectStatus meConnState = E_ConnectStatus.NotStart;

        /// <summary>
        /// Created in Awake and set to null in OnDestroy. The send and receive paths check for null
        /// before touching it, so calls made after destruction return quietly.
        /// </summary>
        private GameSocket m_tGameSocket;
        public GameSocket MySocket { get { return m_tGameSocket; } private set { m_tGameSocket = value; } }

        /// <summary>
        /// Callback that the lost-connection dialog runs when confirmed. UpdateConnectState falls
        /// back to WL.GameManager.DisconnectToLogin when this is null. It clears the field after
        /// each use, so a custom action applies to one disconnect only.
        /// </summary>
        public Action FLostConnDo;

        /// <summary>
        /// The setter is private, so only the connect, disconnect, update and receive paths in this
        /// class change the state.
        /// </summary>
        internal E_ConnectStatus FConnState { get { return meConnState; } private set { meConnState = value; } }

        /// <summary>
        /// True in both the waiting state (GSAccept) and the confirmed state (Connected), so
        /// callers treat a just-opened socket as connected before any reply has arrived.
        /// </summary>
        public bool IsConnecting { get { return FConnState == E_ConnectStatus.GSAccept || FConnState == E_ConnectStatus.Connected; } }

        /// <summary>
        /// Text that the next lost-connection dialog shows instead of the generic message.
        /// RevMessage fills it with the reason a server disconnect or login failure carried, and
        /// UpdateConnectState empties it after use.
        /// </summary>
        private string m_StringShowMsg = string.Empty;
        public string StringShowMsg { set { m_StringShowMsg = value; } get { return m_StringShowMsg; } }

        /// <summary>
        /// Silence limit of 300 seconds (5 * 60). Outside the login screen, a gap this long since
        /// the last received message marks the connection Broken.
        /// </summary>
        private const float C_ChkDisConnectTime = 5 * 60f;
        /// <summary>
        /// Keep-alive point at 285 seconds (300 - 15), so a probe goes out 15 seconds before the
        /// disconnect timeout would fire.
        /// </summary>
        private const float C_SendChkTime = C_ChkDisConnectTime - 15f;


        #region Main Unity
        /// <summary>
        /// The socket exists from Awake onward, so DoConnect and SedMessage can be called as soon
        /// as the component is alive.
        /// </summary>
        void Awake()
        {
            MySocket = new GameSocket(false);
        }
        /// <summary>
        /// Tears down in order: close the socket while the reference is still valid, remove this
        /// component's on-screen debug line, then drop the reference so later calls see null.
        /// </summary>
        void OnDestroy()
        {
            // DoDisconnect still needs MySocket here; clearing the field first would skip the
            // Disconnect call and the state reset.
            DoDisconnect();
            CGame.LeaveScreenPermentMsg(this);
            m_tGameSocket = null;
        }
        #endregion

        #region Do
        /// <summary>
        /// Order matters. UpdateConnectState may mark the link Broken and stop the frame before the
        /// socket is pumped. MySocket.Update runs before the queue is drained, so messages
        /// collected this frame are handled in the same frame.
        /// </summary>
        public void DoUpdate()
        {
            UpdateScreenDebugMsg();

            // Returns false both when not connected and when a loss was just detected. In either
            // case the socket is not updated and no messages are read.
            if (!UpdateConnectState())
                return;

            if (MySocket != null)
                MySocket.Update();

            // Runs only after a successful state check, so a Broken connection leaves any queued
            // messages unread.
            HandleRevMessage();
        }
        /// <summary>
        /// Shows the current connection state in a persistent on-screen message tied to this
        /// component, but only when the WL.IsDeveLogConnect flag is set. OnDestroy removes that
        /// message.
        /// </summary>
        private void UpdateScreenDebugMsg()
        {
            if (WL.IsDeveLogConnect)
                CGame.SetScreenPermentMsg(this, 1, "連線狀態: " + FConnState);
        }
        /// <summary>
        /// Returns true when the caller may pump and read the socket. It returns false without side
        /// effects when the state is neither GSAccept nor Connected. When it detects a loss, it
        /// shows the warning, raises the black mask, sets the state to Broken and returns false, so
        /// this block runs once per loss.
        /// </summary>
        private bool UpdateConnectState()
        {
            if (FConnState != E_ConnectStatus.Connected && FConnState != E_ConnectStatus.GSAccept)
                return false;

            // Passes m_LastRevTime and the 285-second interval to g_Func.IsOnTime. When that
            // returns true, an empty type-0 packet is sent as a keep-alive. This check comes
            // before the loss test, so a probe can still go out in the same frame the timeout
            // fires.
            if (g_Func.IsOnTime(m_LastRevTime, C_SendChkTime))
                WL.GameManager.FConnect.SedMessage(0, string.Empty);

            // && binds tighter than ||, so this reads: socket null, OR socket not enabled, OR (not
            // on the login screen AND 300 seconds passed). A dead socket ends the connection on
            // any screen. Silence alone ends it only outside the login screen. For example, with
            // m_LastRevTime at 100, the timeout applies only once the 300-second check passes, and
            // never while LoginScreen is active.
            if (MySocket == null || !MySocket.Enable() || WL.GameManager.CurrGameStatus.SceneStatus != E_GameScene.LoginScreen && g_Func.IsOnTime(m_LastRevTime, C_ChkDisConnectTime))
            {
                // Falls back to returning to login when no custom loss action was registered.
                if (FLostConnDo == null)
                    FLostConnDo = WL.GameManager.DisconnectToLogin;
                // An empty StringShowMsg means no server reason was stored, so the generic
                // connection-lost text is shown.
                if (StringShowMsg == string.Empty)
                {
                    // WarningMsgForm.showMsg receives FLostConnDo as its callback, so the chosen
                    // action runs from that dialog.
                    WarningMsgForm.showMsg(FLostConnDo, null, "與Server連線中斷");
                }
                else if (StringShowMsg != "版本不符，請按下確定進行執行檔更新")
                {
                    // Shows the stored server reason. When the stored text equals the kind-17
                    // version-mismatch text, no dialog is shown here, because RevMessage already
                    // opened one for that case with the upgrade callback.
                    WarningMsgForm.showMsg(FLostConnDo, null, StringShowMsg);
                }
                // Both fields are reset after use, so a later loss starts with the generic text
                // and the default DisconnectToLogin action.
                StringShowMsg = string.Empty;
                FLostConnDo = null;
                BlackMask.RegisterAppear(this);
                // Broken fails the state test at the top of this method, so the dialog and mask
                // are not repeated on later frames.
                FConnState = E_ConnectStatus.Broken;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Drains received messages while the game's loading status is Complete; during loading
        /// they stay queued in the socket. It stops at the first null or empty pop, or after 1000
        /// messages, so one frame cannot loop without end.
        /// </summary>
        private void HandleRevMessage()
        {
            if (MySocket == null)
                return;

            int iCount = 0;
            // LoadingStatus is re-read on every pass, so a handler that starts loading (such as a
            // map change) stops the drain. The remaining messages wait for a later frame.
            while (WL.GameManager.CurrGameStatus.LoadingStatus == E_LoadingStatus.Complete)
            {
                // Pre-increment: the 1001st pass breaks, so at most 1000 messages are handled per
                // call.
                if (++iCount > 1000)
                    break;

                // PopStringMsg returns one whole message per call. An empty result ends the loop.
                string RevStr = MySocket.PopStringMsg();
                if (string.IsNullOrEmpty(RevStr))
                    break;

                int Catch_End = 0;
                // Reads the type byte from position 0. The local Catch_End is discarded, because
                // the rest of the message is re-indexed from zero once the first character is
                // removed.
                byte RType = CBaseConnect.PacketReadOne<byte>(RevStr, ref Catch_End);
                // Removes exactly one character, so the type byte must occupy one character,
                // matching the one ByteToChar call per header byte in SedMessage. A one-character
                // message (type only, such as the keep-alive) leaves an empty string.
                RevStr = RevStr.Substring(1, RevStr.Length - 1);
                // RevMessage catches its own exceptions, so a failing handler does not end this
                // loop.
                RevMessage(RType, RevStr);
                // The first message that reaches this point, even an unknown type or one whose
                // handler threw, confirms the connection. After that, GSAccept becomes Connected.
                if (FConnState == E_ConnectStatus.GSAccept)
                    FConnState = E_ConnectStatus.Connected;
            }
        }
        #endregion

        #region Connect
        /// <summary>
        /// Returns whether the socket is enabled after connecting. On failure the state is left as
        /// it was, so a Broken or NotStart connection stays out of DoUpdate's loop.
        /// </summary>
        public bool DoConnect(string ip, int port)
        {
            // Closes any earlier connection before reusing the same GameSocket with a new
            // endpoint.
            if (MySocket != null)
                MySocket.Disconnect();

            // Port is narrowed to ushort. In the default unchecked context, values above 65535
            // wrap; for example, 70000 becomes 4464.
            MySocket.SetConnect(ip, (ushort) port);
            MySocket.Connect();
            // GSAccept is set only after Enable() confirms the connection. DoUpdate will then
            // start pumping, and the first message handled promotes the state to Connected.
            if (MySocket.Enable())
                FConnState = E_ConnectStatus.GSAccept;

            return MySocket.Enable();
        }

        /// <summary>
        /// The state returns to NotStart only if the socket actually reports itself disabled after
        /// Disconnect; otherwise the current state is kept.
        /// </summary>
        public void DoDisconnect()
        {
            if (MySocket != null)
                MySocket.Disconnect();

            // Setting NotStart here, rather than Broken, keeps UpdateConnectState from showing a
            // lost-connection dialog for a disconnect the client asked for.
            if (MySocket != null && !MySocket.Enable())
                FConnState = E_ConnectStatus.NotStart;
        }

        /// <summary>
        /// Builds one outgoing text message: the type byte and the kind byte, each turned into a
        /// character by CBaseConnect.ByteToChar, followed by the payload as given. The receive side
        /// reads its header in the same order.
        /// </summary>
        public void SedMessage(byte byType, byte byKind, string strPacket = "")
        {
            if (MySocket == null)
                return;
            StringBuilder RtnStr = new StringBuilder();
            // The type character must come first, because the receiver reads it at position 0 and
            // removes one character before reading the kind.
            RtnStr.Append(CBaseConnect.ByteToChar(byType));
            RtnStr.Append(CBaseConnect.ByteToChar(byKind));
            RtnStr.Append(strPacket);
            // Nothing is sent when MySocket is null; the early return above makes the call a no-op
            // after OnDestroy.
            MySocket.SendPacket(RtnStr.ToString());
        }

        /// <summary>
        /// Header with the type byte only. A call such as SedMessage(0, string.Empty) binds here
        /// rather than to the three-argument overload, because string.Empty cannot convert to byte.
        /// It sends a one-character packet, which this class uses as its keep-alive.
        /// </summary>
        public void SedMessage(byte byType, string strPacket)
        {
            if (MySocket == null)
                return;

            StringBuilder RtnStr = new StringBuilder();
            RtnStr.Append(CBaseConnect.ByteToChar(byType));
            RtnStr.Append(strPacket);

            MySocket.SendPacket(RtnStr.ToString());
        }
        #endregion

        #region Rev Message
        /// <summary>
        /// Dispatches one message whose type character has already been removed. strPacket still
        /// begins with the kind character, which is read into RKind. Handlers that take Catch_End
        /// by ref continue parsing after it. Handlers given only strPacket receive the whole
        /// string, kind character included. Any exception is caught and logged at the end, so a
        /// failing handler only drops this message.
        /// </summary>
        public void RevMessage(byte AType, string strPacket)
        {
            // Read cursor shared by every PacketReadOne call and every ref handler in this method.
            // Each read advances it, so the order of reads must match the field order of the
            // packet.
            int Catch_End = 0;
            int rndid = 0;
            byte RKind = 0;
            byte sourceKind = 0;
            byte SplitKind = 0;
            string errorMsg = string.Empty;
            try
            {
                // An empty payload leaves RKind at 0. For type 0 that falls to the default branch,
                // which shows the generic lost-connection text.
                if (strPacket.Length > 0)
                    RKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);

                // Dialog callback for server-forced disconnects and login failures: confirming the
                // dialog returns the game to the login flow.
                Action DisconnectDo = () =>
                {
                    WL.GameManager.DisconnectToLogin();
                };

                // Callback used only for main-system kind 17, so confirming that dialog starts the
                // APK upgrade instead of returning to login.
                Action UpdateDo = () =>
                {
                    WL.GameManager.CallUpgradeAPK();
                };
                // Captures the local player once, before the switch. Fight kind 250 uses it to
                // stop the player's movement before fight info is applied.
                Cplayer Exitplayer = WL.InGamePlayer;
                CBasePlayer Exitplayeruit = null;
                // Set after RKind is read, so a message whose kind read throws does not refresh
                // the silence timer. Every other message, including unknown types, counts as
                // activity for the keep-alive and timeout checks.
                m_LastRevTime = Time.time;
                // The outer switch selects a subsystem by type byte and the inner switches select
                // by RKind. Types with no case, and kinds with no case, fall through silently.
                // Activity time and the GSAccept-to-Connected change still apply to them.
                switch (AType)
                {
                    #region 主系統 0
                    // Type 0 is the server's disconnect notice. RKind selects a reason text, the
                    // player is shown a blocking dialog, and the text is also stored for the
                    // lost-connection dialog that follows when the socket drops.
                    case 0:
                        errorMsg = string.Empty;
                        switch (RKind)
                        {
                            // Kinds 1 to 77, except 39, each map to a fixed reason string; 51 and
                            // 52 share the same text.
                            case 1:
                                errorMsg = "封包資料太多斷線";
                                break;
                            case 2:
                                errorMsg = "抽問答錯三次斷線";
                                break;
                            case 3:
                                errorMsg = "Login三次錯誤";
                                break;
                            case 4:
                                errorMsg = "被Server踢下線";
                                break;
                            case 5:
                                errorMsg = "發現違規的事件斷線1";
                                break;
                            case 6:
                                errorMsg = "發現違規的事件斷線2";
                                break;
                            case 7:
                                errorMsg = "查不到事件可做,斷線";
                                break;
                            case 8:
                                errorMsg = "無法預期的觸發,斷線";
                                break;
                            case 9:
                                errorMsg = "事件表檔版本不符";
                                break;
                            case 10:
                                errorMsg = "因查表錯誤斷線";
                                break;
                            case 11:
                                errorMsg = "走到障礙點斷線";
                                break;
                            case 12:
                                errorMsg = "按下地雷不合法";
                                break;
                            case 13:
                                errorMsg = "因連送協定斷線";
                                break;
                            case 14:
                                errorMsg = "因超距離的移動而斷線";
                                break;
                            case 15:
                                errorMsg = "刪除成功,請重新開始";
                                break;
                            case 16:
                                errorMsg = "因登入IP不合法而斷線";
                                break;
                            case 17:
                                errorMsg = "版本不符，請按下確定進行執行檔更新";
                                break;
                            case 18:
                                errorMsg = "修改資料斷線";
                                break;
                            case 19:
                                errorMsg = "重覆登入斷線";
                                break;
                            case 20:
                                errorMsg = "服務器異常斷線";
                                break;
                            case 21:
                                errorMsg = "Save檔案資訊異常斷線";
                                break;
                            case 22:
                                errorMsg = "封包格式不符斷線";
                                break;
                            case 23:
                                errorMsg = "改名斷線";
                                break;
                            case 24:
                                errorMsg = "密碼長度太短斷線";
                                break;
                            case 25:
                                errorMsg = "名字重複斷線(暫用)";
                                break;
                            case 26:
                                errorMsg = "事件違規的觸發斷線";
                                break;
                            case 27:
                                errorMsg = "登入錯誤斷線";
                                break;
                            case 28:
                                errorMsg = "防衛斷線";
                                break;
                            case 29:
                                errorMsg = "資料累積太多";
                                break;
                            case 30:
                                errorMsg = "鎖帳號斷線";
                                break;
                            case 31:
                                errorMsg = "登入ID尚未開放斷線";
                                break;
                            case 32:
                                errorMsg = "跨場景戰鬥";
                                break;
                            case 33:
                                errorMsg = "場景與標記不符斷線";
                                break;
                            case 34:
                                errorMsg = "跨服務器重複登入";
                                break;
                            case 35:
                                errorMsg = "連送登入協定";
                                break;
                            case 36:
                                errorMsg = "ID範圍不符";
                                break;
                            case 37:
                                errorMsg = "不同場景斷線";
                                break;
                            case 38:
                                errorMsg = "目的場景不符斷線";
                                break;
                            case 40:
                                errorMsg = "合成斷線";
                                break;
                            case 41:
                                errorMsg = "請於登入後儲值";
                                break;
                            case 42:
                                errorMsg = "戰鬥斷線";
                                break;
                            case 43:
                                errorMsg = "玩家戰鬥型態錯誤0";
                                break;
                            case 44:
                                errorMsg = "觸發事件與場景不合";
                                break;
                            case 45:
                                errorMsg = "帳號因違規被停權";
                                break;
                            case 46:
                                errorMsg = "北斗星君問答作弊";
                                break;
                            case 47:
                                errorMsg = "戰鬥未結束事件先結束";
                                break;
                            case 48:
                                errorMsg = "非法使用召喚特技";
                                break;
                            case 49:
                                errorMsg = "未滿18者於宵禁進入";
                                break;
                            case 50:
                                errorMsg = "登入比賽專屬Server";
                                break;
                            case 51:
                                errorMsg = "無法登入比賽專屬Server";
                                break;
                            case 52:
                                errorMsg = "無法登入比賽專屬Server";
                                break;
                            case 53:
                                errorMsg = "登入未開放的Server";
                                break;
                            case 54:
                                errorMsg = "離開鬥陣擂台";
                                break;
                            case 55:
                                errorMsg = "航海大地圖未使用交通工具";
                                break;
                            case 56:
                                errorMsg = "密碼長度太長";
                                break;
                            case 57:
                                errorMsg = "暗. 密碼相同斷線";
                                break;
                            case 58:
                                errorMsg = "於11月18日開放封測";
                                break;
                            case 59:
                                errorMsg = "被RelaySer踢下線";
                                break;
                            case 60:
                                errorMsg = "與Server連線中斷";
                                break;
                            case 61:
                                errorMsg = "Server忙碌中斷";
                                break;
                            case 62:
                                errorMsg = "密碼字元不合法";
                                break;
                            case 63:
                                errorMsg = "小遊戲不符合斷線";
                                break;
                            case 64:
                                errorMsg = "使用不合法程式";
                                break;
                            case 65:
                                errorMsg = "資料檔版本不符";
                                break;
                            case 66:
                                errorMsg = "IP zone不合法";
                                break;
                            case 67:
                                errorMsg = "使用外掛斷線";
                                break;
                            case 68:
                                errorMsg = "IP Role不合法";
                                break;
                            case 69:
                                errorMsg = "使用非戰鬥中協定,斷線";
                                break;
                            case 70:
                                errorMsg = "安全保護機制斷線";
                                break;
                            case 71:
                                errorMsg = "不合法的交通工具";
                                break;
                            case 72:
                                errorMsg = "物品資料錯亂斷線";
                                break;
                            case 73:
                                errorMsg = "系統清除副本場景";
                                break;
                            case 74:
                                errorMsg = "連結無界斷線";
                                break;
                            case 75:
                                errorMsg = "單一IP連線數已達上限";
                                break;
                            case 76:
                                errorMsg = "建立角色失敗";
                                break;
                            case 77:
                                errorMsg = "帳號輸入格式錯誤";
                                break;
                            // Catches kind 0, 39 and every value above 77, along with any other
                            // unlisted kind.
                            default:
                                errorMsg = "與Server連線中斷";
                                // Forcing 255 makes sure an unknown reason can never match the
                                // kind-17 upgrade check below, so the standard disconnect callback
                                // is used.
                                RKind = 255;
                                break;
                        }
                        //to disconnect

                        RGameStatus status = WL.GameManager.CurrGameStatus;
                        // The black mask is raised only outside the login screen; on the login
                        // screen the dialog appears without it.
                        if (status.SceneStatus != E_GameScene.LoginScreen)
                            BlackMask.RegisterAppear(this);
                        // Kind 17 is the only reason whose dialog runs UpdateDo (CallUpgradeAPK).
                        // Every other reason runs DisconnectDo.
                        if (RKind == 17)
                            WarningMsgForm.showMsg(UpdateDo, null, errorMsg);
                        else
                            WarningMsgForm.showMsg(DisconnectDo, null, errorMsg);
                        // Stored so UpdateConnectState can reuse the reason when it later sees the
                        // dead socket. For kind 17 it suppresses that second dialog, since the
                        // upgrade dialog is already showing.
                        StringShowMsg = errorMsg;
                        // Sends a one-character type-0 packet back through the two-argument
                        // overload, the same form the keep-alive uses.
                        WL.GameManager.FConnect.SedMessage(0, string.Empty);
                        break;
                    #endregion
                    #region 登入系統 1
                    // Type 1 carries login-stage replies. rndid is reset here because kinds 1, 8
                    // and 10 read an int into it.
                    case 1:
                        rndid = 0;
                        switch (RKind)
                        {
                            // Reads a 32-bit player id and tells the human manager that player has
                            // logged out.
                            case 1:
                                rndid = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref Catch_End);
                                WL.GameManager.HumManage.OtherPlayerLogOut(rndid);
                                break;
                            case 3:
                                WL.GameManager.UILogin.RevCreateRole(strPacket);
                                break;
                            // The account data is parsed only when HumManage exists, but the
                            // type-0 reply is sent in every case.
                            case 4:
                                if (WL.GameManager.HumManage != null)
                                    WL.GameManager.HumManage.RevPlayerIDAccount(strPacket, ref Catch_End);
                                WL.GameManager.FConnect.SedMessage(0, string.Empty);
                                break;
                            // Kinds 5, 6 and 7 follow one pattern: mask outside the login screen,
                            // a dialog that returns to login, the same text stored for the later
                            // lost-connection dialog, and the login screen's waiting indicator
                            // switched off if the login UI exists.
                            case 5:
                                RGameStatus status5 = WL.GameManager.CurrGameStatus;
                                if (status5.SceneStatus != E_GameScene.LoginScreen)
                                    BlackMask.RegisterAppear(this);
                                WarningMsgForm.showMsg(DisconnectDo, null, "無法連線中繼服務器,請稍後再試");
                                StringShowMsg = "無法連線中繼服務器,請稍後再試";
                                if (WL.GameManager.UILogin)
                                    WL.GameManager.UILogin.SetLoginNowLoading(false, "WaitingCharacterSelect");
                                break;
                            case 6:
                                RGameStatus status6 = WL.GameManager.CurrGameStatus;
                                if (status6.SceneStatus != E_GameScene.LoginScreen)
                                    BlackMask.RegisterAppear(this);
                                WarningMsgForm.showMsg(DisconnectDo, null, "帳號密碼不對");
                                StringShowMsg = "帳號密碼不對";
                                if (WL.GameManager.UILogin)
                                    WL.GameManager.UILogin.SetLoginNowLoading(false, "WaitingCharacterSelect");
                                break;
                            case 7:
                                RGameStatus status7 = WL.GameManager.CurrGameStatus;
                                if (status7.SceneStatus != E_GameScene.LoginScreen)
                                    BlackMask.RegisterAppear(this);
                                WarningMsgForm.showMsg(DisconnectDo, null, "目的服務器尚未連線,請稍後再試");
                                StringShowMsg = "目的服務器尚未連線,請稍後再試";
                                if (WL.GameManager.UILogin)
                                    WL.GameManager.UILogin.SetLoginNowLoading(false, "WaitingCharacterSelect");
                                break;
                            // Kinds 8 and 10 both read a lock duration as an int and report it as
                            // a whole number of days remaining.
                            case 8:
                                rndid = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref Catch_End);
                                // Integer division truncates, then 1 is added. For 90000: 90000/60
                                // = 1500, /60 = 25, /24 = 1, so the message shows 2 days. A value
                                // of 0 still shows 1 day.
                                errorMsg = "此角色被鎖" + '，' + "尚有" + ((rndid / 60 / 60 / 24) + 1) + "天";
                                RGameStatus status8 = WL.GameManager.CurrGameStatus;
                                if (status8.SceneStatus != E_GameScene.LoginScreen)
                                    BlackMask.RegisterAppear(this);
                                WarningMsgForm.showMsg(DisconnectDo, null, errorMsg);
                                StringShowMsg = errorMsg;
                                break;
                            case 9:
                                WL.GameManager.RevServerID(strPacket);
                                break;
                            case 10:
                                rndid = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref Catch_End);
                                errorMsg = "此帳號被鎖" + '，' + "尚有" + ((rndid / 60 / 60 / 24) + 1) + "天";
                                RGameStatus status10 = WL.GameManager.CurrGameStatus;
                                if (status10.SceneStatus != E_GameScene.LoginScreen)
                                    BlackMask.RegisterAppear(this);
                                WarningMsgForm.showMsg(DisconnectDo, null, errorMsg);
                                StringShowMsg = errorMsg;
                                break;
                            // Checks both GameManager and MissionGuide with Unity's implicit bool,
                            // so a destroyed object is treated like null.
                            case 11:
                                if (WL.GameManager && WL.GameManager.MissionGuide)
                                    WL.GameManager.MissionGuide.OnCompleteLoginInGame();
                                break;
                            case 12:
                                if (WL.GameManager.UILogin != null)
                                    WL.GameManager.UILogin.RevRequestAccPassResult(strPacket, ref Catch_End);
                                break;
                            case 13:
                                if (WL.GameManager.UILogin)
                                    WL.GameManager.UILogin.RevAccountNotExists();
                                break;
                            case 22:
                                if (WL.GameManager.UILogin != null)
                                    WL.GameManager.UILogin.SetBasicCountTime();
                                break;
                        }
                        break;
                    #endregion
                    #region 聊天資料 2
                    // Chat text is queued whole, kind character included, and IsGetChatPack flags
                    // it for whoever consumes ChatListBuff; nothing is parsed here.
                    case 2:
                        WL.GameManager.ChatListBuff.Add(strPacket);
                        WL.GameManager.IsGetChatPack = true;
                        break;
                    #endregion
                    // Types 3 and 4 are handled the same way: the manual login details are saved
                    // when the login UI exists, then the full payload goes to LogInGame.
                    case 3:
                        if (WL.GameManager.UILogin != null)
                            WL.GameManager.UILogin.SaveManualLoginInfo();
                        WL.GameManager.HumManage.LogInGame(strPacket);
                        break;
                    case 4:
                        if (WL.GameManager.UILogin != null)
                            WL.GameManager.UILogin.SaveManualLoginInfo();
                        WL.GameManager.HumManage.LogInGame(strPacket);
                        break;
                    #region 人物系統 5
                    // Type 5 carries character data. Kinds 0 to 3 pass the whole string without
                    // Catch_End, so those handlers see the kind character at index 0. Kinds 10,
                    // 13, 19, 20, 22 and 24 are accepted but do nothing.
                    case 5:
                        switch (RKind)
                        {
                            case 0:
                                WL.GameManager.HumManage.RevEquipAll(strPacket);
                                break;
                            case 1:
                                WL.GameManager.HumManage.RevEquip_OtherPlayer(strPacket);
                                break;
                            case 2:
                                WL.GameManager.HumManage.RevEquip_OtherPlayer(strPacket);
                                break;
                            case 3:
                                // After player info is applied, isSpringGround is cleared on the
                                // local player; kind 4 runs the player's CheckSpring instead.
                                WL.GameManager.HumManage.RevPlayerInfo(strPacket);
                                WL.InGamePlayer.isSpringGround = false;
                                break;
                            case 4:
                                WL.InGamePlayer.CheckSpring();
                                break;
                            case 5:
                                WL.GameManager.HumManage.RevBodyOff(strPacket, ref Catch_End);
                                break;
                            case 8:
                                WL.GameManager.HumManage.RevPlayersOnState(strPacket, ref Catch_End);
                                break;
                            case 10:
                                break;
                            case 11:
                                WL.GameManager.FightManage.RevCommonSkill(strPacket, ref Catch_End);
                                break;
                            case 12:
                                WL.GameManager.HumManage.RevBodyOffMaster(strPacket, ref Catch_End);
                                break;
                            case 13:
                                break;
                            case 14:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.UpdateExpDBUse(strPacket, ref Catch_End);
                                break;
                            case 15:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.RevLuckyGrassData(strPacket, ref Catch_End);
                                break;
                            case 16:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.UpdateSIUse(strPacket, ref Catch_End);
                                break;
                            case 17:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.RevExpPotionData(strPacket, ref Catch_End);
                                break;
                            case 18:
                                WL.GameManager.HumManage.UpLvDate(strPacket, ref Catch_End);
                                break;
                            case 19:
                                break;                          
                            case 20:
                                break;
                            case 21:
                                WL.InGamePlayer.RevHaveInnScene(strPacket, ref Catch_End);
                                break;
                            case 22:
                                break;
                            case 23:
                                WL.GameManager.HumManage.UpDateJob(strPacket, ref Catch_End);
                                break;
                            case 24:
                                break;
                            case 25:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.RevMsg(strPacket, ref Catch_End);
                                break;
                            // Kinds 26 and 27 read a player id and show the same team-up warning,
                            // but only when that id is the local player's.
                            case 26:
                                rndid = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref Catch_End);
                                if (WL.InGamePlayer != null && rndid == WL.InGamePlayer.ID)
                                    AC_shortMsgForm.showMsg("使用傳送功能進入遊樂場者無法組隊", 4);
                                break;
                            case 27:
                                rndid = (int)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eInt, ref Catch_End);
                                if (WL.InGamePlayer != null && rndid == WL.InGamePlayer.ID)
                                    AC_shortMsgForm.showMsg("使用傳送功能進入遊樂場者無法組隊", 4);
                                break;
                        }
                        break;
                    #endregion
                    #region 資料移動系統 6
                    // Type 6 handles only kind 1, the walk updates of other players; any other
                    // kind is ignored.
                    case 6:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.HumManage.RevOthetPlayersWalk(strPacket);
                                break;
                        }
                        break;
                    #endregion
                    #region 地圖資料 7
                    // Types 7 and 12 both pass the whole string to ChangeMap without reading
                    // anything further.
                    case 7:
                        WL.GameManager.HumManage.ChangeMap(strPacket);
                        break;
                    #endregion
                    #region NPC資料 8
                    // NPC data. Kind 1 passes the whole string, while kinds 2 and 3 continue from
                    // the cursor after the kind byte.
                    case 8:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.HumManage.RevSerRoleStateMsg(strPacket);
                                break;
                            case 2:
                                WL.GameManager.FNpcManage.RevSetFNpcAttr(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.HumManage.RevSetAttr(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 角色控制 9
                    // Type 9 kind 3 is a character-name check result. Sub-code 0 continues
                    // character creation; 1 and 2 show name errors; other codes do nothing.
                    case 9:
                        switch (RKind)
                        {
                            case 3:
                                sourceKind = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 0:
                                        WL.GameManager.UILogin.RevCreateRole2();
                                        break;
                                    case 1:
                                        AC_shortMsgForm.showMsg("名字重複使用，請重新取名！");
                                        break;
                                    case 2:
                                        AC_shortMsgForm.showMsg("名字不合法，請重新取名！");
                                        break;
                                }
                                break;
                        }
                        break;
                    #endregion
                    #region 角色戰鬥 11
                    // Type 11 is fight control. Every handled kind except 7, 8, 9 (ignored) and
                    // 250 passes straight to FightManage, continuing from the cursor.
                    case 11:
                        switch (RKind)
                        {
                            case 0:
                                WL.GameManager.FightManage.RevFightOver(strPacket, ref Catch_End);
                                break;
                            case 1:
                                WL.GameManager.FightManage.RevExitFight(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.FightManage.RevFailMsg(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.FightManage.RevInitialPKPlayers(strPacket, ref Catch_End);
                                break;
                            case 5:
                                WL.GameManager.FightManage.RevSupportRoleInfo(strPacket, ref Catch_End);
                                break;
                            case 6:
                                WL.GameManager.FightManage.RevSos(strPacket, ref Catch_End);
                                break;
                            case 7:
                                break;
                            case 8:
                                break;
                            case 9:
                                break;
                            case 10:
                                WL.GameManager.FightManage.RevFightFieldWarType(strPacket, ref Catch_End);
                                break;

                            case 11:
                                WL.GameManager.FightManage.RevTeamPkEscape(strPacket, ref Catch_End);
                                break;
                            case 12:
                                WL.GameManager.FightManage.RevFightResult(strPacket, ref Catch_End);
                                break;
                            case 13:
                                WL.GameManager.FightManage.RevFightNPCInfo(strPacket, ref Catch_End);
                                break;
                            // Before the fight starts, the local player's role stops moving, its
                            // mount is set to the stand pose, and an open PK form is hidden. Only
                            // then is the fight info parsed.
                            case 250:
                                if (Exitplayer != null && Exitplayer.Role != null)
                                {
                                    Exitplayer.Role.StopMove();
                                    if (Exitplayer.FHorse != null)
                                        Exitplayer.FHorse.Pose_Kind = E_Pose.Stand;
                                }

                                if (UI_PkForm.Instance != null)
                                    UI_PkForm.Instance.Disappear();

                                WL.GameManager.FightManage.RevFightInfo(strPacket, ref Catch_End);
                                break;
                            case 251:
                                WL.GameManager.FightManage.RevDPKEquip(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 非戰鬥角色位置 12
                    case 12:
                        WL.GameManager.HumManage.ChangeMap(strPacket);
                        break;
                    #endregion
                    #region 隊伍訊息 13
                    // Team messages pass RKind along with the cursor, so TeamManager does its own
                    // dispatch by kind.
                    case 13:
                        WL.GameManager.TeamManager.RevServerMsg(strPacket, RKind, ref Catch_End);
                        break;
                    #endregion
                    #region 好友資訊 14
                    // Friend system. Kinds 6, 10, 12 and 15 only show fixed notices; 1, 7, 14 and
                    // 16 are ignored; 13 goes to the black-name list manager rather than
                    // FriendManager.
                    case 14:
                        switch (RKind)
                        {
                            case 1:
                                break;
                            case 2:
                                WL.GameManager.FriendManager.NewFriendRequest(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.FriendManager.RevAddFriendResponse(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.FriendManager.GetFriendDeleted(strPacket, ref Catch_End);
                                break;
                            case 5:
                                WL.GameManager.FriendManager.RevAllFriend(strPacket, ref Catch_End);
                                break;
                            case 6:
                                AC_shortMsgForm.showMsg("好友信箱已滿!!", 2);
                                break;
                            case 7:
                                break;
                            case 8:
                                WL.GameManager.FriendManager.RevUpdateFriend(strPacket, ref Catch_End);
                                break;
                            case 9:
                                WL.GameManager.FriendManager.RevUpdateConnectStatus(strPacket, ref Catch_End);
                                break;
                            case 10:
                                AC_shortMsgForm.showMsg("寄出的信件已經滿了", 2f);
                                break;
                            case 11:
                                WL.GameManager.FriendManager.RevOneFriendInfo(strPacket, ref Catch_End);
                                break;
                            case 12:
                                AC_shortMsgForm.showMsg("對方好友已經滿了", 2);
                                break;
                            case 13:
                                WL.GameManager.BlackNameListManager.GetMessage(strPacket, ref Catch_End);
                                break;
                            case 14:
                                break;
                            case 15:
                                AC_shortMsgForm.showMsg("對方在小遊戲中，無法與您結交好友", 2);
                                break;
                            case 16:
                                break;
                        }
                        break;
                    #endregion
                    #region Fnpc資訊 15
                    // Follow-NPC and vehicle messages. Kinds 10 to 15 and 18 go to the static
                    // CTrafficManage; the rest go to FNpcManage. Kind 23 is a fixed notice and 24
                    // is ignored.
                    case 15:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.FNpcManage.RevAddFollowNpc(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.FNpcManage.RevDelFollowNpc(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.FNpcManage.RevLoginInitGoFightFNpc(strPacket, ref Catch_End);
                                break;
                            case 7:
                                WL.GameManager.FNpcManage.RevIntoSceneFNpc(strPacket, ref Catch_End);
                                break;
                            case 8:
                                WL.GameManager.FNpcManage.RevInitFNpc(strPacket, ref Catch_End);
                                break;
                            case 9:
                                WL.GameManager.FNpcManage.RevChangeName(strPacket, ref Catch_End);
                                break;
                            case 10:
                                CTrafficManage.RevUseTraffic(strPacket, ref Catch_End);
                                break;
                            case 11:
                                CTrafficManage.RevUnuseTraffic(strPacket, ref Catch_End);
                                break;
                            case 12:
                                CTrafficManage.RevThrowTraffic(strPacket, ref Catch_End);
                                break;
                            case 13:
                                CTrafficManage.RevRecycleTraffic(strPacket, ref Catch_End);
                                break;
                            case 14:
                                CTrafficManage.RevTrafficDurable(strPacket, ref Catch_End);
                                break;
                            case 15:
                                CTrafficManage.RevTrafficBroken(strPacket, ref Catch_End);
                                break;
                            case 16:
                                WL.GameManager.FNpcManage.RevRidePet(strPacket, ref Catch_End);
                                break;
                            case 17:
                                WL.GameManager.FNpcManage.RevNotRidePet(strPacket, ref Catch_End);
                                break;
                            case 18:
                                CTrafficManage.RevTrafficThrowToUse(strPacket, ref Catch_End);
                                break;
                            case 23:
                                AC_shortMsgForm.showMsg("燃料不足以傳送", 2);
                                break;
                            case 24:
                                break;
                            case 25:
                                WL.GameManager.FNpcManage.RevChangeNpcId(strPacket, ref Catch_End);
                                break;
                        }

                        break;
                    #endregion
                    #region 事件線 16
                    // Types 16 and 19 continue from the cursor. In type 19, kinds 1 and 4 both
                    // call RevSetGoFightFNpc, while kind 2 acts on the local player with no
                    // further reads.
                    case 16:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.EventManage.RevLightGuessQuestion(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.EventManage.RevLightGuessAns(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 事件線 19
                    case 19:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.FNpcManage.RevSetGoFightFNpc(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.InGamePlayer.DisGoFightNpc();
                                break;
                            case 4:
                                WL.GameManager.FNpcManage.RevSetGoFightFNpc(strPacket, ref Catch_End);
                                break;
                            case 7:
                                WL.GameManager.FNpcManage.RevCancelGoFightNpc(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region  事件線 20
                    // Type 20 is event flow. Kinds 1 to 6 share one result handler and kinds 10 to
                    // 17 (except 12) share the process handler. Kinds 9 and 12 set the event flags
                    // directly.
                    case 20:
                        switch (RKind)
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                                WL.GameManager.EventManage.RevNormalEventResult(strPacket);
                                break;
                            case 7:
                                WL.GameManager.EventManage.RevEveChangeScene();
                                break;
                            case 8:
                                WL.GameManager.EventManage.RevSerEndEvent();
                                break;
                            case 9:
                                WL.GameManager.EventManage.C_SSessioning = false;
                                break;
                            case 10:
                            case 11:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                            case 17:
                                WL.GameManager.EventManage.RevSerControlEveProcess();
                                break;
                            // Marks an event as running and sets C_SSessioning; kind 9 clears that
                            // session flag and sub-code 2 of kind 58 clears it as well.
                            case 12:
                                WL.GameManager.EventManage.DoingEvent = true;
                                WL.GameManager.EventManage.C_SSessioning = true;
                                break;
                            case 20:
                                WL.GameManager.EventManage.RevShowActiveTipMsg();
                                break;
                            case 21:
                                AC_shortMsgForm.showMsg("每週日晚間7:00至9:00進行團P擂台賽哦!", 2);
                                break;
                            // Kinds 22 and 23 play the same sound effect, then read one byte and
                            // show it as the number of points gained.
                            case 22:
                                WL.PlaySEB("wav0152");
                                byte addStatPoint = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                AC_shortMsgForm.showMsg("獲得能力點數" + addStatPoint + "點", 2f);
                                break;
                            case 23:
                                WL.PlaySEB("wav0152");
                                byte addAbilityPoint = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                AC_shortMsgForm.showMsg("獲得特技點數" + addAbilityPoint + "點", 2f);
                                break;
                            case 24:
                                AC_shortMsgForm.showMsg("這隻巴豆妖已經尋獲了", 2);
                                break;
                            case 25:
                                AC_shortMsgForm.showMsg("每週五晚間8:00至10:00進行尋找惡魔巴豆妖的活動", 2);
                                break;
                            case 27:
                                AC_shortMsgForm.showMsg("你已經得名了,不要再捉我了!", 2);
                                break;
                            case 30:
                                AC_shortMsgForm.showMsg("12月24日至27日聖誕節活動期間才能進入", 2);
                                break;
                            case 32:
                                AC_shortMsgForm.showMsg("此擂臺賽開放期間才能進行撮合比武哦!", 2);
                                break;
                            case 35:
                                AC_shortMsgForm.showMsg("2月5日19點至7日19點元宵節活動期間才能進入", 2);
                                break;
                            case 37:
                                AC_shortMsgForm.showMsg("2月13日19點至14日24點進行情人節送花活動", 2);
                                break;
                            case 39:
                                AC_shortMsgForm.showMsg("比賽還沒開始喔!", 2f);
                                break;
                            case 43:
                                AC_shortMsgForm.showMsg("Hinet大賽報名已於7/17結束了,感謝你的支持", 2);
                                break;
                            case 45:
                                AC_shortMsgForm.showMsg("畢業闖關任務的報名時間為: \n12月4日0:00至12月5日22:00", 2);
                                break;
                            case 46:
                                WL.GameManager.EventManage.RevSetExceptKind(strPacket, ref Catch_End);
                                break;
                            // Reads a reason byte. Codes 1 to 4 get specific vehicle notices, and
                            // any other value gets the general no-suitable-vehicle text.
                            case 47:
                                byte reasonKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (reasonKind)
                                {
                                    case 1:
                                        AC_shortMsgForm.showMsg("沒有海上或空中交通工具", 2);
                                        break;
                                    case 2:
                                        AC_shortMsgForm.showMsg("沒有水中交通工具", 2);
                                        break;
                                    case 3:
                                        AC_shortMsgForm.showMsg("沒有太空交通工具", 2);
                                        break;
                                    case 4:
                                        AC_shortMsgForm.showMsg("變身不能搭乘交通工具", 2);
                                        break;
                                    default:
                                        AC_shortMsgForm.showMsg("沒有適當的交通工具", 2);
                                        break;
                                }
                                break;
                            case 48:
                                if (WL.GameManager.MovieDataMgr != null)
                                    WL.GameManager.MovieDataMgr.ResetMovieState();
                                break;
                            case 49:
                                AC_shortMsgForm.showMsg("畢業闖關任務的活動時間為: \n12月4日19:00至12月4日22:00\n12月5日19:00至12月5日22:00", 5);
                                break;
                            case 50:
                                AC_shortMsgForm.showMsg("您或隊員尚未報名", 3);
                                break;
                            case 51:
                                AC_shortMsgForm.showMsg("您或隊員身上空間不夠領取獎品, 無法完成報名", 3);
                                break;
                            case 52:
                                AC_shortMsgForm.showMsg("您或隊員身上空間不夠領取獎品", 3);
                                break;
                            case 53:
                                AC_shortMsgForm.showMsg(DataMgrs.TalkData.GetTalkMemo(31519), 5);
                                break;
                            case 54:
                                break;
                            case 55:
                                CActivityManage.RevTowerActiveMsg(strPacket, ref Catch_End);
                                break;
                            // Reads a byte sub-code. Only 2 (clears the event session flag) and 4
                            // (shows a notice) have an effect; 1, 3, 5, 6 and unlisted codes do
                            // nothing.
                            case 58:
                                byte count = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (count)
                                {
                                    case 1:
                                        break;
                                    case 2:
                                        WL.GameManager.EventManage.C_SSessioning = false;
                                        break;
                                    case 3:
                                        break;
                                    case 4:
                                        AC_shortMsgForm.showMsg("本功能目前不開放", 2);
                                        break;
                                    case 5:
                                        break;
                                    case 6:
                                        break;
                                }
                                break;
                        }
                        break;
                    #endregion
                    #region 劇情事件 22
                    // Scene-NPC script messages go to static handlers on Game.Logic.NowScene, all
                    // continuing from the cursor. Kinds 3 and 10 call the same hide-time handler.
                    case 22:
                        switch (RKind)
                        {
                            case 1:
                                Game.Logic.NowScene.RevMapNpcChangeStep(strPacket, ref Catch_End);
                                break;
                            case 2:
                                Game.Logic.NowScene.RevMapNpcMove(strPacket, ref Catch_End);
                                break;
                            case 3:
                                Game.Logic.NowScene.RevMapNpcHideTime(strPacket, ref Catch_End);
                                break;
                            case 4:
                                Game.Logic.NowScene.RevInitMNpcStatus(strPacket, ref Catch_End);
                                break;
                            case 5:
                                Game.Logic.NowScene.RevMapNpcTransPos(strPacket, ref Catch_End);
                                break;
                            case 6:
                                Game.Logic.NowScene.RevMapNpcShow(strPacket, ref Catch_End);
                                break;
                            case 7:
                                Game.Logic.NowScene.RevMapNpcEmotion(strPacket, ref Catch_End);
                                break;
                            case 8:
                                Game.Logic.NowScene.RevMapNpcPose(strPacket, ref Catch_End);
                                break;
                            case 9:
                                Game.Logic.NowScene.RevMapNpcPoseStep(strPacket, ref Catch_End);
                                break;
                            case 10:
                                Game.Logic.NowScene.RevMapNpcHideTime(strPacket, ref Catch_End);
                                break;
                            case 11:
                                Game.Logic.NowScene.RevMapNpcVisibleTime(strPacket, ref Catch_End);
                                break;
                            case 12:
                                Game.Logic.NowScene.RevChangeSignIcon(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 物品系統 23
                    // Type 23 covers items, equipment and several home features. Handlers called
                    // with only strPacket get the kind character at index 0; those called with
                    // Catch_End continue after it. Kinds 29 and 106 are ignored and kind 15 only
                    // plays a sound.
                    case 23:
                        switch (RKind)
                        {
                            case 2:
                                WL.GameManager.GoodManager.RevDelGdThing(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.GoodManager.RevThrowThingToScene(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.GoodManager.RevInitSceneThing(strPacket, ref Catch_End);
                                break;
                            // GoodManager handles items on the ground (kinds 2 to 4) and
                            // ThingManage handles the player's own items, which is why the manager
                            // changes from kind 5 onward.
                            case 5:
                                WL.GameManager.ThingManage.RevPlayerThing(strPacket);
                                break;
                            case 6:
                                WL.GameManager.ThingManage.RevGetItem(strPacket, ref Catch_End);
                                break;
                            case 7:
                                WL.GameManager.ThingManage.RevDelItem(strPacket, ref Catch_End);
                                break;
                            case 8:
                                WL.GameManager.ThingManage.RevAddItemIdx(strPacket);
                                break;
                            case 9:
                                WL.GameManager.ThingManage.RevDelItemIdx(strPacket);
                                break;
                            case 10:
                                WL.GameManager.ThingManage.RevMoveItem(strPacket);
                                break;
                            case 11:
                                WL.GameManager.EquipManage.RevFitEquip(strPacket);
                                break;
                            case 13:
                                UI_ComPoundForm.Instance.RevMixMsg(strPacket);
                                break;
                            case 15:
                                WL.PlaySEB("wav0152");
                                break;
                            case 16:
                                WL.GameManager.EquipManage.RevEquipToItem(strPacket);
                                break;
                            case 17:
                                WL.GameManager.ThingManage.RevItemIdxToEquip(strPacket);
                                break;
                            case 22:
                                WL.GameManager.EquipManage.RevEquipToItemFNpc(strPacket);
                                break;
                            case 23:
                                WL.GameManager.ThingManage.RevItemIdxToEquipFNpc(strPacket);
                                break;

                            // Reads the ten fields in order: byte, ushort, byte, byte, byte,
                            // ushort, double, byte, byte, ushort. C# evaluates arguments left to
                            // right, so each PacketReadOne call continues from where the previous
                            // one stopped.
                            case 24:
                                WL.InGamePlayer.ItemIdxToEquipFNpc(
                                    CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<ushort>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<ushort>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<double>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End),
                                    CBaseConnect.PacketReadOne<ushort>(strPacket, ref Catch_End)
                                    );

                                break;
                            case 25:
                                AC_shortMsgForm.showMsg("該物品暫時無法撿取", 2);
                                break;
                            case 27:
                                WL.GameManager.ThingManage.RevDamageInfo(strPacket);
                                break;
                            case 29:
                                break;
                            case 35:
                                WL.GameManager.ThingManage.RevDamageEquip(strPacket);
                                break;
                            case 57:
                                WL.GameManager.HumManage.RevCashGiftMsg(strPacket, ref Catch_End);
                                break;
                            case 68:
                                WL.GameManager.ThingManage.RevGetItem(strPacket, ref Catch_End);
                                break;
                            case 69:
                                WL.GameManager.HumManage.RevFightNpcEquip(strPacket);
                                break;
                            case 70:
                                WL.GameManager.HumManage.RevFightNpcUnfit(strPacket);
                                break;
                            case 71:
                                AC_shortMsgForm.showMsg("轉蛋機沒蛋可以轉了", 2);
                                break;
                            case 73:
                                CUtensilManage.Instance.RevDoBathinHome(strPacket, ref Catch_End);
                                break;
                            case 74:
                                CUtensilManage.Instance.RevUnDoBathinHome(strPacket, ref Catch_End);
                                break;
                            case 75:
                                CUtensilManage.Instance.RevSitInHome(strPacket, ref Catch_End);
                                break;
                            case 77:
                                UI_ComPoundForm.Instance.RevMagciSparInlay(strPacket, ref Catch_End);
                                break;
                            case 105:
                                SewingKitForm.RevResult(strPacket, ref Catch_End);
                                break;
                            case 106:
                                break;
                            case 115:
                                CTrafficManage.RevUseTrafficToMe(strPacket, ref Catch_End);
                                break;
                            case 116:
                                WL.GameManager.FNpcManage.RevRidePetToMe(strPacket, ref Catch_End);
                                break;
                            case 119:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.RevAttrAddPlusResult(strPacket, ref Catch_End);
                                break;
                            // Sub-code 1 reads one more byte, the number of slots needed, and puts
                            // it in the notice; sub-code 2 has no extra field.
                            case 120:
                                sourceKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 1:
                                        AC_shortMsgForm.showMsg("身上物品欄不足" + CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End) + "格", 2f);
                                        break;
                                    case 2:
                                        AC_shortMsgForm.showMsg("傢俱提領區空間不足,無法使用", 2);
                                        break;
                                }
                                break;
                            // Fishing stopped for the player with this id. If the player is found,
                            // the end notice appears only when they were fishing, then their
                            // fishing fields and rod are reset whether or not they were.
                            case 122:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                Exitplayeruit = WL.GameManager.HumManage.FindPlayer(rndid);
                                if (Exitplayeruit != null)
                                {
                                    if (Exitplayeruit.isDoFishing && rndid == Exitplayeruit.ID)
                                        AC_shortMsgForm.showMsg("結束釣魚", 2);
                                    Exitplayeruit.isDoFishing = false;
                                    Exitplayeruit.FishIdx = 0;
                                    Exitplayeruit.FishKind = 0;
                                    if (Exitplayeruit.Role != null)
                                        Exitplayeruit.Role.SetFishingRodActive(Exitplayeruit, false);
                                }
                                break;
                            // Fishing started. The player must have a Role. FishKind is read only
                            // in this branch, so the cursor does not move past it when the player
                            // is unknown.
                            case 123:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                Exitplayeruit = WL.GameManager.HumManage.FindPlayer(rndid);
                                if (Exitplayeruit != null && Exitplayeruit.Role != null)
                                {
                                    if (!Exitplayeruit.isDoFishing && rndid == Exitplayeruit.ID)
                                        AC_shortMsgForm.showMsg("開始釣魚", 2);
                                    Exitplayeruit.isDoFishing = true;
                                    Exitplayeruit.FishKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                    // For any TrafficID other than 48017, the character is made to
                                    // sit and the fishing rod is shown; with that id, only the
                                    // fishing fields change.
                                    if(Exitplayeruit.TrafficID != 48017)
                                    {
                                        Exitplayeruit.Role.SetPose(E_Pose.Sit);
                                        if (Exitplayeruit.Role != null)
                                            Exitplayeruit.Role.SetFishingRodActive(Exitplayeruit, true);
                                    }
                                }
                                break;
                            case 136:
                                WL.InGamePlayer.RevSpaceFlag(strPacket, ref Catch_End);
                                break;
                            // Kinds 137 and 138 carry a list of player ids filling the rest of the
                            // packet. 138 sets isAutoGather on other players and 137 clears it.
                            // Only 137 changes the local player, clearing its auto-gather flag and
                            // index; 138 leaves the local player as it is.
                            case 137:
                            case 138:
                                try
                                {
                                    // Reads 32-bit ids until the cursor reaches the end of the
                                    // string. A read that fails is caught by the inner handler
                                    // below, which ends the loop and keeps the ids already
                                    // applied.
                                    while (Catch_End < strPacket.Length)
                                    {
                                        int iid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                        // Ids of 0 or below are skipped, and nothing is applied
                                        // while there is no local player.
                                        if (iid > 0 && WL.InGamePlayer != null)
                                        {                                        
                                            if (WL.InGamePlayer.ID != iid)
                                            {
                                                // Ids that are not in OtherPlayers are ignored, so
                                                // the indexer below never sees a missing key.
                                                if (WL.GameManager.HumManage.OtherPlayers.ContainsKey(iid))
                                                    WL.GameManager.HumManage.OtherPlayers[iid].isAutoGather = RKind == 138 ? true : false;
                                            }
                                            else
                                            {
                                                if (RKind == 137)
                                                {
                                                    WL.InGamePlayer.isAutoGather = false;
                                                    WL.InGamePlayer.AutoGatherIdx = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // This inner catch logs the error and stops only the id list,
                                    // so the outer handler is never reached for this case.
                                    WL.DebugLog.AddErrLog(this, e);
                                }
                                break;
                            // Kind 140 has a second sub-code byte. Sub-codes 1 and 2 forward to
                            // ThingManage when it exists, and 3 reads the server time.
                            case 140:
                                SplitKind = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref Catch_End);
                                switch (SplitKind)
                                {
                                    case 1:
                                        if (WL.GameManager.ThingManage != null)
                                            WL.GameManager.ThingManage.RevSomeThingDamage(strPacket, ref Catch_End);
                                        break;
                                    case 2:
                                        if (WL.GameManager.ThingManage != null)
                                            WL.GameManager.ThingManage.RevDamageSomeThing(strPacket, ref Catch_End);
                                        break;
                                    case 3:
                                        try
                                        {
                                            // The server time is read as a float. If that read
                                            // throws, ServerTime is set from DateTime.Now.Ticks
                                            // instead.
                                            WL.GameManager.ServerTime = (float)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eFloat, ref Catch_End);
                                        }
                                        catch
                                        {
                                            WL.GameManager.ServerTime = DateTime.Now.Ticks;
                                        }
                                        break;
                                }
                                break;
                            case 143:
                                WL.GameManager.DismantleManager.RevDismantle(strPacket);
                                break;
                            case 150:
                                AC_shortMsgForm.showMsg("拆卸失敗", 1);
                                break;
                            case 158:
                                UI_ChangeHouseForm.RevCantMsg(strPacket, ref Catch_End);
                                break;
                            case 159:
                                UI_ChangeHouseForm.RevUseClay(strPacket, ref Catch_End);
                                break;
                            case 207:
                                WL.GameManager.ChangeBodyManager.RevServerMsg(strPacket, ref Catch_End);
                                break;
                            case 208:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.RevUseMagicBottle(strPacket, ref Catch_End);
                                break;
                            case 212:
                                if (WL.GameManager.ThingManage != null)
                                    WL.GameManager.ThingManage.ThrowSpecItemCheck(strPacket, ref Catch_End);
                                break;
                            case 213:
                                if(WL.GameManager.PotentialEnergyManager != null)
                                    WL.GameManager.PotentialEnergyManager.RevPacketFromGS(strPacket,ref Catch_End);
                                break;
                            case 214:
                                if (WL.GameManager.ConfuseStoneManager != null)
                                    WL.GameManager.ConfuseStoneManager.RevPacketFromGS(strPacket, ref Catch_End);
                                break;

                        }
                        break;
                    #endregion
                    #region 任務系統 24
                    // Mission updates read a ushort mission key, and for kinds 1, 2 and 5 a step
                    // byte, then call the local player; kind 3 only shows a notice.
                    case 24:
                        ushort missionKey = 0;
                        byte missionStep = 0;
                        switch (RKind)
                        {
                            case 1:
                                missionKey = CBaseConnect.PacketReadOne<ushort>(strPacket, ref Catch_End);
                                missionStep = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                WL.InGamePlayer.AddMission(missionKey, missionStep);
                                break;
                            case 2:
                                missionKey = CBaseConnect.PacketReadOne<ushort>(strPacket, ref Catch_End);
                                missionStep = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                WL.InGamePlayer.DelMission(missionKey, missionStep);
                                break;
                            case 3:
                                AC_shortMsgForm.showMsg("任務容量已滿..", 2);
                                break;
                            case 4:
                                missionKey = CBaseConnect.PacketReadOne<ushort>(strPacket, ref Catch_End);
                                WL.InGamePlayer.FreeMission(missionKey);
                                break;
                            case 5:
                                missionKey = CBaseConnect.PacketReadOne<ushort>(strPacket, ref Catch_End);
                                missionStep = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                WL.InGamePlayer.SetBitMission(missionKey, missionStep);
                                break;
                            case 6:
                                WL.InGamePlayer.RevInitMission(strPacket);
                                break;
                            case 7:
                                WL.InGamePlayer.RevInitBitMission(strPacket);
                                break;
                        }
                        break;
                    #endregion
                    #region 金幣系統 26
                    // Gold updates. Each amount-bearing kind reads a 32-bit int; most check for a
                    // local player before applying it.
                    case 26:
                        rndid = 0;
                        switch (RKind)
                        {
                            // The gain notice and sound appear only when AddGold returns true;
                            // kind 2 shows its notice only when DelGold returns true.
                            case 1:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null && WL.InGamePlayer.AddGold(rndid))
                                {
                                    AC_shortMsgForm.showMsg("獲得 " + rndid + "金", 2);
                                    WL.PlaySEB("wav0152");
                                }
                                break;
                            case 2:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null && WL.InGamePlayer.DelGold(rndid))
                                    AC_shortMsgForm.showMsg("減少 " + rndid + "金", 2);
                                break;
                            case 3:
                                AC_shortMsgForm.showMsg("身上金錢已達上限..", 2);
                                break;
                            // Kind 4 sets the gold to the sent value instead of adding to it.
                            case 4:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.Gold = rndid;
                                break;
                            case 5:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.AddSaleGold(rndid);
                                break;
                            case 6:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.DelSaleGold(rndid);
                                break;
                            case 7:
                                sourceKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 1:
                                        AC_shortMsgForm.showMsg("擺攤交易失敗", 2);
                                        break;
                                }
                                break;
                            // The ATM deposit is capped at 400000000. For example, 399999000 +
                            // 5000 results in 400000000.
                            case 8:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.ATMGold = Mathf.Min(WL.InGamePlayer.ATMGold + rndid, 400000000);
                                break;
                            // The ATM withdrawal is floored at 0. For example, 100 - 250 results
                            // in 0.
                            case 9:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.ATMGold = Mathf.Max(WL.InGamePlayer.ATMGold - rndid, 0);
                                break;
                            // Kind 10 sets the ATM balance to the sent value directly.
                            case 10:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                WL.InGamePlayer.ATMGold = rndid;
                                break;
                            case 11:
                                AC_shortMsgForm.showMsg("對方已超過ATM的存款額度", 2);
                                break;
                        }
                        break;
                    #endregion
                    #region 店家系統 27
                    // Shop replies. errorMsg is cleared first so the checks below show a message
                    // only for a recognised sub-code.
                    case 27:
                        sourceKind = 0;
                        errorMsg = string.Empty;
                        switch (RKind)
                        {
                            case 1:
                                sourceKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 1:
                                        errorMsg = "抱歉，你的金錢不夠喔！";
                                        break;
                                    case 2:
                                        errorMsg = "抱歉，你的物品欄已經滿了！";
                                        break;
                                    case 3:
                                        errorMsg = "抱歉，你買的數量物品欄放不下喔！";
                                        break;
                                    case 4:
                                        errorMsg = "抱歉，交易失敗";
                                        break;
                                }
                                // Sub-codes outside 1 to 4 leave errorMsg empty, so no notice
                                // appears. The sell branch below works the same way.
                                if (!string.IsNullOrEmpty(errorMsg))
                                    AC_shortMsgForm.showMsg(errorMsg, 2);
                                break;
                            case 2:
                                sourceKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 1:
                                        errorMsg = "抱歉，你的金錢已經滿了！";
                                        break;
                                    case 2:
                                        errorMsg = "抱歉，你的物品欄沒這物品喔！";
                                        break;
                                    case 3:
                                        errorMsg = "抱歉，你所賣的物品沒有這麼多喔！";
                                        break;
                                    case 4:
                                        errorMsg = "抱歉，交易失敗";
                                        break;
                                }
                                if (!string.IsNullOrEmpty(errorMsg))
                                    AC_shortMsgForm.showMsg(errorMsg, 2);
                                break;
                            case 3:
                                SaleToNpcForm.Appear(E_NpcStoreKind.Thing);
                                break;
                            case 4:
                                SaleToNpcForm.Appear(E_NpcStoreKind.Equip);
                                break;
                            case 5:
                                break;
                            case 6:
                                WL.GameManager.ThingManage.RevSellItemMsg(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 錢莊系統 29
                    // Bank gold changes are applied only when there is a local player; kinds 5 and
                    // 6 open bank forms.
                    case 29:
                        switch (RKind)
                        {
                            case 1:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.AddBankGold(rndid);
                                break;
                            case 2:
                                rndid = CBaseConnect.PacketReadOne<int>(strPacket, ref Catch_End);
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.DelBankGold(rndid);
                                break;
                            case 3:
                                AC_shortMsgForm.showMsg("錢莊容量不足..", 2);
                                break;
                            case 4:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.RevInitBankGold(strPacket, ref Catch_End);
                                break;
                            case 5:
                                MoneyBankForm.Appear();
                                break;
                            // The portable-warehouse index is set to 0 before the bank form opens.
                            case 6:
                                UI_ItemForm.mbyPortableWarehouseIdx = 0;
                                UI_BankForm.Appear();
                                break;
                        }
                        break;
                    #endregion
                    #region 錢莊配件系統 30
                    case 30:
                        switch (RKind)
                        {
                            case 1:
                                CBankThingManage.RevInitThing(strPacket, ref Catch_End);
                                break;
                            case 2:
                                CBankThingManage.RevGetItem(strPacket, ref Catch_End);
                                break;
                            case 3:
                                CBankThingManage.RevDelItem(strPacket, ref Catch_End);
                                break;
                            case 4:
                                CBankThingManage.RevGetItemIdx(strPacket, ref Catch_End);
                                break;
                            case 5:
                                CBankThingManage.RevDelItemIdx(strPacket, ref Catch_End);
                                break;
                            case 6:
                                CBankThingManage.RevBankFormStopDrawAnimated();
                                break;
                            case 7:
                                CBankThingManage.RevBankFormStopSaveAnimated();
                                break;
                            case 8:
                                CBankThingManage.ClearAllThing();
                                break;
                            case 10:
                                CBankThingManage.RevMoveItem(strPacket, ref Catch_End);
                                break;
                            case 11:
                                CBankThingManage.RevReleaseBankGridResult(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 住宿系統 31
                    // Inn system. Kind 1 reads a result byte, and 0 or 2 allows the client to ask
                    // the server for events again.
                    case 31:
                        switch (RKind)
                        {
                            case 1:
                                sourceKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 0:
                                    case 2:
                                        WL.GameManager.EventManage.IsCanAskServerEvent = true;
                                        break;
                                }
                                break;
                            case 2:
                                WL.GameManager.EventManage.RevPlayerRestINN(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.INNManager.SaveINNFNpc(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.INNManager.DelINNFNpc(strPacket, ref Catch_End);
                                break;
                            case 5:
                                WL.GameManager.INNManager.SavePlayerFNpc(strPacket, ref Catch_End);
                                break;
                            case 6:
                                WL.GameManager.INNManager.RevInitINNFNpc(strPacket, ref Catch_End);
                                break;
                            case 7:
                                INNForm.Appear();
                                break;
                            // Starting rest at the inn sets IsLiving, sets the sleep state to
                            // Black and plays the sleep effect, in that order.
                            case 10:
                                WL.GameManager.EventManage.IsLiving = true;
                                WL.GameManager.EventManage.ESleepState = E_SleepState.Black;
                                WL.GameManager.EffectManager.PlaySleepEffect();
                                break;
                            case 11:
                                WL.GameManager.INNManager.SavePlayerNpcWithBackUPInnFNpc(strPacket, ref Catch_End);
                                break;  
                            case 12:
                                INNForm.OnShowStateChange();
                                if (UI_GroupForm.Instance != null)
                                    UI_GroupForm.Instance.OnShowStateChange();
                                break;
                        }
                        break;
                    #endregion
                    #region 情緒系統 32
                    case 32:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.EmotiomActionManager.RevEmotion(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.HumManage.RevPose(strPacket);
                                break;
                        }
                        break;
                    #endregion
                    #region 參戰戰鬥系統 33
                    // Join-fight refusals: sub-codes 1 to 10 each show a reason notice. Kind 2
                    // passes the server flags to the system flag manager when it exists.
                    case 33:
                        switch (RKind)
                        {
                            case 1:
                                sourceKind = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 1:
                                        AC_shortMsgForm.showMsg("對方未開 PK 開關", 2);
                                        break;
                                    case 2:
                                        AC_shortMsgForm.showMsg("對方未開參戰開關", 2);
                                        break;
                                    case 3:
                                        AC_shortMsgForm.showMsg("北斗星君問答中無法觀戰", 2);
                                        break;
                                    case 4:
                                        AC_shortMsgForm.showMsg("特殊戰鬥不能參戰", 2);
                                        break;
                                    case 5:
                                        AC_shortMsgForm.showMsg("城門戰,不同盟不能參戰", 2);
                                        break;
                                    case 6:
                                        AC_shortMsgForm.showMsg("城門戰,不同團不能參戰", 2);
                                        break;
                                    case 7:
                                        AC_shortMsgForm.showMsg("該玩家目前在住宿中", 2);
                                        break;
                                    case 8:
                                        AC_shortMsgForm.showMsg("對方忙碌中", 2);
                                        break;
                                    case 9:
                                        AC_shortMsgForm.showMsg("此戰鬥禁止參戰", 2);
                                        break;
                                    case 10:
                                        AC_shortMsgForm.showMsg("對方未開組隊開關", 2);
                                        break;
                                }
                                break;
                            case 2:
                                if (Systems.Instance != null)
                                    Systems.Instance.RevServerFlag(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 輔助登入功能 35
                    // Character deletion results: sub-code 1 passes the rest of the packet to the
                    // login UI, and 2 to 4 show error notices.
                    case 35:
                        switch (RKind)
                        {
                            case 2:
                                sourceKind = (byte)CBaseConnect.PacketReadOne(strPacket, E_PacketReadType.eByte, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 1:
                                        WL.GameManager.UILogin.RevDeleteRole(strPacket, ref Catch_End);
                                        break;
                                    case 2:
                                        AC_shortMsgForm.showMsg("刪除角色密碼輸入錯誤", 2);
                                        break;
                                    case 3:
                                        AC_shortMsgForm.showMsg("刪除角色暗碼輸入錯誤", 2);
                                        break;
                                    case 4:
                                        AC_shortMsgForm.showMsg("角色刪除失敗", 2);
                                        break;
                                }
                                break;
                            case 3:
                                WL.GameManager.ShoppingManager.RecvCardAddPointResult(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.ShoppingManager.RevSavePoint(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 組織系統 39
                    // Organization messages. Most kinds go to OrganManager from the cursor. Kinds
                    // 5, 21 to 23, 26 to 28, 30 to 34 and 50 to 59 are ignored.
                    case 39:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.OrganManager.RevCreateMsg(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.OrganManager.Receive(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.OrganManager.RevInviteOrgan(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.OrganManager.RevInviteMsg(strPacket, ref Catch_End);
                                break;
                            case 5:
                                break;
                            case 6:
                                WL.GameManager.OrganManager.RevDelMember(strPacket, ref Catch_End);
                                break;
                            case 7:
                                WL.GameManager.OrganManager.RevDelMemberMsg(strPacket, ref Catch_End);
                                break;
                            case 8:
                                WL.GameManager.OrganManager.RevAddMember(strPacket, ref Catch_End);
                                break;
                            case 9:
                                WL.GameManager.OrganManager.RevSceneAllTitle(strPacket, ref Catch_End);
                                break;
                            case 10:
                                WL.GameManager.OrganManager.RevDisMissArmy(strPacket, ref Catch_End);
                                break;
                            case 11:
                                WL.GameManager.OrganManager.RevNewMemo(strPacket, ref Catch_End);
                                break;
                            case 12:
                                WL.GameManager.OrganManager.RevSetDeputy(strPacket, ref Catch_End);
                                break;
                            case 13:
                                WL.GameManager.OrganManager.RevSetNonDeputy(strPacket, ref Catch_End);
                                break;
                            case 14:
                                WL.GameManager.OrganManager.RevSetChief(strPacket, ref Catch_End);
                                break;
                            case 15:
                                WL.GameManager.OrganManager.RevErrorMsg(strPacket, ref Catch_End);
                                break;
                            case 16:
                                WL.GameManager.OrganManager.RevDismissData(strPacket, ref Catch_End);
                                break;
                            case 17:
                                WL.GameManager.OrganManager.RevUseDefineText();
                                break;                            
                            case 18:
                                WL.GameManager.OrganManager.RevAskSetSubChief(strPacket, ref Catch_End);
                                break;
                            case 19:
                                WL.GameManager.OrganManager.RevAskSetChief(strPacket, ref Catch_End);
                                break;
                            case 20:
                                if (AC_shortMsgForm.Instance != null)
                                    AC_shortMsgForm.Instance.showMsg("組織信箱已滿!!", 1.2f);
                                break;
                            case 21:
                                break;
                            case 22:
                                break;
                            case 23:
                                break;
                            case 24:
                                WL.GameManager.OrganManager.RevSetDuty(strPacket, ref Catch_End);
                                break;
                            case 25:
                                WL.GameManager.OrganManager.RevSuccessMsg(strPacket, ref Catch_End);
                                break;
                            case 26:
                                break;
                            case 27:
                                break;
                            case 28:
                                break;
                            // The reason byte is read before the instance check, so the cursor
                            // moves past it even when no notice can be shown.
                            case 29:
                                sourceKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                if (AC_shortMsgForm.Instance != null)
                                {
                                    switch (sourceKind)
                                    {
                                        case 1:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法使用離開功能", 2);
                                            break;
                                        case 2:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法使用刪除功能", 2);
                                            break;
                                        case 3:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法使用解散功能", 2);
                                            break;
                                        case 4:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間玩家不可刪除角色", 2);
                                            break;
                                        case 5:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法創立組織", 2);
                                            break;
                                        case 6:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法使用加入組織功能", 2);
                                            break;
                                        case 7:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法使用組織任用功能", 2);
                                            break;
                                        case 8:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法使用組織免職功能", 2);
                                            break;
                                        case 9:
                                            AC_shortMsgForm.Instance.showMsg("攻城戰期間無法使用組織讓位功能", 2);
                                            break;
                                    }
                                }
                                break;
                            case 30:
                                break;
                            case 31:
                                break;
                            case 32:
                                break;
                            case 33:
                                break;
                            case 34:
                                break;
                            case 40:
                                if (UI_CreateGuildForm.Instance != null)
                                    UI_CreateGuildForm.Instance.Appear();
                                break;
                            case 50:
                                break;
                            case 51:
                                break;
                            case 52:
                                break;
                            case 53:
                                break;
                            case 54:
                                break;
                            case 55:
                                break;
                            case 56:
                                break;
                            case 57:
                                break;
                            case 58:
                                break;
                            case 59:
                                break;
                            case 60:
                                WL.GameManager.OrganManager.RevUpdateMemberInfo(strPacket, ref Catch_End);
                                break;
                            case 61:
                                WL.GameManager.OrganManager.RevUpdateMemberConnectStatus(strPacket, ref Catch_End);
                                break;
                            // Only sub-code 1 is handled: it welcomes the player into the
                            // organization whose name OrganManager holds, provided the notice form
                            // and the local player both exist.
                            case 62:
                                sourceKind = CBaseConnect.PacketReadOne<byte>(strPacket, ref Catch_End);
                                switch (sourceKind)
                                {
                                    case 1:
                                        if (AC_shortMsgForm.Instance != null && WL.InGamePlayer != null)
                                            AC_shortMsgForm.Instance.showMsg("歡迎加入[" + WL.GameManager.OrganManager.Name + "]", 1.5f);
                                        break;
                                }
                                break;
                            case 63:
                                WL.GameManager.OrganManager.RevAbdicate(strPacket, ref Catch_End);
                                break;
                            case 64:
                                WL.GameManager.OrganManager.RevRandomOrgList(strPacket, ref Catch_End);
                                break;
                            case 65:
                                WL.GameManager.OrganManager.RevApplyAddOrgAns(strPacket, ref Catch_End);
                                break;
                            case 66:
                                WL.GameManager.OrganManager.RevPlayerApplyAddOrg(strPacket, ref Catch_End);
                                break;
                            case 67:
                                WL.GameManager.OrganManager.RevClearApplyInfo(strPacket, ref Catch_End);
                                break;
                            case 68:
                                WL.GameManager.OrganManager.RevClearAllApplyInfo(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 熱鍵區 40
                    // Hot-key data is passed whole, kind character included, without a cursor.
                    case 40:
                        switch (RKind)
                        {
                            case 1:
                                UI_HotKeyForm.ReceiveData(strPacket);
                                break;
                        }
                        break;
                    #endregion
                    #region 特技戰鬥系統 50
                    // Types 50 to 53 are fight sub-systems that forward to FightManage. Kinds 2 of
                    // type 51 and 1 of type 52 call methods without passing packet data.
                    case 50:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.FightManage.RevAttackSkill(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.FightManage.RevApplyUseItem(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.FightManage.RevSpecEffect(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.FightManage.RevCounterAtr(strPacket, ref Catch_End);
                                break;
                            case 5:
                                WL.GameManager.FightManage.RevLearnSkill(strPacket, ref Catch_End);
                                break;
                            case 6:
                                WL.GameManager.FightManage.RevFightArea(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 戰鬥設定系統 51
                    case 51:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.FightManage.RevChangeAttrib(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.FightManage.ReSetTime();
                                break;
                        }
                        break;
                    #endregion
                    #region 戰鬥倒數系統 52
                    case 52:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.FightManage.SetCountDown();
                                break;
                        }
                        break;
                    #endregion
                    #region 戰鬥頃信狀態系統 53
                    case 53:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.FightManage.RevRestoreStatus(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.FightManage.RevDead(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.FightManage.RevFlyOut(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.FightManage.RevFlyTreasure(strPacket, ref Catch_End);
                                break;
                            case 5:
                                WL.GameManager.FightManage.RevActSetOK(strPacket, ref Catch_End);
                                break;
                            case 6:
                                WL.GameManager.FightManage.RevHelpMsg(strPacket, ref Catch_End);
                                break;
                            case 7:
                                WL.GameManager.FightManage.RevChgColmRow(strPacket, ref Catch_End);
                                break;
                            case 8:
                                WL.GameManager.FightManage.RevKillEmyNum(strPacket, ref Catch_End);
                                break;
                            case 9:
                                break;
                            case 10:
                                break;
                            case 11:
                                break;
                        }
                        break;
                    #endregion
                    #region 家具訊息 62
                    // Types 62 and 64 pass RKind and the cursor to the utensil manager, which does
                    // its own dispatch by kind.
                    case 62:
                        CUtensilManage.Instance.RevMsg(strPacket, ref Catch_End, RKind);
                        break;
                    #endregion
                    #region 切換人物 63
                    case 63:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.UILogin.RevCharacterToSelect(strPacket);
                                break;
                        }
                        break;
                    #endregion
                    #region 家具 64
                    // Same pattern as type 62, but to RevMakeMsg.
                    case 64:
                        CUtensilManage.Instance.RevMakeMsg(strPacket, ref Catch_End, RKind);
                        break;
                    #endregion
                    #region 帳篷系統
                    // Camp messages. Kind 3 loads the existing camps and then calls AddAllCamp;
                    // that order lets AddAllCamp work on the data just parsed.
                    case 65:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.CampManager.RevNewCamp(strPacket, ref Catch_End);
                                break;
                            case 2:
                                AC_shortMsgForm.Instance.showMsg("本場景帳篷數已達上限，不能再新增帳篷!!!", 2);
                                break;
                            case 3:
                                WL.GameManager.CampManager.RevOldCamp(strPacket, ref Catch_End);
                                WL.GameManager.CampManager.AddAllCamp();
                                break;
                            case 4:
                                WL.GameManager.CampManager.RevPlayersCloseCamp(strPacket, ref Catch_End);
                                break;
                            case 5:
                                AC_shortMsgForm.Instance.showMsg("屋主已經收起帳篷", 2);
                                break;
                            case 6:
                                AC_shortMsgForm.Instance.showMsg("本服務器帳篷數已達上限，不能再新增帳篷!!!", 2);
                                break;
                            case 7:
                                break;
                            case 8:
                                AC_shortMsgForm.Instance.showMsg("此帳棚, 目前禁止進入", 1.5f);
                                break;
                            case 11:
                                break;
                            case 12:
                                break;
                            case 13:
                                break;
                            case 14:
                                WL.GameManager.CampManager.RevChangCamp(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 活動系統
                    case 69:
                        switch (RKind)
                        {
                            case 1:
                                CActivityManage.RevNewVsTeamMsg(strPacket, ref Catch_End);
                                break;
                            case 2:
                                CActivityManage.RevNewVsTop3(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 城牆戰訊息
                    // Castle messages pass the whole string to CastleManage without a cursor.
                    case 70:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.CastleManage.RevMsgs(strPacket);
                                break;
                        }
                        break;
                    #endregion
                    #region 組隊區接收資訊
                    // Kind 1 is forwarded only when both GameManager and GPSManager exist; kind 3
                    // only when there is a local player.
                    case 74:
                        switch (RKind)
                        {
                            case 1:
                                if (WL.GameManager != null && WL.GameManager.GPSManager != null)
                                    WL.GameManager.GPSManager.RevGPSLocateResult(strPacket, ref Catch_End);
                                break;
                            case 3:
                                if (WL.InGamePlayer != null)
                                    WL.InGamePlayer.RevReserveExpData(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 商城
                    // Shop-mall replies forward to ShoppingManager from the cursor. Kind 13
                    // instead turns on the shop hint object of the main form when that form
                    // exists.
                    case 75:
                        switch (RKind)
                        {
                            case 1:
                                WL.GameManager.ShoppingManager.DoGetMenuInLogin(strPacket, ref Catch_End);
                                break;
                            case 2:
                                WL.GameManager.ShoppingManager.DoGetNewMenuBySer(strPacket, ref Catch_End);
                                break;
                            case 3:
                                WL.GameManager.ShoppingManager.GetResultToSet2(strPacket, ref Catch_End);
                                break;
                            case 4:
                                WL.GameManager.ShoppingManager.GetResultToSet(strPacket, ref Catch_End);
                                break;
                            case 5:
                                WL.GameManager.ShoppingManager.GetServerShopMsg(strPacket, ref Catch_End);
                                break;
                            case 6:
                                WL.GameManager.ShoppingManager.RevBeatResult(strPacket, ref Catch_End);
                                break;
                            case 7:
                                WL.GameManager.ShoppingManager.RevSerOpenSet(strPacket, ref Catch_End);
                                break;
                            case 8:
                                WL.GameManager.ShoppingManager.GetShopBonus(strPacket, ref Catch_End);
                                break;
                            case 9:
                                WL.GameManager.ShoppingManager.GetResultToSet3(strPacket, ref Catch_End);
                                break;
                            case 10:
                                WL.GameManager.ShoppingManager.DoGetMenuInLogin2(strPacket, ref Catch_End);
                                break;
                            case 11:
                                WL.GameManager.ShoppingManager.DoGetNewMenuBySer2(strPacket, ref Catch_End);
                                break;
                            case 12:
                                WL.GameManager.ShoppingManager.RevDayFloatShop(strPacket, ref Catch_End);                     
                                break;
                            case 13:
                                if (CMainForm.Instance != null)
                                    g_Func.SetGOActive(CMainForm.Instance.ShopHint, true);
                                break;                         
                        }
                        break; 
                    #endregion
                    #region 女僕系統
                    // Maid commands pass RKind and the cursor to CMaidManager, which dispatches on
                    // its own.
                    case 76:
                        CMaidManager.Instance.RevMaidCommand(strPacket, ref Catch_End, RKind);
                        break;
                    #endregion
                    #region 各國官職系統
                    case 79:
                        switch (RKind)
                        {
                            case 1:
                                CareerForm.Appear();                                
                                break;
                            case 2:
                                CareerForm.RevErrorMsg(strPacket, ref Catch_End);
                                break;
                        }
                        break;
                    #endregion
                    #region 傳遞公告與十字留言版訊息
                    // Case labels such as 02 and 05 are ordinary decimal values; kind 2 is ignored
                    // and the others show fixed notices.
                    case 82:
                        switch (RKind)
                        {
                            case 02:
                                break;
                            case 05:
                                AC_shortMsgForm.showMsg("超過三筆留言，無法新增訊息", 1.3f);
                                break;
                            case 06:
                                AC_shortMsgForm.showMsg("留言版空間已滿，無法新增訊息", 1.3f);
                                break;
                            case 07:
                                AC_shortMsgForm.showMsg("查無此筆資料，請更新後再行查詢", 1.3f);
                                break;
                            case 10:
                                AC_shortMsgForm.showMsg("禁言中不可使用", 1.3f);
                                break;
                            case 16:
                                AC_shortMsgForm.showMsg("無刪除此信件之權限", 1.3f);
                                break;
                        }
                        break;
                    #endregion
                    #region 寵物寄存系統
                    case 83:
                        switch (RKind)
                        {
                            case 2:
                                AC_shortMsgForm.showMsg("身上已有相同的寵物");
                                break;
                            case 3:
                                AC_shortMsgForm.showMsg("帳棚已有相同寵物");
                                break;
                            case 4:
                                AC_shortMsgForm.showMsg("寵物寄存員已有相同寵物");
                                break;
                            case 5:
                                AC_shortMsgForm.showMsg("身上寵物欄位不足，無法使用寵物兌換卷");
                                break;
                        }
                        break;
                    #endregion
                    #region 獸骨骰子
                    // Type 86 is accepted and ignored; it still refreshes the receive time.
                    case 86:
                        break;
                    #endregion
                    #region 活動冊
                    case 90:
                        WL.GameManager.ActivityListManage.RevCommand(strPacket, ref Catch_End, RKind);
                        break;
                    #endregion
                    #region 年貨大街
                    case 91:
                        WL.GameManager.LuckyBagManager.RevCommand(strPacket, ref Catch_End);
                        break;
                    #endregion
                    #region 掛網系統
                    case 105:
                        WL.GameManager.HangingNetManager.RevPacketFromGS(strPacket);
                        break;
                    #endregion
                    #region 廣告系統
                    case 106:
                        WL.GameManager.AdvertisementManager.RevPacketFromGS(strPacket);
                        break;
                    #endregion
                    #region 泡溫泉落地可動作
                    case 121:
                        WL.InGamePlayer.UnDobathSpring();
                        break;
                    #endregion
                    #region 線上抽獎系統
                    case 122:
                        WL.GameManager.OnlineLotteryManager.RevPacketFromGS(strPacket);
                        break;
                    #endregion
                    #region PK系統
                    case 183:
                        WL.GameManager.PkManager.RevPacketFromGS(RKind, strPacket, ref Catch_End);
                        break;
                    #endregion
                    #region 能力強化系統
                    // Catch_End is passed by value here, so the handler starts after the kind
                    // character, but its reads do not move this method's cursor.
                    case 184:
                        WL.GameManager.UpgradeAbilityManage.RevPacketFromGS(strPacket, Catch_End);
                        break;
                    #endregion
                    #region 採集系統
                    // Unlike type 184, the cursor is passed by ref here.
                    case 185:
                        WL.GameManager.AutoGatherManage.RevPacketFromGS(strPacket,ref Catch_End);
                        break;
                        #endregion
                }
            }
            catch (Exception e)
            {
                // Logs the exception against this component and drops the rest of the message.
                // HandleRevMessage still treats the message as handled, so it keeps draining and
                // can still promote GSAccept to Connected.
                WL.DebugLog.AddErrLog(this, e);
            }
        }
        #endregion
    }
}
