// STAND-IN of the network time service: time in seconds since the Unix epoch. No time server can be reached here:
// the network time is this machine's clock.
using UnityEngine;
using System;

public static class NetworkTimeScript {

	static bool TimeAnswered = false;

	public static void NetworkTimeInit(uint seed) {
		TimeAnswered = false;
	}

	public static void StartGetTime() {
		TimeAnswered = true;
	}

	// < 0 while the network time is pending
	public static double GetTS() {
		if (TimeAnswered == false) return -1;
		return GetTSLocal();
	}

	public static double GetTSLocal() {
		return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
}
