using UnityEngine;

/// <summary>
/// Static object that allows interaction with Console Pro
/// Please see http://www.flyingwormstudios.com/games/unity/manual/debug-console-scripting-api/for documentation
/// </summary>
public static class ConsoleProDebug {
	/// <summary>
	/// Does nothing.
	/// </summary>
	public static void Clear() {
	}

	/// <summary>
	/// Falls back to the normal log, with the filter name as a prefix.
	/// </summary>
	public static void LogToFilter(string inLog, string inFilterName) {
		Debug.Log(inFilterName + ": " + inLog);
	}

	public static void Watch(string inName, string inValue) {
	}
}
