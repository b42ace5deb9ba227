/*
 * Holds the server list and version data in one shared instance, and GetServer finds a server by
 * its numeric id.
 */
using System.Collections.Generic;

public class GameServerInfo{
	public string name;
	public string id;
	public string state;
}
public class ServerListMgr {
	public static ServerListMgr instance = new ServerListMgr();
	public string res;
	public string game_ver;
	public string res_ver;
	public string data_ver;
	public string news;
	public string update_url;
	public string pkg_url;
	public List<GameServerInfo> server_list = new List<GameServerInfo>();
	public GameServerInfo GetServer( int serverId){
		foreach( GameServerInfo gsi in server_list){
			// Ids are stored as text and converted on each check. The first match wins, and null
			// means no match.
			if( System.Convert.ToInt32( gsi.id) == serverId){
				return gsi;
			}
		}
		return null;
	}
}
