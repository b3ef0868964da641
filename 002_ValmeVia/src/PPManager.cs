/*
 * Sends GameAnalytics design events with counters stored in PlayerPrefs. Every key is prefixed
 * with the nickname, and event keys also with playerid, so counts are kept per player.
 */
using UnityEngine;
using GameAnalyticsSDK;
using ValmeVia.Framework.EnumSet;
using ValmeVia.Framework;


public class PPManager  {

     private static string record;

     public static string playerid = string.Empty;


    public static void SendGAAdd(string str){
        string per = playerid + str;
        // PlayerPrefs.GetInt yields 0 for a missing key, which is what marks an event as not yet
        // sent.
        int num = GetInt(per);
        num++;
        SetInt(per,num);
        // The event value is the running count, so the third call sends 3.
        GameAnalytics.NewDesignEvent(str,num);
    }
    
    public static void SendGAOnce(string str){
        string per = playerid + str;
        int num = GetInt(per);
        if(num == 0){
            num++;
            SetInt(per,num);
            SendGA(str);
        }
     }

	public static void SendGAOnceToday(string str){
		// The short date string changes the key each day, so this sends at most once per day. Its
		// format follows the current culture.
		string newStr = PPManager.playerid + str + System.DateTime.Now.ToShortDateString();
		int num = GetInt(newStr);
		if(num == 0){
			num++;
			SetInt(newStr,num);
			SendGA(str);
		}
	}

    //! 直接发送一次
    public static void SendGA(string str){
        GameAnalytics.NewDesignEvent(str);

    }
    
	public static void SetInt(string key,int value){
		string nick = RecordDatas.S.GetNickname();
		PlayerPrefs.SetInt(nick + key,value);
	}
	
	public static int GetInt(string key){
		string nick = RecordDatas.S.GetNickname();
		return PlayerPrefs.GetInt(nick + key);
	}


    public static void SetString(string key,string value){
		string nick = RecordDatas.S.GetNickname();
		PlayerPrefs.SetString(nick + key,value);
	}
	
	public static string GetString(string key){
		string nick = RecordDatas.S.GetNickname();
		return PlayerPrefs.GetString(nick + key);
	}
}
