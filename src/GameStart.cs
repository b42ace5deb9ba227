/*
 * Drives the client from login to entering the game world over HTTP form posts and a TCP
 * connection. The login or register request yields a token; check_login turns it into user info,
 * server_list gives servers and versions, a version check downloads data and resource files if
 * needed, and the static-data dialog is then shown. Separately, EnterGame posts to enter_game to
 * get a game key and channel addresses, and ConnectGameChannel tries them over the shared
 * tcpClient before sending the enter-game message through WorldProxy. Each step runs as a
 * coroutine and, on failure, shows a message whose callback reopens an earlier dialog. Password
 * and phone resets repeat a request and code-input loop driven by the server's reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DaldeDor;

public class GameStart : MonoBehaviour {
		/// <summary>
		/// Set in Awake to the live instance, so other code can call instance methods such as
		/// OpenWebSite through it.
		/// </summary>
		public static GameStart cs;
		public UILabel labVer;

		public static string baseUrl = "https://acc.game-portal.example";
		/// <summary>
		/// Platform tag that is posted with every request, put into the login URL path and saved to
		/// PlayerPrefs after a successful login; Awake restores "pfo" if it is empty.
		/// </summary>
		public static string pt = "pfo";
		/// <summary>
		/// Server news that has already been seen; DoGetServerList shows the news dialog only when
		/// the new text is not contained in this string.
		/// </summary>
		public static string news = string.Empty;
		/// <summary>
		/// Single TCP client, created in Start and shared with WorldProxy; ConnectGameChannel
		/// re-targets and reconnects it.
		/// </summary>
		public static MMONetworkFrame.MMOClient tcpClient = null;
		public static bool switchChannel = false;//TCP切换server连接中
		public static bool switchAccount = false;
		public static bool loginFailFlag = false;
		public static bool checkServerPkgSign = false;

		/// <summary>
		/// Only incremented by ChangeBaseUrl; baseUrl itself is not reassigned in this class.
		/// </summary>
		static int baseUrlIdx = 0;

		/// <summary>
		/// Time of the last successful channel connection, set in ConnectGameChannel.
		/// </summary>
		DateTime dtConnect;

		/// <summary>
		/// Called by DoLogin after the second failed attempt, just before it restarts the login.
		/// </summary>
		static public void ChangeBaseUrl() {
				baseUrlIdx++;
				if (Application.isEditor) { Debug.Log ("curBaseUrl=" + baseUrl); }
		}

		void Awake() {
				if (Application.isEditor) {
						Debug.Log (SystemInfo.operatingSystem);
				}
		
				// Must run before any code uses GameStart.cs, which is why it is set in Awake
				// rather than Start.
				GameStart.cs = this;

				labVer.text = "Ver " + ResMgr.ver_game;

				if (string.IsNullOrEmpty (pt)) {
						GameStart.pt = "pfo";
				}
		}

    // Use this for initialization
    void Start () {
				// The order matters: the TCP client must be attached to WorldProxy and its
				// protocols registered before ConnectGameChannel connects and sends EnterGame.
				DlgLogin.Show ();
				tcpClient = new MMONetworkFrame.MMOClient ();
		 		WorldProxy.instance.tcpConn = tcpClient;
				WorldProxy.instance.RegisterProtocols ();
    
    }

		void OnApplicationPause(bool bPause) {
				if (bPause) {
						// Tells the game server when the app is paused or resumed, with the
						// current timestamp under key "t"; nothing is sent if WorldProxy has no
						// instance yet.
						if (WorldProxy.instance != null) { WorldProxy.instance.SendDataToServer ("ClientPause", "t", Timer.TimestampNow ()); }
						if (GameStart.tcpClient != null && GameStart.tcpClient.Alive()) {
						}
				} else {
						if (WorldProxy.instance != null) { WorldProxy.instance.SendDataToServer ("ClientResume", "t", Timer.TimestampNow ()); }
				}
		}

		void OnDestroy() {
				if (GameStart.tcpClient.Alive()) {
						GameStart.tcpClient.Shutdown();
				}
		}

    // Update is called once per frame
    void Update () {
				// In Unity the Android back button is reported as Escape, so back or Escape asks
				// for confirmation before quitting.
				if (Input.GetKeyUp (KeyCode.Escape)) {
						DlgConfirm.Show(StrInfo.GetFormatVal("确定要退出吗？"), OnConfirmQuit, null);
				}
		}

		void OnConfirmQuit(object param, int resp) {
				// Response 0 is the confirm button; any other response keeps the app running.
				if (resp == 0) {
						Application.Quit ();
				}
		}

		public void Login(string acc, string pwd) {
				// Login and Register share DoLogin; the flag decides whether the password gets the
				// extra salted and time-stamped hash.
				StartCoroutine(DoLogin(acc, pwd, false));
		}

		public void Register(string acc, string pwd, string activeCode, string phoneNumber) {
				StartCoroutine(DoLogin(acc, pwd, true, activeCode, phoneNumber));
		}

		public void EnterGame() {
				StartCoroutine(DoConnectGameServer(UserBaseInfo.instance.sel_server));
		}

		/// <summary>
		/// Looks up the game key and channel addresses for the selected server, then hands off to
		/// ConnectGameChannel.
		/// </summary>
		IEnumerator DoConnectGameServer(int selServerId) {
				yield return null;
				DlgBusy.Show ("正在连接游戏服务器，请稍候……");
				// Two empty frames give the busy dialog time to draw before the request starts.
				yield return null;
				yield return null;

				// Uses local time, while the login, check_login and server_list requests use UTC.
				string dt = System.DateTime.Now.ToString("yyyyMMddHHmmss");
				WWWForm form = new WWWForm();	
				form.AddField("user_serial", UserBaseInfo.instance.user_serial);
				// The raw user token is never posted; it is hashed with the serial, salt and dt,
				// so the posted value changes from one second to the next.
				string tokenToPost = Cryption.getMd5Hash(UserBaseInfo.instance.user_serial + "<sign-salt>" + UserBaseInfo.instance.user_token + dt);
				form.AddField("user_token", tokenToPost);
				form.AddField("user_server", selServerId);
				form.AddField("ver_game", ResMgr.ver_game);
				form.AddField("ver_res", ResMgr.ver_res);
				form.AddField("ver_data", ResMgr.ver_data);
				form.AddField("pt", pt);
				form.AddField ("dev", SystemInfo.deviceUniqueIdentifier);
				form.AddField("dt", dt);
				// The signature hashes the salt, these values in this fixed order and the script
				// name, so changing any field's value or order changes the hash.
				form.AddField("sign", Cryption.getMd5Hash("<sign-salt>" + SystemInfo.deviceUniqueIdentifier + dt + UserBaseInfo.instance.user_serial + tokenToPost + selServerId.ToString() + ResMgr.ver_game + ResMgr.ver_res + ResMgr.ver_data + pt + "enter_game.php"));
				WWW w = new WWW(GameStart.baseUrl + "/enter_game.php", form);
				yield return w;
				if (!string.IsNullOrEmpty(w.error)) {
						Debug.LogError(w.error);
						DlgMsg.Show ("无法连接服务器，请检查你的网络连接", 10f, DlgLogin.Show);
				} else {
						if (Application.isEditor) { Debug.Log(w.text); }

						try {
								JsonData data = JsonMapper.ToObject(w.text);
								// A "res" other than "OK" is shown as the error text itself.
								if ("OK" == (string)data["res"]) {
										UserBaseInfo.instance.game_key = (string)data["game_key"];
										UserBaseInfo.instance.channelService = (string)data["service"];
										UserBaseInfo.instance.service1 = string.Empty;
										UserBaseInfo.instance.service2 = string.Empty;

										// The backup addresses are optional; if they are missing
										// they stay empty, and ConnectGameChannel then skips them.
										if (data.Keys.Contains("service1")) {
												UserBaseInfo.instance.service1 = (string)data["service1"];
										}
										if (data.Keys.Contains("service2")) {
												UserBaseInfo.instance.service2 = (string)data["service2"];
										}

										// The channel number is the last two characters of the
										// address, so one ending in "07" gives 7; a non-numeric
										// ending or a string shorter than two characters throws,
										// and the catch below reports that as a failed entry.
										UserBaseInfo.instance.myChannel = Convert.ToInt32(UserBaseInfo.instance.channelService.Substring(UserBaseInfo.instance.channelService.Length-2));
										BtnUnlock.enableRTB = data.Keys.Contains("RTB") && (string)data["RTB"] == "on";
										ConnectGameChannel();
								} else {
										DlgMsg.Show((string)data["res"], 10f, DlgLogin.Show);
								}
						} catch(Exception ex) {
								Debug.Log(ex.Message);
								DlgMsg.Show(StrInfo.GetFormatVal("进入游戏失败"), 10f, DlgLogin.Show);
						}
				}
				// Runs after both the error and success paths; on success the busy dialog is
				// hidden right after ConnectGameChannel returns.
				DlgBusy.Hide();
		}

		public void AutoReconnect() {
				// Retries the channel connection after 0.3 s, reusing the addresses saved by the
				// last enter_game reply.
				Invoke("ConnectGameChannel", 0.3f);
		}

		/// <summary>
		/// Tries channelService, then service1, then service2, skipping empty backups, and
		/// recomputes myChannel from the last two characters of whichever address is tried, so
		/// myChannel matches the last attempt. The first Connect that succeeds stops the chain.
		/// </summary>
		public void ConnectGameChannel() {
				switchChannel = false;
		
				UserBaseInfo.instance.myChannel = Convert.ToInt32(UserBaseInfo.instance.channelService.Substring(UserBaseInfo.instance.channelService.Length-2));

				tcpClient.SetServerConnectString(UserBaseInfo.instance.channelService);
				
				Debug.Log ("ConnectGameChannel " + UserBaseInfo.instance.channelService);
		
				bool connected = tcpClient.Connect();
				Debug.Log ("connect " + (connected? "OK":"fail"));
				if (!connected && !string.IsNullOrEmpty(UserBaseInfo.instance.service1)) {
						Debug.Log ("Connect2");
						UserBaseInfo.instance.myChannel = Convert.ToInt32(UserBaseInfo.instance.service1.Substring(UserBaseInfo.instance.service1.Length-2));

						tcpClient.SetServerConnectString(UserBaseInfo.instance.service1);
						connected = tcpClient.Connect();
				}
				if (!connected && !string.IsNullOrEmpty(UserBaseInfo.instance.service2)) {
						Debug.Log ("Connect3");
						UserBaseInfo.instance.myChannel = Convert.ToInt32(UserBaseInfo.instance.service2.Substring(UserBaseInfo.instance.service2.Length-2));

						tcpClient.SetServerConnectString(UserBaseInfo.instance.service2);
						connected = tcpClient.Connect();
				}
			
				// If every address fails, the message returns the user to the enter-game dialog
				// rather than to login.
				if (!connected) {
						DlgBusy.Hide();
						DlgMsg.Show (StrInfo.GetFormatVal("连接失败！"), 10f, DlgEnterGame.Show);
				}else{
						dtConnect = System.DateTime.Now;
						// The main role is cleared so that the server's reply to EnterGame can set
						// it again for this connection.
						WorldProxy.instance.mainRoleSerial = UserBaseInfo.GetUserSerial();
						WorldProxy.instance.mainRole = null;

						//发送进入游戏协议
						JsonData jd = new JsonData();
						// The serial is sent as an integer, so a non-numeric user_serial throws
						// here.
						jd["serial"] = Convert.ToInt32(UserBaseInfo.instance.user_serial);
						jd["game_key"] = UserBaseInfo.instance.game_key;
						WorldProxy.instance.EnterGame(jd);
				}
		}

		/// <summary>
		/// These overloads have empty bodies, so calling them has no effect.
		/// </summary>
		public static void TDOnEvent(string eventName){
		}
		public static void TDOnEvent(string eventName, string k, string v){
		}

		public static void TDOnEvent(string eventName, string k, string v, string k1, string v1){
		}
		
		/// <summary>
		/// For a register request, activeCode and phoneNumber go in the form; plain logins send
		/// them empty.
		/// </summary>
		IEnumerator DoLogin(string acc, string pwd, bool isReg, string activeCode="", string phoneNumber="") {
				DlgBusy.Show ("登录中，请稍候……");

				WWWForm form = new WWWForm ();
				string dt = DateTime.UtcNow.ToString ("yyyyMMddHHmmss");
				// Collects the signed values in the same order they are added to the form; reg and
				// dt stay out of it, and dt is placed ahead of it in the sign string.
				string strPost = string.Empty; 

				form.AddField ("acc", acc);
				strPost += acc;
				// The first hash is md5 of the lower-cased account and the password; a login
				// hashes it again with the salt and dt, while a register sends the first hash as
				// it is.
				string pwdMd5 = Cryption.getMd5Hash (acc.ToLower () + pwd);
				if (!isReg) {
						pwdMd5 = Cryption.getMd5Hash ("<sign-salt>" + pwdMd5 + dt);
				}

				form.AddField ("pwd", pwdMd5);
				strPost += pwdMd5;
				form.AddField ("reg", isReg ? 1 : 0);
				form.AddField ("ac", activeCode);
				strPost += activeCode;
				form.AddField ("pn", phoneNumber);
				strPost += phoneNumber;
				form.AddField ("ver", ResMgr.ver_game);
				strPost += ResMgr.ver_game;
				form.AddField ("dev", SystemInfo.deviceUniqueIdentifier);
				strPost += SystemInfo.deviceUniqueIdentifier;
				form.AddField ("pt", pt);
				strPost += pt;
				form.AddField ("os", SystemInfo.operatingSystem);
				strPost += SystemInfo.operatingSystem;
				form.AddField ("devm", SystemInfo.deviceModel);
				strPost += SystemInfo.deviceModel;
				form.AddField ("dt", dt);
				form.AddField ("sign", Cryption.getMd5Hash ("<sign-salt>" + dt + strPost + "login.php"));

				int idx = 0;
				// On the first network error the same URL is posted again. On the second,
				// ChangeBaseUrl runs and a new DoLogin starts over with the same arguments, while
				// this coroutine ends as idx reaches 2. A reply that arrives, even an error reply,
				// breaks the loop.
				while (idx < 2) {
						string url = baseUrl + "/" + pt + "/login.php";
						WWW w = new WWW (url, form);
						if (Application.isEditor) { Debug.Log (url); }
						yield return w;
						if (!string.IsNullOrEmpty (w.error)) {
								if (Application.isEditor) { Debug.Log (w.error); }
								Debug.Log ("Try again");
								if (idx >= 1) {
										ChangeBaseUrl ();
										StartCoroutine (DoLogin (acc, pwd, isReg, activeCode, phoneNumber));
								}
								++idx;
								continue;
						} else {
								if (Application.isEditor) { Debug.Log (w.text); }
								try {
										LoginReturnData data = JsonMapper.ToObject<LoginReturnData> (w.text);
										if ("OK" == data.res) {
												// Starts the check_login step with the returned
												// token and uid; the credentials are saved to
												// PlayerPrefs only after this call.
												CheckLogin (data.data, data.uid);

												PlayerPrefs.SetString ("acc", acc);
												PlayerPrefs.SetString ("pwd", pwd);
												PlayerPrefs.SetString ("pt", pt);
												PlayerPrefs.Save ();
										} else {
												DlgMsg.Show (data.res, 10f, DlgLogin.Show);
										}
								} catch (Exception) {
										DlgMsg.Show (StrInfo.GetFormatVal("登录失败"), 10f, DlgLogin.Show);
								}
								break;
						}
				}
		}

		void CheckLogin(string token, string uid) {
				// Passes the static pt and empty extra parameters; inside DoCheckLogin the pt
				// parameter hides the static field.
				StartCoroutine (DoCheckLogin(token, uid, pt, string.Empty, string.Empty));
		}
		IEnumerator DoCheckLogin(string token, string uid, string pt, string param1, string param2) {
				WWWForm form = new WWWForm();
				// The token must have at least two '_'-separated parts, or arr[1] throws. For
				// example, "abc_def" is posted as "abc_" followed by md5("abcdef").
				string[] arr = token.Split(new char[] {'_'}, StringSplitOptions.RemoveEmptyEntries);
				string tokenMd5 = Cryption.getMd5Hash(arr[0] + arr[1]);
				form.AddField("token", arr[0] + "_" + tokenMd5);
				form.AddField("uid", uid);
				form.AddField("param1", param1);
				form.AddField("param2", param2);//sdk可能会返回附加的参数，以用于检查登录是否合法
				form.AddField("os", Application.platform.ToString());

				string dt = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
				form.AddField("dt", dt);
				form.AddField("pt", pt);
				form.AddField("ver", ResMgr.ver_game);
				form.AddField("sign", Cryption.getMd5Hash("<sign-salt>" + ResMgr.ver_game + uid + arr[0] + "_" + tokenMd5
				                                          + dt + pt + "check_login.php"));

				WWW w = new WWW(baseUrl + "/check_login.php", form);
				yield return w;
				if (!string.IsNullOrEmpty(w.error)) {
						if (Application.isEditor) { Debug.Log(w.error); }
						DlgMsg.Show(w.error, 10f, DlgLogin.Show);
				} else {
						if (Application.isEditor) { Debug.Log(w.text); }

						// The whole response replaces UserBaseInfo.instance, so fields filled
						// earlier are lost unless the server sends them again.
						UserBaseInfo.instance = JsonMapper.ToObject<UserBaseInfo>(w.text);
						if (UserBaseInfo.instance.res == "OK") {
								StartCoroutine(DoGetServerList(UserBaseInfo.instance));
						} else {
								DlgMsg.Show (UserBaseInfo.instance.res, 10f, DlgLogin.Show);
						}
				}
		}

		/// <summary>
		/// The userBaseInfo argument is not read; every field comes from UserBaseInfo.instance. The
		/// busy dialog shown here stays up until DoCheckVersion hides it.
		/// </summary>
		IEnumerator DoGetServerList(UserBaseInfo userBaseInfo) {
				DlgBusy.Show ("获取服务器列表，请稍候……");

				WWWForm form = new WWWForm();
				form.AddField("user_serial", UserBaseInfo.instance.user_serial);

				form.AddField("pt", UserBaseInfo.instance.pt);
				form.AddField("os", Application.platform.ToString());
				form.AddField("ver", ResMgr.ver_game);
			
				string dt = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
				form.AddField("dt", dt);
				form.AddField("sign", Cryption.getMd5Hash("<sign-salt>" + dt + ResMgr.ver_game + UserBaseInfo.instance.user_serial
				                                          + UserBaseInfo.instance.pt + Application.platform.ToString() + "server_list.php"));

				WWW w = new WWW(baseUrl + "/server_list.php", form);
				yield return w;
				if (!string.IsNullOrEmpty(w.error)) {
						if (Application.isEditor) { Debug.Log(w.error); }
						DlgBusy.Hide();
						DlgMsg.Show(w.error, 10f, DlgLogin.Show);
				} else {
						if (Application.isEditor) { Debug.Log(w.text); }

						ServerListMgr.instance = JsonMapper.ToObject<ServerListMgr>(w.text);
						// If the saved server is not in the new list, the first listed server
						// becomes the selection; an empty list leaves sel_server as it was.
						if (ServerListMgr.instance.GetServer(UserBaseInfo.instance.sel_server) == null) {
								if (ServerListMgr.instance.server_list.Count > 0) {
										UserBaseInfo.instance.sel_server = Convert.ToInt32(ServerListMgr.instance.server_list[0].id);
								}
						}

						// The primary path uses the list's update_url, and the backup uses baseUrl
						// + "/dl/"; both end in res_ver and the OS folder.
						ResMgr.cs.remotePath = ServerListMgr.instance.update_url + ServerListMgr.instance.res_ver + "/" + ResMgr.cs.os + "/";
						ResMgr.cs.backupRemotePath = baseUrl + "/dl/" + ServerListMgr.instance.res_ver + "/" + ResMgr.cs.os + "/";

						// Both branches lead to DoCheckVersion: directly, or after the news dialog
						// closes through OnNewsViewed.
						if (!string.IsNullOrEmpty(ServerListMgr.instance.news) && !news.Contains(ServerListMgr.instance.news)) {
								if (Application.isEditor) { Debug.Log(ServerListMgr.instance.news); }
								DlgMsgScroll.Show (StrInfo.GetVal("最新公告"), ServerListMgr.instance.news, OnNewsViewed);
						} else {
								StartCoroutine(DoCheckVersion());
						}
						
				}
		}

		void OnNewsViewed() {
				StartCoroutine(DoCheckVersion());
		}

		/// <summary>
		/// Compares dotted versions part by part as integers, and a missing part counts as "0". For
		/// example, "1.10" against "1.9" compares 10 with 9 and returns a positive value, and "1.2"
		/// equals "1.2.0". A part that is not a number falls back to an ordinal-culture string
		/// compare of that part, and a null argument falls back to string.Compare of the whole
		/// values.
		/// </summary>
		private static int CompareVersion(string a, string b) {
				if (a == null || b == null) { return string.Compare (a, b); }
				string[] pa = a.Split ('.');
				string[] pb = b.Split ('.');
				for (int i = 0; i < Math.Max (pa.Length, pb.Length); i++) {
						string sa = i < pa.Length ? pa[i] : "0";
						string sb = i < pb.Length ? pb[i] : "0";
						int na, nb;
						int c = (int.TryParse (sa, out na) && int.TryParse (sb, out nb)) ? na.CompareTo (nb) : string.Compare (sa, sb);
						if (c != 0) { return c; }
				}
				return 0;
		}

		IEnumerator DoCheckVersion() {
				yield return null;

				//比较客户端版本是否符合要求

				int compareGameVer = CompareVersion (ServerListMgr.instance.game_ver, ResMgr.ver_game);
				// A positive result means the server needs a newer client than ResMgr.ver_game; an
				// equal or older requirement goes on to the data check.
				if (compareGameVer > 0) {
						DlgBusy.Hide ();
						
						if (Application.isEditor) { Debug.Log ("客户端版本需要更新"); }
						
						//要求更新客户端，并且提供了可以升级的安装kit的下载地址
						string msg = StrInfo.GetVal ("lab_need_new_client");
						msg += "\n" + ServerListMgr.instance.pkg_url; 
						// The very long timeout keeps the message open until the user answers; the
						// callback opens the package URL.
						DlgMsg.Show (msg, 9999.0f, OnMsgBoxNeedUpdateReturn);
				} else {
						//检查数据版本和文件资源版本，下载更新
						
						//检查本地平台数据是否和服务器数据版本一致，只要一个有变化都要重新下载
						bool needReloadFilelist = false;
						
						//检查数据版本
						if (ServerListMgr.instance.data_ver != ResMgr.ver_data) {
								// 下载游戏基础数据包
								DlgBusy.Show ("正在下载基础数据文件……");
								// The game data is downloaded only when data_ver differs from the
								// local one, and it also forces the file list to be downloaded
								// again.
								yield return StartCoroutine (ResMgr.cs.DownloadGameData (ServerListMgr.instance.data_ver));
								
								needReloadFilelist = true;
						}
						// Any difference counts, not just a newer version, so a server that rolls
						// back also triggers a download.
						if (ServerListMgr.instance.res_ver != ResMgr.ver_res) {
								if (Application.isEditor) { Debug.Log ("资源有更新，需要下载"); }
								needReloadFilelist = true;
						}
						
						if (needReloadFilelist) {
								DlgBusy.Show ("正在下载资源文件……");

								//重新下载文件列表
								yield return StartCoroutine (ResMgr.cs.DownloadListFile ());
								
								//载入文件列表
								DlgBusy.Show ("正在读取文件列表……");
								// The empty frames around LoadListFile let each busy message draw
								// before the blocking work starts.
								yield return null;
								ResMgr.cs.LoadListFile ();
								yield return null;
								DlgBusy.Show ("正在下载运行必需的文件……");

								yield return StartCoroutine (ResMgr.cs.DownloadFileForFirstRun ());
								
								DlgBusy.Hide ();
								DlgLoadStaticData.Show ();
						} else {
								DlgBusy.Hide ();
								ResMgr.cs.LoadListFile ();
								DlgLoadStaticData.Show ();
						}
				}
		}

	/// <summary>
	/// Response 0 is the confirm button. The password is hashed the same way as the first login
	/// stage, and the first request goes out with an empty code, paramSign and input.
	/// </summary>
	public void ResetPassword(int resp, string acc, string pwd, string pn) {
			if (resp == 0) {
					JsonData jsonParam = new JsonData();
					jsonParam["acc"] = acc;
					jsonParam["pwd"] = Cryption.getMd5Hash(acc.ToLower() + pwd);
					jsonParam["pn"] = pn;
					jsonParam["code"] = string.Empty;
					jsonParam["paramSign"] = string.Empty;

					StartCoroutine(ResetPasswdWithVerifyCode(jsonParam, string.Empty));
			}
	}

	/// <summary>
	/// The pwd argument carries the new phone number, which is stored under "newpn".
	/// </summary>
	public void ResetPhone(int resp, string acc, string pwd, string pn) {
			if (resp == 0) {
					JsonData jsonParam = new JsonData();
					jsonParam["acc"] = acc;
					jsonParam["newpn"] = pwd;
					jsonParam["pn"] = pn;
					jsonParam["code"] = string.Empty;
					jsonParam["paramSign"] = string.Empty;
					
					StartCoroutine(ResetPhoneWithVerifyCode(jsonParam, string.Empty));
			}
	}

	/// <summary>
	/// Callback for the verification-code prompt. An empty input does nothing, and any input that
	/// is not exactly 6 characters shows an error and reopens the prompt with the same data. Only
	/// the length is checked, not whether the characters are digits.
	/// </summary>
	void InputRespForWWW(object obj, string resp) {
			if (string.IsNullOrEmpty(resp)) { return; }
			JsonData data = obj as JsonData;
			if (resp.Length != 6) {
					DlgMsg.Show("输入错误，验证码是6位数字", 3f, null);
					// The prompt text comes from the server's "msg", and the object passed back in
					// is the server's whole reply.
					DlgInput.Show((string)data["msg"], InputRespForWWW, data);
			} else {
					// The server's reply is reused as jsonParam, so it must carry acc, pwd, pn,
					// code and paramSign, or the casts in ResetPasswdWithVerifyCode fail.
					StartCoroutine(ResetPasswdWithVerifyCode(data, resp));
			}
	}

	void InputRespForWWW4ResetPhone(object obj, string resp) {
			if (string.IsNullOrEmpty(resp)) { return; }
			JsonData data = obj as JsonData;
			if (resp.Length != 6) {
					DlgMsg.Show("输入错误，验证码是6位数字", 3f, null);
					// The same retry loop as InputRespForWWW, but it goes back to the phone-reset
					// request, which reads "newpn" from the reply instead of "pwd".
					DlgInput.Show((string)data["msg"], InputRespForWWW4ResetPhone, data);
			} else {
					StartCoroutine(ResetPhoneWithVerifyCode(data, resp));
			}
	}

	/// <summary>
	/// One round of a loop driven by the server: "ShowMsg" ends the loop with a message, "OpenUrl"
	/// opens a page, and "ShowInputDlg" asks for a code and posts again.
	/// </summary>
	IEnumerator ResetPasswdWithVerifyCode(JsonData jsonParam, string codeInput) {
			string acc = (string)jsonParam["acc"];
			string pwd = (string)jsonParam["pwd"];
			string pn = (string)jsonParam["pn"];
			string code = (string)jsonParam["code"];
			string paramSign = (string)jsonParam["paramSign"];
			
			WWWForm form = new WWWForm ();
			form.AddField ("pt", pt);
			form.AddField ("ver", ResMgr.ver_game);
			form.AddField ("dev", SystemInfo.deviceUniqueIdentifier);
			form.AddField ("os", SystemInfo.operatingSystem);
			form.AddField ("devm", SystemInfo.deviceModel);
			form.AddField ("acc", acc);
			form.AddField ("pwd", pwd);
			form.AddField ("pn", pn);
			form.AddField ("code", code);
			form.AddField ("codeInput", codeInput);
			form.AddField ("paramSign", paramSign);		//后台返回的验证数据，进行后续验证时使用
			// Unlike login, this dt uses dashes, spaces and colons, and it is put into the
			// signature in that form.
			string dt = DateTime.UtcNow.ToString ("yyyy-MM-dd HH:mm:ss");
			form.AddField ("dt", dt);
			form.AddField ("sign", Cryption.getMd5Hash ("<sign-salt>" + codeInput + paramSign + acc + pwd + pn + dt + ResMgr.ver_game + SystemInfo.deviceUniqueIdentifier + "reset_password.php"));
			
			string url = baseUrl + "/reset_password.php";
			WWW w = new WWW (url, form);
			if (Application.isEditor) { Debug.Log (url); }
			yield return w;
			if (!string.IsNullOrEmpty(w.error)) {
					if (Application.isEditor) { Debug.Log(w.error); }
					DlgMsg.Show ("出错了", 10f, null);
			} else {
					if (Application.isEditor) { Debug.Log(w.text); }
					
					try {
							JsonData data = JsonMapper.ToObject(w.text);
							string res = (string)data["res"];
							// Any other res value is ignored without any message.
							if (res == "ShowMsg") {
									int sec = 10;
									if (data.Keys.Contains ("sec")) {
											sec = (int)data["sec"];
									}
									DlgMsg.Show ((string)data["msg"], 10f, null);
							} else if (res == "OpenUrl") {
									GameStart.cs.OpenWebSite((string)data["url"]);
							} else if (res == "ShowInputDlg") { 
									DlgInput.Show ((string)data["msg"], InputRespForWWW, data);
							}
					} catch (Exception ex) {
							DlgMsg.Show (ex.Message, 10f, null);
					}
			}
	}

	/// <summary>
	/// Mirrors ResetPasswdWithVerifyCode for the phone reset; the local pwd variable holds the new
	/// phone number.
	/// </summary>
	IEnumerator ResetPhoneWithVerifyCode(JsonData jsonParam, string codeInput) {
			string acc = (string)jsonParam["acc"];
			string pwd = (string)jsonParam["newpn"];
			string pn = (string)jsonParam["pn"];
			string code = (string)jsonParam["code"];
			string paramSign = (string)jsonParam["paramSign"];
			
			WWWForm form = new WWWForm ();
			form.AddField ("pt", pt);
			form.AddField ("ver", ResMgr.ver_game);
			form.AddField ("dev", SystemInfo.deviceUniqueIdentifier);
			form.AddField ("os", SystemInfo.operatingSystem);
			form.AddField ("devm", SystemInfo.deviceModel);
			form.AddField ("acc", acc);
			form.AddField ("newpn", pwd);
			form.AddField ("pn", pn);
			form.AddField ("code", code);
			form.AddField ("codeInput", codeInput);
			form.AddField ("paramSign", paramSign);		//后台返回的验证数据，进行后续验证时使用
			string dt = DateTime.UtcNow.ToString ("yyyy-MM-dd HH:mm:ss");
			form.AddField ("dt", dt);
			// The signature has the same layout as the password reset, with the new number in the
			// pwd slot and the script name changed.
			form.AddField ("sign", Cryption.getMd5Hash ("<sign-salt>" + codeInput + paramSign + acc + pwd + pn + dt + ResMgr.ver_game + SystemInfo.deviceUniqueIdentifier + "reset_phone.php"));
			
			string url = baseUrl + "/reset_phone.php";
			WWW w = new WWW (url, form);
			if (Application.isEditor) { Debug.Log (url); }
			yield return w;
			if (!string.IsNullOrEmpty(w.error)) {
					if (Application.isEditor) { Debug.Log(w.error); }
					DlgMsg.Show ("出错了", 10f, null);
			} else {
					if (Application.isEditor) { Debug.Log(w.text); }
					
					try {
							JsonData data = JsonMapper.ToObject(w.text);
							string res = (string)data["res"];
							if (res == "ShowMsg") {
									int sec = 10;
									if (data.Keys.Contains ("sec")) {
											sec = (int)data["sec"];
									}
									DlgMsg.Show ((string)data["msg"], 10f, null);
							} else if (res == "OpenUrl") {
									GameStart.cs.OpenWebSite((string)data["url"]);
							} else if (res == "ShowInputDlg") { 
									// The reply data is reused as jsonParam, so it must include
									// acc, newpn, pn, code and paramSign.
									DlgInput.Show ((string)data["msg"], InputRespForWWW4ResetPhone, data);
							}
					} catch (Exception ex) {
							DlgMsg.Show (ex.Message, 10f, null);
					}
			}
	}

		/// <summary>
		/// Runs when the update-required message closes: it shows the login dialog again and opens
		/// pkg_url twice, first through Application.OpenURL and then through OpenPkgUrl, which also
		/// quits the app.
		/// </summary>
		void OnMsgBoxNeedUpdateReturn()
		{
				DlgLogin.Show ();
				Application.OpenURL(ServerListMgr.instance.pkg_url);
				OpenPkgUrl ();
		}

		public void OpenZalteBex() {
				OpenWebSite ("https://www.game-portal.example");
		}

		/// <summary>
		/// Opens the URL with Application.OpenURL and also passes it, with the current Android
		/// activity, to a static OpenUrl method of a Java helper class.
		/// </summary>
		public void OpenWebSite(string url) {
				Application.OpenURL(url);
				
				AndroidJavaClass jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity"); 
				AndroidJavaClass jc = new AndroidJavaClass("plus.poke.alisdk.MyUtil");
				jc.CallStatic ("OpenUrl", jo, url);
		}

    public void OpenPkgUrl() {
        AndroidJavaClass jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass jc = new AndroidJavaClass("plus.poke.alisdk.MyUtil");
        jc.CallStatic("OpenUrl", jo, ServerListMgr.instance.pkg_url);
        // Quits right after handing the package URL to the Java helper.
        Application.Quit();
    }
}
