/*
 * Plain holders for login replies and for the user's account, session and server choice, the
 * latter kept in one static instance.
 */
using UnityEngine;

public class LoginReturnData{
	public string res;
	public string data;
	public string uid;
}
public class UserBaseInfo {
	public string res;
	public string user_serial;
	public string user_token;
	public string last_server;
	public string account;
	public string pt;
	public string ptData;
	public string game_key;
	public int sel_server = 1;
	public int myChannel = 1;
	public string channelService = string.Empty;
	public string service1 = string.Empty;
	public string service2 = string.Empty;
	public static UserBaseInfo instance = new UserBaseInfo();

	public static int GetUserSerial(){
		// The serial is stored as text and parsed on each call.
		return System.Convert.ToInt32( instance.user_serial);
	}
}
