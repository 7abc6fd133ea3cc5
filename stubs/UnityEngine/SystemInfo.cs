// Stand-in for Unity's UnityEngine.SystemInfo (device facts: fixed plain values of this machine).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel => "PC";
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static string deviceUniqueIdentifier =>
			Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}
}
