/*
 * Keeps single-play progress in four files under Application.persistentDataPath: user info,
 * equipped gauntlet, stones and opened characters. Each file holds one line of JSON stored as
 * Base64 of its UTF-8 text, and is loaded back into UserInfoTF. In single play, Initialization
 * loads user data, then the gauntlet, a default gauntlet if none was loaded, then stones and then
 * characters. Stones must follow the gauntlet because re-equipping compares against its unique ID.
 * The save methods return at once outside single play and replace the whole file. The server
 * region turns online replies into the same Stone and Gauntlet objects in UserInfoTF.
 */
using UnityEngine;
using System.IO;
using LitJson;
using System;
using System.Text;
using System.Collections.Generic; 
using System.Linq;

public class ItemManager : Singleton<ItemManager>
{
	/// <summary>
	/// Each name starts with a slash because it is appended directly to persistentDataPath, and
	/// ".txt" is added where it is used.
	/// </summary>
	string gauntletFileName = "/gauntletData";
	string stoneFileName = "/stoneData";
	string userFileName = "/userData";
	string charFileName = "/charData";

	byte[] Skey = new byte[8];

	protected ItemManager()
	{

	}
	public override void Initialization()
	{
		base.Initialization();

		Skey = System.Text.Encoding.ASCII.GetBytes("CHANGEME");

		if (MainFrame.Instance.isSinglePlay)
		{
			LoadUserData();
			LoadGauntletData();
			// Placed after LoadGauntletData so a loaded gauntlet is kept, and before LoadStoneData
			// because stones match equipGauntletID against the equipped gauntlet.
			CreateGauntlet(false);
			LoadStoneData();

			LoadCharData();
		}
	}

	public override void Finalization()
	{
		base.Finalization();
	}

	/// <summary>
	/// Returns the Base64 form of the text's UTF-8 bytes, e.g. "ab" becomes "YWI=", and Decrypt
	/// reverses it.
	/// </summary>
	public string Encrypt(string data)
	{

		System.Text.Encoding encoding = System.Text.Encoding.UTF8;
		byte[] clearBytes = encoding.GetBytes(data);

		return System.Convert.ToBase64String(clearBytes);
	}
	
	/// <summary>
	/// The newline that WriteLine adds is ignored because FromBase64String skips whitespace. Text
	/// that is not Base64 throws FormatException.
	/// </summary>
	public string Decrypt(string data)
	{
		System.Text.Encoding encoding = System.Text.Encoding.UTF8;
		byte[] cipherbytes = System.Convert.FromBase64String(data);
		
		return encoding.GetString(cipherbytes);
	}

	//가더릿 생성
	public void CreateGauntlet(bool reset = false)
	{
		// Without reset, an equipped gauntlet is kept. Otherwise the first row of the gauntlet
		// table becomes the new gauntlet, which the tableID overload saves at once.
		if(!reset && Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet != null)
			return;
		GTable tbl = Singleton<GTableMng>.Instance.GetTable<THGauntletListTable>();
		int tableID = tbl.Index2Key<int>(0);

		CreateGauntlet(tableID);
	}

	public void LoadUserData()
	{
		// With no user file, a starting profile is applied (2000 gold, lastClearMap 100, actor 1),
		// and nothing is written until SaveUserData runs.
		if (!File.Exists(Application.persistentDataPath + userFileName + ".txt"))
		{
			NetworkCommon.UserInfo defaultInfo = new NetworkCommon.UserInfo();
			defaultInfo.name = "user";
			defaultInfo.nId = 1;
			defaultInfo.gold = 2000;
			defaultInfo.lastClearMap = 100;
			defaultInfo.actorTableID =1;
			defaultInfo.tutorialClear=false;
			
			Singleton<TFMng>.Instance.GetTF<UserInfoTF>().SetUserInfo(defaultInfo);

			return;
		}

		StreamReader readStr = new StreamReader(Application.persistentDataPath + userFileName + ".txt", System.Text.Encoding.UTF8);
		if (readStr == null)
			return;
		string savedText = readStr.ReadToEnd();
		readStr.Close();
		// Fields are read from the first element of the "UserInfo" array. A missing field keeps
		// the UserInfo default, except name and actorTableID, which fall back to fixed values.
		JsonData savedData = JsonMapper.ToObject(Decrypt(savedText));

		NetworkCommon.UserInfo userInfo = new NetworkCommon.UserInfo();
		if (JsonManager.instance.JsonDataContainsKey(savedData["UserInfo"][0], "name") && savedData["UserInfo"][0]["name"] != null)
		{
			userInfo.name = savedData["UserInfo"][0]["name"].ToString();
		}
		else
		{
			userInfo.name = "singleTEST";
		}
		
		if (JsonManager.instance.JsonDataContainsKey(savedData["UserInfo"][0], "nId"))
		{
			userInfo.nId = Int64.Parse(savedData["UserInfo"][0]["nId"].ToString());
		}
		if (JsonManager.instance.JsonDataContainsKey(savedData["UserInfo"][0], "gold"))
		{
			userInfo.gold = Int32.Parse(savedData["UserInfo"][0]["gold"].ToString());
		}
		if (JsonManager.instance.JsonDataContainsKey(savedData["UserInfo"][0], "lastClearMap"))
		{
			userInfo.lastClearMap = Int32.Parse(savedData["UserInfo"][0]["lastClearMap"].ToString());
		}
		if (JsonManager.instance.JsonDataContainsKey(savedData["UserInfo"][0], "tutorialClear"))
		{
			userInfo.tutorialClear = System.Boolean.Parse(savedData["UserInfo"][0]["tutorialClear"].ToString());
		}
		if (JsonManager.instance.JsonDataContainsKey(savedData["UserInfo"][0], "actorTableID"))
		{
			userInfo.actorTableID = Int32.Parse(savedData["UserInfo"][0]["actorTableID"].ToString());
		}
		else
		{
			userInfo.actorTableID = 1;
		}

		Singleton<TFMng>.Instance.GetTF<UserInfoTF>().SetUserInfo(userInfo);
	}

	public void SaveUserData()
	{
		if(!MainFrame.Instance.isSinglePlay)
			return;

		JsonData jsonData = JsonManager.instance.MakeJsonNodeUserInfo(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo);
		// FileMode.Create truncates, so each save replaces the previous file entirely.
		FileStream fileStream = new FileStream(Application.persistentDataPath + userFileName + ".txt", FileMode.Create, FileAccess.Write);
		StreamWriter writer = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
		writer.WriteLine(Encrypt(jsonData.ToJson()));
		writer.Close();
	}


	public void SaveEquipGauntletData()
	{
		if(!MainFrame.Instance.isSinglePlay)
			return;

		// With no equipped gauntlet, nothing is written and any existing file stays as it was.
		if(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet == null)
			return;

		JsonData jsonData = JsonManager.instance.MakeJsonNodeEquipGauntlet(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet);
		FileStream fileStream = new FileStream(Application.persistentDataPath + gauntletFileName + ".txt", FileMode.Create, FileAccess.Write);
		StreamWriter writer = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
		writer.WriteLine(Encrypt(jsonData.ToJson()));
		writer.Close();

	}


	public void LoadGauntletData()
	{
		if (!File.Exists(Application.persistentDataPath + gauntletFileName + ".txt"))
			return;

		StreamReader readStr = new StreamReader(Application.persistentDataPath + gauntletFileName + ".txt", System.Text.Encoding.UTF8);
		if (readStr == null)
			return;
		string savedText = readStr.ReadToEnd();
		readStr.Close();
		JsonData savedData = JsonMapper.ToObject(Decrypt(savedText));

		NetworkCommon.GauntletInfo gauntletInfo = new NetworkCommon.GauntletInfo();

		if (JsonManager.instance.JsonDataContainsKey(savedData["Gauntlet"][0], "uniqueID"))
		{
			gauntletInfo.uniqueID = Int64.Parse(savedData["Gauntlet"][0]["uniqueID"].ToString());
		}
		if (JsonManager.instance.JsonDataContainsKey(savedData["Gauntlet"][0], "tableID"))
		{
			gauntletInfo.tableID = Int32.Parse(savedData["Gauntlet"][0]["tableID"].ToString());
		}
		if (JsonManager.instance.JsonDataContainsKey(savedData["Gauntlet"][0], "equipCharacter"))
		{
			gauntletInfo.equipCharacter = Int64.Parse(savedData["Gauntlet"][0]["equipCharacter"].ToString());
		}
		
		
		Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet = loadGauntletInfo(gauntletInfo);
	}

	#region Gauntlet -  Create
	
	public Gauntlet loadGauntletInfo(NetworkCommon.GauntletInfo gauntletInfo)
	{
		THGauntletListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(gauntletInfo.tableID);
		return new Gauntlet(table, gauntletInfo);
	}



	public void CreateGauntlet(int tableID)
	{
		THGauntletListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(tableID);

		NetworkCommon.GauntletInfo gauntletInfo = new NetworkCommon.GauntletInfo();
		// Gauntlet IDs are drawn from 1 to 499998, since Unity's int Random.Range excludes the
		// upper bound.
		gauntletInfo.uniqueID = UnityEngine.Random.Range(1, 499999);
		gauntletInfo.tableID = tableID;
		
		Gauntlet gauntlet = new Gauntlet(table, gauntletInfo);
		Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet = gauntlet;

		// Saving here means a first single-play run writes the gauntlet file during
		// Initialization.
		SaveEquipGauntletData();
	}

	#endregion
	#region Gauntlet - upgrade

	public void UpgradeGauntlet(int tableID)
	{
		THGauntletListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(tableID);
		// Requires an equipped gauntlet; the new table row and its ID are applied to it and the
		// gauntlet file is rewritten.
		Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.UpgradeGauntlet(table, tableID);

		SaveEquipGauntletData();
	}

	#endregion

	#region Stone - 돌 저장, 씬 로드 시 저장된 돌 데이터 로드
	public void SaveStoneData()
	{
		if(!MainFrame.Instance.isSinglePlay)
			return;

		JsonData jsonData = JsonManager.instance.MakeJsonNodeStone();
		FileStream fileStream = new FileStream(Application.persistentDataPath + stoneFileName + ".txt", FileMode.Create, FileAccess.Write);
		StreamWriter writer = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
		writer.WriteLine(Encrypt(jsonData.ToJson()));
		writer.Close();

	}
	
	public void LoadStoneData()
	{
		if (!File.Exists(Application.persistentDataPath + stoneFileName + ".txt"))
			return;

		StreamReader readStr = new StreamReader(Application.persistentDataPath + stoneFileName + ".txt", System.Text.Encoding.UTF8);
		if (readStr == null)
			return;
		string savedText = readStr.ReadToEnd();
		readStr.Close();
		JsonData savedData = JsonMapper.ToObject(Decrypt(savedText));

		// Each saved entry is rebuilt against the stone table. Entries whose tableID has no row
		// give null from loadStoneInfo and are not added.
		for (int i = 0; i < savedData["Stone"].Count; i++)
		{
			NetworkCommon.StoneInfo stoneInfo = new NetworkCommon.StoneInfo();
			if (JsonManager.instance.JsonDataContainsKey(savedData["Stone"][i], "uniqueID"))
			{
				stoneInfo.uniqueID = Int64.Parse(savedData["Stone"][i]["uniqueID"].ToString());
			}
			if (JsonManager.instance.JsonDataContainsKey(savedData["Stone"][i], "tableID"))
			{
				stoneInfo.tableID = Int32.Parse(savedData["Stone"][i]["tableID"].ToString());
			}
			if (JsonManager.instance.JsonDataContainsKey(savedData["Stone"][i], "equipGauntletID"))
			{
				stoneInfo.equipGauntletID = Int64.Parse(savedData["Stone"][i]["equipGauntletID"].ToString());
			}
			if (JsonManager.instance.JsonDataContainsKey(savedData["Stone"][i], "slot"))
			{
				stoneInfo.slot = Int32.Parse(savedData["Stone"][i]["slot"].ToString());
			}
			if (JsonManager.instance.JsonDataContainsKey(savedData["Stone"][i], "stack"))
			{
				stoneInfo.stack = Int32.Parse(savedData["Stone"][i]["stack"].ToString());
			}

			Stone stone = loadStoneInfo(stoneInfo);

			if (stone != null)
			{
				Singleton<TFMng>.Instance.GetTF<UserInfoTF>().AddStone(stone);
				// Only stones tied to the current gauntlet's uniqueID are re-equipped into their
				// saved slot, so equipGauntlet must already be set.
				if(stoneInfo.equipGauntletID == Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.uniqueID)
					Singleton<TFMng>.Instance.GetTF<UserInfoTF>().EquipStone(stoneInfo.uniqueID, stoneInfo.slot);
			}
		}
	}

	//저장된 돌 데이터로 돌 정보 생성
	public Stone loadStoneInfo(NetworkCommon.StoneInfo stoneInfo)
	{
		THStoneListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(stoneInfo.tableID);

		if(table != null)
		{
			return new Stone(table,stoneInfo);
		}

		return null;
	}
	
	/// <summary>
	/// Same selection as FakeServer.CreateStone, but it changes UserInfoTF directly and returns the
	/// stone's ID. When equip is false an owned stone of the table gets its stack raised. Otherwise
	/// a new stone with a free ID from 400000 to 499998 and stack 1 is added. Nothing is saved
	/// here.
	/// </summary>
	public long CreateStone(int tableID, bool equip)
	{
		Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneByTableID(tableID);
		
		if (stone != null && !equip)
		{
			Singleton<TFMng>.Instance.GetTF<UserInfoTF>().AddStoneStack(stone.uniqueID);
			return stone.uniqueID;
		}

		THStoneListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(tableID);
		int uniqueID = UnityEngine.Random.Range(400000, 499999);

		bool complete = false;
		while (!complete)
		{
			complete = true;
		
			if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(uniqueID) != null)
			{
				complete = false;
				uniqueID = UnityEngine.Random.Range(400000, 499999);
			}
		}

		NetworkCommon.StoneInfo stoneInfo = new NetworkCommon.StoneInfo();
		stoneInfo.uniqueID = uniqueID;
		stoneInfo.tableID = tableID;
		stoneInfo.stack = 1;
		
		stone = new Stone(table,stoneInfo);
		
		Singleton<TFMng>.Instance.GetTF<UserInfoTF>().AddStone(stone);

		return uniqueID;
	}
	
	#endregion
	
	#region 서버연결
	
	
	public void LoadGauntletServer(NetworkCommon.GauntletInfo[] gauntletInfos)
	{
		if (gauntletInfos.Length > 0)
		{
			// Only the first gauntlet in the array becomes the equipped one; the loop breaks after
			// it.
			foreach (NetworkCommon.GauntletInfo gauntlet in gauntletInfos)
			{
				Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet = loadGauntletInfo(gauntlet);
				break;
			}
		}
	}
	public void LoadStoneServer(NetworkCommon.StoneInfo[] stoneInfos)
	{
		if (stoneInfos.Length > 0)
		{
			foreach (NetworkCommon.StoneInfo stoneinfo in stoneInfos)
			{
				Stone stone = loadStoneInfo(stoneinfo);
				
				if (stone != null)
				{
					Singleton<TFMng>.Instance.GetTF<UserInfoTF>().AddStone(stone);
					// LoadGauntletServer has to run first, since the equipped gauntlet's uniqueID
					// decides which stones are re-equipped.
					if(stoneinfo.equipGauntletID == Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.uniqueID)
						Singleton<TFMng>.Instance.GetTF<UserInfoTF>().EquipStone(stoneinfo.uniqueID, stoneinfo.slot);
				}
			}
		}
	}
	
	public void UpdateStoneServer(NetworkCommon.StoneInfo stoneInfo)
	{
		Stone stone =loadStoneInfo(stoneInfo);
		if (stone != null)
		{
			// Replaces the stored stone with the rebuilt one, then re-equips it if it belongs to
			// the equipped gauntlet.
			Singleton<TFMng>.Instance.GetTF<UserInfoTF>().UpdateStone(stone);
			if(stoneInfo.equipGauntletID == Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.uniqueID)
				Singleton<TFMng>.Instance.GetTF<UserInfoTF>().EquipStone(stoneInfo.uniqueID, stoneInfo.slot);
		}
	}
	
	#endregion


	#region 캐릭터 저장, 로드

	public void LoadCharData()
	{
		if (!File.Exists(Application.persistentDataPath + charFileName + ".txt"))
			return;
		
		StreamReader readStr = new StreamReader(Application.persistentDataPath + charFileName + ".txt", System.Text.Encoding.UTF8);
		if (readStr == null)
			return;
		string savedText = readStr.ReadToEnd();
		readStr.Close();
		JsonData savedData = JsonMapper.ToObject(Decrypt(savedText));
		
		for (int i = 0; i < savedData["Char"].Count; i++)
		{			
			if (JsonManager.instance.JsonDataContainsKey(savedData["Char"][i], "tableID"))
			{
				// Each "Char" entry with a tableID opens that character; entries without one are
				// skipped.
				Singleton<TFMng>.Instance.GetTF<UserInfoTF>().AddOpenChar(Int32.Parse(savedData["Char"][i]["tableID"].ToString()));
			}
		}
		
	}
	public void SaveCharData()
	{
		if (!MainFrame.Instance.isSinglePlay)
			return;

		JsonData jsonData = JsonManager.instance.MakeJsonNodeChar();
		FileStream fileStream = new FileStream(Application.persistentDataPath + charFileName + ".txt", FileMode.Create, FileAccess.Write);
		StreamWriter writer = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
		writer.WriteLine(Encrypt(jsonData.ToJson()));
		writer.Close();
	}

	#endregion

	/// <summary>
	/// Finds the first stone whose tableID is 1007, clears whichever gauntlet side holds it,
	/// deletes it and saves the gauntlet and stone files. With no such stone, stoneID stays 0, no
	/// stone is deleted, and both files are still rewritten.
	/// </summary>
	public void RemoveUniqueStone()
	{
		long stoneID = 0;
		// The dictionary is copied with ToList before it is scanned.
		List<KeyValuePair<long, Stone>> stoneList = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneList().ToList();
		foreach (KeyValuePair<long, Stone> pair in stoneList)
		{
			if (pair.Value.tableID == 1007)
			{
				stoneID = pair.Value.uniqueID;
				break;
			}
		}

		if(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.leftIstone == stoneID)
		{
			Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.leftIstone = 0;
		}
		else if(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.rightIstone == stoneID)
		{
			Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.rightIstone = 0;
		}

		{
			Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(stoneID);
			
			if (stone != null)
			{
				Singleton<TFMng>.Instance.GetTF<UserInfoTF>().DeleteStone(stoneID);
			}
			
			SaveEquipGauntletData();
			SaveStoneData();
		}
	}


}
