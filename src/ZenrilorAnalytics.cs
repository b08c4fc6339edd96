using System;
using UnityEngine;

/// <summary>
/// Named counters and values kept in PlayerPrefs (under "Tag_" + name), so they persist between
/// sessions and the game can read them back with GetTag.
/// </summary>
public static class ZenrilorAnalytics
{
	const string KeyPrefix = "Tag_";

	public static void Initialize()
	{
		// The tags live in PlayerPrefs; there is nothing to open.
	}

	public static void AddTag(string name, int amount)
	{
		string key = KeyPrefix + name;
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + amount);
		PlayerPrefs.Save();
	}

	public static void AddTag(string name, float amount)
	{
		string key = KeyPrefix + name;
		PlayerPrefs.SetFloat(key, PlayerPrefs.GetFloat(key) + amount);
		PlayerPrefs.Save();
	}

	public static void SetTag(string name, int value)
	{
		PlayerPrefs.SetInt(KeyPrefix + name, value);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reads an int, float or string tag; defaultValue when the tag was never written.
	/// </summary>
	public static T GetTag<T>(string name, T defaultValue)
	{
		string key = KeyPrefix + name;
		if (!PlayerPrefs.HasKey(key))
			return defaultValue;
		if (typeof(T) == typeof(int))
			return (T)(object)PlayerPrefs.GetInt(key);
		if (typeof(T) == typeof(float))
			return (T)(object)PlayerPrefs.GetFloat(key);
		return (T)Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T));
	}

	/// <summary>
	/// Counts a purchase: the money spent in total and how often this item was bought.
	/// </summary>
	public static void TagBuyItem(int price, string item)
	{
		AddTag("buy_toman", price);
		AddTag("buy_" + item, 1);
	}
}
