/*
 * Serializable holders: JsonDataContainer wraps one AppJsonInfo in app, whose id and name start
 * with defaults.
 */
using UnityEngine;
using System;

[System.Serializable]
public class JsonDataContainer
{
	public AppJsonInfo app = new AppJsonInfo();
}

[Serializable]
public class AppJsonInfo
{
	public string minimum_version;
	public string current_timestamp;

	public int id = 1;
	public string name = "carl-submarine";
}
