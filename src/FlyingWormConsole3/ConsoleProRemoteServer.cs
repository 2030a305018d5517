/*
 * Only logs on Awake that the remote server is disabled; useNATPunch and port are not read here.
 */
using System;
using UnityEngine;

namespace FlyingWormConsole3
{
	public class ConsoleProRemoteServer : MonoBehaviour
	{
		public bool useNATPunch = false;
		public int port = 51000;
		
		public void Awake() {
		    Debug.Log( "Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it" );
		}
	}
}
